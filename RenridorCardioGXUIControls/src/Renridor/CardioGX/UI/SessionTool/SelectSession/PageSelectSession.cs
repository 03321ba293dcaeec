/*
 * Hosts the session-selection page, which shows the session list, a Flash animation, base-station
 * and server connection status, and Back, Next and Close buttons. Callers on any thread push data
 * in through the Update methods, which marshal to the UI thread and set a property on the session
 * list while a flag mutes its change handler, so only user picks raise SessionSelectionChanged.
 * Button clicks become the page's Back, Next and Closed events. Next fires only when a session is
 * picked, base stations report Ok, the summary animation is not running and the online mode
 * manager allows selection. Info messages go through one reused modal dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.Engine.OnlineMode;
using Renridor.CardioGX.UI.Controls;
using Renridor.CardioGX.UI.Controls.CommonControls;
using Renridor.CardioGX.UI.Controls.Dialogs;
using static Renridor.CardioGX.UI.Controls.PageExercise;
using Renridor.CardioGX.Settings;

namespace Renridor.CardioGX.UI.SessionTool.SelectSession
{
    public partial class PageSelectSession : UserControl
    {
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
        private const float HEADER_LOCATION_Y = 0.3f;

        private bool thresholdControlVisible = false;
        /// <summary>
        /// Set while this page writes to selectSessionControl itself, so the change handler does
        /// not report its own updates back to subscribers as a user selection.
        /// </summary>
        private bool disableEvents = false;

        private readonly Color _textBoxesBackColorEnabled = Color.FromArgb(233, 233, 233);
        private readonly Color _textBoxesForeColorEnabled = Color.FromArgb(0, 0, 0);
        private readonly Color _textBoxesBackColorDisabled = Color.FromArgb(92, 92, 92);
        private readonly Color _textBoxesForeColorDisabled = Color.FromArgb(130, 130, 130);

        /// <summary>
        /// Plain string holders; the Localizable attribute lets the designer keep a value per
        /// culture in the page's resources.
        /// </summary>
        [Category("LocalizedStringResource")]
        [Localizable(true)]
        public string ClosingConfirmationHeader {
            get { return closingConfirmationHeader; }
            set { closingConfirmationHeader = value; }
        }
        [Category("LocalizedStringResource")]
        [Localizable(true)]
        public string ClosingConfirmationString {
            get { return closingConfirmationString; }
            set { closingConfirmationString = value; }
        }
        public event EventHandler Closed;
        public event EventHandler Next;
        public event EventHandler Back;
        public event EventHandler CheckForUpdatesEvent;
        /// <summary>
        /// Carries the index the user picked in selectSessionControl; programmatic updates do not
        /// raise it.
        /// </summary>
        public event EventHandler<EventArgs<int>> SessionSelectionChanged;

        /// <summary>
        /// Created on the first info message and reused for every later one.
        /// </summary>
        Renridor.CardioGX.UI.Controls.Dialogs.DialogForm frm;

        private string closingConfirmationHeader = "";
        private string closingConfirmationString = "";

        public PageSelectSession()
        {
            InitializeComponent();

            // Double-buffered user painting with redraw on resize keeps the transparent page from
            // flickering while it is repainted.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // Must follow InitializeComponent, because btnNext is created there; this styling is
            // applied after the designer values are set.
            InitBtnNext();

            baseStationConnectionView1.CheckForUpdatesEvent += new EventHandler(baseStationConnectionView1_CheckForUpdatesEvent);
        }

        /// <summary>
        /// Builds a grey gradient style for btnNext from six colour stops for each state.
        /// </summary>
        private void InitBtnNext()
        {
            Color disabledFontColorFrom = Color.FromArgb(130, 130, 130);
            
            GradientButtonStyle style = new GradientButtonStyle();

            style.GradientDirection = GradientDirections.CenerToEdge;
            style.ForeColor = disabledFontColorFrom;
            // Keeps the style's default font family and only changes the size to 10 and the weight
            // to bold.
            style.FontButton = new Font(style.FontButton.FontFamily, 10, FontStyle.Bold);
            // The hover text colour is derived as a lighter shade of the grey base text colour.
            style.SelectForeColor = ControlPaint.Light(style.ForeColor);

            style.Colors = new List<Color>(6) {  Color.FromArgb(79, 79, 79), Color.FromArgb(107, 107, 107), Color.FromArgb(79, 79, 79), 
                                                                Color.FromArgb(0, 0, 0), Color.FromArgb(45, 45, 45), Color.FromArgb(100, 100, 100) };

            style.SelectColors = new List<Color>(6) {  Color.FromArgb(105, 105, 105), 
                                Color.FromArgb(129, 129, 129), Color.FromArgb(105, 105, 105), Color.FromArgb(38, 38, 38), 
                                Color.FromArgb(76, 76, 76), Color.FromArgb(38, 38, 38) };


            style.DisabledColors = new List<Color>(6) {  Color.FromArgb(94, 94, 94),
                                Color.FromArgb(94, 94, 94), Color.FromArgb(92, 92, 92), Color.FromArgb(92, 92, 92), 
                                Color.FromArgb(94, 94, 94), Color.FromArgb(94, 94, 94) };

            // Six positions from 0 to 1 in steps of 0.2, one for each of the six colours in each
            // list above.
            style.Positions = new float[] { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f };

            btnNext.BorderWidth = 2;
            btnNext.ApplyStyle(style);

        }

        public void InitControls()
        {
            // Sizes the animation to 87.5% of the primary screen height; for example, a screen
            // 1080 pixels high gives 945.
            flashPlayer.Height = (int)(Screen.PrimaryScreen.Bounds.Height * .875f);
            // Next starts disabled; callers turn it on through BtnNextEnabled.
            btnNext.Enabled = false;
        }

        public ConnectToServerPanel ConnectToServerPanel
        {
            get { return connectToServerPanel1; }
        }

        /// <summary>
        /// Adds the current culture as a lan query argument; for example, a name "a.swf" with
        /// culture "en-US" loads "a.swf?lan=en-US".
        /// </summary>
        public void PlayAnimation(string fileName)
        {
            flashPlayer.LoadMovie(0, String.Format("{0}?lan={1}", fileName, CardioGXSettingsService.Settings.CurrentCulture));
            flashPlayer.Play();
        }

        public void StopAnimation()
        {
            flashPlayer.Stop();
        }

        private delegate void UpdateSessionsInternalDelegate(List<string> data);
        
        /// <summary>
        /// Callable from any thread; Invoke runs the update on the UI thread and blocks until it
        /// has finished.
        /// </summary>
        public void UpdateSessions(List<string> data)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateSessionsInternalDelegate(UpdateSessionsInternal), new object[] {data});
            }
            else
            {
                UpdateSessionsInternal(data);
            }
        }
        /// <summary>
        /// The finally block clears disableEvents even if the setter throws, so later user
        /// selections are still reported.
        /// </summary>
        private void UpdateSessionsInternal(List<string> data) {
            try {
                disableEvents = true;
                selectSessionControl.SessionInfo = data;
            } finally {
                disableEvents = false;
            }
        }
        
        private delegate void UpdateSelectSession(int sessionIndex);
        /// <summary>
        /// Same marshalling pattern as UpdateSessions; the new index is applied without raising
        /// SessionSelectionChanged.
        /// </summary>
        public void UpdateSelectedSession(int sessionIndex)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateSelectSession(UpdateSelectedSessionInternal), new object[] {sessionIndex});
            }
            else
            {
                UpdateSelectedSessionInternal(sessionIndex);
            }
        }
        private void UpdateSelectedSessionInternal(int sessionIndex) {
            try {
                disableEvents = true;
                selectSessionControl.SelectedIndex = sessionIndex;
            } finally {
                disableEvents = false;
            }
        }
        
        private delegate void UpdateAnimationStatus(AnimationState animationState);
        /// <summary>
        /// The animation state set here is one of the conditions btnNext_Click checks before
        /// raising Next.
        /// </summary>
        public void UpdateAnimationState(AnimationState animationState)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateAnimationStatus(UpdateAnimationStateInternal), new object[] { animationState });
            }
            else
            {
                UpdateAnimationStateInternal(animationState);
            }
        }
        private void UpdateAnimationStateInternal(AnimationState animationState)
        {
            try
            {
                disableEvents = true;
                selectSessionControl.SummaryAnimationState = animationState;
            }
            finally
            {
                disableEvents = false;
            }
        }
        
        private delegate void UpdateOnlineModeManagerStateStatus(OnlineModeManager.OnlineModeManagerState onlineState);
        /// <summary>
        /// The online state set here must be SelectionActive for a Next click to go through.
        /// </summary>
        public void UpdateOnlineModeManagerState(OnlineModeManager.OnlineModeManagerState onlineState)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateOnlineModeManagerStateStatus(UpdateOnlineModeManagerStateInternal), new object[] { onlineState });
            }
            else
            {
                UpdateOnlineModeManagerStateInternal(onlineState);
            }
        }
        private void UpdateOnlineModeManagerStateInternal(OnlineModeManager.OnlineModeManagerState onlineState)
        {
            try
            {
                disableEvents = true;
                selectSessionControl.OnlineModeManagerState = onlineState;
            }
            finally
            {
                disableEvents = false;
            }
        }
        
        public bool BtnNextEnabled
        {
            get { return btnNext.Enabled; }
            set { btnNext.Enabled = value; }
        }

        #region [====== UI event handling ======]

        /// <summary>
        /// Re-raises the connection view's request with this page as the sender, so subscribers
        /// need only know the page.
        /// </summary>
        private void baseStationConnectionView1_CheckForUpdatesEvent(object sender, EventArgs e)
        {
            if (CheckForUpdatesEvent != null)
            {
                CheckForUpdatesEvent(this, EventArgs.Empty);
            }
        }

        private void lvSessions_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (disableEvents) return;
        }

        /// <summary>
        /// Reads the index from the control rather than from the event args and forwards it as
        /// SessionSelectionChanged.
        /// </summary>
        private void selectSessionControl_SelectedIndexChanged(object sender, SelectSessionEventArgs e)
        {
            if (disableEvents) return;
            OnSelectedSessionChanged(selectSessionControl.SelectedIndex);
        }

        private void OnSelectedSessionChanged(int selectedSessionIndex)
        {
            if (SessionSelectionChanged != null)
            {
                SessionSelectionChanged(this, new EventArgs<int>(selectedSessionIndex));
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            if (Back != null)
            {
                Back(this, null);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, null);
            }
        }

        /// <summary>
        /// All four checks must pass; otherwise the click does nothing, even when the button is
        /// enabled.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            if (selectSessionControl.SelectedIndex != -1 
                && BaseStationConnectionState == BaseStationConnectionState.Ok
                && selectSessionControl.SummaryAnimationState != AnimationState.Started
                && selectSessionControl.OnlineModeManagerState == OnlineModeManager.OnlineModeManagerState.SelectionActive)
            {
                if (Next != null)
                {
                    Next(this, null);
                }
            }
        }
        #endregion

        /// <summary>
        /// Passes the count and state straight to the connection view; BaseStationConnectionState
        /// later reads the state back from that view.
        /// </summary>
        public void ShowConnectionToBaseStation(int numberOfConnected, BaseStationConnectionState state)
        {
            baseStationConnectionView1.SetState(numberOfConnected, state);
        }

        private delegate DialogResult ShowInfoMessageDelegate(string infoText);
        /// <summary>
        /// Marshals to the UI thread like the Update methods and returns the dialog's result to the
        /// caller on either path.
        /// </summary>
        public DialogResult ShowInfoMessage(string infoText)
        {
            if (InvokeRequired)
            {
                return (DialogResult)Invoke(new ShowInfoMessageDelegate(ShowInfoMessageInternal), new object[] {infoText}); 
            } 
             
            return ShowInfoMessageInternal(infoText);
        }

        public int BaseStationsConnected
        {
            get
            {
                return baseStationConnectionView1.CountConnected;
            }
        }

        public BaseStationConnectionState BaseStationConnectionState
        {
            get
            {
                return baseStationConnectionView1.ConnectionState;
            }
        }

        public bool InfoMessageDisplayed
        {
            get
            {
                // True only while the shared dialog exists and is on screen.
                return (frm != null) && (frm.Visible);
            }
        }

        /// <summary>
        /// Puts the text into the shared OK dialog and shows it modally.
        /// </summary>
        private DialogResult ShowInfoMessageInternal(String infoText)
        {
            if (frm == null)
            {
                frm = new DialogForm(DialogFormButtons.OK);
                frm.Radius = 3;
            }

            frm.DialogText = infoText;

            // Takes the first open form as the dialog's owner and position anchor; with no open
            // form, the dialog keeps its previous location and owner.
            System.Windows.Forms.Form mainForm = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;

            if (mainForm != null)
            {
                // Centres the dialog using this page's client size, offset from the main form's
                // top-left corner; for example, a page 1024 wide and a dialog 400 wide put it 312
                // pixels right of the form's left edge.
                frm.Location = new Point(mainForm.Location.X + (ClientSize.Width - frm.Width) / 2, 
                    mainForm.Location.Y + (ClientSize.Height - frm.Height) / 2);
                frm.Owner = mainForm;
            }

            // Blocks until the user closes the dialog and returns its result.
            return frm.ShowDialog();
        }
    }
}
