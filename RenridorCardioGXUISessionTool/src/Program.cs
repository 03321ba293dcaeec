/*
 * Runs the session tool. Main sets up error handling and the engine, then builds the client, the
 * window and Program; Start runs once the window is shown. Start launches a background thread that
 * retries the server until it connects. That thread then stores the server's hardware
 * registrations, starts the hardware manager and lists today's sessions. Server notifications and
 * page events then reload the list and open or close the exercise controller. After the window
 * closes, Shutdown stops the retries, closes the client and finishes the logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Renridor.CardioGX.Communication.DataContracts;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Engine.Hardware;
using Renridor.CardioGX.UI.Controls;
using Renridor.CardioGX.UI.Controls.Dialogs.ExceptionHandling;
using Renridor.CardioGX.UI.SessionTool.Communication;
using Renridor.CardioGX.UI.SessionTool.Exercise;
using BaseStationConnectionState = Renridor.CardioGX.UI.Controls.BaseStationConnectionState;
using Renridor.CardioGX.Utilities;

namespace Renridor.CardioGX.UI.SessionTool
{
    /// <summary>
    /// The SessionTool: starts the engine in-process (in-memory database), connects to the club's
    /// CardioGX server, takes the hardware registrations from it, starts the hardware service and
    /// shows the main window, whose pages and the server's notifications it joins.
    /// </summary>
    internal class Program
    {
        /// <summary>Wait between attempts to reach an unavailable server.</summary>
        private const int RECONNECT_INTERVAL = 10000;

        private readonly MainWinForm _form;
        private readonly CardioGXClientHelper _client;
        private readonly ExerciseController _controller;
        /// <summary>
        /// Starts empty, so a selection made before the first load maps to no session.
        /// </summary>
        private SessionSettings[] _sessions = new SessionSettings[0];
        /// <summary>
        /// -1 means no session is selected. A selected id survives a reload only if it is still
        /// listed.
        /// </summary>
        private int _selectedSessionId = -1;
        /// <summary>
        /// Written on the UI thread and read by the connect loop on another thread; volatile makes
        /// each read see the latest write.
        /// </summary>
        private volatile bool _closing;

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Exceptions on the UI thread are logged and shown in a dialog. Those on other threads
            // only reach the log.
            Application.ThreadException += (sender, e) => ShowUnexpectedException(e.Exception);
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Logger.HandleException(e.ExceptionObject as Exception);

            // For a guest user the program ends before anything is started.
            if (ApplicationInitializationHelper.CheckIfUserIsGuest())
                return;
            ApplicationInitializationHelper.SetApplicationLocale();
            // Must run before the Program constructor, which subscribes to
            // MMU.Instance.OnlineModeManager.
            StartEngine();
            ApplicationInitializationHelper.CheckForUpdate();

            var client = new CardioGXClientHelper();
            var form = new MainWinForm();
            var program = new Program(form, client);
            // Connecting starts only once the window is visible, so the pages exist for the
            // connection events to update.
            form.Shown += (sender, e) => program.Start();
            Application.Run(form);
            // Reached after Application.Run returns, when the main window has closed.
            program.Shutdown();
        }

        /// <summary>
        /// After the main window has closed, and the engine with its hardware service has stopped
        /// on the application's exit: the client leaves the server and the log writers finish, so
        /// that no thread keeps the program alive.
        /// </summary>
        internal void Shutdown()
        {
            _closing = true;
            try
            {
                // A failure here is logged, so the log writers below still finish.
                _client.CloseClient();
            }
            catch (Exception e)
            {
                Logger.HandleException(e);
            }
            LogWriter.FinishLog();
            Renridor.CardioGX.Engine.Diagnostics.SettingsLogWriter.FinishLog();
        }

        /// <summary>
        /// The engine as the SessionTool runs it: its database in memory.
        /// </summary>
        internal static MMU StartEngine()
        {
            MMU.InitializeTeam2EngineLibrary(MMU.CardioGXApplication.SessionTool);
            return MMU.Instance;
        }

        internal Program(MainWinForm form, CardioGXClientHelper client)
        {
            _form = form;
            _client = client;
            // The exercise model shares this client, so both use the same server connection.
            _controller = new ExerciseController(form.PageExercise, new ExerciseModel(client));

            client.ServiceConnecting += (sender, e) => ShowConnection(ConnectionStageState.InProgress);
            client.ServiceConnected += (sender, e) => ShowConnection(ConnectionStageState.Success);
            client.ConnectionFaulted += (sender, e) => ConnectionLost();
            client.ServiceDisconnected += (sender, e) => ConnectionLost();
            client.ServiceNotAvailable += (sender, e) => ShowConnection(ConnectionStageState.Failure);
            // Only changes to today's list are reloaded, since LoadSessions asks for
            // DateTime.Today.
            client.CallbackSessionListChanged += (sender, e) => { if (e.Value.Date == DateTime.Today) LoadSessions(); };
            client.CallbackSessionChanged += (sender, e) => LoadSessions();

            form.PageSelectSession.SessionSelectionChanged += SessionSelectionChanged;
            form.PageSelectSession.CheckForUpdatesEvent += (sender, e) => UpdaterHelper.CheckForUpdates(false);
            form.PageOpened += (sender, e) => { if (e.Value == ApplicationPages.EXERCISE) _controller.Open(_selectedSessionId); };
            // The list is reloaded on leaving the exercise page, to show changes made while it was
            // open.
            form.PageClosed += (sender, e) => { if (e.Value == ApplicationPages.EXERCISE) { _controller.Close(); LoadSessions(); } };
            form.FormClosing += (sender, e) => _closing = true;

            MMU.Instance.OnlineModeManager.OnlineModeConnected += OnlineModeChanged;
            MMU.Instance.OnlineModeManager.OnlineModeDisconnected += OnlineModeChanged;
        }

        internal MainWinForm Form { get { return _form; } }

        internal SessionSettings[] Sessions { get { return _sessions; } }

        /// <summary>
        /// Shows the select page and connects to the server off the UI thread.
        /// </summary>
        internal void Start()
        {
            _form.PageSelectSession.InitControls();
            // A background thread cannot keep the process alive after Main returns, even while it
            // is still retrying.
            var connect = new Thread(Connect) { IsBackground = true, Name = "Connect to CardioGX server" };
            connect.Start();
        }

        /// <summary>
        /// Connects to the server until it answers; then starts the hardware with the server's
        /// registrations and lists today's sessions.
        /// </summary>
        private void Connect()
        {
            // Each failed attempt waits RECONNECT_INTERVAL (10 s). An attempt that ends without an
            // error but without a connection waits too. The sleep is not cut short, so closing is
            // noticed up to 10 s later.
            while (!_closing)
            {
                try
                {
                    _client.Connect(_client.ServiceAddress, _client.ServicePort);
                    if (_client.IsServiceConnected)
                        break;
                }
                catch (Exception e)
                {
                    LogWriter.AddMessage("Program: server not available: " + e.Message);
                }
                Thread.Sleep(RECONNECT_INTERVAL);
            }
            // When the window closes during the retries, no hardware is started.
            if (_closing)
                return;
            try
            {
                // Order matters: registrations are stored before the hardware manager starts. If
                // any step throws, the later steps are skipped. The list then fills only when a
                // server notification calls LoadSessions.
                StartHardware(_client.GetHardwareSettings());
                HardwareManagerChanged();
                LoadSessions();
            }
            catch (Exception e)
            {
                Logger.HandleException(e);
            }
        }

        /// <summary>
        /// Puts the base stations and transmitters registered on the server into the engine's
        /// database, then starts the hardware service, whose connection state the select page shows.
        /// </summary>
        internal static void StartHardware(HardwareSettings hardware)
        {
            using (IDatastoreSession session = MMU.Changes.CreateDatastoreSession())
            {
                IBaseStationCollection baseStations = MMU.StoredEntityFactory.CreateBasestationCollection();
                ITransmitterCollection transmitters = MMU.StoredEntityFactory.CreateTransmitterCollection();
                session.Load(baseStations);
                session.Load(transmitters);
                // A null array counts as empty. A base station whose serial number is already
                // stored is skipped, so repeated calls add no duplicates.
                foreach (BaseStationSettings settings in hardware.BaseStationSettings ?? new BaseStationSettings[0])
                {
                    if (baseStations.Cast<IBaseStation>().Any(b => b.SerialNumber == settings.SerialNumber))
                        continue;
                    IBaseStation baseStation = MMU.StoredEntityFactory.CreateBasestation(settings.Addresses);
                    baseStation.SerialNumber = settings.SerialNumber;
                    baseStation.Name = settings.Name;
                    baseStation.NickName = settings.NickName;
                    baseStation.EssId = settings.EssId;
                    baseStation.Password = settings.Password;
                    baseStation.Channel = settings.Channel;
                    baseStation.StatusFlags = settings.StatusFlags;
                    baseStation.TeamList = settings.TeamList;
                    baseStation.IsMaster = settings.IsMaster;
                    baseStation.IsConfigured = settings.IsConfigured;
                    session.Save(baseStation);
                }
                foreach (TransmitterSettings settings in hardware.TransmitterSettings ?? new TransmitterSettings[0])
                {
                    // Transmitters are matched by address, so an already stored one is skipped.
                    if (transmitters[settings.Address] != null)
                        continue;
                    ITransmitter transmitter = MMU.StoredEntityFactory.CreateTransmitter(settings.Address, settings.FriendlyName);
                    transmitter.TeamList = settings.TeamList;
                    session.Save(transmitter);
                }
                // The changes are handed to MMU.Changes.Ok before the datastore session is
                // disposed.
                MMU.Changes.Ok(session);
            }
            // Started only after the registrations are saved, so the hardware service starts with
            // them.
            MMU.InitHardwareManager();
        }

        private void HardwareManagerChanged()
        {
            IHardwareManagerReadOnly hardware = MMU.Instance.HardwareManager;
            // The subscription comes before the first snapshot is shown, so no change can fall
            // between them unnoticed.
            hardware.OnConnectionsChange += (sender, e) => ShowBaseStation(e.Value);
            ShowBaseStation(hardware.Connections);
        }

        private void ShowBaseStation(IConnectionsSnapshot connections)
        {
            IBaseStationReadOnly baseStation = connections.ConnectedBaseStation;
            // No station gives NotConnected with a count of 0. A station with Connected status
            // gives Ok, and any other status gives Connecting; both have a count of 1.
            BaseStationConnectionState state = baseStation == null ? BaseStationConnectionState.NotConnected
                : baseStation.ConnectedStatus == BaseStationConnectedStatus.Connected ? BaseStationConnectionState.Ok
                : BaseStationConnectionState.Connecting;
            // Sent through OnUI because this also runs on the connect thread.
            OnUI(() => _form.PageSelectSession.ShowConnectionToBaseStation(baseStation == null ? 0 : 1, state));
        }

        private void OnlineModeChanged(object sender, EventArgs e)
        {
            _form.PageSelectSession.UpdateOnlineModeManagerState(MMU.Instance.OnlineModeManager.State);
        }

        private void ShowConnection(ConnectionStageState state)
        {
            _form.PageSelectSession.ConnectToServerPanel.ConnectionState = state;
        }

        private void ConnectionLost()
        {
            // A faulted connection and a disconnection are both shown as a failed connection.
            ShowConnection(ConnectionStageState.Failure);
        }

        /// <summary>
        /// Lists today's sessions from the server, keeping the one selected.
        /// </summary>
        internal void LoadSessions()
        {
            try
            {
                // On failure the previous list and selection stay as they were.
                _sessions = (_client.GetSessions(DateTime.Today) ?? new SessionSettings[0]).OrderBy(s => s.BeginTime).ToArray();
            }
            catch (Exception e)
            {
                Logger.HandleException(e);
                return;
            }
            // Minutes are truncated: a session named Spin at 18:30 lasting 45.5 min gives "18:30
            // Spin   45 min   " followed by the instructor name.
            List<string> lines = _sessions.Select(s => string.Format("{0:HH:mm}   {1}   {2} min   {3}",
                s.BeginTime, s.Name, (int)s.Duration.TotalMinutes, s.InstructorName)).ToList();
            _form.PageSelectSession.UpdateSessions(lines);
            // The selection follows the session id, not its position. If the selected session
            // moves from index 2 to index 3, 3 is selected. If it is gone, the result is -1, which
            // clears the selection and disables Next.
            int selected = Array.FindIndex(_sessions, s => s.SessionId == _selectedSessionId);
            if (selected < 0)
                _selectedSessionId = -1;
            _form.PageSelectSession.UpdateSelectedSession(selected);
            OnUI(() => _form.PageSelectSession.BtnNextEnabled = selected >= 0);
        }

        private void SessionSelectionChanged(object sender, EventArgs<int> e)
        {
            // Any index outside the list, such as -1 for no selection, gives -1.
            _selectedSessionId = e.Value >= 0 && e.Value < _sessions.Length ? _sessions[e.Value].SessionId : -1;
            _form.PageSelectSession.BtnNextEnabled = _selectedSessionId >= 0;
        }

        private void OnUI(Action action)
        {
            // When called from another thread once the window handle exists, the action is queued
            // to the UI thread and runs later; otherwise it runs at once on the calling thread.
            if (_form.InvokeRequired && _form.IsHandleCreated)
                _form.BeginInvoke(action);
            else
                action();
        }

        private static void ShowUnexpectedException(Exception e)
        {
            Logger.HandleException(e);
            ExceptionDetailsDialog.Show(GalaxyUIStrings.str_application_unexpected_error, GalaxyUIStrings.str_application_unexpected_error_header,
                e.ToString(), MessageBoxIcon.Error);
        }
    }
}
