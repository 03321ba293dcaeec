/*
 * An editor for one IP address octet: a text box that takes only digits and control keys, paired
 * with a gray label that shows the same text in its place while the control is disabled. On Load
 * and on each EnabledChanged, UpdateControls picks which of the two is visible. Each text change
 * is copied to the label, and a full three-character entry moves focus onward. Leaving the box
 * checks the number against OctetsMaxValue and then clamps the value or clears the box.
 */
namespace Renridor.CardioGX.UI.Controls.CommonControls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [ToolboxItemAttribute(false)]
    public class IpAdressOctet : UserControl
    {
        private IContainer components;
        private TextBox txtOctet;
        private LabelBase lblText;

        byte octetMaxValue = 255;
        string wrongValueText = string.Empty;

        public IpAdressOctet()
        {
            InitializeComponent();

            txtOctet.Dock = DockStyle.Fill;

            // The label starts at the control's size, and its four-side Anchor from
            // InitializeComponent keeps it that size on resize. The control takes the label's gray
            // so the two blend.
            lblText.Size = this.Size;
            this.BackColor = lblText.BackColor;

            //Hook-up some handlers
            txtOctet.KeyPress += new KeyPressEventHandler(txtOctet_KeyPress);
            txtOctet.Leave += new EventHandler(txtOctet_Leave);

            txtOctet.TextChanged += new EventHandler(txtOctet_TextChanged);
            this.Load += new EventHandler(IpAdressOctet_Load);
            this.EnabledChanged += new EventHandler(IpAdressOctet_EnabledChanged);
        }

        public override string Text
        {
            get { return txtOctet.Text; }
            set { txtOctet.Text = value; }
        }

        [DefaultValue("")]
        [Browsable(false)]
        public string WrongValueText
        {
            get { return wrongValueText; }
            set { wrongValueText = value; }
        }

        [DefaultValue((byte)255)]
        [Browsable(true)]
        [Description("Max value acceptable to text boxes 2, 3 and 4 octets.")]
        public byte OctetsMaxValue
        {
            get{return octetMaxValue;}
            set{octetMaxValue = value;}
        }

        #region Event handlers redirectors
        void IpAdressOctet_Load(object sender, EventArgs e)
        {
            UpdateControls(); 
        }

        void IpAdressOctet_EnabledChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
        #endregion

        void UpdateControls()
        {
            // Exactly one child is visible at a time, and the label holds a copy of the text box's
            // content.
            lblText.Visible = !this.Enabled;
            txtOctet.Visible = this.Enabled;
        }

        #region Keyboard events handling
        void txtOctet_TextChanged(object sender, EventArgs e)
        {
            // MaxLength is 3, so typing "192" moves focus to the next control in the parent's tab
            // order, wrapping at the end.
            if (txtOctet.Text.Length == txtOctet.MaxLength)
                this.Parent.SelectNextControl(this.ActiveControl, true, true, true, false);

            lblText.Text = txtOctet.Text;
        }

        void txtOctet_Leave(object sender, EventArgs e)
        {
            if (txtOctet.Text.Length > 0)
            {
                int n = 0;
                // An empty box is left as it is. Text that int.TryParse rejects is cleared, and
                // focus returns to the box.
                if(int.TryParse(txtOctet.Text, out n))
                {
                    if (n > OctetsMaxValue)
                    {
                        // WrongValueText is used as a format string: {0} is the typed text and {1}
                        // the limit. With "300" and a limit of 255, the message shows and the box
                        // becomes "255", selected so it can be retyped.
                        MessageBox.Show(string.Format(WrongValueText, txtOctet.Text, OctetsMaxValue));
                        txtOctet.Text = OctetsMaxValue.ToString();
                        txtOctet.Focus();
                        txtOctet.SelectAll();
                    }
                }
                else
                {
                    txtOctet.Text = string.Empty;
                    txtOctet.Focus();
                }
            }
        }

        #region Keyboard events handling
        private void txtOctet_KeyPress(object sender, KeyPressEventArgs e)
        {
            //If the keypress is not control or digit, then mark it as handled
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                // Handled drops the character, so only digits reach the box. Control keys such as
                // Backspace still pass.
                e.Handled = true;// This marks the character as handled
            }
        }
        #endregion

		#endregion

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
            this.txtOctet = new TextBox();
            this.lblText = new LabelBase();
            this.SuspendLayout();
            // 
            // txtOctet
            // 
            this.txtOctet.Location = new Point(40, 0);
            this.txtOctet.MaxLength = 3;
            this.txtOctet.Name = "txtOctet";
            this.txtOctet.Size = new Size(17, 20);
            this.txtOctet.TabIndex = 0;
            // 
            // lblText
            // 
            this.lblText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblText.BackColor = Color.Gray;
            this.lblText.DisableColor = Color.White;
            this.lblText.ForeColor = Color.White;
            this.lblText.Location = new Point(0, 2);
            this.lblText.Margin = new Padding(0);
            this.lblText.Name = "lblText";
            this.lblText.Size = new Size(19, 20);
            this.lblText.StandardDrawing = false;
            this.lblText.TabIndex = 1;
            this.lblText.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // IpAdressOctet
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.txtOctet);
            this.Name = "IpAdressOctet";
            this.Size = new Size(57, 20);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
