using Renridor.CardioGX.UI.Controls.CommonControls;

namespace Renridor.CardioGX.UI.Controls
{
    partial class PageConnectToServer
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageConnectToServer));
            this.lblHeader = new System.Windows.Forms.Label();
            this.pageToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnClose = new Renridor.CardioGX.UI.Controls.CommonControls.GrayButtonWithImage();
            this.gradientPanel = new GradientPanel();
            this.t2gbxConnectToServer = new Renridor.CardioGX.UI.Controls.CommonControls.T2blackGroupBox();
            this.textAddress = new System.Windows.Forms.Label();
            this.labelConnectionOpened = new LabelWithIcon(this.components);
            this.labelServerFound = new LabelWithIcon(this.components);
            this.labelLog = new System.Windows.Forms.Label();
            this.labelAddress = new System.Windows.Forms.Label();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.gradientPanel.SuspendLayout();
            this.t2gbxConnectToServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            resources.ApplyResources(this.lblHeader, "lblHeader");
            this.lblHeader.ForeColor = System.Drawing.Color.FromArgb(130, 130, 130);
            this.lblHeader.Name = "lblHeader";
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.BackgroundImage = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_normal_2;
            this.btnClose.ButtonImage = Renridor.CardioGX.UI.Controls.Properties.Resources.button_pic_power;
            this.btnClose.ButtonImageDisabled = Renridor.CardioGX.UI.Controls.Properties.Resources.button_pic_power_disabled;
            this.btnClose.FocusRectangleEnabled = false;
            this.btnClose.ImageDisabledCenter = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_disabled_2;
            this.btnClose.ImageDisabledLeft = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_disabled_1;
            this.btnClose.ImageDisabledRight = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_disabled_3;
            this.btnClose.ImageMouseOverCenter = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_focused_2;
            this.btnClose.ImageMouseOverLeft = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_focused_1;
            this.btnClose.ImageMouseOverRight = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_focused_3;
            this.btnClose.ImageNormalCenter = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_normal_2;
            this.btnClose.ImageNormalLeft = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_normal_1;
            this.btnClose.ImageNormalRight = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_normal_3;
            this.btnClose.ImagePressedCenter = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_press_2;
            this.btnClose.ImagePressedLeft = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_press_1;
            this.btnClose.ImagePressedRight = Renridor.CardioGX.UI.Controls.Properties.Resources.black_m_button_press_3;
            this.btnClose.Name = "btnClose";
            this.pageToolTip.SetToolTip(this.btnClose, resources.GetString("btnClose.ToolTip"));
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // gradientPanel
            // 
            this.gradientPanel.BorderColor = System.Drawing.Color.Empty;
            this.gradientPanel.ColorBottom = System.Drawing.Color.FromArgb(98, 98, 98);
            this.gradientPanel.ColorMiddleLower = System.Drawing.Color.Black;
            this.gradientPanel.ColorMiddleUpper = System.Drawing.Color.FromArgb(61, 61, 61);
            this.gradientPanel.ColorTop = System.Drawing.Color.FromArgb(95, 95, 95);
            this.gradientPanel.Controls.Add(this.btnClose);
            this.gradientPanel.Controls.Add(this.t2gbxConnectToServer);
            this.gradientPanel.Controls.Add(this.picLogo);
            this.gradientPanel.DrawBorder = false;
            this.gradientPanel.DrawCorners = true;
            resources.ApplyResources(this.gradientPanel, "gradientPanel");
            this.gradientPanel.Name = "gradientPanel";
            this.gradientPanel.RoundedCornerRadius = 5;
            // 
            // t2gbxConnectToServer
            // 
            resources.ApplyResources(this.t2gbxConnectToServer, "t2gbxConnectToServer");
            this.t2gbxConnectToServer.BackColor = System.Drawing.Color.Transparent;
            this.t2gbxConnectToServer.BorderColor = System.Drawing.Color.FromArgb(130, 130, 130);
            this.t2gbxConnectToServer.Controls.Add(this.textAddress);
            this.t2gbxConnectToServer.Controls.Add(this.labelConnectionOpened);
            this.t2gbxConnectToServer.Controls.Add(this.labelServerFound);
            this.t2gbxConnectToServer.Controls.Add(this.labelLog);
            this.t2gbxConnectToServer.Controls.Add(this.labelAddress);
            this.t2gbxConnectToServer.ForeColor = System.Drawing.Color.FromArgb(130, 130, 130);
            this.t2gbxConnectToServer.HeaderFont = null;
            this.t2gbxConnectToServer.HeaderTextColor = System.Drawing.Color.FromArgb(130, 130, 130);
            this.t2gbxConnectToServer.Name = "t2gbxConnectToServer";
            this.t2gbxConnectToServer.TabStop = false;
            // 
            // textAddress
            // 
            resources.ApplyResources(this.textAddress, "textAddress");
            this.textAddress.Name = "textAddress";
            // 
            // labelConnectionOpened
            // 
            resources.ApplyResources(this.labelConnectionOpened, "labelConnectionOpened");
            this.labelConnectionOpened.Icon = Renridor.CardioGX.UI.Controls.Properties.Resources.accept_green_ok_yes_icon;
            this.labelConnectionOpened.IconSize = new System.Drawing.Size(24, 24);
            this.labelConnectionOpened.Name = "labelConnectionOpened";
            // 
            // labelServerFound
            // 
            resources.ApplyResources(this.labelServerFound, "labelServerFound");
            this.labelServerFound.Icon = Renridor.CardioGX.UI.Controls.Properties.Resources.accept_green_ok_yes_icon;
            this.labelServerFound.IconSize = new System.Drawing.Size(24, 24);
            this.labelServerFound.Name = "labelServerFound";
            // 
            // labelLog
            // 
            resources.ApplyResources(this.labelLog, "labelLog");
            this.labelLog.Name = "labelLog";
            // 
            // labelAddress
            // 
            resources.ApplyResources(this.labelAddress, "labelAddress");
            this.labelAddress.Name = "labelAddress";
            // 
            // picLogo
            // 
            resources.ApplyResources(this.picLogo, "picLogo");
            this.picLogo.BackColor = System.Drawing.Color.Transparent;
            this.picLogo.BackgroundImage = Renridor.CardioGX.UI.Controls.Properties.Resources.renridor_logo_GX;
            this.picLogo.Name = "picLogo";
            this.picLogo.TabStop = false;
            // 
            // PageConnectToServer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.gradientPanel);
            this.Name = "PageConnectToServer";
            resources.ApplyResources(this, "$this");
            this.gradientPanel.ResumeLayout(false);
            this.t2gbxConnectToServer.ResumeLayout(false);
            this.t2gbxConnectToServer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private GradientPanel gradientPanel;
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.Label lblHeader;
        private Renridor.CardioGX.UI.Controls.CommonControls.T2blackGroupBox t2gbxConnectToServer;
        private Renridor.CardioGX.UI.Controls.CommonControls.GrayButtonWithImage btnClose;
        private System.Windows.Forms.ToolTip pageToolTip;
        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.Label labelLog;
        private LabelWithIcon labelServerFound;
        private LabelWithIcon labelConnectionOpened;
        private System.Windows.Forms.Label textAddress;
    }
}
