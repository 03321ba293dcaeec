/*
 * A TextBox that swaps to its own background colour while it has focus, puts the earlier colour
 * back when focus leaves, and draws a solid border in a set colour while focused. The focus
 * handlers save and swap the colours. OnBackColorChanged keeps the colour to restore up to date
 * when the background is changed while unfocused. After the native control handles each WM_PAINT,
 * WndProc calls OnPaint itself with a Graphics from CreateGraphics, so the border is drawn over
 * the text the control has just painted.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    public class BorderedTextBox : TextBox
    {
        #region ===== CONSTANTS ========
        /// <summary>
        /// Win32 paint message id; WndProc redraws the border after each one the base control
        /// handles.
        /// </summary>
        private const int WM_PAINT = 0x000F;
        #endregion
        #region ===== CONSTRUCTORS METHODS ========
        public BorderedTextBox()
            : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            SetStyle(ControlStyles.AllPaintingInWmPaint, false);

            // The focused colour starts as the current BackColor, so gaining focus changes nothing
            // visible until BackColorFocused is set; the border defaults to black.
            _backColorFocused = BackColor;
            _backColorFocusedPrev = _backColorFocused;
            _borderColorFocused = Color.Black;
        }

        /// <summary>
        /// Adding itself to the container means the container's disposal also disposes this
        /// control; a null container throws ArgumentNullException before anything is registered.
        /// </summary>
        public BorderedTextBox(System.ComponentModel.IContainer container)
            : base()
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            if (container == null)
            {
                throw new System.ArgumentNullException("container");
            }

            container.Add(this);
            InitializeComponent();
        }

        #endregion
        #region ===== PROPERTIES =========
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Appearance"),
        Description("BackColor when TextBox has focus"),
        Browsable(true)]
        public Color BackColorFocused
        {
            get { return _backColorFocused; }
            set
            {
                // Skipping equal values avoids a needless repaint.
                if (value == _backColorFocused)
                {
                    return;
                }
                _backColorFocused = value;
                Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Appearance"),
        Description("BorderColor when TextBox has focus"),
        Browsable(true)]
        public Color BorderColorFocused
        {
            get { return _borderColorFocused; }
            set
            {
                if (value == _borderColorFocused)
                {
                    return;
                }
                _borderColorFocused = value;
                Invalidate();
            }
        }
        #endregion
        #region ===== P/I METHODS ========
        protected override void OnBackColorChanged(EventArgs e)
        {
            // A background change made while unfocused is remembered as the colour to restore on
            // losing focus.
            if (!Focused)
            {
                _backColorFocusedPrev = BackColor;
            }
            base.OnBackColorChanged(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // The current colour is captured before the swap so OnLostFocus can restore exactly
            // what was shown before focus.
            _backColorFocusedPrev = BackColor;
            BackColor = _backColorFocused;
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            BackColor = _backColorFocusedPrev;
            Invalidate();
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Drawing border in focused mode
            if (Focused)
            {
                // Painting through WndProc passes ClientRectangle as the clip, so the border
                // traces the whole client area.
                ControlPaint.DrawBorder(e.Graphics, e.ClipRectangle,
                             _borderColorFocused, ButtonBorderStyle.Solid);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first so the native text is already painted and the border
            // lands on top of it.
            base.WndProc(ref m);

            switch (m.Msg)
            {
                case WM_PAINT:
                    // The message carries no Graphics, so one is created for the window and
                    // disposed in the finally block even if painting throws.
                    Graphics g = CreateGraphics();
                    try
                    {
                        OnPaint(new PaintEventArgs(g, ClientRectangle));
                    }
                    finally
                    {
                        g?.Dispose();
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region ===== Disposer ========
        /// <summary>
        /// Disposes the container created in InitializeComponent before the base control releases
        /// its handle.
        /// </summary>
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
            this.components = new System.ComponentModel.Container();
        }
        #endregion
        #region ===== DATA MEMBERS =======
        private Color _backColorFocused;
        /// <summary>
        /// Colour restored on losing focus; set on gaining focus and by any background change made
        /// while unfocused.
        /// </summary>
        private Color _backColorFocusedPrev;
        private Color _borderColorFocused;

        private System.ComponentModel.IContainer components;
        #endregion
    }
}
