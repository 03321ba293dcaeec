/*
 * Shows a modal dialog with an icon, a caption, a message and an optional collapsible details pane
 * whose text can be copied to the clipboard. The static Show overloads build the dialog, centre it
 * on the parent or the screen, and return its dialog result. The constructor starts it collapsed.
 * Collapsing and expanding remove or re-add the details text box and copy link and resize the form
 * by the same amount, so the two calls must alternate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renridor.CardioGX.UI.Controls.Dialogs.ExceptionHandling
{
    public partial class ExceptionDetailsDialog : Form
    {
        public static DialogResult Show(IWin32Window parent, string text, string caption, string details, MessageBoxIcon messageBoxIcon)
        {
            using (ExceptionDetailsDialog dialog = new ExceptionDetailsDialog(text, caption, details, messageBoxIcon))
            {
                dialog.StartPosition = parent == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
                return dialog.ShowDialog(parent);
            }
        }

        public static DialogResult Show(string text, string caption, string details, MessageBoxIcon messageBoxIcon)
        {
            return ExceptionDetailsDialog.Show(null, text, caption, details, messageBoxIcon);
        }

        protected ExceptionDetailsDialog(string text, string caption, string details, MessageBoxIcon messageBoxIcon)
        {
            InitializeComponent();

            // Collapses before the texts are set, so the form opens at its short height.
            CollapseDetails();

            Icon icon = GetSystemIcon(messageBoxIcon);
            pictureBoxIcon.Image = icon == null ? null : icon.ToBitmap();
            Text = caption;
            labelExceptionMessage.Text = text;
            textBoxExceptionDetails.Text = details;
            // With null or empty details, the expand button and its label are hidden, so the empty
            // pane can never be opened.
            buttonViewExceptionDetails.Visible = labelViewExceptionDetails.Visible = !string.IsNullOrEmpty(details);
        }

        private Icon GetSystemIcon(MessageBoxIcon icon)
        {
            // MessageBoxIcon.Error, Information and Warning share values with Hand, Asterisk and
            // Exclamation, so they match these cases; None and anything else give null and an
            // empty picture box.
            switch(icon)
            {
                case MessageBoxIcon.Asterisk:
                    return SystemIcons.Asterisk;
                case MessageBoxIcon.Hand:
                    return SystemIcons.Error;
                case MessageBoxIcon.Exclamation:
                    return SystemIcons.Exclamation;
                case MessageBoxIcon.Question:
                    return SystemIcons.Question;
                default:
                    return null;
            }
        }

        private void CollapseDetails()
        {
            buttonViewExceptionDetails.Text = "˅";
            Controls.Remove(textBoxExceptionDetails);
            Controls.Remove(linkLabelCopyToClipboard);
            // Shrinks by the span from the top of the text box to the bottom of the link: a text
            // box at Y 100 and a 15-high link at Y 250 take 165 off the height.
            Size = new Size(Size.Width, Size.Height - (linkLabelCopyToClipboard.Location.Y - textBoxExceptionDetails.Location.Y + linkLabelCopyToClipboard.Size.Height));
            this.PerformAutoScale();
        }

        private void ExpandDetails()
        {
            buttonViewExceptionDetails.Text = "˄";
            Size = new Size(Size.Width, Size.Height + (linkLabelCopyToClipboard.Location.Y - textBoxExceptionDetails.Location.Y + linkLabelCopyToClipboard.Size.Height));
            Controls.Add(textBoxExceptionDetails);
            Controls.Add(linkLabelCopyToClipboard);
            this.PerformAutoScale();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Whether the text box is in Controls is the only record of the expanded state.
            if (Controls.Contains(textBoxExceptionDetails))
            {
                CollapseDetails();
                return;
            }
            ExpandDetails();
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SendTextToClipboard(textBoxExceptionDetails.Text);
        }

        private void SendTextToClipboard(object text)
        {
            if (InvokeRequired)
            {
                // Posts the call to the UI thread without waiting; the object parameter lets this
                // method serve as the SendOrPostCallback.
                this.BeginInvoke(new System.Threading.SendOrPostCallback(SendTextToClipboard), new object[] { text });
                return;
            }

            // The SetDataObject call below passes false, so the data is not kept after the
            // application exits, and retries up to 100 times, 100 ms apart, if the clipboard is
            // busy.
            DataObject dataobject = new DataObject(System.Windows.Forms.DataFormats.Text, text);

            // Important to use SetDataObject instead of Clipboard.SetText because
            // SetDataObject works for COM threads and Clipboard.SetText doesn't.
            System.Windows.Forms.Clipboard.SetDataObject(dataobject, false, 100, 100);
        }
    }
}
