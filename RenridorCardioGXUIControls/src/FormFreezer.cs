/*
 * Covers a form's client area with a picture box holding a screenshot of that area, so changes
 * made underneath stay hidden until Unfreeze. Freeze and Unfreeze calls nest through a counter:
 * only the first Freeze captures the screen, and only the Unfreeze that brings the count to zero
 * removes the cover. Disposing forces the count to zero.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Renridor.CardioGX.UI.Controls
{

    public class FormFreezer : IDisposable
    {
        private Form form;
        private PictureBox pictureBox;

        public FormFreezer(Form form, bool freezeIt)
        {
            this.form = form;

            if (freezeIt)
            {
                Freeze();
            }
        }

        public void Freeze()
        {
            // Nested calls only increase the count; the existing cover stays in place.
            if (++FreezeCount > 1)
                return;

            pictureBox = new PictureBox();
            pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;

            Graphics formGraphics = form.CreateGraphics();
            Rectangle formRect = form.ClientRectangle;
            pictureBox.Image = new Bitmap(formRect.Width, formRect.Height, formGraphics);
            formGraphics.Dispose();
            Graphics memGraphics = Graphics.FromImage(pictureBox.Image);
            // Copies whatever is on screen at the client area's screen position, including any
            // window overlapping it.
            memGraphics.CopyFromScreen(form.PointToScreen(new Point(formRect.Left, formRect.Top)),
                                       new Point(0, 0),
                                       new Size(formRect.Width, formRect.Height));
            memGraphics.Dispose();
            form.Controls.Add(pictureBox);
            // Bringing the picture box to the front puts it above all other controls on the form.
            pictureBox.BringToFront();
        }

        public void Unfreeze(bool force)
        {
            // When not frozen, further calls do nothing, so the count never goes below zero.
            if (FreezeCount == 0)
                return;

            FreezeCount--;

            // A forced call drops every nested level at once.
            if (force) FreezeCount = 0;

            if (FreezeCount > 0)
                return;

            pictureBox.Controls.Remove(pictureBox);
            pictureBox.Dispose();
            pictureBox = null;
        }

        public bool IsFrozen
        {
            get { return FreezeCount > 0; }
        }

        #region IDisposable Members

        /// <summary>
        /// Reachable only through an IDisposable reference, such as a using block, and always
        /// forces a full unfreeze.
        /// </summary>
        void IDisposable.Dispose()
        {
            Unfreeze(true);
        }

        #endregion IDisposable Members

        private int FreezeCount = 0;

    }
}
