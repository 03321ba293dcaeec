/*
 * Edits an IPv4 address as four numeric boxes separated by dot labels, all in one row of a
 * seven-column table. The committed address lives in one field, and setting it through IpAdr
 * writes each octet back into its box. Data flows the other way only when focus leaves the whole
 * control: the four box texts are then parsed into a new address. On Load the error text is copied
 * into each box and the stored address is shown again, so a value set before Load still appears.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    /// <summary>
    /// UserControl to represent an Internet Protocol Version 4 (IPv4) Address.
    /// </summary>
    public class IpAddressConrtol : UserControl
    {
        #region Fields

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The value of the control.
        /// </summary>
        private IpAddress ip = new IpAddress(0, 0, 0, 0);

        /// <summary>
        /// Default text handed to all four octet boxes on Load; its {0} and {1} placeholders are
        /// not filled anywhere in this control.
        /// </summary>
        private string wrongValueText = "{0} is not a valid entry. Value must be between 1 and {1}.";
        /// <summary>
        /// Starts black to match the DefaultValue on DotLabelsFontColor, so the designer writes no
        /// color unless it is changed.
        /// </summary>
        private Color dotLabelsFontColor = Color.Black;
        private System.Windows.Forms.Label lblDot;
        private System.Windows.Forms.Label lblDot2;
        private IpAdressOctet txtThirdOctet;
        /// <summary>
        /// Holds the boxes in columns 0, 2, 4 and 6, each 25 percent wide, and the dots in columns
        /// 1, 3 and 5, each 14 pixels wide.
        /// </summary>
        private TableLayoutPanel tlpIpAddress;
        private IpAdressOctet txtSecondOctet;
        private IpAdressOctet txtFirstOctet;
        private System.Windows.Forms.Label lblDot1;
        private IpAdressOctet txtFourthOctet;
        #endregion
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="IpAddressConrtol"/> class.
        /// </summary>
        public IpAddressConrtol()
        {
            InitializeComponent();
            this.Load += new System.EventHandler(IpAddressConrtol_OnLoad);
            // Leave is raised when focus moves out of the control as a whole, not when it moves
            // between octet boxes, so the boxes are committed only then.
            this.Leave += new EventHandler(IpAddressConrtol_Leave);
            this.txtFirstOctet.Focus();
        }

        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets the IP adr.
        /// </summary>
        /// <value>The IP adr.</value>
        [Browsable(false)]
        public IpAddress IpAdr
        {
            get { return ip; }
            // Stores the value and shows it in the octet boxes.
            set
            {
                ip = value;
                ShowIpAddress();
            }
        }
        /// <summary>
        /// Gets or sets the wrong value text.
        /// </summary>
        /// <value>The wrong value text.</value>
        [Localizable(true), Category("LocalizedStringResource"), Browsable(true)]
        public string WrongValueText
        {
            get { return wrongValueText; }
            set { wrongValueText = value; }
        }

        [Browsable(true), Description("The font color of labels."), DefaultValue(typeof(Color), "Black")]
        public Color DotLabelsFontColor
        {
            get { return dotLabelsFontColor; }
            set
            {
                dotLabelsFontColor = value;
                // All three dot labels always share one color.
                lblDot.ForeColor = lblDot1.ForeColor = lblDot2.ForeColor = dotLabelsFontColor;
            }
        }
        /// <summary>
        /// DefaultValue only tells the designer what not to serialize; the actual limit lives in
        /// the first octet box.
        /// </summary>
        [Browsable(true), Description("Max value acceptable to first text box."), DefaultValue((byte)223)]
        public byte FirstOctetMaxValue
        {
            // No copy of the limit is kept in this control; the first box's own limit is read and
            // written directly.
            get { return txtFirstOctet.OctetsMaxValue; }
            set { txtFirstOctet.OctetsMaxValue = value; }
        }
        [Browsable(true), Description("Max value acceptable to text boxes 2, 3 and 4 octets."), DefaultValue((byte)255)]
        public byte OtherOctetsMaxValue
        {
            // Reads the second box alone; the three boxes stay equal only while they are set
            // through this property.
            get { return txtSecondOctet.OctetsMaxValue; }
            set
            {
                // Each box keeps its own limit, so all three are written with the same value.
                txtSecondOctet.OctetsMaxValue = value;
                txtThirdOctet.OctetsMaxValue = value;
                txtFourthOctet.OctetsMaxValue = value;
            }
        }
        #endregion
        #region Methods
        private void IpAddressConrtol_OnLoad(object sender, System.EventArgs e)
        {
            // The error text is pushed into the octet boxes only here, with the stored address,
            // once per Load; later changes to WrongValueText do not reach the boxes.
            txtFirstOctet.WrongValueText = txtSecondOctet.WrongValueText = txtThirdOctet.WrongValueText = txtFourthOctet.WrongValueText = wrongValueText;

            ShowIpAddress();
        }
        /// <summary>
        /// Shows the stored address in the four octet boxes.
        /// </summary>
        private void ShowIpAddress()
        {
            txtFirstOctet.Text = IpAdr.FirstOctet.ToString();
            txtSecondOctet.Text = IpAdr.SecondOctet.ToString();
            txtThirdOctet.Text = IpAdr.ThirdOctet.ToString();
            txtFourthOctet.Text = IpAdr.FourthOctet.ToString();
        }
        void IpAddressConrtol_Leave(object sender, EventArgs e)
        {
            UpdateIpAddress();
        }
        /// <summary>
        /// IpAdr follows the boxes only when focus leaves the whole control, so reading it while
        /// the user is still typing returns the last committed address.
        /// </summary>
        private void UpdateIpAddress()
        {
            // If any box is empty, the previous address is kept unchanged.
            if (txtFirstOctet.Text.Length == 0 || txtSecondOctet.Text.Length == 0 || txtThirdOctet.Text.Length == 0 || txtFourthOctet.Text.Length == 0)
                return;

            IpAdr = new IpAddress(byte.Parse(txtFirstOctet.Text),
                                    byte.Parse(txtSecondOctet.Text),
                                    byte.Parse(txtThirdOctet.Text),
                                    byte.Parse(txtFourthOctet.Text));         
        }
        #endregion
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base call disposes the child controls, including the layout table, the octet
            // boxes and the dot labels.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblDot = new System.Windows.Forms.Label();
            this.lblDot2 = new System.Windows.Forms.Label();
            this.tlpIpAddress = new System.Windows.Forms.TableLayoutPanel();
            this.txtSecondOctet = new Renridor.CardioGX.UI.Controls.CommonControls.IpAdressOctet();
            this.txtFirstOctet = new Renridor.CardioGX.UI.Controls.CommonControls.IpAdressOctet();
            this.txtThirdOctet = new Renridor.CardioGX.UI.Controls.CommonControls.IpAdressOctet();
            this.lblDot1 = new System.Windows.Forms.Label();
            this.txtFourthOctet = new Renridor.CardioGX.UI.Controls.CommonControls.IpAdressOctet();
            this.tlpIpAddress.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblDot
            // 
            this.lblDot.AutoSize = true;
            this.lblDot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDot.Location = new System.Drawing.Point(48, 0);
            this.lblDot.Name = "lblDot";
            this.lblDot.Size = new System.Drawing.Size(8, 20);
            this.lblDot.TabIndex = 1;
            this.lblDot.Text = ".";
            this.lblDot.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblDot2
            // 
            this.lblDot2.AutoSize = true;
            this.lblDot2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDot2.Location = new System.Drawing.Point(166, 0);
            this.lblDot2.Name = "lblDot2";
            this.lblDot2.Size = new System.Drawing.Size(8, 20);
            this.lblDot2.TabIndex = 5;
            this.lblDot2.Text = ".";
            this.lblDot2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tlpIpAddress
            // 
            this.tlpIpAddress.ColumnCount = 7;
            this.tlpIpAddress.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpIpAddress.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 14F));
            this.tlpIpAddress.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpIpAddress.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 14F));
            this.tlpIpAddress.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpIpAddress.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 14F));
            this.tlpIpAddress.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpIpAddress.Controls.Add(this.txtSecondOctet, 2, 0);
            this.tlpIpAddress.Controls.Add(this.txtFirstOctet, 0, 0);
            this.tlpIpAddress.Controls.Add(this.lblDot, 1, 0);
            this.tlpIpAddress.Controls.Add(this.lblDot2, 5, 0);
            this.tlpIpAddress.Controls.Add(this.txtThirdOctet, 4, 0);
            this.tlpIpAddress.Controls.Add(this.lblDot1, 3, 0);
            this.tlpIpAddress.Controls.Add(this.txtFourthOctet, 6, 0);
            this.tlpIpAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpIpAddress.Location = new System.Drawing.Point(0, 0);
            this.tlpIpAddress.Margin = new System.Windows.Forms.Padding(0);
            this.tlpIpAddress.Name = "tlpIpAddress";
            this.tlpIpAddress.RowCount = 1;
            this.tlpIpAddress.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpIpAddress.Size = new System.Drawing.Size(223, 20);
            this.tlpIpAddress.TabIndex = 7;
            // 
            // txtSecondOctet
            // 
            this.txtSecondOctet.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSecondOctet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSecondOctet.Location = new System.Drawing.Point(59, 0);
            this.txtSecondOctet.Margin = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.txtSecondOctet.Name = "txtSecondOctet";
            this.txtSecondOctet.Size = new System.Drawing.Size(45, 19);
            this.txtSecondOctet.TabIndex = 1;
            // 
            // txtFirstOctet
            // 
            this.txtFirstOctet.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtFirstOctet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFirstOctet.Location = new System.Drawing.Point(0, 0);
            this.txtFirstOctet.Margin = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.txtFirstOctet.Name = "txtFirstOctet";
            this.txtFirstOctet.Size = new System.Drawing.Size(45, 19);
            this.txtFirstOctet.TabIndex = 0;
            // 
            // txtThirdOctet
            // 
            this.txtThirdOctet.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtThirdOctet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtThirdOctet.Location = new System.Drawing.Point(118, 0);
            this.txtThirdOctet.Margin = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.txtThirdOctet.Name = "txtThirdOctet";
            this.txtThirdOctet.Size = new System.Drawing.Size(45, 19);
            this.txtThirdOctet.TabIndex = 2;
            // 
            // lblDot1
            // 
            this.lblDot1.AutoSize = true;
            this.lblDot1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDot1.Location = new System.Drawing.Point(107, 0);
            this.lblDot1.Name = "lblDot1";
            this.lblDot1.Size = new System.Drawing.Size(8, 20);
            this.lblDot1.TabIndex = 3;
            this.lblDot1.Text = ".";
            this.lblDot1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtFourthOctet
            // 
            this.txtFourthOctet.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtFourthOctet.Location = new System.Drawing.Point(177, 0);
            this.txtFourthOctet.Margin = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.txtFourthOctet.Name = "txtFourthOctet";
            this.txtFourthOctet.Size = new System.Drawing.Size(46, 19);
            this.txtFourthOctet.TabIndex = 6;
            // 
            // IpAddressConrtol
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpIpAddress);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "IpAddressConrtol";
            this.Size = new System.Drawing.Size(223, 20);
            this.tlpIpAddress.ResumeLayout(false);
            this.tlpIpAddress.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
