/*
 * Defines a themed dialog that shows Yes/No or OK buttons with an icon, plus the enums that choose
 * its layout and image. The constructor wires the button clicks and applies the basic gradient
 * style and bold font. The buttons argument then decides which buttons are visible and which icon
 * starts out; the parameterless constructor uses YesNo. Each button sets DialogResult and closes
 * the form. SetButtonsText resizes and re-centres the Yes/No pair after relabelling, and
 * SetDialogImage swaps the icon later.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Renridor.CardioGX.UI.Controls.DeviceStartup;

namespace Renridor.CardioGX.UI.Controls.Dialogs
{
    public enum DialogFormButtons : byte
    {
        [AssocLocalizedDescription("Ok")]
        Ok,
        [AssocLocalizedDescription("YesNo")]
        YesNo,
        [AssocLocalizedDescription("None")]
        None,
        /// <summary>
        /// OK has the same underlying value as Ok, so either name compares equal and lands in the
        /// Ok case of the constructor's switch.
        /// </summary>
        OK = Ok
    }  
    
    public enum DialogImages : byte
    {
        Notification,
        Question
    }

    public partial class DialogForm: ChildDialogForm
    {
        /// <summary>
        /// Half the gap between Yes and No; the buttons end up 2 × 5 = 10 pixels apart.
        /// </summary>
        private const int btnMidgap = 5;
        /// <summary>
        /// Minimum width for Yes and No, used when both measured labels are narrower.
        /// </summary>
        private const int btnDefaultWidth = 75;
        /// <summary>
        /// Extra width added to each measured label before it is compared with the minimum.
        /// </summary>
        private const int btnPadding = 4;

        public DialogForm()
            : this(DialogFormButtons.YesNo)
        {
        }

        public DialogForm(DialogFormButtons buttons)
            : base()
        {
            InitializeComponent();
            
            btnYes.Click += new EventHandler(btnYes_Click);
            btnNo.Click += new EventHandler(btnNo_Click);
            btnOk.Click += new EventHandler(btnOk_Click);
            
            lblDialogText.Font = FontManager.Instance.GetFont(Fonts.BoldMedium);

            btnYes.ApplyStyle(CommonControls.GradientButtonStylesHelper.Instance.GetStyle(
                CommonControls.GradientButtonStyles.Basic));            
            btnNo.ApplyStyle(CommonControls.GradientButtonStylesHelper.Instance.GetStyle(
                CommonControls.GradientButtonStyles.Basic));
            btnOk.ApplyStyle(CommonControls.GradientButtonStylesHelper.Instance.GetStyle(
                CommonControls.GradientButtonStyles.Basic));
            // A value outside these three cases leaves the designer's visibility and image
            // settings in place.
            switch (buttons)
            {
                case DialogFormButtons.Ok:
                    btnOk.Visible = true;
                    btnYes.Visible = btnNo.Visible = false;
                    picDialogImage.Image = Properties.Resources.Notification_icon;
                    break;
                case DialogFormButtons.YesNo:
                    btnOk.Visible = false;
                    btnYes.Visible = btnNo.Visible = true;
                    picDialogImage.Image = Properties.Resources.Question_mark_icon;
                    break;
                case DialogFormButtons.None:
                    btnOk.Visible = btnYes.Visible = btnNo.Visible = false;
                    picDialogImage.Image = Properties.Resources.Notification_icon;
                    break;
            }

        }

        #region Properties

        public override string DialogText
        {
            get { return base.DialogText; }
            // The setter writes the inherited field and mirrors it into the label rather than
            // calling the base setter.
            set
            {
                dialogText = value;
                lblDialogText.Text = dialogText;
            }
        }

        public bool ShowDialogImage
        {
            get
            {
                return picDialogImage.Visible;
            }
            set
            {
                picDialogImage.Visible = value;
            }
            
        }

        #endregion

        #region Private Methods

        private void btnNo_Click(object sender, EventArgs e)
        {
            // DialogResult is set before Close so the caller of ShowDialog receives No.
            DialogResult = System.Windows.Forms.DialogResult.No;
            this.Close();
        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }
        #endregion

        public void SetButtonsText(string buttonYesText, string buttonNoText)
        {
            btnYes.Text = buttonYesText;
            btnNo.Text = buttonNoText;
            // Measurement uses the form's font, not the buttons' fonts, and is bounded by the
            // current button size.
            Size btnYesSize = TextRenderer.MeasureText(buttonYesText, this.Font, btnYes.Size, TextFormatFlags.LeftAndRightPadding);
            Size btnNoSize = TextRenderer.MeasureText(buttonNoText, this.Font, btnNo.Size, TextFormatFlags.LeftAndRightPadding);
            // Labels measuring 60 and 90 give max(75, 64, 94) = 94, and both buttons get that
            // width so the pair stays symmetric.
            int length = Math.Max(btnDefaultWidth, Math.Max(btnYesSize.Width+btnPadding, btnNoSize.Width+btnPadding));
            btnYes.Width = btnNo.Width = length; 
            // This is the midpoint used to place the pair; with a client width of 400 it is
            // 200, so Yes runs from 195 back toward the left and No starts at 205.
            int current_pos_x = this.ClientSize.Width / 2; 
            // With width 94 and midpoint 200, the left edge of Yes is 200 − 5 − 94 = 101. The Y
            // positions stay as the designer placed them.
            btnYes.Location = new Point(current_pos_x - btnMidgap - btnYes.Width, btnYes.Location.Y);
            btnNo.Location = new Point(current_pos_x + btnMidgap, btnNo.Location.Y);
        }

        public void SetDialogImage(DialogImages image)
        {
            switch (image)
            {
                case DialogImages.Question:
                    picDialogImage.Image = Properties.Resources.Question_mark_icon;
                    break;
                case DialogImages.Notification:
                    picDialogImage.Image = Properties.Resources.Notification_icon;
                    break;
            }
        }
    }
}
