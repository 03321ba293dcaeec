/*
 * Shows a window with a header, a comment and a running progress bar. The parameterless
 * constructor sets the fonts and default upload texts and starts the bar. The two-string
 * constructor runs it first and then replaces both texts. Closing the form stops the bar.
 */
using System.Drawing;
using System.Windows.Forms;
using Renridor.CardioGX.UI.Controls.CommonControls;

namespace Renridor.CardioGX.UI.Controls.Dialogs
{
    public partial class ProgressingForm : ChildDialogForm
    {
        public ProgressingForm()
            : base()
        {
            InitializeComponent();
            lblHeader.Font = FontManager.Instance.GetFont(Fonts.BoldMedium);
            lblHeader.Text = "Uploading session data...";
            lblComment.Font = FontManager.Instance.GetFont(Fonts.SmallGray);
            lblComment.Text = "This may take awhile.\r\nDo not unplug the cable.";
            this.FormClosing += new FormClosingEventHandler(ProgressingForm_FormClosing);
            // The bar is already running before the form is shown, and the FormClosing handler is
            // the only place that stops it.
            progressBar.Start();
        }

        public ProgressingForm(string header, string comment) : this()
        {
            lblHeader.Text = header;
            lblComment.Text = comment;
        }

        private void ProgressingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            progressBar.Stop();
        }
    }
}
