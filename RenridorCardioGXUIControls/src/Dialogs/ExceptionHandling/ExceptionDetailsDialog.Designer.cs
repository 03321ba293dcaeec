namespace Renridor.CardioGX.UI.Controls.Dialogs.ExceptionHandling
{
    partial class ExceptionDetailsDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExceptionDetailsDialog));
            this.labelExceptionMessage = new System.Windows.Forms.Label();
            this.buttonViewExceptionDetails = new System.Windows.Forms.Button();
            this.textBoxExceptionDetails = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.labelViewExceptionDetails = new System.Windows.Forms.Label();
            this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.linkLabelCopyToClipboard = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // labelExceptionMessage
            // 
            resources.ApplyResources(this.labelExceptionMessage, "labelExceptionMessage");
            this.labelExceptionMessage.AutoEllipsis = true;
            this.labelExceptionMessage.Name = "labelExceptionMessage";
            // 
            // buttonViewExceptionDetails
            // 
            resources.ApplyResources(this.buttonViewExceptionDetails, "buttonViewExceptionDetails");
            this.buttonViewExceptionDetails.Name = "buttonViewExceptionDetails";
            this.buttonViewExceptionDetails.UseVisualStyleBackColor = true;
            this.buttonViewExceptionDetails.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBoxExceptionDetails
            // 
            resources.ApplyResources(this.textBoxExceptionDetails, "textBoxExceptionDetails");
            this.textBoxExceptionDetails.Name = "textBoxExceptionDetails";
            this.textBoxExceptionDetails.ReadOnly = true;
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // labelViewExceptionDetails
            // 
            resources.ApplyResources(this.labelViewExceptionDetails, "labelViewExceptionDetails");
            this.labelViewExceptionDetails.Name = "labelViewExceptionDetails";
            // 
            // pictureBoxIcon
            // 
            resources.ApplyResources(this.pictureBoxIcon, "pictureBoxIcon");
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.TabStop = false;
            // 
            // linkLabelCopyToClipboard
            // 
            resources.ApplyResources(this.linkLabelCopyToClipboard, "linkLabelCopyToClipboard");
            this.linkLabelCopyToClipboard.Name = "linkLabelCopyToClipboard";
            this.linkLabelCopyToClipboard.TabStop = true;
            this.linkLabelCopyToClipboard.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // ExceptionDetailsDialog
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonOk;
            this.Controls.Add(this.linkLabelCopyToClipboard);
            this.Controls.Add(this.pictureBoxIcon);
            this.Controls.Add(this.labelViewExceptionDetails);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.textBoxExceptionDetails);
            this.Controls.Add(this.buttonViewExceptionDetails);
            this.Controls.Add(this.labelExceptionMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExceptionDetailsDialog";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelExceptionMessage;
        private System.Windows.Forms.Button buttonViewExceptionDetails;
        private System.Windows.Forms.TextBox textBoxExceptionDetails;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Label labelViewExceptionDetails;
        private System.Windows.Forms.PictureBox pictureBoxIcon;
        private System.Windows.Forms.LinkLabel linkLabelCopyToClipboard;

    }
}
