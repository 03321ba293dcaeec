/*
 * Shows a live group-exercise session: a tile per player, a running clock, a kcal total and a
 * start/stop button, and after the session a summary of zone shares. InitOnlineSession must come
 * first, since it subscribes to the OnlineModeManager whose data events update the tiles, and
 * InitOnlinePlayers only forwards players once a manager is set. Start calls StartSession, while
 * stop calls StopSession and then Disconnect, whose Disconnected event reports the upload. UI
 * changes go through OnUI, which runs them synchronously on the control's thread, and ClosePage
 * drops the subscription and all tiles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.Engine.Hardware;
using Renridor.CardioGX.Engine.OnlineMode;
using Renridor.CardioGX.UI.Controls.CommonControls;
using Renridor.CardioGX.UI.Controls.Dialogs;
using Renridor.CardioGX.UI.Controls.Dialogs.ExceptionHandling;
using Renridor.CardioGX.UI.Controls.UserControls;

namespace Renridor.CardioGX.UI.Controls
{
    /// <summary>
    /// The exercise screen: a tile per player with live heart rate, %HRmax, sport-zone colour and
    /// kcal, the group's kcal total, the start/stop control of the session and, when it is over,
    /// the summary of the time spent in each sport zone. Every public member may be called from
    /// any thread.
    /// </summary>
    public class PageExercise : UserControl
    {
        /// <summary>
        /// The two states SummaryAnimationState reports: Started right after the summary panel is
        /// shown, and EndOfSummaryAnimation SUMMARY_SHOW_TIME later.
        /// </summary>
        public enum AnimationState
        {
            EndOfSummaryAnimation,
            Started
        }

        /// <summary>
        /// Milliseconds between the Started and EndOfSummaryAnimation reports, slept on a
        /// thread-pool thread.
        /// </summary>
        private const int SUMMARY_SHOW_TIME = 3000;

        private readonly Label _lblSessionName = new Label();
        private readonly Label _lblTime = new Label();
        private readonly FlowLayoutPanel _tiles = new FlowLayoutPanel();
        private readonly Panel _summary = new Panel();
        private readonly FlowLayoutPanel _summaryRows = new FlowLayoutPanel();
        private readonly KcalTotalView _kcalTotal = new KcalTotalView();
        private readonly ScrollableImage _advertisements = new ScrollableImage();
        private readonly GradientButton _btnStartStop = new GradientButton();
        private readonly SkinnedButton _btnBack = new SkinnedButton();
        private readonly PictureButton _btnClose = new PictureButton();
        private readonly System.Windows.Forms.Timer _clock = new System.Windows.Forms.Timer();
        /// <summary>
        /// Tiles keyed by player Id; the same tiles are children of _tiles, so adding or removing
        /// one must touch both.
        /// </summary>
        private readonly Dictionary<int, PlayerTile> _playerTiles = new Dictionary<int, PlayerTile>();

        private OnlineModeManager _onlineModeManager;
        /// <summary>
        /// Start before a session runs and Stop while it runs; it picks both the button text and
        /// what a click does.
        /// </summary>
        private SessionControlState _sessionControlState = SessionControlState.Start;
        private DateTime _sessionStart;
        /// <summary>
        /// Set once the user confirmed stop; it turns Back into BackRequest, lets
        /// OnlineModeDisconnected report the upload and ends zone-time recording.
        /// </summary>
        private bool _sessionStopped;
        /// <summary>
        /// Set by StopExerciseConsole; it blocks the start/stop button and, like _sessionStopped,
        /// routes Back without a confirmation.
        /// </summary>
        private bool _consoleStopped;
        private ProgressingForm _progressingForm;
        /// <summary>
        /// The last non-null zone set from incoming data; ShowSummaryAnimation reads each zone's
        /// limits from it, so it must hold every zone a tile recorded or First throws.
        /// </summary>
        private SportZoneSnapCollection _sessionZones;

        public event EventHandler Closed;
        public event EventHandler Back;
        /// <summary>
        /// Raised when Back is clicked after the session ended or the console stopped, without
        /// asking the user.
        /// </summary>
        public event EventHandler BackRequest;
        /// <summary>
        /// Raised on a thread-pool thread, so handlers that touch controls must marshal themselves.
        /// </summary>
        public event EventHandler<EventArgs> BackUnfinishedSession;
        public event EventHandler<EventArgs<AnimationState>> SummaryAnimationState;
        public event EventHandler<SessionTimeEventArgs> SessionTimeAction;
        public event EventHandler<SessionDurationEventArgs> SessionDurationAction;
        /// <summary>
        /// Raised with true when the manager disconnects after the user stopped the session.
        /// </summary>
        public event EventHandler<UploadEventArgs> UploadOnlinesToUIDone;

        public PageExercise()
        {
            BackColor = Color.FromArgb(30, 30, 30);
            ForeColor = Color.White;

            var header = new Panel { Dock = DockStyle.Top, Height = 60, BackColor = Color.Transparent };
            _lblSessionName.Dock = DockStyle.Fill;
            _lblSessionName.Font = new Font(FontFamily.GenericSansSerif, 22F, FontStyle.Bold);
            _lblSessionName.TextAlign = ContentAlignment.MiddleLeft;
            _lblTime.Dock = DockStyle.Right;
            _lblTime.Width = 220;
            _lblTime.Font = new Font(FontFamily.GenericMonospace, 22F, FontStyle.Bold);
            _lblTime.TextAlign = ContentAlignment.MiddleRight;
            _btnClose.Dock = DockStyle.Right;
            _btnClose.Width = 60;
            _btnClose.ImageNormal = Properties.Resources.power_btn_normal;
            _btnClose.ImageMouseOver = Properties.Resources.power_btn_mouse_over;
            _btnClose.ImagePressed = Properties.Resources.power_btn_mouse_down;
            _btnClose.Click += (sender, e) => Raise(Closed);
            header.Controls.Add(_lblSessionName);
            header.Controls.Add(_lblTime);
            header.Controls.Add(_btnClose);

            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 130, BackColor = Color.Transparent };
            _btnBack.Text = "Back";
            _btnBack.Size = new Size(140, 50);
            _btnBack.Location = new Point(20, 40);
            _btnBack.Click += BackClicked;
            _btnStartStop.Size = new Size(200, 60);
            _btnStartStop.Location = new Point(180, 35);
            _btnStartStop.Font = new Font(FontFamily.GenericSansSerif, 16F, FontStyle.Bold);
            _btnStartStop.ForeColor = Color.White;
            _btnStartStop.Colors = new List<Color> { Color.FromArgb(90, 160, 90), Color.FromArgb(40, 100, 40) };
            _btnStartStop.SelectColors = new List<Color> { Color.FromArgb(120, 190, 120), Color.FromArgb(60, 130, 60) };
            _btnStartStop.Click += StartStopClicked;
            _kcalTotal.Location = new Point(400, 5);
            _advertisements.Dock = DockStyle.Right;
            _advertisements.Width = 300;
            bottom.Controls.Add(_btnBack);
            bottom.Controls.Add(_btnStartStop);
            bottom.Controls.Add(_kcalTotal);
            bottom.Controls.Add(_advertisements);

            _tiles.Dock = DockStyle.Fill;
            _tiles.AutoScroll = true;
            _tiles.Padding = new Padding(10);

            // Shares the fill area with _tiles; the two are shown one at a time, _summary only
            // after ShowSummaryAnimation.
            _summary.Dock = DockStyle.Fill;
            _summary.Visible = false;
            _summary.BackColor = Color.FromArgb(40, 40, 40);
            var summaryHeader = new Label
            {
                Dock = DockStyle.Top, Height = 50, Text = GalaxyControlsStrings.logheader_training_summary,
                Font = new Font(FontFamily.GenericSansSerif, 20F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleCenter,
            };
            _summaryRows.Dock = DockStyle.Fill;
            _summaryRows.FlowDirection = FlowDirection.TopDown;
            _summaryRows.Padding = new Padding(40, 10, 10, 10);
            _summary.Controls.Add(_summaryRows);
            _summary.Controls.Add(summaryHeader);

            // Docked controls are laid out from the last added to the first, so header and bottom
            // claim their edges before _tiles and _summary fill what is left; the same order puts
            // _btnClose at the far right of the header and summaryHeader above _summaryRows.
            Controls.Add(_tiles);
            Controls.Add(_summary);
            Controls.Add(bottom);
            Controls.Add(header);

            // A Forms timer ticks on the UI thread, so ShowElapsedTime updates the label without
            // OnUI, once per second.
            _clock.Interval = 1000;
            _clock.Tick += (sender, e) => ShowElapsedTime();
            // Goes through the setter so the button shows "Start" from the first paint.
            SessionControlState = SessionControlState.Start;
        }

        #region Properties

        public SessionControlState SessionControlState
        {
            get { return _sessionControlState; }
            set
            {
                _sessionControlState = value;
                // The field is written on the caller's thread, the button text on the UI thread.
                OnUI(() => _btnStartStop.Text = value == SessionControlState.Start ? "Start" : "Stop");
            }
        }

        public bool KCalTotalVisible
        {
            set { OnUI(() => _kcalTotal.Visible = value); }
        }

        #endregion

        #region Session

        public void InitOnlineSession(IHardwareManagerReadOnly hardwareManager, OnlineModeManager onlineModeManager, OnlineSessionInfo sessionInfo)
        {
            OnUI(() =>
            {
                // Drops the handlers of any earlier manager, so a second call does not leave two
                // managers feeding the tiles.
                Unsubscribe();
                _onlineModeManager = onlineModeManager;
                _onlineModeManager.OnOnlineDataToUIReady += OnlineDataToUIReady;
                _onlineModeManager.OnlineModeDisconnected += OnlineModeDisconnected;
                _onlineModeManager.OnlinePlayerAdded += OnlinePlayerAdded;
                _lblSessionName.Text = sessionInfo.Name;
                _advertisements.Reset(sessionInfo.Advertisements);
                _advertisements.Start();
                _sessionStopped = false;
                _consoleStopped = false;
                // Resets every flag a previous stop set, so one control can run successive
                // sessions.
                _btnStartStop.Enabled = true;
                _summary.Visible = false;
                _tiles.Visible = true;
                _lblTime.Text = TimeText(TimeSpan.Zero);
                _kcalTotal.Init();
            });
        }

        /// <summary>
        /// Shows a tile for each player; tiles of players no longer given are removed.
        /// </summary>
        public void InitOnlinePlayers(IPlayer[] players)
        {
            OnUI(() =>
            {
                // Keys are copied with ToList because removing from the dictionary while
                // enumerating its Keys throws. Example: with tiles for Ids 1 and 2 and players
                // with Ids 2 and 3, tile 1 goes, tile 3 is added and tile 2 keeps its zone times.
                foreach (int gone in _playerTiles.Keys.Except(players.Select(p => p.Id.Value)).ToList())
                {
                    _tiles.Controls.Remove(_playerTiles[gone]);
                    _playerTiles.Remove(gone);
                }
                // Where runs lazily, so a player whose Id appears twice in the array gets one
                // tile: its first copy is in the dictionary by the time the second is tested.
                // Id.Value throws for a player without an Id.
                foreach (IPlayer player in players.Where(p => !_playerTiles.ContainsKey(p.Id.Value)))
                {
                    var tile = new PlayerTile(player);
                    _playerTiles[player.Id.Value] = tile;
                    _tiles.Controls.Add(tile);
                }
                // Without a manager, before InitOnlineSession, the tiles appear but no manager is
                // told.
                if (_onlineModeManager != null)
                    _onlineModeManager.UIOnlinePlayers(players);
            });
        }

        /// <summary>
        /// A player's transmitter sent its first data: the players to show are read again.
        /// </summary>
        private void OnlinePlayerAdded(object sender, EventArgs e)
        {
            // The field is copied so an Unsubscribe on another thread between the check and the
            // call cannot null it.
            OnlineModeManager onlineModeManager = _onlineModeManager;
            if (onlineModeManager != null)
                InitOnlinePlayers(onlineModeManager.GetOnlineExePlayers());
        }

        private void StartStopClicked(object sender, EventArgs e)
        {
            // Clicks do nothing before InitOnlineSession or after StopExerciseConsole.
            if (_onlineModeManager == null || _consoleStopped)
                return;
            if (SessionControlState == SessionControlState.Start)
            {
                // The start time is taken before the call, so the clock and the SessionStart event
                // use the time the manager was given.
                _sessionStart = DateTime.Now;
                // If the manager refuses, the state stays Start and the clock does not run.
                if (!_onlineModeManager.StartSession(_sessionStart))
                    return;
                SessionControlState = SessionControlState.Stop;
                _clock.Start();
                Raise(SessionTimeAction, new SessionTimeEventArgs(SessionTimeEventArgs.SessionUserAction.SessionStart, _sessionStart));
            }
            else if (!_sessionStopped && ShowConfirmationDialog(GalaxyControlsStrings.str_session_stop_confirmation, "Yes", "No") == DialogResult.Yes)
            {
                // Stop needs a confirmation and runs once: _sessionStopped and the disabled button
                // block a second stop. One timestamp feeds StopSession, both events and
                // Disconnect, so the reported duration is exactly stop minus _sessionStart.
                DateTime stop = DateTime.Now;
                _clock.Stop();
                _sessionStopped = true;
                _btnStartStop.Enabled = false;
                _onlineModeManager.StopSession(stop);
                Raise(SessionTimeAction, new SessionTimeEventArgs(SessionTimeEventArgs.SessionUserAction.SessionEnd, stop));
                Raise(SessionDurationAction, new SessionDurationEventArgs(stop - _sessionStart));
                // Disconnect comes last, after _sessionStopped is set, so OnlineModeDisconnected
                // sees the flag and raises UploadOnlinesToUIDone.
                _onlineModeManager.Disconnect(stop);
            }
        }

        private void BackClicked(object sender, EventArgs e)
        {
            // Once the session is over there is nothing to confirm, so the controller is asked
            // directly.
            if (_sessionStopped || _consoleStopped)
            {
                Raise(BackRequest);
                return;
            }
            if (ShowConfirmationDialog(GalaxyControlsStrings.str_back_to_sessionlist_confirmation, "Yes", "No") != DialogResult.Yes)
                return;
            // The clock and button stop before the handler is queued, so no start or stop can
            // happen while the page is being left.
            _clock.Stop();
            _btnStartStop.Enabled = false;
            // The handler waits for the engine to disconnect, so it runs off the UI thread.
            ThreadPool.QueueUserWorkItem(state => Raise(BackUnfinishedSession, EventArgs.Empty));
        }

        private void OnlineModeDisconnected(object sender, EventArgs e)
        {
            // A disconnect before the user stopped the session raises nothing.
            if (_sessionStopped)
                Raise(UploadOnlinesToUIDone, new UploadEventArgs(true));
        }

        /// <summary>
        /// Live data of the players, from the online mode manager's timer thread.
        /// </summary>
        private void OnlineDataToUIReady(object sender, OnlineDataToUIContainerEventArgs e)
        {
            // Empty batches are dropped on the manager's thread without a blocking Invoke.
            if (e.Container == null || e.Container.Count == 0)
                return;
            OnUI(() =>
            {
                foreach (OnlineDataExerciseSortedPair pair in e.Container)
                {
                    PlayerTile tile;
                    // A pair is skipped when it has no player, no samples or no tile, such as data
                    // for a player InitOnlinePlayers has not shown yet.
                    if (pair.Exercise.Player == null || pair.Data.Count == 0 || !_playerTiles.TryGetValue(pair.Exercise.Player.Id.Value, out tile))
                        continue;
                    // A pair without zones keeps the previous set.
                    _sessionZones = pair.Exercise.SportZones ?? _sessionZones;
                    // Only the newest sample is shown; zone time counts only between Start and a
                    // confirmed stop.
                    tile.Show(pair.Data[pair.Data.Count - 1].InstantStat, SessionControlState == SessionControlState.Stop && !_sessionStopped);
                }
                // The total sums every tile's last known kcal, including tiles missing from this
                // batch.
                UpdateKcalTotal(_playerTiles.Values.Sum(t => t.KCal));
            });
        }

        private void ShowElapsedTime()
        {
            // DateTime.Now is read twice, so the label and the event can differ by the time
            // between the reads.
            _lblTime.Text = TimeText(DateTime.Now - _sessionStart);
            Raise(SessionDurationAction, new SessionDurationEventArgs(DateTime.Now - _sessionStart));
        }

        private static string TimeText(TimeSpan time)
        {
            // TotalHours is cast instead of using Hours, so hours do not wrap at a day: 1 h 2 min
            // 3 s gives "01:02:03", and 25 h gives "25:00:00".
            return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        #endregion

        #region Called by the controller

        public void UpdateKcalTotal(int kcal)
        {
            OnUI(() => _kcalTotal.KcalValue = kcal);
        }

        public void DisplayCompleteKcal(bool freeze, long value)
        {
            OnUI(() => _kcalTotal.SetFreezeControl(freeze, value));
        }

        /// <summary>
        /// The summary: for each sport zone the share of the session the players spent in it.
        /// </summary>
        public void ShowSummaryAnimation()
        {
            OnUI(() =>
            {
                // Rows are rebuilt on each call.
                _summaryRows.Controls.Clear();
                // Zones are merged by name, since tiles may hold different SportZoneSnap objects
                // for the same zone; the first object seen gives the colour. Example: two players
                // with 120 s and 60 s in zone A give one entry of 180 s.
                var zones = new Dictionary<string, KeyValuePair<SportZoneSnap, TimeSpan>>();
                foreach (PlayerTile tile in _playerTiles.Values)
                    foreach (KeyValuePair<SportZoneSnap, TimeSpan> zone in tile.ZoneTimes)
                    {
                        KeyValuePair<SportZoneSnap, TimeSpan> sum;
                        zones[zone.Key.Name] = zones.TryGetValue(zone.Key.Name, out sum)
                            ? new KeyValuePair<SportZoneSnap, TimeSpan>(sum.Key, sum.Value + zone.Value) : zone;
                    }
                double total = zones.Values.Sum(z => z.Value.TotalSeconds);
                // Highest zone first, by lower limit.
                foreach (KeyValuePair<SportZoneSnap, TimeSpan> zone in zones.Values.OrderByDescending(z => z.Key.LowerLimit))
                {
                    // Each share is rounded alone, so shares need not sum to 100: 120, 60 and 20 s
                    // of 200 give 60, 30 and 10, but three equal zones give 33 each. With no
                    // recorded time every share is 0.
                    int percent = total > 0 ? (int)Math.Round(100 * zone.Value.TotalSeconds / total) : 0;
                    SportZoneSnap limits = _sessionZones.First(z => z.Name == zone.Key.Name);
                    // An upper limit of int.MaxValue is passed as 0.
                    var row = new SportZoneSummaryRowData(zone.Key.Name, limits.LowerLimit,
                        limits.UpperLimit == int.MaxValue ? 0 : limits.UpperLimit, zone.Key.Color, percent, zone.Value);
                    _summaryRows.Controls.Add(new SportZoneSummaryRowControl { SummaryData = row });
                }
                _tiles.Visible = false;
                _summary.Visible = true;
                _summary.BringToFront();
            });
            // OnUI waits until the panel is shown when the handle exists, so Started follows the
            // display; it is raised on the caller's thread.
            Raise(SummaryAnimationState, new EventArgs<AnimationState>(AnimationState.Started));
            // The end is reported from a pool thread after the sleep, so its handlers must marshal
            // any UI work; the panel itself stays visible.
            ThreadPool.QueueUserWorkItem(state =>
            {
                Thread.Sleep(SUMMARY_SHOW_TIME);
                Raise(SummaryAnimationState, new EventArgs<AnimationState>(AnimationState.EndOfSummaryAnimation));
            });
        }

        /// <summary>
        /// After this, start/stop clicks are ignored and Back goes straight to BackRequest.
        /// </summary>
        public void StopExerciseConsole()
        {
            OnUI(() =>
            {
                _consoleStopped = true;
                _clock.Stop();
                _btnStartStop.Enabled = false;
            });
        }

        public DialogResult ShowConfirmationDialog(string text, string yes, string no)
        {
            // Invoke returns the dialog's result to the calling thread, which waits until the user
            // answers.
            if (InvokeRequired && IsHandleCreated)
                return (DialogResult)Invoke(new Func<DialogResult>(() => ShowConfirmationDialog(text, yes, no)));
            using (var dialog = new DialogForm(DialogFormButtons.YesNo))
            {
                dialog.Radius = 3;
                dialog.DialogText = text;
                dialog.SetButtonsText(yes, no);
                // FindForm gives the owner, and the using block disposes the dialog after it
                // closes.
                return dialog.ShowDialog(FindForm());
            }
        }

        public void ShowUnexpectedExceptionDialog(string text, string header, string details)
        {
            OnUI(() => ExceptionDetailsDialog.Show(FindForm(), text, header, details, MessageBoxIcon.Error));
        }

        public void ShowProgressingDialog()
        {
            OnUI(() =>
            {
                // A second call while one is open does nothing.
                if (_progressingForm != null)
                    return;
                _progressingForm = new ProgressingForm { Radius = 3 };
                _progressingForm.Show(FindForm());
            });
        }

        public void CloseProgressingDialog()
        {
            OnUI(() =>
            {
                if (_progressingForm == null)
                    return;
                // The field is cleared after closing, so the next ShowProgressingDialog opens a
                // new form.
                _progressingForm.Close();
                _progressingForm = null;
            });
        }

        public void BackPage()
        {
            OnUI(() => Raise(Back));
        }

        public void ClosePage()
        {
            OnUI(() =>
            {
                // No manager events reach the page after this until the next InitOnlineSession.
                Unsubscribe();
                _clock.Stop();
                _tiles.Controls.Clear();
                _playerTiles.Clear();
                _summary.Visible = false;
                _tiles.Visible = true;
            });
        }

        /// <summary>
        /// Each step marshals on its own; the progress dialog closes after the tiles are cleared.
        /// </summary>
        public void DisposePage()
        {
            ClosePage();
            CloseProgressingDialog();
        }

        #endregion

        /// <summary>
        /// Repeat calls do nothing, since the field is nulled after the handlers are removed.
        /// </summary>
        private void Unsubscribe()
        {
            if (_onlineModeManager == null)
                return;
            _onlineModeManager.OnOnlineDataToUIReady -= OnlineDataToUIReady;
            _onlineModeManager.OnlineModeDisconnected -= OnlineModeDisconnected;
            _onlineModeManager.OnlinePlayerAdded -= OnlinePlayerAdded;
            _onlineModeManager = null;
        }

        private void OnUI(Action action)
        {
            // Invoke is synchronous, so the caller waits until the action has run; before the
            // handle exists the action runs on the caller's thread.
            if (InvokeRequired && IsHandleCreated)
                Invoke(action);
            else
                action();
        }

        /// <summary>
        /// The handler arrives as a value, so its invocation list is fixed at the call; handlers
        /// run on the calling thread.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// A player's tile: name, heart rate, %HRmax and kcal on the colour of the current sport
        /// zone; while the session runs it counts the time in each zone.
        /// </summary>
        private class PlayerTile : Panel
        {
            private readonly Label _name = new Label();
            private readonly Label _heartRate = new Label();
            private readonly Label _details = new Label();
            /// <summary>
            /// DateTime.MinValue marks a tile that has had no data yet, so its first sample adds no
            /// zone time.
            /// </summary>
            private DateTime _lastUpdate = DateTime.MinValue;
            /// <summary>
            /// Zone of the previous sample, or null when that sample had no heart rate.
            /// </summary>
            private SportZoneSnap _zone;

            public PlayerTile(IPlayer player)
            {
                Size = new Size(230, 150);
                Margin = new Padding(8);
                BackColor = Color.FromArgb(70, 70, 70);
                _name.Dock = DockStyle.Top;
                _name.Height = 34;
                _name.Font = new Font(FontFamily.GenericSansSerif, 14F, FontStyle.Bold);
                _name.Text = player.TransmitterNumber + "  " + player.PlayerName;
                _heartRate.Dock = DockStyle.Fill;
                _heartRate.Font = new Font(FontFamily.GenericSansSerif, 36F, FontStyle.Bold);
                _heartRate.TextAlign = ContentAlignment.MiddleCenter;
                _heartRate.Text = "---";
                _details.Dock = DockStyle.Bottom;
                _details.Height = 30;
                _details.Font = new Font(FontFamily.GenericSansSerif, 12F);
                _details.TextAlign = ContentAlignment.MiddleCenter;
                Controls.Add(_heartRate);
                Controls.Add(_details);
                // _name, added last, docks to the top first, _details takes the bottom and
                // _heartRate fills the middle.
                Controls.Add(_name);
                ZoneTimes = new Dictionary<SportZoneSnap, TimeSpan>();
            }

            public int KCal { get; private set; }

            public Dictionary<SportZoneSnap, TimeSpan> ZoneTimes { get; private set; }

            public string HeartRateText { get { return _heartRate.Text; } }

            public void Show(ExerciseInstantStatistics statistics, bool recording)
            {
                DateTime now = DateTime.Now;
                // The time since the previous sample is credited to that sample's zone: a sample
                // in zone Z at 10:00:00 and the next at 10:00:05 add 5 s to Z. Gaps after samples
                // without heart rate are not counted.
                if (recording && _zone != null && _lastUpdate != DateTime.MinValue)
                {
                    TimeSpan time;
                    ZoneTimes.TryGetValue(_zone, out time);
                    ZoneTimes[_zone] = time + (now - _lastUpdate);
                }
                // _lastUpdate moves even when not recording, so time before Start is never
                // credited.
                _lastUpdate = now;
                _zone = statistics.HR.HasValue ? statistics.SportZone : null;
                // A sample without kcal keeps the previous value, so the group total does not
                // drop.
                if (statistics.KCal.HasValue)
                    KCal = statistics.KCal.Value;
                _heartRate.Text = statistics.HR.HasValue ? statistics.HR.Value.ToString() : "---";
                _details.Text = string.Format("{0} %   {1} kcal", statistics.MaxHRPercent.HasValue ? statistics.MaxHRPercent.Value.ToString() : "--", KCal);
                // Falls back to the constructor's grey when there is no heart rate.
                BackColor = _zone != null ? _zone.Color : Color.FromArgb(70, 70, 70);
            }
        }
    }
}
