/*
 * Shows an info dialog with a descriptive label, the application's product version and a button to
 * check for updates. The constructor styles the controls built by InitializeComponent and fills in
 * the version format string, so it must run after that method. Pressing the update button closes
 * the dialog and then raises CheckForUpdatesEvent for subscribers, while the close button only
 * closes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Renridor.CardioGX.UI.Controls.Dialogs;
using Renridor.CardioGX.UI.Controls.CommonControls;

namespace Renridor.CardioGX.UI.Controls
{
	public class BaseStationConnectionViewInfo : ChildDialogForm
	{
		#region Fields

		private IContainer components;
		private PictureButtonUnfocused btnClose;
		private PictureBox pictureBox1;
		private PictureBox pictureBox2;
		private Label lblCommentTop;
		private GradientButton btnCheckForUpdates;
		private Label lblVersion;

		#endregion

		#region Constructor

		public BaseStationConnectionViewInfo()
		{
			InitializeComponent();

			this.btnCheckForUpdates.ApplyStyle( GradientButtonStylesHelper.Instance.GetStyle( GradientButtonStyles.Basic ));

            this.Radius = 3; 
						
			this.lblCommentTop.Font = FontManager.Instance.GetFont(Fonts.SmallLabels);

			// Six leading spaces keep the first line of text clear of the info icon in
			// pictureBox2, which sits at almost the same spot as the label's top-left corner.
			this.lblCommentTop.Text = this.lblCommentTop.Text.Insert(0, "      ");

			// Display the product version.
			this.lblVersion.Text = String.Format(lblVersion.Text, Application.ProductVersion);
			//Close button
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			this.btnCheckForUpdates.Click += new EventHandler(btnCheckForUpdates_Click);
		}

		#endregion


		#region CheckForUpdatesEvent

		private EventHandler checkForUpdatesEvent;

		public event EventHandler CheckForUpdatesEvent
		{
			// Retries until the field still holds the delegate read at the start of the loop, so a
			// handler added at the same time by another thread is not lost; remove works the same
			// way.
			add
			{
				EventHandler checkForUpdates;
				EventHandler combinedDelegate;

				do
				{
					checkForUpdates = this.checkForUpdatesEvent;
					combinedDelegate = (EventHandler)Delegate.Combine( checkForUpdates, value );
				} while ( checkForUpdates != System.Threading.Interlocked.CompareExchange<EventHandler>( ref this.checkForUpdatesEvent, combinedDelegate, checkForUpdates ) );
			}
			remove
			{
				EventHandler checkForUpdates;
				EventHandler combinedDelegate;

				do
				{
					checkForUpdates = this.checkForUpdatesEvent;
					combinedDelegate = (EventHandler)Delegate.Remove( checkForUpdates, value );
				} while ( checkForUpdates != System.Threading.Interlocked.CompareExchange<EventHandler>( ref this.checkForUpdatesEvent, combinedDelegate, checkForUpdates ) );
			}
		}

		#endregion
		
		private void btnCheckForUpdates_Click(object sender, EventArgs e)
		{
			this.Close();
			// The dialog closes before the event is raised, so handlers run with it already
			// closed; with no subscribers the field is null and nothing is raised.
			if (this.checkForUpdatesEvent != null) this.checkForUpdatesEvent(this, EventArgs.Empty);
		}


		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		#region Designer

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BaseStationConnectionViewInfo));
			this.btnClose = new PictureButtonUnfocused();
			this.lblCommentTop = new Label();
			this.pictureBox2 = new PictureBox();
			this.pictureBox1 = new PictureBox();
			this.btnCheckForUpdates = new GradientButton();
			this.lblVersion = new Label();
			((ISupportInitialize)(this.pictureBox2)).BeginInit();
			((ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnClose.BackColor = Color.Transparent;
			this.btnClose.DialogResult = DialogResult.Cancel;
			this.btnClose.FocusRectangleEnabled = false;
			this.btnClose.Image = null;
			this.btnClose.ImageDisabled = null;
			this.btnClose.ImageMouseOver = Renridor.CardioGX.UI.Controls.Properties.Resources.Remove_exersiser_MouseOver;
			this.btnClose.ImageNormal = Renridor.CardioGX.UI.Controls.Properties.Resources.Remove_exersiser_Normal;
			this.btnClose.ImagePressed = null;
			this.btnClose.ImeMode = ImeMode.NoControl;
			this.btnClose.Location = new Point(499, 12);
			this.btnClose.Name = "btnClose";
			this.btnClose.OffsetPressedContent = true;
			this.btnClose.Shape = ButtonShape.Rectangle;
			this.btnClose.Size = new Size(25, 25);
			this.btnClose.StretchImage = false;
			this.btnClose.TabIndex = 19;
			this.btnClose.UseVisualStyleBackColor = false;
			// 
			// lblCommentTop
			// 
			this.lblCommentTop.BackColor = Color.Transparent;
			this.lblCommentTop.ForeColor = Color.Transparent;
			this.lblCommentTop.ImeMode = ImeMode.NoControl;
			this.lblCommentTop.Location = new Point(12, 43);
			this.lblCommentTop.Name = "lblCommentTop";
			this.lblCommentTop.Size = new Size(477, 183);
			this.lblCommentTop.TabIndex = 21;
			this.lblCommentTop.Text = resources.GetString("lblCommentTop.Text");
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = Color.Transparent;
			this.pictureBox2.Image = Renridor.CardioGX.UI.Controls.Properties.Resources.info_icon_normal;
			this.pictureBox2.ImeMode = ImeMode.NoControl;
			this.pictureBox2.Location = new Point(12, 40);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new Size(25, 25);
			this.pictureBox2.SizeMode = PictureBoxSizeMode.StretchImage;
			this.pictureBox2.TabIndex = 20;
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = Color.Transparent;
			this.pictureBox1.ImeMode = ImeMode.NoControl;
			this.pictureBox1.Location = new Point(-57, 29);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(25, 25);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 17;
			this.pictureBox1.TabStop = false;
			// 
			// btnCheckForUpdates
			// 
			this.btnCheckForUpdates.BackColor = Color.Transparent;
			this.btnCheckForUpdates.Colors = (List<Color>)resources.GetObject("btnCheckForUpdates.Colors");
			this.btnCheckForUpdates.DisabledColors = (List<Color>)resources.GetObject("btnCheckForUpdates.DisabledColors");
			this.btnCheckForUpdates.Location = new Point(157, 266);
			this.btnCheckForUpdates.Name = "btnCheckForUpdates";
			this.btnCheckForUpdates.Positions = new float[] { 0F, 1F };
			this.btnCheckForUpdates.SelectColors = (List<Color>)resources.GetObject("btnCheckForUpdates.SelectColors");
			this.btnCheckForUpdates.SelectForeColor = Color.Empty;
			this.btnCheckForUpdates.Size = new Size(222, 30);
			this.btnCheckForUpdates.TabIndex = 22;
			this.btnCheckForUpdates.Text = "Check for updates";
			// 
			// lblVersion
			// 
			this.lblVersion.BackColor = Color.Transparent;
			this.lblVersion.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.lblVersion.ForeColor = Color.White;
			this.lblVersion.Location = new Point(168, 232);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new Size(201, 30);
			this.lblVersion.TabIndex = 23;
			this.lblVersion.Text = "Version {0}";
			this.lblVersion.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// BaseStationConnectionViewInfo
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(536, 308);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.btnCheckForUpdates);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.lblCommentTop);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.pictureBox1);
			this.Name = "BaseStationConnectionViewInfo";
			this.Text = "BaseStationConnectionViewInfo";
			((ISupportInitialize)(this.pictureBox2)).EndInit();
			((ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
