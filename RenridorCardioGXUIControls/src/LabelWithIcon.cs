/*
 * Windows Forms label that paints an optional image at its top-left corner, scaled to IconSize,
 * then draws its text to the right of it. Changing Icon or IconSize invalidates the control so
 * OnPaint redraws with the new values.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Renridor.CardioGX.UI.Controls
{
    public class LabelWithIcon : Label
    {
        private IContainer components;

        [Browsable(true)]
        [Category("Appearance")]
        Image _image;
        /// <summary>
        /// Defaults to 16x16, and also sets how far right the text starts in OnPaint.
        /// </summary>
        Size _iconSize = new Size(16, 16);

        public LabelWithIcon()
        {
            InitializeComponent();

        }

        public LabelWithIcon(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        public System.Drawing.Image Icon
        {
            get { return _image; }
            set
            {
                _image = value;
                this.Invalidate();
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        public Size IconSize
        {
            get
            {
                return _iconSize;
            }
            set
            {
                _iconSize = value;
                this.Invalidate();
            }
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            // Only the background is painted by the base class; its own text drawing is skipped,
            // so the text is drawn once, below.
            base.OnPaintBackground(e);
            if (Icon != null)
            {
                e.Graphics.DrawImage(Icon, 0, 0, IconSize.Width, IconSize.Height);

            }
            // Text starts at x = IconSize.Width even when no icon is set, so the default size
            // leaves a 16-pixel gap.
            e.Graphics.DrawString(Text, Font, new SolidBrush(ForeColor), new PointF(IconSize.Width, 0));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) 
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
