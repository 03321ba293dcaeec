/*
 * Hides the redrawing of a control by covering its client area with a screenshot of it. Freeze
 * copies what is on screen into a bitmap shown by a PictureBox added as the topmost child. Nested
 * Freeze calls only raise a count. Unfreeze lowers the count and releases the overlay at zero, or
 * at once when forced. Disposing forces the release, so the class can be used in a using block.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renridor.CardioGX.UI.Controls
{
    public class ControlFreezer : IDisposable
    {
        private Control control;
        private PictureBox pictureBox;
        /// <summary>
        /// Freeze nesting depth; the overlay exists only while it is above zero.
        /// </summary>
        private int FreezeCount;

        public ControlFreezer(Control control, bool freezeIt)
        {
            this.control = control;
            if (freezeIt)
            {
                Freeze();
            }
        }

        public void Freeze()
        {
            // Only the first of nested calls takes the snapshot.
            if (++FreezeCount > 1)
            {
                return;
            }
            pictureBox = new PictureBox();
            pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            Graphics _g = control.CreateGraphics();
            Rectangle _r = control.ClientRectangle;
            pictureBox.Image = new Bitmap(_r.Width, _r.Height, _g);
            _g.Dispose();
            using (Graphics g = Graphics.FromImage(pictureBox.Image))
                g.CopyFromScreen(control.PointToScreen(new Point(_r.Left, _r.Top)), new Point(0, 0), new Size(_r.Width, _r.Height));
            control.Controls.Add(pictureBox);
            // Keeps the snapshot above the control's other children.
            pictureBox.BringToFront();
        }

        public void Unfreeze(bool force)
        {
            // Extra Unfreeze calls are ignored, so the count never goes below zero.
            if (FreezeCount == 0)
            {
                return;
            }
            FreezeCount--;
            // Force drops all nesting; for example, after three Freeze calls, Unfreeze(false)
            // leaves 2 and stays frozen, while Unfreeze(true) goes to 0 and releases.
            if (force)
            {
                FreezeCount = 0;
            }
            if (FreezeCount > 0)
            {
                return;
            }
            pictureBox.Controls.Remove(pictureBox);
            pictureBox.Dispose();
            pictureBox = null;
        }

        public bool IsFrozen
        {
            get
            {
                return FreezeCount > 0;
            }
        }

        /// <summary>
        /// Explicit implementation, so it can be reached only through IDisposable, for example at
        /// the end of a using block.
        /// </summary>
        void IDisposable.Dispose()
        {
            Unfreeze(true);
        }
    }
}
