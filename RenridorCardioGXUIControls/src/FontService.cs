using System.Drawing.Text;
using System.Drawing;

namespace Renridor.CardioGX.UI.Controls
{
    /// <summary>
    /// Fonts are cached by the PrivateFontCollection of a loaded font file.  So this class caches the collection
    /// to load the font files only once and to reduce the GDI footprint.
    /// </summary>
    public class FontService
    {
        /// <summary>
        /// Create a font from the loaded font files, or from the installed fonts when the name is not among them.
        /// </summary>
        public static Font CreateFont(string fontName, float fontSize, FontStyle fontStyle)
        {
            //initialize font service...
            if (!initialized)
                Initialize();

            // Both names are upper-cased so the match ignores case; fontName must not be null, or
            // ToUpper throws.
            foreach (FontFamily font in fontCollection.Families)
            {
                if (font.Name.ToUpper() == fontName.ToUpper())
                {
                    // Building the family against the private collection uses the loaded file
                    // rather than an installed font of the same name.
                    FontFamily embeddedFont = new FontFamily(fontName, fontCollection);
                    return new Font(embeddedFont, fontSize, fontStyle);
                }
            }

            // Falls back to installed fonts, where GDI+ substitutes a default family for an
            // unknown name.
            return new Font(fontName, fontSize, fontStyle);
        }
        /// <summary>
        /// Create a font family from the loaded font files, looked up by its official font name.
        /// </summary>
        public static FontFamily CreateFontFamily(string fontName)
        {
            // Loading is lazy and happens on the first call to either method.
            if (!initialized)
                Initialize();

            foreach (FontFamily font in fontCollection.Families)
            {
                if (font.Name.ToUpper() == fontName.ToUpper())
                {
                    FontFamily embeddedFont = new FontFamily(fontName, fontCollection);
                    return embeddedFont;
                }
            }

            return new FontFamily(fontName, fontCollection);
        }
        /// <summary>
        /// Load fonts, only once.
        /// </summary>
        static void Initialize()
        {
            fontCollection = new PrivateFontCollection();
            // Relative paths resolve against the process's current directory, not the executable's
            // folder. If a file is missing, AddFontFile throws, initialized stays false, and the
            // next call reloads from scratch.
            fontCollection.AddFontFile("resources\\Renridor_T2_7seg.ttf");
            fontCollection.AddFontFile("resources\\Renridor_T2_7seg_outline.ttf");
            fontCollection.AddFontFile("resources\\TradeGothicLT.ttf");
            fontCollection.AddFontFile("resources\\TradeGothicLT_Bold.ttf");
            fontCollection.AddFontFile("resources\\TradeGothicLT_Oblique.ttf");
            fontCollection.AddFontFile("resources\\TradeGothicLT_BoldOblique.ttf");
            // Set only after every file has loaded.
            initialized = true;
        }

        /// <summary>
        /// Bool to signal that fonts have been initialized.
        /// </summary>
        static bool initialized = false;
        
        /// <summary>
        /// Collection of fonts loaded from the font files in the resources folder.
        /// </summary>
        static PrivateFontCollection fontCollection;
    }
}
