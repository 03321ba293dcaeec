/*
 * A static drawing helper that keeps eight radio-button bitmaps in one shared array, indexed by
 * the RadioButtonState value minus one. The static properties replace single images in that array,
 * so a change applies to every caller that draws afterwards. DrawRadioButton draws the chosen
 * bitmap at the left edge of the rectangle, centred vertically, and then draws the text to its
 * right, either word-wrapped or cut short with an ellipsis.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Renridor.CardioGX.UI.Controls.Properties;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    public class SkinnedRadioButtonRenderer
    {
        #region ===== CONSTANTS ==============
        private const int TEXT_SPAN = 3;
        #endregion
        #region ===== DATA MEMBERS ===========
        /// <summary>
        /// The order follows RadioButtonState, which runs from UncheckedNormal = 1 to
        /// CheckedDisabled = 8; for example, CheckedHot (6) reads index 5, the same slot
        /// CheckedHotPic uses.
        /// </summary>
        private static Bitmap[] _skinPics = new Bitmap[8] 
		{
			Resources.radio_button_cold_normal,
			Resources.radio_button_cold_focused,
			Resources.radio_button_cold_press,
			Resources.radio_button_cold_disabled,
			Resources.radio_button_hot_normal,
			Resources.radio_button_hot_focused,
			Resources.radio_button_hot_press,
			Resources.radio_button_hot_disabled
		};

        #endregion
        #region ===== P/I METHODS ======
        private SkinnedRadioButtonRenderer(Bitmap[] pics)
        {
            _skinPics = pics;
        }

        public static Bitmap CheckedDisabledPic
        {
            get { return _skinPics[7]; }
            set { _skinPics[7] = value; }
        }

        public static Bitmap CheckedHotPic
        {
            get { return _skinPics[5]; }
            set { _skinPics[5] = value; }
        }

        public static Bitmap CheckedNormalPic
        {
            get { return _skinPics[4]; }
            set { _skinPics[4] = value; }
        }

        public static Bitmap CheckedPressedPic
        {
            get { return _skinPics[6]; }
            set { _skinPics[6] = value; }
        }

        public static Bitmap UncheckedDisabledPic
        {
            get { return _skinPics[3]; }
            set { _skinPics[3] = value; }
        }

        public static Bitmap UncheckedHotPic
        {
            get { return _skinPics[1]; }
            set { _skinPics[1] = value; }
        }

        public static Bitmap UncheckedNormalPic
        {
            get { return _skinPics[0]; }
            set { _skinPics[0] = value; }
        }

        public static Bitmap UncheckedPressedPic
        {
            get { return _skinPics[2]; }
            set { _skinPics[2] = value; }
        }

        public static void DrawRadioButton(Graphics g, Rectangle glyphRect, Color foreColor, string text, Font font, System.Windows.Forms.VisualStyles.RadioButtonState state, bool endEllipsis)
        {
            // If the bitmap for the state is null, nothing is drawn, not even the text.
            if (_skinPics[((int)state) - 1] == null)
                return;

            Size checkBoxSize = SystemInformation.MenuCheckSize;
            int xGlyph = glyphRect.Left;
            // Centres the glyph vertically; for example, a height of 20 and a 13-pixel glyph give
            // Top + 7 / 2 = Top + 3 with integer division.
            int yGlyph = glyphRect.Top + (glyphRect.Height - checkBoxSize.Height) / 2;

            Point glyphPoint = new Point(xGlyph, yGlyph);
            g.DrawImage(_skinPics[((int)state) - 1], glyphPoint);
            Brush brush = new SolidBrush(foreColor);

            // The text starts after the glyph and the gap; with X = 0, a width of 100 and a
            // 13-pixel glyph, it starts at 16 and gets 84 pixels.
            int textSiteX = glyphRect.X + checkBoxSize.Width + TEXT_SPAN;
            Rectangle textRect = new Rectangle(textSiteX, glyphRect.Y, glyphRect.Width - textSiteX, glyphRect.Height);
            StringFormat format = new StringFormat();
            format.FormatFlags |= StringFormatFlags.LineLimit;
            format.LineAlignment = StringAlignment.Center;

            TextFormatFlags flags = TextFormatFlags.VerticalCenter;
            // EndEllipsis keeps the text to one line and ends it with "..."; WordBreak wraps it
            // over lines within the rectangle.
            flags |= endEllipsis
                ? TextFormatFlags.EndEllipsis
                : TextFormatFlags.WordBreak;
            TextRenderer.DrawText(g, text, font, textRect, foreColor, flags);
        }

        /// <summary>
        /// Overload that always word-wraps; SkinnedRadioButton calls this one.
        /// </summary>
        public static void DrawRadioButton(Graphics g, Rectangle glyphRect, Color foreColor, string text, Font font, System.Windows.Forms.VisualStyles.RadioButtonState state)
        {
            DrawRadioButton(g, glyphRect, foreColor, text, font, state, false);
        }
        #endregion
    }
}
