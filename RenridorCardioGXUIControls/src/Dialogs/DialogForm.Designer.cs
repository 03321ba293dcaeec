namespace Renridor.CardioGX.UI.Controls.Dialogs
{
    partial class DialogForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogForm));
            this.btnNo = new Renridor.CardioGX.UI.Controls.CommonControls.GradientButton();
            this.btnYes = new Renridor.CardioGX.UI.Controls.CommonControls.GradientButton();
            this.lblDialogText = new System.Windows.Forms.Label();
            this.picDialogImage = new System.Windows.Forms.PictureBox();
            this.btnOk = new Renridor.CardioGX.UI.Controls.CommonControls.GradientButton();
            ((System.ComponentModel.ISupportInitialize)(this.picDialogImage)).BeginInit();
            this.SuspendLayout();
            // 
            // btnNo
            // 
            resources.ApplyResources(this.btnNo, "btnNo");
            this.btnNo.BackColor = System.Drawing.Color.Transparent;
            this.btnNo.Colors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnNo.Colors")));
            this.btnNo.DisabledColors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnNo.DisabledColors")));
            this.btnNo.ForeColor = System.Drawing.Color.Black;
            this.btnNo.Name = "btnNo";
            this.btnNo.Positions = new float[] {
        0F,
        1F};
            this.btnNo.SelectColors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnNo.SelectColors")));
            this.btnNo.SelectForeColor = System.Drawing.Color.Empty;
            // 
            // btnYes
            // 
            resources.ApplyResources(this.btnYes, "btnYes");
            this.btnYes.BackColor = System.Drawing.Color.Transparent;
            this.btnYes.Colors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnYes.Colors")));
            this.btnYes.DisabledColors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnYes.DisabledColors")));
            this.btnYes.ForeColor = System.Drawing.Color.Black;
            this.btnYes.Name = "btnYes";
            this.btnYes.Positions = new float[] {
        0F,
        1F};
            this.btnYes.SelectColors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnYes.SelectColors")));
            this.btnYes.SelectForeColor = System.Drawing.Color.Empty;
            // 
            // lblDialogText
            // 
            resources.ApplyResources(this.lblDialogText, "lblDialogText");
            this.lblDialogText.BackColor = System.Drawing.Color.Transparent;
            this.lblDialogText.ForeColor = System.Drawing.Color.White;
            this.lblDialogText.Name = "lblDialogText";
            // 
            // picDialogImage
            // 
            this.picDialogImage.BackColor = System.Drawing.Color.Transparent;
            this.picDialogImage.Image = Renridor.CardioGX.UI.Controls.Properties.Resources.Question_mark_icon;
            resources.ApplyResources(this.picDialogImage, "picDialogImage");
            this.picDialogImage.Name = "picDialogImage";
            this.picDialogImage.TabStop = false;
            // 
            // btnOk
            // 
            this.btnOk.BackColor = System.Drawing.Color.Transparent;
            this.btnOk.Colors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnOk.Colors")));
            this.btnOk.DisabledColors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnOk.DisabledColors")));
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.ForeColor = System.Drawing.Color.Black;
            this.btnOk.Name = "btnOk";
            this.btnOk.Positions = new float[] {
        0F,
        1F};
            this.btnOk.SelectColors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnOk.SelectColors")));
            this.btnOk.SelectForeColor = System.Drawing.Color.Empty;
            // 
            // DialogForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.picDialogImage);
            this.Controls.Add(this.lblDialogText);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.btnNo);
            this.DoubleBuffered = true;
            this.Name = "DialogForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.picDialogImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Renridor.CardioGX.UI.Controls.CommonControls.GradientButton btnNo;
        private Renridor.CardioGX.UI.Controls.CommonControls.GradientButton btnYes;
        private System.Windows.Forms.Label lblDialogText;
        private System.Windows.Forms.PictureBox picDialogImage;
        private Renridor.CardioGX.UI.Controls.CommonControls.GradientButton btnOk;
    }
}
