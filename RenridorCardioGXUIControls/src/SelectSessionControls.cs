using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Renridor.CardioGX.Engine.OnlineMode;

namespace Renridor.CardioGX.UI.Controls
{
    public enum ConnectionStageState
    {
        Inactive = 0,
        InProgress,
        Success,
        Failure
    }

    /// <summary>
    /// State of the base stations as the select page shows it; only Ok lets a session start.
    /// </summary>
    public enum BaseStationConnectionState
    {
        NotConnected = 0,
        Connecting,
        Ok
    }

    public enum SessionControlState
    {
        Start,
        Stop
    }

    /// <summary>
    /// Shows the state of the connection to the CardioGX server: an icon and a line of text.
    /// </summary>
    public class ConnectToServerPanel : UserControl
    {
        private readonly LabelWithIcon _label = new LabelWithIcon();
        private ConnectionStageState _state;

        public ConnectToServerPanel()
        {
            BackColor = Color.Transparent;
            _label.Dock = DockStyle.Fill;
            _label.ForeColor = Color.FromArgb(200, 200, 200);
            _label.BackColor = Color.Transparent;
            Controls.Add(_label);
            ConnectionState = ConnectionStageState.Inactive;
        }

        public ConnectionStageState ConnectionState
        {
            get { return _state; }
            set
            {
                if (InvokeRequired)
                {
                    Invoke(new Action(() => ConnectionState = value));
                    return;
                }
                _state = value;
                _label.Visible = value != ConnectionStageState.Inactive;
                switch (value)
                {
                    case ConnectionStageState.InProgress:
                        _label.Icon = Properties.Resources.hourglass_icone_5822_32;
                        _label.Text = GalaxyControlsStrings.str_connecting;
                        break;
                    case ConnectionStageState.Success:
                        _label.Icon = Properties.Resources.accept_green_ok_yes_icon;
                        _label.Text = GalaxyControlsStrings.str_connected;
                        break;
                    case ConnectionStageState.Failure:
                        _label.Icon = Properties.Resources.cancel_icone_9292_48;
                        _label.Text = GalaxyControlsStrings.str_disconnected;
                        break;
                }
            }
        }
    }

    public class SelectSessionEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The list of today's sessions, one line each, of which one can be picked.
    /// </summary>
    public class SelectSessionControl : UserControl
    {
        private readonly ListBox _list = new ListBox();

        public event EventHandler<SelectSessionEventArgs> SelectedIndexChanged;

        public SelectSessionControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            _list.Dock = DockStyle.Fill;
            _list.BorderStyle = BorderStyle.None;
            _list.BackColor = Color.FromArgb(40, 40, 40);
            _list.ForeColor = Color.White;
            _list.Font = new Font(FontFamily.GenericSansSerif, 16F);
            _list.ItemHeight = 36;
            _list.DrawMode = DrawMode.OwnerDrawFixed;
            _list.DrawItem += DrawSession;
            _list.SelectedIndexChanged += (sender, e) =>
            {
                if (SelectedIndexChanged != null)
                    SelectedIndexChanged(this, new SelectSessionEventArgs());
            };
            Controls.Add(_list);
            OnlineModeManagerState = OnlineModeManager.OnlineModeManagerState.SelectionActive;
        }

        /// <summary>
        /// One line per session; null clears the list.
        /// </summary>
        public List<string> SessionInfo
        {
            set
            {
                _list.BeginUpdate();
                _list.Items.Clear();
                if (value != null)
                    foreach (string session in value)
                        _list.Items.Add(session);
                _list.EndUpdate();
            }
        }

        /// <summary>
        /// The picked session, -1 for none.
        /// </summary>
        public int SelectedIndex
        {
            get { return _list.SelectedIndex; }
            set { _list.SelectedIndex = value < _list.Items.Count ? value : -1; }
        }

        public PageExercise.AnimationState SummaryAnimationState { get; set; }

        public OnlineModeManager.OnlineModeManagerState OnlineModeManagerState { get; set; }

        private void DrawSession(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
                return;
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            using (var back = new SolidBrush(selected ? Color.FromArgb(90, 120, 160) : _list.BackColor))
                e.Graphics.FillRectangle(back, e.Bounds);
            TextRenderer.DrawText(e.Graphics, _list.Items[e.Index].ToString(), _list.Font, Rectangle.Inflate(e.Bounds, -8, 0),
                _list.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    /// <summary>
    /// How many base stations are connected, and their state; its info button opens the about
    /// dialog, whose check for updates it passes on.
    /// </summary>
    public class BaseStationConnectionView : UserControl
    {
        private readonly Label _label = new Label();
        private readonly CommonControls.PictureButtonUnfocused _info = new CommonControls.PictureButtonUnfocused();

        public event EventHandler CheckForUpdatesEvent;

        public BaseStationConnectionView()
        {
            BackColor = Color.Transparent;
            _info.ImageNormal = Properties.Resources.info_icon_normal;
            _info.Text = "i";
            _info.ForeColor = Color.White;
            _info.Dock = DockStyle.Left;
            _info.Width = 32;
            _info.Click += ShowInfo;
            _label.Dock = DockStyle.Fill;
            _label.TextAlign = ContentAlignment.MiddleLeft;
            _label.BackColor = Color.Transparent;
            Controls.Add(_label);
            Controls.Add(_info);
            SetState(0, BaseStationConnectionState.NotConnected);
        }

        public int CountConnected { get; private set; }

        public BaseStationConnectionState ConnectionState { get; private set; }

        public void SetState(int numberOfConnected, BaseStationConnectionState state)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => SetState(numberOfConnected, state)));
                return;
            }
            CountConnected = numberOfConnected;
            ConnectionState = state;
            _label.ForeColor = state == BaseStationConnectionState.Ok ? Color.FromArgb(120, 220, 120)
                : state == BaseStationConnectionState.Connecting ? Color.FromArgb(230, 200, 90) : Color.FromArgb(230, 90, 90);
            _label.Text = string.Format("{0}: {1}", state == BaseStationConnectionState.Ok ? GalaxyControlsStrings.str_connected
                : state == BaseStationConnectionState.Connecting ? GalaxyControlsStrings.str_connecting : GalaxyControlsStrings.str_disconnected,
                numberOfConnected);
        }

        private void ShowInfo(object sender, EventArgs e)
        {
            using (var info = new BaseStationConnectionViewInfo())
            {
                info.CheckForUpdatesEvent += (s, args) =>
                {
                    if (CheckForUpdatesEvent != null)
                        CheckForUpdatesEvent(this, EventArgs.Empty);
                };
                info.ShowDialog(FindForm());
            }
        }
    }
}
