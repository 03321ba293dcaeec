/*
 * Loads the program's TrueType files from a resources folder beside the executing assembly into
 * one PrivateFontCollection and hands out shared Font objects built from it. One lazily created
 * instance holds a list of fonts. The constructor fills it with a fixed set, and each font's
 * position in the list is what GetFont(Fonts) indexes. GetFont(FontTypes, size, style) searches
 * the same list and appends any family, size and style it does not find. At design time no files
 * are read, and the list holds one stand-by font that every lookup returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Reflection;
using System.Security.Permissions;
using System.IO;
using System.ComponentModel;

namespace Renridor.CardioGX.UI.Controls
{
    public class FontManager : IDisposable
    {
        #region Static fields
        /// <summary>
        /// Created on the first read of Instance and reused afterwards; the constructor is private,
        /// so this is the only way to get a FontManager.
        /// </summary>
        private static FontManager instance;
        #endregion

        #region Static const
        /// <summary>
        /// Positions in privateFontCollection.Families that LoadFonts reads; GetFont(FontTypes,
        /// ...) indexes the same Families array with the enum's numeric value instead.
        /// </summary>
        private const int renridorT27seg = 0;
        private const int renridorT27segOutline = 1;
        private const int tradeGothicLt = 2;
        private const int tradeGothicLtBold = 3; 

        private const float italic12FontSize = 12f;
        private const FontStyle italic12FontStyle = FontStyle.Italic;
        private const float italic10FontSize = 9.75f;
        private const FontStyle italic10FontStyle = FontStyle.Italic;
        private const float bold8_25FontSize = 8.25f;
        private const float bold12FontSize = 12f;
        private const float bold8FontSize = 8f;
        private const float bold14FontSize = 14.25f;
        private const float bold9FontSize = 9f;
        private const float bold10FontSize = 9.75f;
        private const float bold11FontSize = 11.25f;
        private const float bold18FontSize = 18f;
        private const float boldItalic12FontSize = 12f;
        private const FontStyle boldItalic12FontStyle = FontStyle.Italic;
        private const float boldItalic11FontSize = 11.25f;
        private const FontStyle boldItalic11FontStyle = FontStyle.Italic;
        private const float regular10FontSize = 9.75f;
        private const float regular12FontSize = 12f;
        private const float regular7_5FontSize = 7.5f;
        private const float italicUnderline18FontSize = 18f;
        private const FontStyle italicUnderline18FontStyle = FontStyle.Italic | FontStyle.Underline;
        private const float renridorT2FontSize = 26f;
        private const FontStyle renridorT2FontStyle = FontStyle.Regular;
        private const float boldItalic9FontSize = 9f;
        private const FontStyle boldItalic9FontStyle = FontStyle.Italic;
        #endregion

        #region Static properties
        public static FontManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FontManager();
                }
                return instance;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// LoadFonts is the only place that assigns this, so it stays null in design mode, and
        /// GetFont(FontTypes, ...) uses that null to detect it.
        /// </summary>
        private PrivateFontCollection privateFontCollection;
        /// <summary>
        /// Owns every Font handed out; callers get the same object on each matching request, and
        /// Dispose releases them all.
        /// </summary>
        private List<Font> fonts; 
        #endregion
        
        #region Ctor
        private FontManager()        
        {
            // While a designer hosts a control that uses this class, LicenseManager reports
            // Designtime, so no font files are loaded there.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                fonts = new List<Font>(1);
                //stand-by font for the design mode
                fonts.Add(new Font(SystemFonts.DialogFont, FontStyle.Regular));
                return;                
            }

            LoadFonts();    
        }
        #endregion

        #region Public methods

		/// <summary>
		/// Returns the fixed font whose list position equals the enum's numeric value, so the order
		/// of the Add calls in LoadFonts defines what each Fonts value means. A value past the end
		/// falls back to fonts[0], and so does any value but 0 in design mode, where the list has
		/// one entry.
		/// </summary>
		public Font GetFont(Fonts fontType)
		{
			// The cast through byte keeps only the low eight bits of the enum value.
			int fontInt = (byte)fontType;
			Font fontToReturn = SystemFonts.DefaultFont;
			if (fontInt < this.fonts.Count)
			{
				fontToReturn = fonts[fontInt];
			}
			else
			{
				fontToReturn = fonts[0];
			}

			return fontToReturn;
		}

        public System.Drawing.Font GetFont(FontTypes type, float size)
        {
            return GetFont(type, size, FontStyle.Regular);
        }

        /// <summary>
        /// Looks for a cached font with the same family name, size and style, and creates one only
        /// when none matches, so repeated requests share one object. Example: a type whose numeric
        /// value is 3, with size 8.25 and Regular style, matches the second entry LoadFonts made,
        /// so nothing is created; size 8.3 would append a new entry.
        /// </summary>
        public System.Drawing.Font GetFont(FontTypes type, float size, FontStyle style)
        {
            int fontsCount = fonts.Count;
            int typeInt = (byte)type;
            //design mode keeps only the stand-by font
            if (privateFontCollection == null)
            {
                return fonts[0];
            }
            Font fontToReturn = SystemFonts.DefaultFont;
            //check if font is alright
            for (int i = 0; i < fontsCount; i++)
            {
                // Sizes are compared as exact floats, so 9.7 and 9.75 count as different fonts.
                // Each non-match resets fontToReturn to null, so after the loop it is null unless
                // a match broke out early.
                fontToReturn = fonts[i];
                if (fontToReturn.FontFamily.Name.Equals(privateFontCollection.Families[typeInt].Name) &&
                    fontToReturn.Size == size &&
                    fontToReturn.Style == style)
                {
                    break;
                }
                else
                {
                    fontToReturn = null;
                }
            }

            //if font is not createed, create it
            if (fontToReturn == null)
            {
                // Appended so later calls with the same arguments find it, and so Dispose releases
                // it.
                fonts.Add(new Font(privateFontCollection.Families[typeInt], size, style));
                fontToReturn = fonts[fonts.Count - 1];
            }

            //return font
            return fontToReturn;
        }

        #endregion

        private void LoadFonts()
        {
            // Each file is looked up in a resources folder next to the executing assembly's file,
            // so the fonts must be shipped there.
            privateFontCollection = new PrivateFontCollection();            
            string executionPath = Assembly.GetExecutingAssembly().Location;
            string executionDirectory = Path.GetDirectoryName(executionPath); 
            privateFontCollection.AddFontFile(executionDirectory 
                                          + Path.DirectorySeparatorChar+"resources"+Path.DirectorySeparatorChar+"Renridor_T2_7seg.ttf");
            privateFontCollection.AddFontFile(executionDirectory
                                          + Path.DirectorySeparatorChar + "resources" + Path.DirectorySeparatorChar + "Renridor_T2_7seg_outline.ttf");
            privateFontCollection.AddFontFile(executionDirectory
                                          + Path.DirectorySeparatorChar + "resources" + Path.DirectorySeparatorChar + "TradeGothicLT.ttf");
            privateFontCollection.AddFontFile(executionDirectory
                                          + Path.DirectorySeparatorChar + "resources" + Path.DirectorySeparatorChar + "TradeGothicLT_Bold.ttf");
            privateFontCollection.AddFontFile(executionDirectory
                                          + Path.DirectorySeparatorChar + "resources" + Path.DirectorySeparatorChar + "TradeGothicLT_Oblique.ttf");
            privateFontCollection.AddFontFile(executionDirectory
                                          + Path.DirectorySeparatorChar + "resources" + Path.DirectorySeparatorChar + "TradeGothicLT_BoldOblique.ttf");

            // The order of these 18 entries is the mapping used by GetFont(Fonts): inserting or
            // moving one shifts every enum value after it. Fonts created with only a size get
            // FontStyle.Regular.
            fonts = new List<Font>(18);            
            fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLt], 12.0F, FontStyle.Italic));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLtBold], 8.25F));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLtBold], 12.0F));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLtBold], 14.25F));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLtBold], 8.0F));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLtBold], 9.0F));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLtBold], 9.75F));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLtBold], 11.25F));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLt], 9.75F));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLtBold], 12.0F, FontStyle.Italic));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLt], 7.5F));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLt], 12.0F));
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLtBold], 18.0F));
			
            
			fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLt], 9.75F, FontStyle.Italic));
            fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLt], 18F  , FontStyle.Underline | FontStyle.Italic));
            // The only entry built from the seven-segment family at index 0; it sits at position
            // 15 in the list.
            fonts.Add(new Font(									privateFontCollection.Families[renridorT27seg],   26F, FontStyle.Regular));
            fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLtBold], 11.25F, FontStyle.Italic));
            fonts.Add(new Font(									privateFontCollection.Families[tradeGothicLtBold], 9F, FontStyle.Italic));
            // Mono draws private fonts on screen as empty boxes: there the same families, installed
            // on the system, are used by name.
            if (Type.GetType("Mono.Runtime") != null)
                fonts = fonts.ConvertAll(font => new Font(font.FontFamily.Name, font.Size, font.Style));
        }
        #region IDisposable Members

        /// <summary>
        /// Releases every font in the list, including those that GetFont(FontTypes, ...) appended;
        /// Instance keeps returning this same object afterwards.
        /// </summary>
        public void Dispose()
        {
            if (fonts != null) 
            {
                for (int i = 0, len = fonts.Count; i < len; i++)
                    if (fonts[i] != null)
                    {
                        fonts[i].Dispose();
                    }
            }
        }
        #endregion


    }
}
