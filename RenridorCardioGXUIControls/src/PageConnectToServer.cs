/*
 * Displays a connection page with two status rows, one for finding the reception tool and one for
 * opening the connection, plus a log area, an address line and a close button on a rounded
 * gradient panel. Background code reports progress through ServerFound, ConnectionOpened,
 * LogMessage and ServerAddress, and each of these marshals onto the UI thread before touching
 * controls. The status handlers map a ConnectionStageState to an icon and a localizable text and
 * keep the last state shown. InitControls lays out the panel from fixed constants once the page
 * has its size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Renridor.CardioGX.UI.Controls.CommonControls;
using Renridor.CardioGX.UI.Controls.Properties;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.Settings;
using DialogResult = System.Windows.Forms.DialogResult;
using TextBox = System.Windows.Forms.TextBox;


namespace Renridor.CardioGX.UI.Controls
{
    public partial class PageConnectToServer : UserControl
    {
        #region Events

        /// <summary>
        /// Closed is raised with null event arguments, so handlers must not read e.
        /// </summary>
        public event EventHandler Closed;
        public event EventHandler Next;
        public event EventHandler Back;

        /// <summary>
        /// Localizable confirmation texts, so the designer can supply a value per culture.
        /// </summary>
        [Category("LocalizedStringResource")]
        [Localizable(true)]
        public string ClosingConfirmationHeader
        {
            get { return closingConfirmationHeader; }
            set { closingConfirmationHeader = value; }
        }

        [Category("LocalizedStringResource")]
        [Localizable(true)]
        public string ClosingConfirmationString
        {
            get { return closingConfirmationString; }
            set { closingConfirmationString = value; }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Inner area of the gradient panel. InitControls adds padding and the logo height to these
        /// values to size the panel.
        /// </summary>
        private const int PANEL_WIDTH = 643;
        private const int PANEL_HEIGHT = 188;

        private const int PANEL_PADDING_LEFT = 12;
        private const int PANEL_PADDING_RIGHT = 4;
        private const int PANEL_PADDING_TOP = 12;

        private const int LOGO_PADDING_BOTTOM = 10;
        private const int LOGO_PADDING_TOP = 25;

        private const int PANEL_HEADER_GAP = 10;

        private const int HEADER_LEFT_INDENT = 8;
        private const int PANEL_CONTROLS_LEFT_INDENT = 1;

        private const float HEADER_LOCATION_Y = 0.3F;

        #endregion

        #region Colors

        private readonly Color _textBoxesBackColorEnabled = Color.FromArgb(233, 233, 233);
        private readonly Color _textBoxesForeColorEnabled = Color.FromArgb(0, 0, 0);
        private readonly Color _textBoxesBackColorDisabled = Color.FromArgb(92, 92, 92);
        private readonly Color _textBoxesForeColorDisabled = Color.FromArgb(130, 130, 130);
        #endregion

        #region Text

        /// <summary>
        /// Default English texts for the status rows. The Localizable properties below let the
        /// designer replace them per culture.
        /// </summary>
        private string closingConfirmationHeader = "";
        private string closingConfirmationString = "";
        private string _serverSearchingText = "Searching for reception tool";
        private string _serverFoundText = "Reception Tool successfully found";
        private string _serverNotFoundText = "Connection to reception tool not found. Make sure that the reception tool running. If the problem persists restart the reception tool.";
        private string _connectionOpeningText = "Connecting to Reception Tool";
        private string _connectionOpenedText = "Successfully connected to Reception Tool";
        private string _connectionFailedText = "Connection to Reception Tool failed";

        #endregion

        #region Constructor

        public PageConnectToServer()
        {
            InitializeComponent();
            // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer paints through one
            // off-screen buffer, and ResizeRedraw repaints the whole page on every resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        #endregion

        #region logging

        public void LogMessage(String message)
        {
            // Appends rather than replaces, so the label keeps one line per message for the life
            // of the page. It must run on the UI thread.
            labelLog.Text += (message + "\n");
        }

        /// <summary>
        /// Delegate for LogMessage(String message) with InvokeRequired verification
        /// </summary>
        public void LogMessage(object sender, Renridor.CardioGX.Engine.EventArgs<String> message)
        {
            // On the UI thread it writes directly. Otherwise it re-enters itself through Invoke,
            // which blocks the caller until the line is appended.
            if (!this.InvokeRequired)
            {
                LogMessage(message.Value);
                return;
            }

            this.Invoke(new EventHandler<Renridor.CardioGX.Engine.EventArgs<String>>(LogMessage), sender, message);
        }

        #endregion Logging

        #region Server address

        /// <summary>
        /// Write-only: any thread can set the address, but this property cannot read it back.
        /// </summary>
        public String ServerAddress
        {
            set
            {
                // Checks the label's own thread. A property setter cannot be passed as a delegate,
                // so Invoke goes through UpdateAddressTextBox.
                if (this.textAddress.InvokeRequired)
                {
                    this.textAddress.Invoke(new EventHandler<Renridor.CardioGX.Engine.EventArgs<string>>(UpdateAddressTextBox), this, new Renridor.CardioGX.Engine.EventArgs<string>(value));
                }
                else
                {
                    this.textAddress.Text = value;
                }
            }
        }

        #endregion

        #region Render management

        private void UpdateAddressTextBox(object sender, Renridor.CardioGX.Engine.EventArgs<string> message)
        {
            this.textAddress.Text = message.Value;
        }

        /// <summary>
        /// Must run after the page has its final client size, because the panel is centred in
        /// ClientRectangle. The steps depend on their order: the location uses the panel size, and
        /// the header uses the panel location.
        /// </summary>
        public void InitControls()
        {
            //set size of master panel
            this.gradientPanel.Width = PANEL_WIDTH + PANEL_PADDING_LEFT + PANEL_PADDING_RIGHT;
            // Height stacks the inner area, the top padding, the logo height and both logo
            // paddings. With a 50-pixel logo this is 188 + 12 + 50 + 10 + 25 = 285; the width is
            // 643 + 12 + 4 = 659. The logo must be sized before this runs.
            this.gradientPanel.Height = PANEL_HEIGHT + PANEL_PADDING_TOP + picLogo.Height + LOGO_PADDING_BOTTOM + LOGO_PADDING_TOP;

            // set size and position of gradient panel container
            this.gradientPanel.Location = new Point((this.ClientRectangle.Width - this.gradientPanel.Width) / 2, (this.ClientRectangle.Height - this.gradientPanel.Height) / 2);

            //set header position and size
            lblHeader.Location = new Point(gradientPanel.Left - HEADER_LEFT_INDENT, gradientPanel.Top - PANEL_HEADER_GAP - lblHeader.Height);
            // The header matches the panel width and sits 8 pixels left of the panel and 10 pixels
            // above its top edge, just outside it.
            lblHeader.Width = gradientPanel.Width;

            // The logo is centred horizontally in the panel and rests 10 pixels above its bottom
            // edge. The close button is then aligned with the logo's top.
            this.picLogo.Location = new Point((this.gradientPanel.ClientRectangle.Width - this.picLogo.Width) / 2, this.gradientPanel.Height - this.picLogo.Height - LOGO_PADDING_BOTTOM);
            this.btnClose.Top = this.picLogo.Top;
        }

        #endregion Render management

        #region Events handlers
        private void btnClose_Click(object sender, EventArgs e)
        {         
            // Closed is raised only when it has subscribers, with the page as sender and null
            // arguments.
            if (Closed != null)
            {
                Closed(this, null);
            }
        }

        public void OnNextButtonClicked(object sender, EventArgs e)
        {
            // BeginInvoke queues the call and returns at once, unlike the status handlers, which
            // block with Invoke. Next is then raised later on the UI thread.
            if (InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(OnNextButtonClicked), sender, e);
            }
            else
            {
                if (Next != null)
                {
                    Next(this, e);
                }
            }
        }
        #endregion

        #region Current process status

        [Category("LocalizedStringResource")]
        [Localizable(true)]
        public String ServerSearchingText
        {
            get
            {
                return this._serverSearchingText;
            }
            set
            {
                this._serverSearchingText = value;
            }
        }

        [Category("LocalizedStringResource")]
        [Localizable(true)]
        public String ServerFoundText
        {
            get
            {
                return this._serverFoundText;
            }
            set
            {
                this._serverFoundText = value;
            }
        }

        [Category("LocalizedStringResource")]
        [Localizable(true)]
        public String ServerNotFoundText
        {
            get
            {
                return this._serverNotFoundText;
            }
            set
            {
                this._serverNotFoundText = value;
            }
        }

        [Category("LocalizedStringResource")]
        [Localizable(true)]
        public String ConnectionOpeningText
        {
            get
            {
                return this._connectionOpeningText;
            }
            set
            {
                this._connectionOpeningText = value;
            }
        }

        [Category("LocalizedStringResource")]
        [Localizable(true)]
        public String ConnectionOpenedText
        {
            get
            {
                return this._connectionOpenedText;
            }
            set
            {
                this._connectionOpenedText = value;
            }
        }

        [Category("LocalizedStringResource")]
        [Localizable(true)]
        public String ConnectionFailedText
        {
            get
            {
                return this._connectionFailedText;
            }
            set
            {
                this._connectionFailedText = value;
            }
        }

        public void ServerFound(object sender, Renridor.CardioGX.Engine.EventArgs<ConnectionStageState> e)
        {
            if (!this.InvokeRequired)
            {
                // The row is made visible first so every state except Inactive shows it. Inactive
                // hides the row and leaves the previous icon and text in place.
                this.labelServerFound.Visible = true;
                switch (e.Value)
                {
                    case ConnectionStageState.Inactive:
                        this.labelServerFound.Visible = false;
                        break;

                    case ConnectionStageState.InProgress:
                        this.labelServerFound.Icon = Resources.hourglass_icone_5822_32;
                        this.labelServerFound.Text = ServerSearchingText;
                        break;

                    case ConnectionStageState.Success:
                        this.labelServerFound.Icon = Resources.accept_green_ok_yes_icon;
                        this.labelServerFound.Text = ServerFoundText;
                        break;

                    case ConnectionStageState.Failure:
                        this.labelServerFound.Icon = Resources.cancel_icone_9292_48;
                        this.labelServerFound.Text = ServerNotFoundText;
                        break;
                }
                // The state is recorded only on the UI-thread pass, so ServerFoundState matches
                // the label once Invoke returns.
                this._serverFoundState = e.Value;
            }
            else
            {
                this.Invoke(new EventHandler<Renridor.CardioGX.Engine.EventArgs<ConnectionStageState>>(ServerFound), sender, e);
            }
        }

        ConnectionStageState _serverFoundState;
        public ConnectionStageState ServerFoundState
        {
            get
            {
                return this._serverFoundState;
            }
            set
            {
                // Setting the property drives the display through ServerFound, so any thread can
                // set it. The getter returns the last state actually shown.
                ServerFound(this, new Renridor.CardioGX.Engine.EventArgs<ConnectionStageState>(value));
            }
        }

        public void ConnectionOpened(object sender, Renridor.CardioGX.Engine.EventArgs<ConnectionStageState> e)
        {
            if (!this.InvokeRequired)
            {
                // Same mapping as ServerFound, applied to the connection row with the connection
                // texts.
                this.labelConnectionOpened.Visible = true;
                switch (e.Value)
                {
                    case ConnectionStageState.Inactive:
                        this.labelConnectionOpened.Visible = false;
                        break;

                    case ConnectionStageState.InProgress:
                        this.labelConnectionOpened.Icon = Resources.hourglass_icone_5822_32;
                        this.labelConnectionOpened.Text = ConnectionOpeningText;
                        break;

                    case ConnectionStageState.Success:
                        this.labelConnectionOpened.Icon = Resources.accept_green_ok_yes_icon;
                        this.labelConnectionOpened.Text = ConnectionOpenedText;
                        break;

                    case ConnectionStageState.Failure:
                        this.labelConnectionOpened.Icon = Resources.cancel_icone_9292_48;
                        this.labelConnectionOpened.Text = ConnectionFailedText;
                        break;
                }
                this._connectionOpenedState = e.Value;
            }
            else
            {
                this.Invoke(new EventHandler<Renridor.CardioGX.Engine.EventArgs<ConnectionStageState>>(ConnectionOpened), sender, e);
            }
        }

        ConnectionStageState _connectionOpenedState;
        public ConnectionStageState ConnectionOpenedState
        {
            get
            {
                return this._connectionOpenedState;
            }
            set
            {
                // As with ServerFoundState, the setter updates the connection row and the stored
                // state together.
                ConnectionOpened(this, new Renridor.CardioGX.Engine.EventArgs<ConnectionStageState>(value));
            }
        }

        #endregion
    }
}
