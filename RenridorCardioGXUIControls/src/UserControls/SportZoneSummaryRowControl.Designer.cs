namespace Renridor.CardioGX.UI.Controls.UserControls
{
    partial class SportZoneSummaryRowControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSportZoneName = new Renridor.CardioGX.UI.Controls.UserControls.TransparentLabel();
            this.lblSportZoneLimits = new Renridor.CardioGX.UI.Controls.UserControls.TransparentLabel();
            this.lblTimeInZonePercent = new Renridor.CardioGX.UI.Controls.UserControls.TimeInSportzoneLabel();
            this.lbltimeInZoneAbs = new Renridor.CardioGX.UI.Controls.UserControls.TransparentLabel();
                        
            this.SuspendLayout();
            this.lblSportZoneName.BackColor = System.Drawing.Color.Transparent;
            this.lblSportZoneName.ForeColor = System.Drawing.Color.White;
            this.lblSportZoneName.Location = new System.Drawing.Point(0, 1);
            this.lblSportZoneName.Name = "lblSportZoneName";
            this.lblSportZoneName.Size = new System.Drawing.Size(100, 21);
            this.lblSportZoneName.TabIndex = 0;
            this.lblSportZoneName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            
            this.lblSportZoneLimits.BackColor = System.Drawing.Color.Transparent;
            this.lblSportZoneLimits.ForeColor = System.Drawing.Color.White;
            this.lblSportZoneLimits.Location = new System.Drawing.Point(101, 1);
            this.lblSportZoneLimits.Name = "lblSportZoneLimits";
            this.lblSportZoneLimits.Size = new System.Drawing.Size(100, 21);
            this.lblSportZoneLimits.TabIndex = 1;
            this.lblSportZoneLimits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            
            this.lblTimeInZonePercent.BackColor = System.Drawing.Color.Transparent;
            this.lblTimeInZonePercent.ForeColor = System.Drawing.Color.White;
            this.lblTimeInZonePercent.Location = new System.Drawing.Point(202, 0);
            this.lblTimeInZonePercent.Name = "lblTimeInZonePercent";
            this.lblTimeInZonePercent.Percent = 0;
            this.lblTimeInZonePercent.Size = new System.Drawing.Size(115, 23);
            this.lblTimeInZonePercent.SportzoneColor = System.Drawing.Color.White;
            this.lblTimeInZonePercent.TabIndex = 2;
            this.lblTimeInZonePercent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.lbltimeInZoneAbs.BackColor = System.Drawing.Color.Transparent;
            this.lbltimeInZoneAbs.ForeColor = System.Drawing.Color.White;
            this.lbltimeInZoneAbs.Location = new System.Drawing.Point(321, 1);
            this.lbltimeInZoneAbs.Name = "lbltimeInZoneAbs";
            this.lbltimeInZoneAbs.Size = new System.Drawing.Size(65, 21);
            this.lbltimeInZoneAbs.TabIndex = 3;
            this.lbltimeInZoneAbs.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            
            
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Red;
            this.Controls.Add(this.lbltimeInZoneAbs);
            this.Controls.Add(this.lblTimeInZonePercent);            
            this.Controls.Add(this.lblSportZoneLimits);
            this.Controls.Add(this.lblSportZoneName);
            this.Name = "SportZoneSummaryRowControl";
            this.Size = new System.Drawing.Size(386, 23);
            this.ResumeLayout(false);
        }

        #endregion

        TransparentLabel lblSportZoneName;
        TransparentLabel lblSportZoneLimits;
        TimeInSportzoneLabel lblTimeInZonePercent;
        TransparentLabel lbltimeInZoneAbs;
    }
}
