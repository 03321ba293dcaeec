namespace Renridor.CardioGX.UI.SessionTool.SelectSession
{
    partial class PageSelectSession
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageSelectSession));
            this.pageToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.flashPlayer = new AxShockwaveFlashObjects.AxShockwaveFlash();
            this.baseStationConnectionView1 = new Renridor.CardioGX.UI.Controls.BaseStationConnectionView();
            this.connectToServerPanel1 = new Renridor.CardioGX.UI.Controls.ConnectToServerPanel();
            this.selectSessionControl = new Renridor.CardioGX.UI.Controls.SelectSessionControl();
            this.btnBack = new Renridor.CardioGX.UI.Controls.CommonControls.SkinnedButton(this.components);
            this.btnNext = new Renridor.CardioGX.UI.Controls.CommonControls.GradientButton();
            this.btnClose = new Renridor.CardioGX.UI.Controls.CommonControls.PictureButton();
            ((System.ComponentModel.ISupportInitialize)(this.flashPlayer)).BeginInit();
            this.SuspendLayout();
            // 
            // flashPlayer
            // 
            resources.ApplyResources(this.flashPlayer, "flashPlayer");
            this.flashPlayer.Name = "flashPlayer";
            this.flashPlayer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("flashPlayer.OcxState")));
            // 
            // baseStationConnectionView1
            // 
            resources.ApplyResources(this.baseStationConnectionView1, "baseStationConnectionView1");
            this.baseStationConnectionView1.Name = "baseStationConnectionView1";
            // 
            // connectToServerPanel1
            // 
            resources.ApplyResources(this.connectToServerPanel1, "connectToServerPanel1");
            this.connectToServerPanel1.ConnectionState = Renridor.CardioGX.UI.Controls.ConnectionStageState.Inactive;
            this.connectToServerPanel1.Name = "connectToServerPanel1";
            // 
            // selectSessionControl
            // 
            resources.ApplyResources(this.selectSessionControl, "selectSessionControl");
            this.selectSessionControl.BackColor = System.Drawing.Color.Transparent;
            this.selectSessionControl.Name = "selectSessionControl";
            this.selectSessionControl.SelectedIndex = -1;
            this.selectSessionControl.SessionInfo = ((System.Collections.Generic.List<string>)(resources.GetObject("selectSessionControl.SessionInfo")));
            this.selectSessionControl.SelectedIndexChanged += new System.EventHandler<Renridor.CardioGX.UI.Controls.SelectSessionEventArgs>(this.selectSessionControl_SelectedIndexChanged);
            // 
            // btnBack
            // 
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.BackColor = System.Drawing.Color.Transparent;
            this.btnBack.ForeColor = System.Drawing.Color.FromArgb(130, 130, 130);
            this.btnBack.Name = "btnBack";
            this.pageToolTip.SetToolTip(this.btnBack, resources.GetString("btnBack.ToolTip"));
            this.btnBack.UseDefaultForeColor = false;
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.BackColor = System.Drawing.Color.Transparent;
            this.btnNext.Colors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnNext.Colors")));
            this.btnNext.DisabledColors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnNext.DisabledColors")));
            this.btnNext.Name = "btnNext";
            this.btnNext.Positions = new float[] { 0f, 1f };
            this.btnNext.SelectColors = ((System.Collections.Generic.List<System.Drawing.Color>)(resources.GetObject("btnNext.SelectColors")));
            this.btnNext.SelectForeColor = System.Drawing.Color.Empty;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.FocusRectangleEnabled = true;
            this.btnClose.Image = null;
            this.btnClose.ImageDisabled = null;
            this.btnClose.ImageMouseOver = Renridor.CardioGX.UI.Controls.Properties.Resources.power_btn_mouse_over;
            this.btnClose.ImageNormal = Renridor.CardioGX.UI.Controls.Properties.Resources.power_btn_normal;
            this.btnClose.ImagePressed = Renridor.CardioGX.UI.Controls.Properties.Resources.power_btn_mouse_down;
            this.btnClose.Name = "btnClose";
            this.btnClose.OffsetPressedContent = true;
            this.btnClose.Shape = Renridor.CardioGX.UI.Controls.CommonControls.ButtonShape.Rectangle;
            this.btnClose.StretchImage = false;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // PageSelectSession
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.baseStationConnectionView1);
            this.Controls.Add(this.connectToServerPanel1);
            this.Controls.Add(this.selectSessionControl);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.flashPlayer);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnBack);
            this.Name = "PageSelectSession";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.flashPlayer)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private Renridor.CardioGX.UI.Controls.CommonControls.SkinnedButton btnBack;
        private Renridor.CardioGX.UI.Controls.CommonControls.GradientButton btnNext;
        private System.Windows.Forms.ToolTip pageToolTip;
        private AxShockwaveFlashObjects.AxShockwaveFlash flashPlayer;
        private Renridor.CardioGX.UI.Controls.CommonControls.PictureButton btnClose;
        private Renridor.CardioGX.UI.Controls.ConnectToServerPanel connectToServerPanel1;
        private Renridor.CardioGX.UI.Controls.SelectSessionControl selectSessionControl;
        private Renridor.CardioGX.UI.Controls.BaseStationConnectionView baseStationConnectionView1;
    }
}
