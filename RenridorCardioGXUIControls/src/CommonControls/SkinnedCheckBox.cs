/*
 * Draws a check box from bitmap skins instead of the system look. SkinnedCheckBox picks a
 * CheckBoxState from Enabled, Focused and Checked on each paint and passes the whole client area
 * to SkinnedCheckBoxRenderer. The renderer draws that state's bitmap at the left edge, centred
 * vertically, and the text to its right after a 3-pixel gap. With AutoSize on, the width is
 * recomputed from the same glyph, gap and text sizes whenever the text changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    public class SkinnedCheckBox: CheckBox
    {
        private IContainer components;
        /// <summary>
        /// Gap in pixels between glyph and text; it has to match the renderer's TEXT_SPAN for
        /// AutoSize widths to fit the drawn layout.
        /// </summary>
        private const int TEXT_SPAN = 3;
        private CheckBoxState _state = CheckBoxState.UncheckedNormal;

        public SkinnedCheckBox()
        {
            InitializeComponent();
        }
         
        public SkinnedCheckBox(IContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            container.Add(this);

            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // The state is rebuilt on every paint, so focus shows as the Hot states and the
            // Pressed states are not chosen here.
            if (Enabled)
            {
                if (Focused)
                {
                    _state = (Checked ? CheckBoxState.CheckedHot : CheckBoxState.UncheckedHot);
                }
                else
                {
                    _state = (Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
                }
            }
            else
            {
                _state = (Checked ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled);
            }

            OnPaintBackground(pe);
            Rectangle glyphRect = new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height);
            SkinnedCheckBoxRenderer.DrawCheckBox(pe.Graphics, glyphRect, ForeColor, Text, Font, _state);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (AutoSize)
            {
                Graphics g = CreateGraphics();
                // Width is measured text width plus left and right padding, the gap and the glyph
                // width, e.g. 50-pixel text, zero padding and a 13-pixel glyph give 50 + 3 + 13 =
                // 66.
                Width = (int)g.MeasureString(Text, Font).Width + Padding.Left + Padding.Right + TEXT_SPAN + SystemInformation.MenuCheckSize.Width;
                g.Dispose();
            }

            base.OnTextChanged(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // OnPaint recomputes the state before drawing, so this value only lasts until the next
            // paint; no repaint is requested here.
            _state = (Checked ? CheckBoxState.CheckedHot : CheckBoxState.UncheckedHot);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            _state = (Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

    }

    public class SkinnedCheckBoxRenderer
    {
        #region Skinned check boxes
        private const int TEXT_SPAN = 3;

        /// <summary>
        /// Indexed by (int)state - 1: the Unchecked states (values 1 to 4) map to the cold bitmaps
        /// and the Checked states (5 to 8) to the hot ones, e.g. CheckedHot, value 6, picks index
        /// 5, check_hot_focused.
        /// </summary>
        private static Bitmap[] _skinPics = new Bitmap[]{

            Properties.Resources.check_cold_normal,
            Properties.Resources.check_cold_focused,
            Properties.Resources.check_cold_press,
            Properties.Resources.check_cold_disabled,

            Properties.Resources.check_hot_normal,
            Properties.Resources.check_hot_focused,
            Properties.Resources.check_hot_press,
            Properties.Resources.check_hot_disabled,
        };
        #endregion

        #region Skinned drawing 

        public static void DrawCheckBox(Graphics g, Rectangle glyphRect, Color foreColor, string text, Font font, CheckBoxState state, bool endEllipsis)
        {
            if (g == null)
            {
                throw new System.ArgumentNullException("g");
            }
            // A missing bitmap for the state skips the whole draw, text included.
            if (_skinPics[(int)state - 1] == null)
            {
                return;
            }

            Size glyphSize = SystemInformation.MenuCheckSize;

            // Centres the glyph vertically: a 20-pixel-high rectangle and a 13-pixel glyph put it
            // at Top + 3.
            Point point = new Point(glyphRect.Left, glyphRect.Top + (glyphRect.Height - glyphSize.Height) / 2);
            g.DrawImage(_skinPics[(int)state - 1], point);

            // Draw text
            SolidBrush brush = new SolidBrush(foreColor);
            int x = glyphRect.X + glyphSize.Width + TEXT_SPAN;
            // The text area starts after glyph and gap and runs to the right edge; with X at 0, a
            // 100-pixel width and a 13-pixel glyph it is 84 pixels wide.
            Rectangle textrect = new Rectangle(x, glyphRect.Y, glyphRect.Width - x, glyphRect.Height);
            TextFormatFlags flags = TextFormatFlags.VerticalCenter;
            // With endEllipsis, overflowing text ends in an ellipsis; otherwise it wraps at word
            // boundaries.
            if (endEllipsis)
            {
                flags |= TextFormatFlags.EndEllipsis;
            }
            else
            {
                flags |= TextFormatFlags.WordBreak;
            }
            TextRenderer.DrawText(g, text, font, textrect, foreColor, flags);
        }

        public static void DrawCheckBox(Graphics g, Rectangle glyphRect, Color foreColor, string text, Font font, CheckBoxState state)
        {
            DrawCheckBox(g, glyphRect, foreColor, text, font, state, false);
        }

        #endregion
    }
}
