/*
 * A RadioButton whose painting is taken over by SkinnedRadioButtonRenderer's bitmaps. OnPaint maps
 * Checked, Enabled and Focused to one of six RadioButtonState values, clears the background and
 * passes the control's whole area to the renderer, which draws both the glyph and the text. The
 * focus handlers also set the state, but OnPaint works it out again on every paint, so the paint
 * pass decides what is drawn. With AutoSize on, each text change resizes the width to fit the
 * glyph, the gap and the text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    public class SkinnedRadioButton : RadioButton
    {
        #region ===== REQUIRED MEMBERS =======
        private IContainer components = null;
        #endregion
        #region ===== CONSTANTS ==============
        /// <summary>
        /// Gap in pixels between glyph and text; it has the same value as the renderer's gap, so
        /// the computed width leaves room for the text the renderer draws.
        /// </summary>
        private const int TEXT_SPAN = 3;
        #endregion
        #region ===== MEMBERS ================
        /// <summary>
        /// State passed to the renderer on the next paint.
        /// </summary>
        private System.Windows.Forms.VisualStyles.RadioButtonState _state =
                   System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedNormal;
        #endregion
        #region ===== CONSTRUCTORS && DISPOSER ========
        public SkinnedRadioButton()
        {
            InitializeComponent();
        }
        #endregion
        #region ===== P/I METHODS ======
        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            _state = Checked ? System.Windows.Forms.VisualStyles.RadioButtonState.CheckedNormal :
                               System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedNormal;
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            _state = Checked ? System.Windows.Forms.VisualStyles.RadioButtonState.CheckedHot :
                               System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedHot;
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            if (AutoSize)
            {
                // Width is text width plus both paddings, the gap and the glyph width; for
                // example, text measuring 60 with zero padding and a 13-pixel MenuCheckSize gives
                // 60 + 0 + 0 + 3 + 13 = 76.
                Width = TextRenderer.MeasureText(Text, Font).Width + Padding.Left + Padding.Right + TEXT_SPAN + SystemInformation.MenuCheckSize.Width;
            }
            base.OnTextChanged(e);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            // Focus is drawn with the Hot states; the Pressed states are never chosen here, so the
            // pressed bitmaps are not used by this control.
            if (Checked)
            {
                if (Enabled)
                {
                    if (Focused)
                        _state = System.Windows.Forms.VisualStyles.RadioButtonState.CheckedHot;
                    else
                        _state = System.Windows.Forms.VisualStyles.RadioButtonState.CheckedNormal;
                }
                else
                    _state = System.Windows.Forms.VisualStyles.RadioButtonState.CheckedDisabled;
            }
            else
            {
                if (Enabled)
                {
                    if (Focused)
                        _state = System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedHot;
                    else
                        _state = System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedNormal;
                }
                else
                    _state = System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedDisabled;
            }

            // The background is painted first because the renderer draws only the glyph and the
            // text.
            OnPaintBackground(pe);
            // The rectangle starts at the origin with the control's own size, so it is in client
            // coordinates and not in the parent's.
            Rectangle rect = new Rectangle(0, 0, Bounds.Width, Bounds.Height);
            SkinnedRadioButtonRenderer.DrawRadioButton(pe.Graphics, rect, ForeColor, Text, Font, _state);
        }
        #endregion
        #region ===== Disposer ========
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region ===== COMPONENTS ======
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
