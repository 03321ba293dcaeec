using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Renridor.CardioGX.UI.Controls.CommonControls;

namespace Renridor.CardioGX.UI.Controls.Dialogs
{
    /// <summary>
    /// A borderless, dark dialog window whose corners are rounded with Radius.
    /// </summary>
    public class InfoForm : Form
    {
        private int _radius;

        public InfoForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            // The dialogs' texts are light, drawn on the dark face of the club screen.
            BackColor = Color.FromArgb(45, 45, 45);
            ForeColor = Color.White;
        }

        public int Radius
        {
            get { return _radius; }
            set
            {
                _radius = Math.Max(0, value);
                UpdateRegion();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateRegion();
        }

        private void UpdateRegion()
        {
            if (_radius == 0 || Width <= 0 || Height <= 0)
            {
                Region = null;
                return;
            }
            using (GraphicsPath path = RoundedRectangle.Create(new Rectangle(0, 0, Width, Height), _radius))
                Region = new Region(path);
        }
    }
}
