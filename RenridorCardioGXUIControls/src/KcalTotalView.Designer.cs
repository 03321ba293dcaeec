namespace Renridor.CardioGX.UI.Controls
{
    partial class KcalTotalView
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KcalTotalView));
            this.picKcalImage = new System.Windows.Forms.PictureBox();
            this.lblKcalValue = new System.Windows.Forms.Label();
            this.lblKcalUnit = new System.Windows.Forms.Label();
            this.lblCalorieBonusText = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picKcalImage)).BeginInit();
            this.SuspendLayout();
            // 
            // picKcalImage
            // 
            resources.ApplyResources(this.picKcalImage, "picKcalImage");
            this.picKcalImage.BackColor = System.Drawing.Color.Transparent;
            this.picKcalImage.Name = "picKcalImage";
            this.picKcalImage.TabStop = false;
            // 
            // lblKcalValue
            // 
            resources.ApplyResources(this.lblKcalValue, "lblKcalValue");
            this.lblKcalValue.BackColor = System.Drawing.Color.Transparent;
            this.lblKcalValue.Name = "lblKcalValue";
            // 
            // lblKcalUnit
            // 
            resources.ApplyResources(this.lblKcalUnit, "lblKcalUnit");
            this.lblKcalUnit.BackColor = System.Drawing.Color.Transparent;
            this.lblKcalUnit.Name = "lblKcalUnit";
            // 
            // lblCalorieBonusText
            // 
            resources.ApplyResources(this.lblCalorieBonusText, "lblCalorieBonusText");
            this.lblCalorieBonusText.BackColor = System.Drawing.Color.Transparent;
            this.lblCalorieBonusText.Name = "lblCalorieBonusText";
            // 
            // KcalTotalView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = Renridor.CardioGX.UI.Controls.Properties.Resources.GroupCaloryBackground;
            this.Controls.Add(this.lblKcalUnit);
            this.Controls.Add(this.lblKcalValue);
            this.Controls.Add(this.lblCalorieBonusText);
            this.Controls.Add(this.picKcalImage);
            this.DoubleBuffered = true;
            this.Name = "KcalTotalView";
            ((System.ComponentModel.ISupportInitialize)(this.picKcalImage)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PictureBox picKcalImage;
        private System.Windows.Forms.Label lblKcalValue;
        private System.Windows.Forms.Label lblKcalUnit;
        private System.Windows.Forms.Label lblCalorieBonusText;
    }
}
