/*
 * Tracks live data from the transmitters assigned to players and turns hardware-manager events
 * into per-player OnlineExercise records, markers and batched UI updates. A single lazily created
 * instance subscribes to hardware events in ConnectCore. Each handler resolves or creates the
 * exercise for a transmitter address through UpdateOnlineExercise, updates its status or samples,
 * and queues UI events into a container that a 2-second timer hands to the UI. The expected order
 * is Connect, then SetSession and UpdatePlayer as needed, StartSession, StopSession and
 * Disconnect, whose one-shot timer finishes the teardown. Where locks nest, the code takes the
 * static root first, then the exercise-collection lock, then an exercise's own lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Timers;
using Microsoft.Win32;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Engine.Hardware;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.OnlineMode
{
    /// <summary>
    /// Sealed singleton: only the Instance property constructs it, and Dispose clears that static
    /// reference so a later access builds a new manager.
    /// </summary>
    [Serializable()]
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Expect any error from engine", Scope = "member")]
    public sealed class OnlineModeManager : IDisposable
    {
        #region Constants

        #region PRIVATE CONSTANTS

        /// <summary>
        /// How long the queued disconnect job in hwm_OnTransmitterConnectionChanged sleeps before
        /// deciding what the UI shows for a dropped transmitter: 20 * 1000 = 20,000 ms.
        /// </summary>
        private const int TX_DISCONNECTED_TIMEOUT_MSEC = 20 * 1000; // 20sec, waiting tx interactive mode

        #endregion PRIVATE CONSTANTS
        #endregion

        #region Private Static Constants

        /// <summary>
        /// Staleness limit for live data. DataTimerCallback and the delayed disconnect job treat an
        /// exercise as silent when OnlineDataLastReceiveTime lies in the past and is more than 20 s
        /// old, so the DateTime.MaxValue marker set on disconnect never counts as stale.
        /// </summary>
        private static TimeSpan TX_ONLINEDATA_RECEIVE_TIMEOUT = new TimeSpan(0, 0, 20);
        /// <summary>
        /// CheckRequestOnlineFileHeader asks again for a transmitter's file header once the
        /// previous request is more than 30 s old. The time is measured from the stamp
        /// RequestOnlineFileHeader writes.
        /// </summary>
        private static TimeSpan TX_ONLINEFILEHEADER_REQ_TIMEOUT = new TimeSpan(0, 0, 30);

        #endregion

        #region Enums

        /// <summary>
        /// Manager lifecycle: Disconnected until ConnectCore succeeds, Connected while subscribed,
        /// Recording between StartSession and StopCore, and Disconnecting from Disconnect until
        /// DisconnectCore ends. The last three members are aliases with equal values: OnlineMode
        /// and Running are Recording, and SelectionActive is Disconnected, so comparing against an
        /// alias is the same test.
        /// </summary>
        public enum OnlineModeManagerState
        {
            Connected,
            Recording,
            Disconnecting,
            Disconnected,
            OnlineMode = Recording,
            Running = Recording,
            SelectionActive = Disconnected
        }
        /// <summary>
        /// Session progress is kept apart from the manager state. ConnectCore and StartSession set
        /// Started, and StopSession moves through Stopping to Stopped or Fail. The teamlist handler
        /// and the charger file-deletion handler act differently once the state leaves Started.
        /// </summary>
        public enum SessionState
        {
            Starting,
            Started,
            Stopping,
            Stopped,
            Fail
        }

        #endregion

        #region Events

        public event EventHandler OnlineModeConnected;
        /// <summary>
        /// The disconnect events are raised from Disconnect on the caller's thread, from
        /// DisconnectTimerElapsed on a timer thread, and from Dispose, so subscribers must not
        /// assume any particular thread.
        /// </summary>
        public event EventHandler OnlineModeDisconnecting;
        public event EventHandler OnlineModeDisconnected;
        /// <summary>
        /// Both session events are raised after _syncRoot has been released, on the thread that
        /// called StartSession or StopSession.
        /// </summary>
        public event EventHandler OnlineSessionStarted;
        public event EventHandler OnlineSessionStopped;
        /// <summary>
        /// OnlinePlayerAdded and OnlinePlayerTransmitterStateChanged are delivered on thread-pool
        /// threads by OnPlayerAdded and OnOnlinePlayerTransmitterStateChanged, with each subscriber
        /// called inside its own try/catch.
        /// </summary>
        public event EventHandler OnlinePlayerAdded;
        public event EventHandler<OnlinePlayerEventArgs> OnlinePlayerTransmitterStateChanged;
        /// <summary>
        /// A plain delegate field rather than an event, so assigning it with = replaces every
        /// subscriber. DataTimerCallback and UpdateOnlineDataToUI invoke it with the container's
        /// accumulated data.
        /// </summary>
        public EventHandler<OnlineDataToUIContainerEventArgs> OnOnlineDataToUIReady;

        #endregion

        #region Public Properties
        /// <summary>
        /// Read without any lock, like _state in several handlers and in the data timer.
        /// </summary>
        public OnlineModeManagerState State { get { return _state; } }
        /// <summary>
        /// The connectTime passed to the last successful ConnectCore. It is DateTime.MinValue
        /// before the first connect and after Dispose.
        /// </summary>
        public DateTime ConnectTime { get { return _onlineModeStartTime; } }

        /// <summary>
        /// Connect and/or disconnect delay time, when there are some problem with BT (f.ex poor signal)
        /// </summary>
        public bool ErrorCorrection { get { return _doCorrectErrors; } set { _doCorrectErrors = value; } }

        /// <summary>
        /// After disconnecting available exercises (in data manager)
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long", Justification = "This is logging information")]
        public OnlineExercise[] GetExercises()
        {
            // Takes both the static root lock and the collection lock, so the snapshot cannot
            // interleave with the re-keying done in UpdateOnlineExercise. It returns a new array
            // that callers may iterate after the locks are released.
            lock (_syncRoot)
            {
                lock (_onlineExercisesSyncRoot)
                {
                    List<OnlineExercise> exercises = new List<OnlineExercise>();
                    foreach (var exercise in _onlineExercises.Values)
                    {
                        // Exercises still keyed by transmitter address without a player are left
                        // out, so the markers added through AddOnlineMarkerToPlayers reach only
                        // exercises already matched to a player.
                        if (exercise.Player != null)
                            exercises.Add(exercise);
                    }
                    return exercises.ToArray();
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Central lookup used by every hardware handler. It returns the exercise for a transmitter
        /// address, creating it, re-keying it, assigning a player or starting it as needed. It
        /// returns null when the manager is disconnecting or disconnected, or when the address is
        /// rejected or ignored. It does not lock _onlineExercisesSyncRoot itself; every caller in
        /// this class holds that lock around the call. An exercise is keyed by transmitter address
        /// while it has no player and by player id afterwards.
        /// </summary>
        public OnlineExercise UpdateOnlineExercise(ulong tx_address)
        {
            try
            {
                OnlineExercise exercise = null;
                // While Disconnecting or Disconnected nothing is created or updated and null comes
                // back. Online data still arriving between Disconnect and the disconnect timer is
                // therefore dropped by the callers.
                if (_state != OnlineModeManagerState.Disconnected && _state != OnlineModeManagerState.Disconnecting)
                {
                    bool exerciseExists = false;
                    string Log = "UpdateOnlineExercise: tx_address=" + tx_address + " (" + tx_address.ToString("X") + ")";
                    // Looks first under the id of the player that currently owns this address,
                    // then under the address itself, so player-keyed and address-keyed entries are
                    // both found.
                    exercise = FindOnlineExercise_via_player(tx_address);
                    if (exercise != null)
                    {
                        exerciseExists = true;
                        Log += " exe-tx_address=" + exercise.TxAddress + " (" + exercise.TxAddress.ToString("X") + ")";
                    }
                    // Only key presence matters. The stored value is null for rejected addresses
                    // and holds the transmitter object for addresses whose exercise has no player
                    // yet.
                    bool transmitterExists = _ignoredTransmitters.ContainsKey(tx_address);

                    if (!exerciseExists && !transmitterExists)
                    {
                        ITransmitter transmitter = (MMU.Instance.HardwareManager as HardwareManager).Transmitters[tx_address];
                        // Rejection rule: an address with no hardware transmitter, an unregistered
                        // transmitter, a FriendlyName of -1 or a deleted stored entity is put on
                        // the ignored list with a null value, and null is returned. Later calls
                        // for that address skip this lookup and fall into the final else branch
                        // until UpdatePlayer, AssignPlayer or the player-update overload removes
                        // the address from the list.
                        if (transmitter == null || transmitter.IsRegistered == false || transmitter.FriendlyName == -1 || (transmitter as StoredEntity).State == StoredEntityState.Deleted)
                        {
                            _ignoredTransmitters[tx_address] = null;
                        }
                        else
                        {
                            exercise = CreateOnlineExercise(transmitter);
                            lock (exercise.SyncRoot)
                            {
                                // Without a player, the new exercise is keyed by address and the
                                // address is also put on the ignored list. That keeps its samples,
                                // UI events and header requests back until a player is matched and
                                // the block at the end removes the address. With a player, the
                                // exercise is keyed by player id and started at once. The block at
                                // the end does not run for an exercise created here.
                                if (exercise.Player == null)
                                {
                                    LogWriter.AddMessage(Log + ", creating tx-based exercise");

                                    _ignoredTransmitters[tx_address] = transmitter;
                                    _onlineExercises[tx_address] = exercise;
                                }
                                else
                                {
                                    LogWriter.AddMessage(Log + ", creating player-based exercise, Player_Id=" + exercise.Player.Id);

                                    _onlineExercises[(ulong)exercise.Player.Id] = exercise;
                                    StartOnlineExercise(exercise);
                                }
                            }
                        }
                    }
                    else if (exerciseExists)
                    {
                        //online exercise existed
                        if (exercise.Player == null)
                        {
                            // Worked example: address 26 has a player-less exercise under key 26,
                            // and UpdatePlayer then adds player 7 on transmitter 26. The next call
                            // finds no entry 7, falls back to entry 26, assigns player 7 here and
                            // moves the entry to key 7.
                            IPlayer player = _onlinePlayers.FindByTXAddress(tx_address);
                            if (player != null)
                            {
                                lock (exercise.SyncRoot)
                                {
                                    LogWriter.AddMessage(Log + ", assign player, Player_Id=" + player.Id + ", TransmitterChanged=" + exercise.TransmitterChanged);

                                    exercise.Player = player;
                                    if (exercise.SportZones != null)
                                        exercise.Player.PlayerSportZoneSet(exercise.SportZones);
                                    // Resets the time-sync values to "unknown": MinValue means no
                                    // header has been requested, and MaxValue means the file start
                                    // time is unknown. Until a new header arrives, the data
                                    // handler stores no samples, because it needs a start time
                                    // below MaxValue, and CheckRequestOnlineFileHeader reports a
                                    // request as due.
                                    exercise.TxHeaderRequestTimestamp = DateTime.MinValue;
                                    exercise.TransmitterTimeDiff = TimeSpan.MinValue;
                                    exercise.TransmitterFileStartTime = DateTime.MaxValue;
                                    _onlineExercises[(ulong)player.Id] = exercise;
                                    _onlineExercises.Remove(exercise.TxAddress);
                                }
                            }
                        }
                        else if ((exercise.TransmitterChanged || exercise.TxAddress == 0) && exercise.Player != null
                            && exercise.Player.TransmitterAddress == tx_address)
                        { //update address of existing online exercise
                            // Reached after the player-update overload has flagged a transmitter
                            // change, or has created a player-keyed exercise with TxAddress 0. The
                            // exercise takes the reporting address only when it equals the
                            // player's current address. For example, a player moved from 26 to 27
                            // takes 27 on the first report from 27.
                            LogWriter.AddMessage(Log + ", online exercise address updating, Player_Id=" + exercise.Player.Id +
                                ", tx changed=" + exercise.TransmitterChanged +
                                " to=" + tx_address + " (" + tx_address.ToString("X") + "); Player.TransmitterNumber=" +
                                exercise.Player.TransmitterNumber + "; -TransmitterAddress=" + exercise.Player.TransmitterAddress.Value +
                                " (" + exercise.Player.TransmitterAddress.Value.ToString("X") + ")");

                            exercise.TransmitterChanged = false;
                            exercise.TxAddress = tx_address;
                            exercise.TxHeaderRequestTimestamp = DateTime.MinValue;
                            exercise.TransmitterTimeDiff = TimeSpan.MinValue;
                            exercise.TransmitterFileStartTime = DateTime.MaxValue;
                        }
                    }
                    else
                    {
                        // Reached only for an address that has no exercise and is already on the
                        // ignored list. The case is logged and null is returned.
                        string msg = "Transmitter not exists on online collection, ignored=" + transmitterExists + Environment.NewLine +
                                    "tx address=" + tx_address + " (" + tx_address.ToString("X") + ")";

                        LogWriter.AddMessage(msg);

                        if (transmitterExists == false)
                        {
                            Team2EngineException emptyTransmitterException = new Team2EngineException(msg);
                            throw emptyTransmitterException;
                        }
                    }
                    // Runs only for an exercise that existed on entry, never for one created in
                    // this call.
                    if (exerciseExists)
                    {
                        lock (exercise.SyncRoot)
                        {
                            // A transmitter still flagged no-pulse or out-of-range is marked
                            // Online when its exercise is Ongoing, otherwise SemiOnline.
                            if (exercise.TransmitterStatus.NoPulse || exercise.TransmitterStatus.OutOfRange)
                            {
                                if (exercise.OnlineExerciseStatus == OnlineExerciseStatus.Ongoing)
                                    exercise.TransmitterState = OnlineExercise.OnlineExerciseStates.Online;
                                else
                                    exercise.TransmitterState = OnlineExercise.OnlineExerciseStates.SemiOnline;
                            }
                            // The exercise, its player and the reporting address must all agree.
                            // The address then leaves the ignored list, which releases samples and
                            // header requests for it. A Stopped exercise is started, which clears
                            // the UI container and adds a session-start marker during recording.
                            if (exercise.TxAddress > 0 && exercise.Player != null && exercise.Player.TransmitterAddress == tx_address)
                            {
                                if (transmitterExists)
                                    _ignoredTransmitters.Remove(tx_address);

                                if (exercise.OnlineExerciseStatus == OnlineExerciseStatus.Stopped)
                                {
                                    LogWriter.AddMessage("Starting stopped exe, Player_Id=" + exercise.Player.Id + ", TxAddress=" + exercise.TxAddress +
                                        " (" + exercise.TxAddress.ToString("X") + "), tx_address=" + tx_address + " (" + tx_address.ToString("X") + ")");

                                    StartOnlineExercise(exercise);
                                }

                            }
                        }
                    }
                }

                return exercise;
            }
            catch (Team2EngineException e)
            {
                // Only Team2EngineException is turned into a null result here. Other exceptions,
                // such as one from the hardware lookup, reach the calling handler.
                Logger.HandleException(e);
            }
            return null;
        }

        /// <summary>
        /// Applies a player update from the UI side. It finds the exercise by player id and creates
        /// a player-keyed one with TxAddress 0 when none exists. Otherwise it records a transmitter
        /// change and assigns the player. It returns false only for a null player, and any
        /// exception is logged and rethrown.
        /// </summary>
        public bool UpdateOnlineExercise(ulong current_player_tx_address, IPlayer update_player)
        {
            if (update_player != null)
            {
                try
                {
                    string Log = "UpdateOnlineExercise: current_player_tx_address=" + current_player_tx_address + "; update_player_Id=" + update_player.Id;

                    lock (_syncRoot)
                    {
                        OnlineExercise exercise = null;
                        lock (_onlineExercisesSyncRoot)
                        {
                            exercise = FindOnlineExercise(update_player);
                        }
                        if (exercise == null)
                        {
                            //engine can't work without online exercise + player,
                            //basestation or transmitter connection update should be sent to engine, to
                            //create new online exercise (and assign player)
                            ITransmitter device = (MMU.Instance.HardwareManager as HardwareManager).Transmitters[update_player.TransmitterAddress.Value];
                            lock (_onlineExercisesSyncRoot)
                            {
                                exercise = CreateOnlineExercise(update_player, device);
                                lock (exercise.SyncRoot)
                                {
                                    // TxAddress 0 marks an address that is not yet confirmed, and
                                    // such an exercise stays out of every TxAddress > 0 test. For
                                    // example, player 7 on transmitter 26 gets key 7 with
                                    // TxAddress 0; once player 7 is in the online player
                                    // collection, the next event from 26 makes
                                    // UpdateOnlineExercise(ulong) copy 26 in.
                                    exercise.TxAddress = 0;
                                    _onlineExercises[(ulong)update_player.Id] = exercise;
                                }
                            }
                            Log += ", created player_id-key based exe";
                        }
                        else
                        {
                            lock (_onlineExercisesSyncRoot)
                            {
                                lock (exercise.SyncRoot)
                                {
                                    // Compares the caller's previous address with the player's
                                    // current one. On a change the exercise takes the new address
                                    // and TransmitterChanged is set, which
                                    // UpdateOnlineExercise(ulong) clears when that address
                                    // reports. For example, a call with 26 for a player now on 27
                                    // sets TxAddress to 27.
                                    if (current_player_tx_address != update_player.TransmitterAddress.Value)
                                    {
                                        exercise.TxAddress = update_player.TransmitterAddress.Value;
                                        exercise.TransmitterChanged = true;
                                        Log = Log + ", update online exe tx from=" + current_player_tx_address +
                                            " (" + current_player_tx_address.ToString("X") + ") to=" + exercise.TxAddress +
                                            " (" + exercise.TxAddress.ToString("X") + ")";
                                    }
                                    // An exercise without a player was still keyed by address. It
                                    // is stored under the player id, and the entry under the
                                    // player's current transmitter address is removed.
                                    if (exercise.Player == null)
                                    {
                                        _onlineExercises[(ulong)update_player.Id] = exercise;
                                        _onlineExercises.Remove(update_player.TransmitterAddress.Value);
                                        Log += "; created and removed online exe";
                                    }
                                    exercise.Player = update_player;
                                    // Resets the sync values to "unknown" so that a fresh file
                                    // header is requested and sample storage waits for it.
                                    exercise.TxHeaderRequestTimestamp = DateTime.MinValue;
                                    exercise.TransmitterTimeDiff = TimeSpan.MinValue;
                                    exercise.TransmitterFileStartTime = DateTime.MaxValue;
                                    // The confirmed address leaves the ignored list, so its
                                    // samples and header requests are no longer held back.
                                    if (_ignoredTransmitters.ContainsKey(exercise.TxAddress))
                                        _ignoredTransmitters.Remove(exercise.TxAddress);
                                }
                            }
                            Log += "; assign & update";
                        }

                        lock (exercise.SyncRoot)
                        {
                            //Exercise.Player is probably different player object than update_player
                            if (exercise.SportZones != null)
                                exercise.Player.PlayerSportZoneSet(exercise.SportZones);
                        }

                        LogWriter.AddMessage(Log);

                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Logged and rethrown, unlike the single-address overload, so UI-side callers
                    // see the failure.
                    Logger.HandleException(e);
                    LogWriter.AddMessage(e.Message);
                    throw;
                }
            }
            return false;
        }

        #endregion
        #region Private Static Fields

        /// <summary>
        /// Static, so it also guards singleton creation in Instance. Most public methods and
        /// hardware handlers serialize on it, and Monitor locks are reentrant, so nested calls such
        /// as ConnectTimer_Elapsed into ConnectCore do not block themselves.
        /// </summary>
        private static object _syncRoot = new object();

        #endregion

        #region Private Fields

        /// <summary>
        /// Set at the very end of Dispose. Instance refuses to hand out an object with this flag
        /// set.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Guards _onlineExercises and is also held around most changes to _ignoredTransmitters. It
        /// is taken after _syncRoot whenever both are held.
        /// </summary>
        private object _onlineExercisesSyncRoot = new object();
        /// <summary>
        /// Replaced as a whole by UIOnlinePlayers. A non-empty list is what lets StopSession and
        /// Disconnect mark a recording as recorded. The data handler keeps raising
        /// OnlinePlayerAdded for a player with data that is missing from this list.
        /// </summary>
        private List<IPlayer> _uiOnlinePlayers = new List<IPlayer>();//players which was sent to UI

        #endregion

        #region Contructors & Destructors
        /// <summary>
        /// Private, so Instance is the only creator. The manager starts Disconnected with empty
        /// collections. The connect and disconnect timers are one-shot and idle until started. The
        /// data timer starts at once (due time 0) and then fires every 2000 ms until Dispose.
        /// </summary>
        private OnlineModeManager()
        {
            _disposed = false;

            //Collection of IOnlineExercies objects
            _onlineExercises = new Dictionary<ulong, OnlineExercise>();
            _ignoredTransmitters = new Dictionary<ulong, ITransmitter>();
            _appearedTransmitters = new Dictionary<ulong, int>();
            _onlinePlayers = new OnlinePlayerCollection();
            _uiOnlinePlayers = new List<IPlayer>();
            _dataToUIContainer = new OnlineDataToUIContainer();
            _trainingSessionPrivate = null;
            _state = OnlineModeManagerState.Disconnected;
            _session_state = SessionState.Starting;
            _session_recorded = false;
            _session_canceled = false;
            _session_stopped = false;
            _doCorrectErrors = false;
            _onlineModeStartTime = DateTime.MinValue;

            //time which engine waits before reconnecting after failed connect (usually must before required basestation connection)
            _connectTimer = new System.Timers.Timer(3000d);
            // One-shot. Every refused ConnectCore restarts it, so retries repeat every 3 s until
            // the state is Disconnected.
            _connectTimer.AutoReset = false;
            _connectTimer.Elapsed += new ElapsedEventHandler(ConnectTimer_Elapsed);

            //time which engine waits before cleaning data after mass disconnect (all transmitters without pulse for 1+s)
            _disconnectTimer = new System.Timers.Timer(2000d);
            // One-shot, so DisconnectTimerElapsed runs once for each DisconnectPrepareCore.
            _disconnectTimer.AutoReset = false;
            _disconnectTimer.Elapsed += new ElapsedEventHandler(DisconnectTimerElapsed);

            _dataTimer = new System.Threading.Timer(DataTimerCallback, null, 0, 2000);//data sending timer

            // SystemEvents.TimeChanged is a static event, so the handler is static and Dispose
            // removes it explicitly.
            SystemEvents.TimeChanged += // Raised when the system time has been changed.
                new EventHandler(SystemEvents_TimeChanged);
        }

        /// <summary>
        /// Double-checked creation: the first null test runs without a lock and relies on the
        /// volatile field, and the second runs under _syncRoot. A constructor failure is wrapped in
        /// Team2EngineOnlineModeException. Dispose clears _instance, so the next access after
        /// disposal builds a new manager.
        /// </summary>
        internal static OnlineModeManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            try
                            {
                                _instance = new OnlineModeManager();
                            }
                            catch (Exception exp)
                            {
                                if (_instance != null)
                                {
                                    _instance.Dispose();
                                    _instance = null;
                                }
                                throw new Team2EngineOnlineModeException("Couldn't create OnlineModeManager instance", exp);
                            }
                        }
                    }
                }
                if (_instance._disposed)
                    throw new ObjectDisposedException("_instance", "OnlineModeManager has been disposed");
                return _instance;
            }
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Only logs the new UTC and local times with the OS and assembly versions. Nothing else
        /// reacts to a clock change here, although several timeouts compare stored times with
        /// DateTime.Now.
        /// </summary>
        static void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            LogWriter.AddMessage("Time changed: Utc=" + DateTime.UtcNow + "; Local=" + DateTimeOffset.Now
                + "; IsDaylightSavingTime=" + DateTime.Now.IsDaylightSavingTime()
                + "; Os version: " + Environment.OSVersion.Version
                + "; App version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version
                );
        }

        /// <summary>
        /// Runs on a timer thread 3 s after ConnectCore refused to connect. It retries with the
        /// current time and the last error-correction flag, and a still-pending state restarts the
        /// timer, so retries continue until a disconnect has completed.
        /// </summary>
        private void ConnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_syncRoot)
            {
                LogWriter.AddMessage("Re-connecting...");
                Connect(DateTime.Now, _doCorrectErrors);
            }
        }

        /// <summary>
        /// Runs every 2 s on a thread-pool timer thread. While the manager is connected or
        /// recording and the session is not stopped, it hands the UI data to OnOnlineDataToUIReady.
        /// It then reports exercises that have gone silent as disconnected through
        /// hwm_OnTransmitterConnectionChanged.
        /// </summary>
        private void DataTimerCallback(object sender)
        {
            if (_dataToUIContainer != null && OnOnlineDataToUIReady != null &&
                _state != OnlineModeManagerState.Disconnecting && _state != OnlineModeManagerState.Disconnected && _session_stopped == false)
            {
                // Only a non-empty container is handed to subscribers, so they get no empty
                // batches.
                if (_dataToUIContainer.Count > 0)
                    OnOnlineDataToUIReady(this, new OnlineDataToUIContainerEventArgs(_dataToUIContainer.Data));

                List<ulong> deviceAddresses = new List<ulong>();
                List<bool> transmittersConnected = new List<bool>();
                lock (_syncRoot)
                {
                    lock (_onlineExercisesSyncRoot)
                    {
                        if (_onlineExercises != null)
                        {
                            foreach (OnlineExercise exercise in _onlineExercises.Values)
                            {
                                lock (exercise.SyncRoot)
                                {
                                    // An exercise counts as silent when its address is known and
                                    // not ignored, its data has begun, and its last receive time
                                    // is in the past and more than 20 s old. For example, data
                                    // last received at 10:00:00 is reported by the tick at
                                    // 10:00:21. The disconnect path then sets the time to
                                    // MaxValue, so the next tick does not report it again.
                                    if (exercise.TxAddress > 0 && _ignoredTransmitters.ContainsKey(exercise.TxAddress) == false &&
                                        exercise.DataBegin > DateTime.MinValue &&
                                        exercise.OnlineDataLastReceiveTime < DateTime.Now &&
                                        DateTime.Now - exercise.OnlineDataLastReceiveTime > TX_ONLINEDATA_RECEIVE_TIMEOUT)
                                    {
                                        deviceAddresses.Add(exercise.TxAddress);
                                        transmittersConnected.Add(false);
                                        LogWriter.AddMessage("No online data for while: tx_addres=" + exercise.TxAddress +
                                            " (" + exercise.TxAddress.ToString("X") + "), LastReceiveTime=" + exercise.OnlineDataLastReceiveTime);
                                    }
                                }
                            }
                        }
                    }
                }
                // The disconnect report runs after all locks here have been released; it takes
                // _syncRoot itself.
                if (deviceAddresses.Count > 0)
                    hwm_OnTransmitterConnectionChanged(deviceAddresses.ToArray(), transmittersConnected.ToArray());
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Handles a transmitter's file-header reply. It resolves the exercise, passes the header
        /// time to the exercise, which may produce a UI event, and marks the request as answered.
        /// </summary>
        private void hwm_OnOnlineHeaderRecieved(object sender, TransmitterOnlineHeaderEventArgs e)
        {
            if (e == null || e.OnlineHeader == null)
                return;
            try
            {
                lock (_syncRoot)
                {
                    OnlineDataToUIEventsArgs uiEvent = null;
                    OnlineExercise exercise = null;
                    lock (_onlineExercisesSyncRoot)
                    {
                        exercise = UpdateOnlineExercise(e.Address);
                    }

                    // Player-less exercises sit on the ignored list, so they take no header until
                    // a player has been matched.
                    if (exercise != null && exercise.TxAddress > 0 && _ignoredTransmitters.ContainsKey(exercise.TxAddress) == false)
                    {
                        uiEvent = exercise.OnTransmitterOnlineFileHeader(e.OnlineHeader.DateTime);

                        // A UI event is queued only for an exercise with a player whose first
                        // valid data has already arrived.
                        if (uiEvent != null && exercise.Player != null && exercise.DataBegin > DateTime.MinValue)
                        {
                            if (_dataToUIContainer != null)
                                _dataToUIContainer.Add(exercise, uiEvent);
                        }

                        lock (exercise.SyncRoot)
                        {
                            // MaxValue marks the request as answered. The 30-s retry test in
                            // CheckRequestOnlineFileHeader needs a timestamp earlier than now,
                            // which MaxValue never is.
                            exercise.TxHeaderRequestTimestamp = DateTime.MaxValue;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.HandleException(exp);
            }
        }

        /// <summary>
        /// Turns a base-station status report into connected or disconnected flags for every
        /// exercise that has an address. An address counts as connected only when it appears in the
        /// first of the two ConnectedTransmitters lists; the second list is not read. For example,
        /// exercises on 26 and 27 with list 0 = {26} give (26, true) and (27, false).
        /// </summary>
        private void hwm_OnBaseStationStatusChange(object sender, DeviceStatusEventArgs e)
        {
            IDevice device = e.Device;
            if (device == null)
                return;

            BasestationStatus status = device.Status;
            // A report whose transmitter list does not have exactly two entries is dropped without
            // any change.
            if (status == null || status.ConnectedTransmitters == null || status.ConnectedTransmitters.Length != 2)
                return;

            OnlineExercise[] exercises = null;
            lock (_onlineExercisesSyncRoot)
            {
                // The values are copied under the collection lock so that iteration cannot race
                // with re-keying. The copy is then read without locks.
                exercises = new OnlineExercise[_onlineExercises.Count];
                _onlineExercises.Values.CopyTo(exercises, 0);
            }

            List<ulong> deviceAddresses = new List<ulong>();
            List<bool> transmittersConnected = new List<bool>();
            for (int i = 0; i < exercises.Length; i++)
            {
                bool found = false;
                if (exercises[i].TxAddress > 0)
                {
                    deviceAddresses.Add(exercises[i].TxAddress);
                    if (status.ConnectedTransmitters[0] != null)
                    {
                        foreach (var item in status.ConnectedTransmitters[0])
                        {
                            if (item == exercises[i].TxAddress)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    transmittersConnected.Add(found);
                }
            }
            hwm_OnTransmitterConnectionChanged(deviceAddresses.ToArray(), transmittersConnected.ToArray());
        }

        private void hwm_OnBaseStationResponse(object sender, BaseStationResponseEventArgs e)
        {
            if (e.ErrorCode == 0)
            {
                if (e.Request == "WRITE_BS_TEAM_LIST")
                {
                }
            }
        }

        /// <summary>
        /// Keeps the base station's team list in line with the manager. Outside an active session,
        /// a differing list is handed back through ReturnTeamlist. During a session, the list is
        /// rewritten from the online players' transmitter addresses through UpdateBSTeamlist.
        /// </summary>
        private void hwm_OnBaseStationTeamlist(object sender, BaseStationTeamlistEventArgs e)
        {
            Teamlist updateTeamlist = new Teamlist(e.Teamlist);

            // The session counts as inactive when it is stopped, stopping or failed, or when the
            // manager is disconnecting or disconnected.
            if (_session_stopped || _session_state == SessionState.Stopping || _session_state == SessionState.Stopped ||
                _session_state == SessionState.Fail ||
                _state == OnlineModeManagerState.Disconnecting || _state == OnlineModeManagerState.Disconnected)
            {
                Teamlist teamList = new Teamlist((MMU.Instance.HardwareManager.BaseStations.MasterBaseStation as IBaseStation).TeamList);
                // Two one-way differences make a set comparison: both are empty only when the
                // lists hold the same addresses. For example, an incoming {26, 27} against a
                // stored {26} gives {27} and {}, so the list is returned.
                Teamlist currentDifference = updateTeamlist.Difference(teamList);
                Teamlist teamListDifference = teamList.Difference(updateTeamlist);
                if (currentDifference.Count > 0 || teamListDifference.Count > 0)
                    ReturnTeamlist();
            }
            else
            {
                // During a session, an empty report or one whose first entry is empty is not
                // treated as a mismatch.
                if (e.Teamlist != null && e.Teamlist.Length > 0 && e.Teamlist[0].Length > 0)
                {
                    Teamlist sessionTeamList = new Teamlist();
                    // Each online player must have a transmitter address here, because reading
                    // Value on an empty nullable throws InvalidOperationException.
                    foreach (var p in _onlinePlayers)
                        sessionTeamList.Add(new Teamlist.Item(p.TransmitterAddress.Value));
                    Teamlist currentDifference = updateTeamlist.Difference(sessionTeamList);
                    Teamlist teamListDifference = sessionTeamList.Difference(updateTeamlist);
                    if (currentDifference.Count > 0 || teamListDifference.Count > 0)
                    {
                        LogWriter.AddMessage("hwm_OnBaseStationTeamlist > UpdateBSTeamlist: onlinePlayers.Count=" + _onlinePlayers.Count);

                        //teamlist update maintains that online exercises have right player objects reference
                        UpdateBSTeamlist(_onlinePlayers);
                    }
                }
            }
        }

        private void hwm_OnConnectionsChange(object sender, EventArgs<IConnectionsSnapshot> e)
        {
            // Returns without action when the snapshot has no connected base station or its status
            // lacks the two-element transmitter list.
            IBaseStationReadOnly basestation = e.Value.ConnectedBaseStation;
            if (basestation == null)
                return;

            if (basestation.Status == null || basestation.Status.ConnectedTransmitters == null || basestation.Status.ConnectedTransmitters.Length != 2)
                return;

            if (basestation == null)
            {
                OnlineExercise[] exercises = null;
                lock (_onlineExercisesSyncRoot)
                {
                    exercises = new OnlineExercise[_onlineExercises.Count];
                    _onlineExercises.Values.CopyTo(exercises, 0);
                }

                List<ulong> deviceAddresses = new List<ulong>();
                List<bool> transmittersConnected = new List<bool>();
                for (int i = 0; i < exercises.Length; i++)
                {
                    if (exercises[i].TxAddress > 0)
                    {
                        deviceAddresses.Add(exercises[i].TxAddress);
                        transmittersConnected.Add(false);
                    }
                }
                hwm_OnTransmitterConnectionChanged(deviceAddresses.ToArray(), transmittersConnected.ToArray());
            }
        }

        private void hwm_OnTransmitterConnectionOpen(object sender, TransmitterAddressEventArgs e)
        {
            // Wraps a single open event into the one-element arrays that
            // hwm_OnTransmitterConnectionChanged expects, flagged as connected.
            ulong[] addresses = new ulong[] { e.Address };
            bool[] connected_statuses = new bool[] { true };
            hwm_OnTransmitterConnectionChanged(addresses, connected_statuses);
        }
        private void hwm_OnTransmitterConnectionClose(object sender, TransmitterAddressEventArgs e)
        {
            // Same as the open wrapper, with the single address flagged as disconnected.
            ulong[] addresses = new ulong[] { e.Address };
            bool[] connected_statuses = new bool[] { false };
            hwm_OnTransmitterConnectionChanged(addresses, connected_statuses);
        }

        /// <summary>
        /// Applies connection changes given as parallel arrays: index i of each array belongs
        /// together, and the flag array must be at least as long as the address array. For each
        /// address it resolves the exercise, updates its status and raises a state-changed event.
        /// Header requests collected for transmitters that have come back are sent after the loop.
        /// </summary>
        private void hwm_OnTransmitterConnectionChanged(ulong[] addresses, bool[] transmittersConnected)
        {
            // Dropped only while Disconnected. Disconnecting still passes this test, but
            // UpdateOnlineExercise then returns null for every address, so nothing changes.
            if (_state == OnlineModeManagerState.Disconnected)
                return;
            try
            {
                lock (_syncRoot)
                {
                    List<OnlineExercise> sendRequests = new List<OnlineExercise>();
                    for (int addr = 0; addr < addresses.Length; addr++)
                    {
                        WaitCallback disconnectedInformCallback = null;

                        ulong address = addresses[addr];
                        bool Connected = transmittersConnected[addr];

                        OnlineExercise exercise = null;
                        lock (_onlineExercisesSyncRoot)
                        {
                            // Addresses that resolve to no exercise (ignored, rejected, or manager
                            // disconnecting) are skipped.
                            exercise = UpdateOnlineExercise(address);
                            if (exercise == null)
                                continue;
                        }

                        // An address unknown to the hardware manager gets no status update and no
                        // state-changed event.
                        ITransmitter transmitter = (MMU.Instance.HardwareManager as HardwareManager).Transmitters[address];
                        if (transmitter != null)
                        {
                            if (Connected)
                            {
                                lock (exercise.SyncRoot)
                                {
                                    // A transmitter returning from no-pulse or out-of-range needs
                                    // a fresh header before time sync can restart.
                                    // CheckRequestOnlineFileHeader decides whether a request is
                                    // due.
                                    if (exercise.TransmitterStatus.NoPulse || exercise.TransmitterStatus.OutOfRange)
                                    {
                                        if (CheckRequestOnlineFileHeader(exercise))
                                            sendRequests.Add(exercise);
                                    }

                                    exercise.TransmitterStatus.BatteryLifePercent = transmitter.BatteryLeftPercent;
                                }
                            }
                            else
                            { // if (Connected == false)
                                lock (exercise.SyncRoot)
                                {
                                    // A transmitter that lost its connection while still having
                                    // pulse is treated as out of range. One reporting no pulse
                                    // also gets memory-full and critical-battery flags copied in.
                                    // Those two flags are only set here, never cleared.
                                    if (transmitter.IsNoPulse == false)
                                    {
                                        exercise.OnTransmitterOutOfRange();
                                    }
                                    else
                                    {
                                        exercise.OnTransmitterNoPuls();
                                        if (transmitter.MemoryStatus == MemoryStatus.Full)
                                            exercise.TransmitterStatus.MemoryFull = true;
                                        if (transmitter.IsBatteryCritical)
                                            exercise.TransmitterStatus.BatteryLow = true;
                                    }
                                }

                                // Applies only to non-ignored exercises whose data has begun.
                                // Setting the last receive time to MaxValue keeps the 2-s timer
                                // from reporting the same outage again. A thread-pool job then
                                // waits before deciding what the UI shows.
                                if (_ignoredTransmitters.ContainsKey(address) == false && exercise.DataBegin > DateTime.MinValue)
                                {
                                    exercise.OnlineDataLastReceiveTime = DateTime.MaxValue;
                                    if (disconnectedInformCallback == null)
                                        disconnectedInformCallback = (obj) =>
                                        {
                                            LogWriter.AddMessage(address + " (" + address.ToString("X") + ") tx not connected, wait for 20 sec before send '---' to UI");

                                            // Holds a thread-pool thread for the full 20 s. One
                                            // job is queued for each disconnect report, so
                                            // repeated reports queue several jobs.
                                            Thread.Sleep(TX_DISCONNECTED_TIMEOUT_MSEC);

                                            lock (exercise.SyncRoot)
                                            {
                                                // After the wait, an exercise still flagged no-pulse
                                                // or out-of-range, or one whose data is older than
                                                // 20 s, gets an instant-statistics update computed
                                                // from empty RR and HR_1 collections, which the log
                                                // calls '---'. The transmitter status is requested
                                                // whether or not that update was sent.
                                                if (exercise.TransmitterStatus.NoPulse || exercise.TransmitterStatus.OutOfRange ||
                                                    (exercise.OnlineDataLastReceiveTime < DateTime.Now &&
                                                     DateTime.Now - exercise.OnlineDataLastReceiveTime > TX_ONLINEDATA_RECEIVE_TIMEOUT))
                                                {
                                                    if (exercise.Player != null && _dataToUIContainer != null)
                                                    {
                                                        LogWriter.AddMessage(address + " (" + address.ToString("X") + ") tx not connected send '---' to UI after 20 sec");
                                                        OnlineDataToUIEventsArgs uiEvent = new OnlineDataToUIEventsArgs();
                                                        uiEvent.InstantStat = exercise.GetInstantStatistics(new ExerciseDataCollection(ExerciseDataType.RR), new ExerciseDataCollection(ExerciseDataType.HR_1));
                                                        _dataToUIContainer.Add(exercise, uiEvent);
                                                    }
                                                }

                                                LogWriter.AddMessage("Checking tx status: " + address + " (" + address.ToString("X"));

                                                HardwareManager hwm = MMU.Instance.HardwareManager as HardwareManager;
                                                hwm.TransmittersGetStatus(exercise.TxAddress);
                                            }
                                        };
                                    ThreadPool.QueueUserWorkItem(disconnectedInformCallback);
                                }
                            }

                            // Raised for both connect and disconnect. The delivery itself is
                            // queued to the thread pool.
                            OnOnlinePlayerTransmitterStateChanged(exercise);
                        }
                    }

                    // Requests go out only after every exercise lock taken in the loop has been
                    // released, while _syncRoot is still held.
                    if (sendRequests.Count > 0)
                    {
                        foreach (OnlineExercise exercise in sendRequests)
                            RequestOnlineFileHeader(exercise);
                    }
                }
            }

            catch (Exception e)
            {
                Logger.TraceError(e.Message);
                Logger.HandleException(e);
            }
        }

        /// <summary>
        /// Starts an exercise at the current time. Clearing the UI container drops the batched data
        /// of every exercise, not only this one. During recording the exercise also gets a
        /// session-start marker cut to the millisecond threshold, so an exercise started
        /// mid-recording still carries one.
        /// </summary>
        private void StartOnlineExercise(OnlineExercise onlineExercise)
        {
            DateTime start = DateTime.Now;
            if (_dataToUIContainer != null)
                _dataToUIContainer.Clear();
            onlineExercise.StartExercise(start);

            string Log = "StartOnlineExercise: ";
            if (_state == OnlineModeManagerState.Recording)
            {
                OnlineSessionMarker marker = new OnlineSessionMarker(Common.CutDateTime(start, Common.TimeCutThreshold.Milliseconds), "Session started", _trainingSessionPrivate, OnlineSessionMarkerType.SessionStart);
                onlineExercise.Markers.Add(marker);
                Log += marker.ToString();
            }

            Log = Log + onlineExercise.ToString() + " started";
            LogWriter.AddMessage(Log);
        }

        /// <summary>
        /// Builds an exercise for a transmitter, with whichever player currently owns its address,
        /// which may be none. BatteryLow is preset when the battery snapshot lists the address as
        /// low or critical, and the session's sport zones are copied when a session exists. The
        /// caller files the result in the dictionary.
        /// </summary>
        private OnlineExercise CreateOnlineExercise(ITransmitter transmitter)
        {
            if (transmitter == null)
            {
                throw new ArgumentNullException("CreateOnlineExercise: transmitter is null!");
            }

            IPlayer player = _onlinePlayers.FindByTXAddress(transmitter.Address);
            OnlineExercise newExercise = new OnlineExercise(player, transmitter);

            lock (newExercise.SyncRoot)
            {
                ITransmitterBatteryLevel batteryLevel = Array.Find<ITransmitterBatteryLevel>(
                    MMU.Instance.HardwareManager.Batteries.Transmitters,
                    delegate(ITransmitterBatteryLevel item)
                    {
                        if (item.DeviceAddress == transmitter.Address)
                            return true;
                        return false;
                    });

                if (batteryLevel != null)
                {
                    if (batteryLevel.Low || batteryLevel.Critical)
                    {
                        newExercise.TransmitterStatus.BatteryLow = true;
                    }
                }
                if (_trainingSessionPrivate != null)
                {
                    newExercise.SportZones = _trainingSessionPrivate.SportZones;
                }
            }
            return newExercise;
        }

        /// <summary>
        /// Player-first variant used by the player-update overload. The transmitter may be null, in
        /// which case the battery check is skipped; a null player throws.
        /// </summary>
        private OnlineExercise CreateOnlineExercise(IPlayer player, ITransmitter transmitter)
        {
            if (player == null)
            {
                throw new ArgumentNullException("CreateOnlineExercise: player is null!");
            }

            OnlineExercise newExercise = new OnlineExercise(player, transmitter);

            lock (newExercise.SyncRoot)
            {
                if (transmitter != null)
                {
                    ITransmitterBatteryLevel batteryLevel = Array.Find<ITransmitterBatteryLevel>(
                        MMU.Instance.HardwareManager.Batteries.Transmitters,
                        delegate(ITransmitterBatteryLevel item)
                        {
                            if (item.DeviceAddress == transmitter.Address)
                                return true;
                            return false;
                        });
                    if (batteryLevel != null)
                    {
                        if (batteryLevel.Low || batteryLevel.Critical)
                        {
                            newExercise.TransmitterStatus.BatteryLow = true;
                        }
                    }
                }
                if (_trainingSessionPrivate != null)
                {
                    newExercise.SportZones = _trainingSessionPrivate.SportZones; 
                }
            }
            return newExercise;
        }

        /// <summary>
        /// Stamps the request time under the exercise lock before asking the hardware manager, so
        /// the 30-s retry counts from this call. The hardware call itself runs outside the exercise
        /// lock.
        /// </summary>
        private void RequestOnlineFileHeader(OnlineExercise onlineExercise)
        {
            lock (onlineExercise.SyncRoot)
            {
                onlineExercise.TxHeaderRequestTimestamp = DateTime.Now;
            }
            HardwareManager hm = (MMU.Instance.HardwareManager as HardwareManager);
            hm.TransmitterGetOnlineHeader(onlineExercise.TxAddress);
        }

        /// <summary>
        /// Main data path. For each batch from a transmitter it resolves the exercise, counts empty
        /// and invalid batches, and detects the first valid data. It then stores the samples,
        /// queues the resulting UI event and re-requests the file header when due. Player-added and
        /// state-changed notifications are raised after _syncRoot has been released.
        /// </summary>
        private void hwm_OnTransmitterOnlineDataEventHandler(object sender, TransmitterOnlineDataEventArgs e)
        {
            try
            {
                bool sendPlayerStateChanged = false;
                OnlineExercise playerStateChangedSendingExercise = null;
                OnlineExercise onlineExercise = null;

                OnlineDataToUIEventsArgs uiEvent = null;

                lock (_syncRoot)
                {
                    OnlineExercise checkFileHeaderExercise = null;
                    lock (_onlineExercisesSyncRoot)
                    {
                        onlineExercise = UpdateOnlineExercise(e.Address);//exercise exists or status updated
                    }
                    if (onlineExercise != null)
                    {
                        lock (onlineExercise.SyncRoot)
                        {
                            try
                            {
                                // ZeroHRCount counts consecutive empty batches and is logged from
                                // the 11th on. It resets only on a batch with more than one
                                // sample, so single-sample batches leave it unchanged.
                                if (e.Count == 0)
                                {
                                    onlineExercise.ZeroHRCount++;
                                    if (onlineExercise.ZeroHRCount > 10)
                                        LogWriter.AddMessage("##Transmitter Online Data: e.ReceiveTime=" + e.ReceiveTime + ", e.Count=" + e.Count +
                                            ", onlineExercise.TransmitterFileStartTime=" + onlineExercise.TransmitterFileStartTime + ", tx=" + e.Address +
                                            " (" + e.Address.ToString("X") + "), ZeroHRCount:" + onlineExercise.ZeroHRCount + "-----\n");
                                }
                                else if (e.Count > 1)
                                    onlineExercise.ZeroHRCount = 0;
                            }
                            catch (Exception)
                            {
                                LogWriter.AddMessage("##Exception");
                            }

                            // The receive time comes from the event, not from the clock, and it is
                            // what the 20-s staleness checks compare against.
                            onlineExercise.OnlineDataLastReceiveTime = e.ReceiveTime;

                            // Running total of all samples received, valid or not. The
                            // invalid-data log throttle below compares against it.
                            onlineExercise.RRRawCount += e.Count;

                            bool isValid = false;
                            bool firstDataChecked = false;

                            if (onlineExercise.Player != null)
                            {
                                // The first-data check runs for an exercise with a player until
                                // DataBegin is set; during recording it also runs until
                                // DataSessionBegin is set. It needs a non-empty batch and a known
                                // transmitter file start time.
                                if (onlineExercise.DataBegin <= DateTime.MinValue || (_state == OnlineModeManagerState.Recording && onlineExercise.DataSessionBegin <= DateTime.MinValue))
                                {
                                    if (e.Count > 0 && onlineExercise.TransmitterFileStartTime < DateTime.MaxValue)
                                    {
                                        firstDataChecked = true;
                                        string str = "";
                                        int idx = 0;
                                        // Only the last ten samples are scanned; with Count 25,
                                        // idx is 15 and samples 15 to 24 are tried. The batch is
                                        // accepted at the first second-row value strictly between
                                        // 240 and 4000. The log string collects every value tried
                                        // up to that point.
                                        if (e.Count > 10)
                                            idx = e.Count - 10;
                                        for (int c = idx; c < e.Count; c++)
                                        {
                                            if (e.Data[1][c] > 240 && e.Data[1][c] < 4000)
                                            {
                                                isValid = true;
                                                str = str + " stamp[" + c + "]=" + e.Data[0][c] + "; ms=" + e.Data[1][c] + ";";
                                                break;
                                            }
                                            else
                                            {
                                                str = str + " stamp[" + c + "]=" + e.Data[0][c] + "; ms=" + e.Data[1][c] + ";";
                                            }
                                        }
                                        if (isValid)
                                        {
                                            // DataBegin is set only once. Setting it is what
                                            // triggers OnlinePlayerAdded and the state-changed
                                            // event after the locks are released.
                                            if (onlineExercise.DataBegin <= DateTime.MinValue)
                                            {
                                                onlineExercise.DataBegin = DateTime.Now;
                                                sendPlayerStateChanged = true;
                                                playerStateChangedSendingExercise = onlineExercise;
                                                LogWriter.AddMessage("First online data: Player_Id=" + onlineExercise.Player.Id +
                                                    ", tx=" + e.Address + " (" + e.Address.ToString("X") + "), rr=" + str);
                                            }
                                            // DataSessionBegin is tracked separately, so an
                                            // exercise with data from before StartSession still
                                            // records when the session's own data began.
                                            if (_state == OnlineModeManagerState.Recording && onlineExercise.DataSessionBegin <= DateTime.MinValue)
                                            {
                                                onlineExercise.DataSessionBegin = DateTime.Now;
                                                LogWriter.AddMessage("Session first online data: Player_Id=" + onlineExercise.Player.Id +
                                                    ", tx=" + e.Address + " (" + e.Address.ToString("X") + "), rr=" + str);
                                            }
                                        }
                                        else
                                        {
                                            LogWriter.AddMessage("Not valid first online data: Player_Id=" + onlineExercise.Player.Id +
                                                ", tx=" + e.Address + " (" + e.Address.ToString("X") + "), rr=" + str);
                                        }
                                    }
                                }
                            }
                            // Batches not covered by the first-data check get a lighter test on
                            // their first and last values only, with inclusive bounds of 240 and
                            // 3000, unlike the 4000 above. For example, values {800, 3500} fail on
                            // the last one.
                            if (firstDataChecked == false && e.Count > 0)
                            {
                                string str = "";
                                isValid = true;
                                if (e.Count > 0)
                                {
                                    if (e.Data[1][0] < 240 || e.Data[1][0] > 3000)
                                    {
                                        isValid = false;
                                        str = str + " stamp[0]=" + e.Data[0][0] + "; ms=" + e.Data[1][0] + ";";
                                    }
                                }
                                if (e.Count > 1)
                                {
                                    if (e.Data[1][e.Count - 1] < 240 || e.Data[1][e.Count - 1] > 3000)
                                    {
                                        isValid = false;
                                        str = str + " stamp[" + (e.Count - 1) + "]=" + e.Data[0][e.Count - 1] +
                                            "; ms=" + e.Data[1][e.Count - 1] + ";";
                                    }
                                }
                                if (isValid == false)
                                {
                                    // Logs the first invalid batch, then at most once for every
                                    // more than ten new samples. After a log at RRRawCount 100,
                                    // InvalidCount is 100 and the next log needs RRRawCount above
                                    // 110. Invalid batches are still passed on to
                                    // AddExerciseDataEx below.
                                    if (onlineExercise.InvalidCount == 0 ||
                                        onlineExercise.RRRawCount > (onlineExercise.InvalidCount + 10))
                                    {
                                        onlineExercise.InvalidCount = onlineExercise.RRRawCount;
                                        if (onlineExercise.Player != null)
                                            LogWriter.AddMessage("Not valid online data: Player_Id=" + onlineExercise.Player.Id +
                                                ", tx=" + e.Address + " (" + e.Address.ToString("X") + "), rr[raw_count=" +
                                                onlineExercise.InvalidCount + "]" + str);
                                        else
                                            LogWriter.AddMessage("##Not valid online data: Player_Id=NULL" +
                                                ", tx=" + e.Address + " (" + e.Address.ToString("X") + "), rr[raw_count=" +
                                                onlineExercise.InvalidCount + "]" + str);
                                    }
                                }
                            }

                            // Samples reach the exercise only for a known, non-ignored address,
                            // after the first valid data and while the file start time is known.
                            // If any of these is missing, the batch affects only the counters
                            // above.
                            if (onlineExercise.TxAddress > 0 && _ignoredTransmitters.ContainsKey(onlineExercise.TxAddress) == false 
                                && e.Count > 0)
                            {
                                if (onlineExercise.DataBegin > DateTime.MinValue &&
                                    onlineExercise.TransmitterFileStartTime < DateTime.MaxValue)
                                {
                                    try
                                    {
                                        // An IndexOutOfRangeException from the exercise is logged
                                        // and the batch is skipped, leaving uiEvent null.
                                        uiEvent = onlineExercise.AddExerciseDataEx(e);
                                    }
                                    catch (IndexOutOfRangeException)
                                    {
                                        LogWriter.AddMessage("##Exception");
                                        LogWriter.AddMessage("##IndexOutOfRangeException");
                                    }

                                    // UI updates are held back while the transmitter is flagged
                                    // out of range or without pulse, even though the samples have
                                    // been stored.
                                    if (onlineExercise.TransmitterStatus.OutOfRange == false && onlineExercise.TransmitterStatus.NoPulse == false
                                        && uiEvent != null && onlineExercise.Player != null && _dataToUIContainer != null)
                                    {
                                        if (_dataToUIContainer != null)
                                            _dataToUIContainer.Add(onlineExercise, uiEvent);
                                    }
                                }

                            }
                            // The header check runs for every batch, so a header still missing is
                            // requested again as soon as CheckRequestOnlineFileHeader allows.
                            bool rh = CheckRequestOnlineFileHeader(onlineExercise);
                            if (rh == true)
                            {
                                checkFileHeaderExercise = onlineExercise;
                            }
                        }
                    }
                    //Outside of OnlineExercise.SyncRoot!
                    if (checkFileHeaderExercise != null)
                        RequestOnlineFileHeader(checkFileHeaderExercise);
                }

                // Raised when this batch produced the first valid data, or when a player with data
                // is still missing from the UI's list. Each further batch re-raises
                // OnlinePlayerAdded until UIOnlinePlayers includes that player.
                if (sendPlayerStateChanged || (onlineExercise != null && onlineExercise.DataBegin > DateTime.MinValue 
                    && onlineExercise.Player != null && _uiOnlinePlayers.Exists(a => a.Id == onlineExercise.Player.Id) == false))
                {
                    OnPlayerAdded();
                    if (playerStateChangedSendingExercise == null)
                        playerStateChangedSendingExercise = onlineExercise;
                    OnOnlinePlayerTransmitterStateChanged(playerStateChangedSendingExercise);
                }
            }
            catch (Team2EngineException exp)
            {
                // Only Team2EngineException and ArgumentNullException are handled here. Anything
                // else propagates to the code that raised the hardware event.
                Logger.HandleException(exp);
            }
            catch (ArgumentNullException exp)
            {
                LogWriter.AddMessage("##Exception");
                LogWriter.AddMessage(exp.ToString());
            }
        }

        /// <summary>
        /// Deletes the files of a transmitter that reports being in its charger with new or old
        /// files, but only while the session is not Started and the master base station is
        /// connected. This handler is subscribed only between ConnectCore, which sets Started, and
        /// DisconnectCore, so it acts after StopSession while the manager is still connected.
        /// </summary>
        private void hwm_OnTransmitterStatusEventHandler(object sender, TransmitterStatusEventArgs e)
        {
            try
            {
                lock (_syncRoot)
                {
                    if (_session_state != SessionState.Started && e.Status.inCharger == true)
                    {
                        if (e.Status.numberOfNewFiles > 0 || e.Status.numberOfOldFiles > 0)
                        {
                            HardwareManager hwm = MMU.Instance.HardwareManager as HardwareManager;
                            if (hwm.BaseStations != null)
                            {
                                if (hwm.BaseStations.MasterBaseStation.ConnectedStatus == BaseStationConnectedStatus.Connected)
                                {
                                    hwm.TransmitterDoFilesDelete(e.Address);
                                }
                            }
                        }
                    }
                }
            }
            catch (Team2EngineException exp)
            {
                Logger.HandleException(exp);
            }
        }

        /// <summary>
        /// When hardware manager detects change in batteries level
        /// </summary>
        /// <param name="sender">Battery levels instance</param>
        /// <param name="e">Event args</param>
        private void hwm_BatteriesLevelChangeEventHandler(object sender, EventArgs<IBatteriesSnapshot> e)
        {
            // Ignored while Disconnected. For each transmitter in the snapshot it resolves the
            // exercise, which can create or start one, sets BatteryLow for low or critical levels
            // and always updates the percentage. BatteryLow is never cleared here. Each exercise
            // reported low is announced after the collection lock is released.
            if (_state == OnlineModeManagerState.Disconnected)
                return;
            try
            {
                List<OnlineExercise> sendingExercises = new List<OnlineExercise>();
                OnlineExercise onlineExercise = null;
                lock (_onlineExercisesSyncRoot)
                {
                    foreach (var batteryLevel in e.Value.Transmitters)
                    {
                        onlineExercise = UpdateOnlineExercise(batteryLevel.DeviceAddress);//does start exercise (when device is onling)
                        if (onlineExercise != null)
                        {
                            lock (onlineExercise.SyncRoot)
                            {
                                if (batteryLevel.Low || batteryLevel.Critical)
                                {
                                    onlineExercise.TransmitterStatus.BatteryLow = true;
                                    sendingExercises.Add(onlineExercise);
                                }
                                onlineExercise.TransmitterStatus.BatteryLifePercent = batteryLevel.Level;
                            }
                        }
                    }
                }
                foreach (var oe in sendingExercises)
                    OnOnlinePlayerTransmitterStateChanged(oe);
            }
            catch (Team2EngineException exp)
            {
                Logger.HandleException(exp);
            }
        }
        /// <summary>
        /// When hardware manager detects change in memory level
        /// </summary>
        /// <param name="sender">Renridor.CardioGX.Engine.Hardware.ITransmitter - raised direct memory level</param>
        /// <param name="e">Event args</param>
        private void hwm_MemoryLevelChangeEventHandler(object sender, EventArgs e)
        {
            // The sender must be the transmitter itself; any other sender is ignored. Low memory
            // means a MemoryStatus at or above FullOrHasOldFiles in enum order, and an event is
            // raised only when that flag actually changes.
            if (_state == OnlineModeManagerState.Disconnected)
                return;
            OnlineExercise stateChangedOnlineExercise = null;
            try
            {
                ITransmitterReadOnly transmitter = sender as ITransmitterReadOnly;
                if (transmitter != null)
                {
                    OnlineExercise onlineExercise = null;
                    lock (_onlineExercisesSyncRoot)
                    {
                        onlineExercise = UpdateOnlineExercise(transmitter.Address);//does not start exercise (because transmitter is not onling)
                        if (onlineExercise != null)
                        {
                            lock (onlineExercise.SyncRoot)
                            {
                                bool lowMem = (transmitter.MemoryStatus >= MemoryStatus.FullOrHasOldFiles);
                                if (lowMem != onlineExercise.TransmitterStatus.MemoryLow)
                                {
                                    onlineExercise.TransmitterStatus.MemoryLow = lowMem;
                                    stateChangedOnlineExercise = onlineExercise;
                                }
                            }
                        }
                    }
                }
                if (stateChangedOnlineExercise != null)
                    OnOnlinePlayerTransmitterStateChanged(stateChangedOnlineExercise);
            }
            catch (Team2EngineException exp)
            {
                Logger.HandleException(exp);
            }
        }

        /// <summary>
        /// Suppressed while disconnecting or disconnected. The handler is read once under
        /// lock(this). A thread-pool job then calls each subscriber separately, so one that throws
        /// does not stop the rest. The order relative to other queued jobs is not guaranteed.
        /// </summary>
        private void OnOnlinePlayerTransmitterStateChanged(OnlineExercise onlinePlayer)
        {
            if (_state == OnlineModeManagerState.Disconnecting || _state == OnlineModeManagerState.Disconnected)
                return;

            EventHandler<OnlinePlayerEventArgs> handler = null;
            lock (this)
            {
                handler = OnlinePlayerTransmitterStateChanged;
            }
            if (handler != null)
            {
                OnlinePlayerEventArgs e = new OnlinePlayerEventArgs(onlinePlayer);
                ThreadPool.QueueUserWorkItem(state =>
                    {
                        foreach (EventHandler<OnlinePlayerEventArgs> item in handler.GetInvocationList())
                        {
                            try
                            {
                                item(this, e);
                            }
                            catch (Exception exp)
                            {
                                Logger.HandleException(exp);
                            }
                        }
                    });
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Null until SetSession creates a session; cleared again by DisconnectCore and Dispose.
        /// </summary>
        public OnlineSession Session { get { return _trainingSessionPrivate; } }
        /// <summary>
        /// Set when a recording ends while the UI knows of players. Together with SessionCanceled
        /// it decides whether DisconnectCore stops and saves the exercises.
        /// </summary>
        public bool SessionRecorded { get { return _session_recorded; } }
        /// <summary>
        /// When true at disconnect, the exercises are not stopped and saved. ConnectCore and
        /// StartSession reset it to false.
        /// </summary>
        public bool SessionCanceled { get { return _session_canceled; } set { _session_canceled = value; } }

        /// <summary>
        /// Public entry point. OnlineModeConnected is raised on the calling thread only when
        /// ConnectCore succeeded. A refused connect returns false and leaves a 3-s retry pending;
        /// if that retry succeeds, the event comes from the timer thread instead.
        /// </summary>
        public bool Connect(DateTime connectTime, bool errorCorrection)
        {
            bool Connected = ConnectCore(connectTime, errorCorrection);
            if (Connected && OnlineModeConnected != null)
                OnlineModeConnected(this, EventArgs.Empty);
            return Connected;
        }
        private bool ConnectCore(DateTime connectTime, bool errorCorrection)
        {
            lock (_syncRoot)
            {
                _doCorrectErrors = errorCorrection;
                string msg = "ConnectCore: connectTime=" + connectTime;

                // Any state other than Disconnected, including Disconnecting while the disconnect
                // timer runs, is refused and schedules a retry.
                if (_state != OnlineModeManagerState.Disconnected)
                {
                    LogWriter.AddMessage(msg + "; Failed; _state=" + _state);
                    _connectTimer.Start();//because connection is pending, then try to reconnect after period
                    return false;
                }
                _connectTimer.Stop();
                try
                {
                    lock (_onlineExercisesSyncRoot)
                    {
                    _onlineExercises.Clear();//destroys all other references to these objects!
                    // The ignored list is rebuilt from scratch for each connection, so addresses
                    // rejected earlier are checked against the hardware manager again.
                    _ignoredTransmitters.Clear();
                    }
                    _onlineModeStartTime = connectTime;

                    // Subscribes every hardware handler. DisconnectPrepareCore removes the status,
                    // connection, battery and memory handlers first, and DisconnectCore removes
                    // the rest. Removing with a new delegate works because delegates compare equal
                    // by target and method.
                    HardwareManager hardwareManager = MMU.Instance.HardwareManager as HardwareManager;
                    MMU.Instance.HardwareManager.OnBaseStationStatusChanged += new EventHandler<DeviceStatusEventArgs>(hwm_OnBaseStationStatusChange);
                    (hardwareManager as HardwareManager).OnTransmitterConnectionOpen += new System.EventHandler<TransmitterAddressEventArgs>(hwm_OnTransmitterConnectionOpen);
                    (hardwareManager as HardwareManager).OnTransmitterConnectionClose += new System.EventHandler<TransmitterAddressEventArgs>(hwm_OnTransmitterConnectionClose);
                    MMU.Instance.HardwareManager.OnBaseStationResponse += new EventHandler<BaseStationResponseEventArgs>(hwm_OnBaseStationResponse);
                    MMU.Instance.HardwareManager.OnBaseStationTeamlist += new EventHandler<BaseStationTeamlistEventArgs>(hwm_OnBaseStationTeamlist);
                    (hardwareManager as HardwareManager).OnlineHeaderReceived += new EventHandler<TransmitterOnlineHeaderEventArgs>(hwm_OnOnlineHeaderRecieved);
                    MMU.Instance.HardwareManager.OnTransmitterOnlineData += new EventHandler<TransmitterOnlineDataEventArgs>(hwm_OnTransmitterOnlineDataEventHandler);
                    MMU.Instance.HardwareManager.OnTransmitterStatus += new EventHandler<TransmitterStatusEventArgs>(hwm_OnTransmitterStatusEventHandler);
                    MMU.Instance.HardwareManager.OnBatteriesLevelChange += new EventHandler<EventArgs<IBatteriesSnapshot>>(hwm_BatteriesLevelChangeEventHandler);
                    MMU.Instance.Events_OnTransmitterLowMemory += new EventHandler<EventArgs>(hwm_MemoryLevelChangeEventHandler);

                    // The session state becomes Started at connect time, not only at StartSession,
                    // which keeps the charger file-deletion handler idle until StopSession.
                    _state = OnlineModeManagerState.Connected;
                    _session_state = SessionState.Started;
                    _session_recorded = false;
                    _session_canceled = false;
                    _session_stopped = false;

                    LogWriter.AddMessage(msg + "; OnlineMode Connected");

                    return true;
                }
                catch (Exception exp)
                {
                    // On failure the collections and the session are reset and the state is forced
                    // back to Disconnected before the exception is rethrown.
                    _onlineExercises.Clear();
                    _ignoredTransmitters.Clear();
                    _trainingSessionPrivate = null;
                    _state = OnlineModeManagerState.Disconnected;
                    Logger.HandleException(exp);
                    throw;
                }
            }
        }

        /// <summary>
        /// Starts a two-phase disconnect. Only a Connected manager, so a recording must be stopped
        /// first, moves to Disconnecting, raises OnlineModeDisconnecting and arms the 2-s
        /// disconnect timer. The final teardown and OnlineModeDisconnected come from
        /// DisconnectTimerElapsed. Any other state clears exercises and players and returns false.
        /// If preparation throws, the teardown runs at once and OnlineModeDisconnected is raised
        /// here.
        /// </summary>
        public bool Disconnect(DateTime disconnectTime)
        {
            bool successfulDisconnect = false;

            try
            {
                lock (_syncRoot)
                {
                    if (_state == OnlineModeManagerState.Recording && _uiOnlinePlayers.Count > 0)
                        _session_recorded = true;

                    if (_state != OnlineModeManagerState.Connected)
                    {
                        _onlineExercises.Clear();
                        _onlinePlayers.Clear();
                        _uiOnlinePlayers.Clear();
                        return false;
                    }
                    _state = OnlineModeManagerState.Disconnecting;

                    if (OnlineModeDisconnecting != null)
                        OnlineModeDisconnecting(this, EventArgs.Empty);
                    successfulDisconnect = DisconnectPrepareCore(disconnectTime);
                }
            }
            catch (Exception exp)
            {
                Logger.HandleException(exp);

                DisconnectCore(disconnectTime);
                if (OnlineModeDisconnected != null)
                    OnlineModeDisconnected(this, EventArgs.Empty);
            }
            return successfulDisconnect;
        }

        /// <summary>
        /// First phase: unsubscribes the status, connection, battery and memory handlers, stamps
        /// every exercise's TimeEnd with the disconnect time, and starts the one-shot disconnect
        /// timer. Online data, headers and teamlist events stay subscribed until DisconnectCore.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Expect any error from engine")]
        private bool DisconnectPrepareCore(DateTime disconnectTime)
        {
            //All unsubscribes for basestation and transmitter referensing the current exercise
            lock (_syncRoot)
            {
                MMU.Instance.HardwareManager.OnBaseStationStatusChanged -= new EventHandler<DeviceStatusEventArgs>(hwm_OnBaseStationStatusChange);
                (MMU.Instance.HardwareManager as HardwareManager).OnTransmitterConnectionOpen -= new System.EventHandler<TransmitterAddressEventArgs>(hwm_OnTransmitterConnectionOpen);
                (MMU.Instance.HardwareManager as HardwareManager).OnTransmitterConnectionClose -= new System.EventHandler<TransmitterAddressEventArgs>(hwm_OnTransmitterConnectionClose);
                MMU.Instance.HardwareManager.OnBatteriesLevelChange -= new EventHandler<EventArgs<IBatteriesSnapshot>>(hwm_BatteriesLevelChangeEventHandler);
                MMU.Instance.Events_OnTransmitterLowMemory -= new EventHandler<EventArgs>(hwm_MemoryLevelChangeEventHandler);

                try
                {
                    //Mark read time
                    lock (_onlineExercisesSyncRoot)
                    {
                    foreach (OnlineExercise exercise in _onlineExercises.Values)
                    {
                        lock (exercise.SyncRoot)
                        {
                            // TimeEnd becomes the stop time used by DisconnectCore, because the
                            // timer path passes DateTime.MinValue.
                            exercise.TimeEnd = disconnectTime;
                        }
                    }
                    }
                    _disconnectTimer.Start();//stop session or waiting of leaving transmitters from teamlist (attend or connection will be cancelled)

                    LogWriter.AddMessage("Stopping session, DisconnectTimer enabled, time=" + disconnectTime);
                    Logger.TraceInformation(DateTime.Now + " Stopping session, DisconnectTimer enabled, time=" + disconnectTime);

                    return true;
                }
                catch
                {
                    // On failure the timer is stopped, so no second teardown follows the immediate
                    // one that Disconnect runs in its catch.
                    _disconnectTimer.Stop();
                    throw;
                }
            }
        }
        /// <summary>
        /// Second phase, on a timer thread 2 s after preparation. It raises OnlineModeDisconnecting
        /// again unless the state is already Disconnected. It then runs DisconnectCore with
        /// DateTime.MinValue, so the exercises end at their stamped TimeEnd, and raises
        /// OnlineModeDisconnected when that succeeded.
        /// </summary>
        private void DisconnectTimerElapsed(object sender, ElapsedEventArgs e)
        {
            bool success = false;

            if (_state != OnlineModeManagerState.Disconnected && OnlineModeDisconnecting != null)
                OnlineModeDisconnecting(this, EventArgs.Empty);

            lock (_syncRoot)
            {
                LogWriter.AddMessage("DisconnectTimer elapsed.");
                Logger.TraceInformation(DateTime.Now + " DisconnectTimer elapsed.");
                success = DisconnectCore(DateTime.MinValue);
            }

            LogWriter.AddMessage("DisconnectTimerElapsed: returnResult=" + success + ", OnlineModeDisconnected=" + (OnlineModeDisconnected != null ? "true" : "null"));
            if (success && OnlineModeDisconnected != null)
                OnlineModeDisconnected(this, EventArgs.Empty);
        }

        //read remaining data due stop time if necessary, unsubscribe events, start Playback reader
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Session must be stopped although there will coming some errors")]
        private bool DisconnectCore(DateTime disconnectTime)
        {
            // Removes the remaining hardware subscriptions. Only for a session that was recorded
            // and not canceled, it stops every exercise, at its TimeEnd when disconnectTime is
            // MinValue and at disconnectTime otherwise, and then pushes a final UI update. The
            // session is dropped on success, and the state becomes Disconnected whether stopping
            // succeeds or throws.
            lock (_syncRoot)
            {
                (MMU.Instance.HardwareManager as HardwareManager).OnlineHeaderReceived -= new EventHandler<TransmitterOnlineHeaderEventArgs>(hwm_OnOnlineHeaderRecieved);
                MMU.Instance.HardwareManager.OnTransmitterOnlineData -= new EventHandler<TransmitterOnlineDataEventArgs>(hwm_OnTransmitterOnlineDataEventHandler);
                MMU.Instance.HardwareManager.OnTransmitterStatus -= new EventHandler<TransmitterStatusEventArgs>(hwm_OnTransmitterStatusEventHandler);

                MMU.Instance.HardwareManager.OnBaseStationResponse -= new EventHandler<BaseStationResponseEventArgs>(hwm_OnBaseStationResponse);
                MMU.Instance.HardwareManager.OnBaseStationTeamlist -= new EventHandler<BaseStationTeamlistEventArgs>(hwm_OnBaseStationTeamlist);
                MMU.Instance.HardwareManager.OnBaseStationStatusChanged -= new EventHandler<DeviceStatusEventArgs>(hwm_OnBaseStationStatusChange);
                (MMU.Instance.HardwareManager as HardwareManager).OnTransmitterConnectionOpen -= new System.EventHandler<TransmitterAddressEventArgs>(hwm_OnTransmitterConnectionOpen);
                (MMU.Instance.HardwareManager as HardwareManager).OnTransmitterConnectionClose -= new System.EventHandler<TransmitterAddressEventArgs>(hwm_OnTransmitterConnectionClose);
                MMU.Instance.HardwareManager.OnBatteriesLevelChange -= new EventHandler<EventArgs<IBatteriesSnapshot>>(hwm_BatteriesLevelChangeEventHandler);
                MMU.Instance.Events_OnTransmitterLowMemory -= new EventHandler<EventArgs>(hwm_MemoryLevelChangeEventHandler);

                try
                {
                    try //online-data may have created multiple OnlineExercise classed
                    {
                        if (_session_recorded && _session_canceled == false)
                        {
                            lock (_onlineExercisesSyncRoot)
                            {
                            // Dump all online exercise data to sqlite database (stop only recorded exercises)
                            if (_trainingSessionPrivate != null)
                            {
                                foreach (OnlineExercise exercise in _onlineExercises.Values)
                                {
                                    lock (exercise.SyncRoot)
                                    {
                                        if (disconnectTime == DateTime.MinValue)
                                            exercise.StopExercise(exercise.TimeEnd); //TimeEnd is stopTime!!!
                                        else
                                            exercise.StopExercise(disconnectTime);
                                    }
                                }

                                // The state is not yet Disconnected at this point, so
                                // UpdateOnlineDataToUI passes its early-return test and can
                                // produce final statistics.
                                if (_uiOnlinePlayers.Count > 0)
                                    UpdateOnlineDataToUI();
                            }

                            LogWriter.AddMessage("OnlineExercises have saved.");
                            Logger.TraceInformation("OnlineExercises have saved.");
                            }
                        }

                        _trainingSessionPrivate = null;

                        LogWriter.AddMessage("OnlineExercises have stopped.");
                        Logger.TraceInformation("OnlineExercises have stopped.");
                    }
                    catch (Exception exp)
                    {
                        Logger.HandleException(exp);
                        _state = OnlineModeManagerState.Disconnected;
                        throw;
                    }

                    _state = OnlineModeManagerState.Disconnected;

                    return true;
                }
                catch (Team2EngineException exp)
                {
                    _state = OnlineModeManagerState.Disconnected;
                    Logger.HandleException(exp);
                    throw;
                }
            }
        }

        /// <summary>
        /// Marks the session recorded when the UI knows of players, then ends recording through
        /// StopCore. The session state and OnlineSessionStopped are set and raised after _syncRoot
        /// has been released.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Expect any error from engine")]
        public bool StopSession(DateTime stopTime)
        {
            lock (_syncRoot)
            {
                if (_state == OnlineModeManagerState.Recording && _uiOnlinePlayers.Count > 0)
                    _session_recorded = true;

                _session_state = SessionState.Stopping;

                _session_stopped = StopCore(stopTime);
            }
            if (_session_stopped && OnlineSessionStopped != null)
            {
                _session_state = SessionState.Stopped;
                OnlineSessionStopped(this, EventArgs.Empty);
            }
            else _session_state = SessionState.Fail;
            return _session_stopped;
        }

        /// <summary>
        /// Only Recording can stop, and any other state returns false. A failure while stopping is
        /// wrapped in Team2EngineOnlineModeException.
        /// </summary>
        private bool StopCore(DateTime stopTime)
        {
            lock (_syncRoot)
            {
                if (_state != OnlineModeManagerState.Recording)
                    return false;
                try
                {
                    if (_trainingSessionPrivate != null)
                        _trainingSessionPrivate.TimeEnd = stopTime;
                    // The stop marker is copied to every exercise that has a player by
                    // AddOnlineMarkerToPlayers. Returning to Connected is what later lets
                    // Disconnect proceed.
                    OnlineSessionMarker stoppingMarker = new OnlineSessionMarker(stopTime, "Session stopped", _trainingSessionPrivate, OnlineSessionMarkerType.SessionStop);
                    AddOnlineMarkerToPlayers(stoppingMarker);
                    if (_trainingSessionPrivate != null)
                        _trainingSessionPrivate.TimeEnd = stopTime;

                    _state = OnlineModeManagerState.Connected;

                    string msg = "OnlineMode have been stopped";
                    Logger.TraceInformation(msg);
                    LogWriter.AddMessage(msg);

                    return true;
                }
                catch (Exception exp)
                {
                    Logger.HandleException(exp);
                    throw new Team2EngineOnlineModeException("Couldn't stop OnlineModeManager", exp);
                }
            }
        }

        /// <summary>
        /// When starts the training the overlapping periods issue is across all the players, as long as streamBegin < markerTime
        ///Then it's a question of, what the method MarkerCollection.GetMarkers is allowed to assume,
        ///e.g. definitely the same marker timestamps across all the players, for any training session.
        /// 
        /// This method does not clone the given marker object. Time reset to make sure overlapping periods issue does not occur.
        /// </summary>
        /// <param name="marker">Copying marker for all players</param>
        private void AddOnlineMarkerToPlayers(OnlineExerciseMarker marker)
        {
            // Works from the GetExercises snapshot, so only exercises with a player get markers.
            // Each gets its own new marker object: session markers with their time cut to the
            // millisecond threshold, others with time and note copied unchanged.
            OnlineExercise[] players = GetExercises();
            lock (_onlineExercisesSyncRoot)
            {
                foreach (OnlineExercise player in players)
                {
                    OnlineExerciseMarker newMarker;
                    lock (player.SyncRoot)
                    {
                        if (marker is OnlineSessionMarker)
                            newMarker = new OnlineSessionMarker(Common.CutDateTime(marker.MarkerTime, Common.TimeCutThreshold.Milliseconds), marker.Note, (marker as OnlineSessionMarker).OnlineSession, (marker as OnlineSessionMarker).Type);
                        else
                            newMarker = new OnlineExerciseMarker(marker.MarkerTime, marker.Note);
                        player.Markers.Add(newMarker);
                    }
                }
            }
        }

        /// <summary>
        /// Reset created game (mainly of for reuse).
        /// Probably creates new SportZoneCollection, which training session uses clones of (player.PlayerSportZoneSet(SportZoneCollection result))
        /// </summary>
        /// <exception cref="ArgumentNullException">sportZone-collection was null</exception>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="No errors go out from this method")]
        public void SetSession(string sessionName, SportZoneSnapCollection sportZones)
        {
            // Creates the session over the live exercise dictionary. For every online player with
            // a transmitter it resolves, and possibly creates, the exercise, assigns the player to
            // a player-less exercise on the same address, discards data collected so far and
            // applies the session's sport zones. Null sport zones throw before any state changes.
            if (sportZones == null)
            {
                throw new ArgumentNullException("sportZones");
            }

            lock (_syncRoot)
            {
                _trainingSessionPrivate = new OnlineSession(sessionName, sportZones, _onlineExercises);
                lock (_onlineExercisesSyncRoot)
                {
                OnlineExercise onlineExercise = null;
                foreach (IPlayerCore p in _onlinePlayers)
                {
                    if (p.TransmitterAddress != null)
                    {
                        lock (p.SyncRoot)
                        {
                            // The address is re-checked under the player's own lock, and a player
                            // whose address was cleared after the first test is skipped.
                            if (p.TransmitterAddress == null)
                                continue;
                            onlineExercise = UpdateOnlineExercise(p.TransmitterAddress.Value);
                            if (onlineExercise != null)
                            {
                                lock (onlineExercise.SyncRoot)
                                {
                                        if (onlineExercise.Player == null) //UpdateOnlineExercise(address) might happen to create default online exercise if online device with address does not exist but _ignoredTransmitter does not exists on _onlinePlayers
                                        {
                                            if (p.TransmitterAddress.Value == onlineExercise.TxAddress)
                                                onlineExercise.Player = p;
                                        }
                                    //It should not have information, clear it
                                    onlineExercise.DiscardExerciseData();
                                    if (_trainingSessionPrivate != null)
                                    {
                                        onlineExercise.SportZones = _trainingSessionPrivate.SportZones;
                                    }
                                }
                            }
                        }
                    }
                }
                }
            }
        }

        /// <summary>
        /// Does nothing until SetSession has created a session. A null player puts the address on
        /// the ignored list. Otherwise only an exercise still keyed by this address is found: its
        /// data is discarded, the player and the session's sport zones are assigned, and a start
        /// marker is added during recording. The address then leaves the ignored list, and the
        /// exercise stays keyed by the address.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Unexpected exceptions are caught in engine main level and not to go to UI")]
        public void AssignPlayer(ulong txAddress, IPlayer player)
        {
            if (_trainingSessionPrivate == null)
                return;

            lock (_syncRoot)
            {
                lock (_onlineExercisesSyncRoot)
                {
                IPlayerCore assignPlayer = player as IPlayerCore;
                if (player == null)//player not found, ignore device
                {
                    if (_ignoredTransmitters.ContainsKey(txAddress) == false)
                        _ignoredTransmitters[txAddress] = null;
                }
                else
                {
                    OnlineExercise exercise;
                    if (_onlineExercises.TryGetValue(txAddress, out exercise))
                    {
                        lock (exercise.SyncRoot)
                        {
                            exercise.DiscardExerciseData();

                            exercise.Player = assignPlayer; // -- must!!! else no data to new player

                            if (_trainingSessionPrivate != null)
                            {
                                //new player object can have different sportzone than previous player object
                                //if engine is collecting multiple sessions, or UI has sent something unexpected
                                //===if new player exists with same id (settings has allowed adding) then new SportZones will never be sent (online mode does not know about session settings)
                                exercise.SportZones = _trainingSessionPrivate.SportZones;
                            }

                            DateTime startTime = DateTime.Now;
                            OnlineSessionMarker marker = new OnlineSessionMarker(Common.CutDateTime(startTime, Common.TimeCutThreshold.Milliseconds), "Session started",
                                _trainingSessionPrivate, OnlineSessionMarkerType.SessionStart);
                            if (_state == OnlineModeManagerState.Recording)
                                exercise.Markers.Add(marker);
                        }
                    }
                    if (_ignoredTransmitters.ContainsKey(txAddress))
                        _ignoredTransmitters.Remove(txAddress);
                }
                }
            }
        }

        /// <summary>
        /// Only a Connected manager starts recording; Recording and every other state log and
        /// return false. An existing TimeBegin is kept, each exercise with a player gets a start
        /// marker and the flags are reset. OnlineSessionStarted and a UI refresh follow outside the
        /// lock. Failures are wrapped in Team2EngineOnlineModeException.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="No data is written to the disk")]
        public bool StartSession(DateTime startTime)
        {
            lock (_syncRoot)
            {
                string msg = "StartSession: startTime=" + startTime;
                if (_state == OnlineModeManagerState.Recording)
                {
                    LogWriter.AddMessage(msg + "; Failed; _state=" + _state);
                    return false;
                }
                if (_state != OnlineModeManagerState.Connected)
                {
                    LogWriter.AddMessage(msg + "; Failed; _state=" + _state);
                    return false;
                }
                try
                {
                    if (_trainingSessionPrivate != null)
                    {
                        if (_trainingSessionPrivate.TimeBegin == DateTime.MinValue)
                            _trainingSessionPrivate.TimeBegin = startTime;
                    }
                    OnlineSessionMarker startingMarker = new OnlineSessionMarker(startTime, "Session started", _trainingSessionPrivate, OnlineSessionMarkerType.SessionStart);
                    AddOnlineMarkerToPlayers(startingMarker);

                    _state = OnlineModeManagerState.Recording;
                    _session_state = SessionState.Started;
                    _session_recorded = false;
                    _session_canceled = false;
                    _session_stopped = false;

                    msg = msg + "; OnlineMode recording started";
                    LogWriter.AddMessage(msg);
                }
                catch (Exception exp)
                {
                    Logger.HandleException(exp);
                    throw new Team2EngineOnlineModeException("Couldn't start OnlineModeManager", exp);
                }
            }
            if (OnlineSessionStarted != null)
                OnlineSessionStarted(this, EventArgs.Empty);
            UpdateOnlineDataToUI();

            return true;
        }

        private ExerciseDataCollection dataSamples = new ExerciseDataCollection(ExerciseDataType.RR);
        /// <summary>
        /// Pushes fresh statistics for every exercise that has a player, sport-zone statistics and
        /// started data, by feeding AddExerciseDataEx an empty batch (count 0, no rows). For a
        /// stopped session the batch is delivered at once, because the 2-s timer skips stopped
        /// sessions.
        /// </summary>
        private void UpdateOnlineDataToUI()
        {
            // Returns early only when Disconnected with the session not stopped, so a stopped
            // session still gets its final update.
            if (_state == OnlineModeManagerState.Disconnected && _session_stopped == false)
                return;

            try
            {
                lock (_onlineExercisesSyncRoot)
                {
                    foreach (OnlineExercise exercise in _onlineExercises.Values)
                    {
                        lock (exercise.SyncRoot)
                        {
                            if (exercise.Player != null && exercise._totalStatistics != null && exercise._totalStatistics.TimeInSportZones != null &&
                                exercise._totalStatistics.TimeInSportZones.Count > 0) //Add until the player has sport zones
                            {
                                if (exercise.DataBegin > DateTime.MinValue && _dataToUIContainer != null)
                                {
                                    OnlineDataToUIEventsArgs uiEvent = exercise.AddExerciseDataEx(new TransmitterOnlineDataEventArgs(exercise.TxAddress, 0, 0, new int[0][]));
                                    _dataToUIContainer.Add(exercise, uiEvent);
                                }
                            }
                        }
                    }

                    if (_session_stopped == true && OnOnlineDataToUIReady != null && _dataToUIContainer != null)
                    {
                        OnOnlineDataToUIReady(this, new OnlineDataToUIContainerEventArgs(_dataToUIContainer.Data));
                    }
                }
            }
            catch (Team2EngineException exp)
            {
                Logger.HandleException(exp);
            }
        }

        /// <summary>
        /// Adds a player, or updates the existing player with the same id, copying profile values
        /// and the transmitter's FriendlyName as its number. The address of an existing player is
        /// not changed here. The player's address then leaves the ignored list, so its next report
        /// can create or match an exercise. The collection's instance is returned.
        /// </summary>
        public IPlayer UpdatePlayer(int playerId, string playerName, int playerMaxHR, int playerAge, int anaerobicThreshold, PlayerSex playerSex,
            double playerWeight, double playerHeight, int playerVO2Max, ITransmitterReadOnly transmitter, bool isInstructor)
        {
            lock (_syncRoot)
            {
                OnlinePlayer onlinePlayer = (OnlinePlayer)_onlinePlayers.FindById(playerId);
                int playerIndex;
                if (onlinePlayer != null)
                {
                    playerIndex = _onlinePlayers.IndexOf(onlinePlayer);
                    _onlinePlayers[playerIndex].Age = playerAge;
                    _onlinePlayers[playerIndex].AnaerobicThreshold = anaerobicThreshold;
                    _onlinePlayers[playerIndex].Height = playerHeight;
                    _onlinePlayers[playerIndex].IsInstructor = isInstructor;
                    _onlinePlayers[playerIndex].MaxHR = playerMaxHR;
                    _onlinePlayers[playerIndex].PlayerName = playerName;
                    _onlinePlayers[playerIndex].Sex = playerSex;
                    _onlinePlayers[playerIndex].TransmitterNumber = transmitter.FriendlyName;
                    _onlinePlayers[playerIndex].Weight = playerWeight;
                    _onlinePlayers[playerIndex].VO2Max = playerVO2Max;
                }
                else
                {
                    OnlinePlayer newPlayer = new OnlinePlayer(playerId, playerName, playerMaxHR, playerAge, anaerobicThreshold, playerSex,
                                playerWeight, playerHeight, playerVO2Max, transmitter, isInstructor);

                    _onlinePlayers.Add(newPlayer);
                    playerIndex = _onlinePlayers.IndexOf(newPlayer);
                }
                lock (_onlineExercisesSyncRoot)
                {
                    if (_ignoredTransmitters.ContainsKey(_onlinePlayers[playerIndex].TransmitterAddress.Value))
                        _ignoredTransmitters.Remove(_onlinePlayers[playerIndex].TransmitterAddress.Value);
                }
                return _onlinePlayers[playerIndex];
            }
        }

        /// <summary>
        /// Same delivery pattern as OnOnlinePlayerTransmitterStateChanged: the handler is read
        /// under lock(this) and each subscriber is called on a thread-pool thread inside its own
        /// try/catch. Unlike that method, it has no disconnected-state check.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Warning: should not throw exceptions here !")]
        private void OnPlayerAdded()
        {
            WaitCallback callback = null;
            EventHandler handler = null;
            lock (this)
            {
                handler = OnlinePlayerAdded;
            }
            if (handler != null)
            {
                if (callback == null)
                    callback = (state) =>
                    {
                        foreach (EventHandler item in handler.GetInvocationList())
                        {
                            try
                            {
                                item(this, EventArgs.Empty);
                            }
                            catch (Exception exp)
                            {
                                Logger.HandleException(exp);
                            }
                        }
                    };

                ThreadPool.QueueUserWorkItem(callback);
            }
        }

        /// <summary>
        /// Builds a team list from the given players' transmitter addresses, each of which must be
        /// set, and writes it to the master base station when that station is connected. It then
        /// sets IsInOnlineSession on every known transmitter by whether one of the given players
        /// owns its address. The flags are updated even when the write is skipped.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception...TODO:")]
        public void UpdateBSTeamlist(IPlayerCollection session_players)
        {
            lock (_syncRoot)
            {
                Teamlist teamList = new Teamlist();
                foreach (var player in session_players)
                    teamList.Add(new Teamlist.Item(player.TransmitterAddress.Value));

                HardwareManager hwm = MMU.Instance.HardwareManager as HardwareManager;
                if (hwm.BaseStations != null && hwm.BaseStations.MasterBaseStation.ConnectedStatus == BaseStationConnectedStatus.Connected)
                {
                    LogWriter.AddMessage("UpdateBSTeamlist > BaseStationSetTeamList: teamList.Count=" + teamList.Count);
                    hwm.BaseStationSetTeamList(teamList);
                }

                foreach (var updatedDevice in MMU.Instance.HardwareManager.Transmitters)
                {
                    if (session_players.FindByTXAddress(updatedDevice.Address) != null)
                    {
                        (updatedDevice as ITransmitter).IsInOnlineSession = true;
                    }
                    else
                    {
                        (updatedDevice as ITransmitter).IsInOnlineSession = false;
                    }
                }
            }
        }
        /// <summary>
        /// Counterpart of UpdateBSTeamlist: every known transmitter is flagged as in the online
        /// session, and the master base station, when connected, is asked to return its team list.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception...TODO:")]
        public void ReturnTeamlist()
        {
            lock (_syncRoot)
            {
                foreach (var updatedDevice in MMU.Instance.HardwareManager.Transmitters)
                {
                    (updatedDevice as ITransmitter).IsInOnlineSession = true;
                }
                HardwareManager hwm = MMU.Instance.HardwareManager as HardwareManager;
                if (hwm.BaseStations != null && hwm.BaseStations.MasterBaseStation.ConnectedStatus == BaseStationConnectedStatus.Connected)
                {
                    hwm.BaseStationReturnTeamlist();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }


        /// <summary>
        /// Tears down once under _syncRoot. It raises OnlineModeDisconnected, drops all
        /// subscribers, unhooks every hardware and system event, disposes the three timers, resets
        /// the state, clears every collection and disposes the session. The finally block clears
        /// _instance even if cleanup throws, so Instance builds a new manager next time.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Unexpected exceptions are caught in engine main level and not to go to UI")]
        private void Dispose(bool disposing)
        {
            if (_disposed == false)
            {
                lock (_syncRoot)
                {
                    if (_disposed == false) //if noone else of other thread did it already, then
                    {
                        if (disposing)
                        {
                            try
                            {
                                if (OnlineModeDisconnected != null)
                                    OnlineModeDisconnected(this, EventArgs.Empty);

                                OnlineModeConnected = null;
                                OnlineModeDisconnecting = null;
                                OnlineModeDisconnected = null;
                                OnlineSessionStarted = null;
                                OnlineSessionStopped = null;
                                OnlinePlayerAdded = null;
                                OnlinePlayerTransmitterStateChanged = null;
                                OnOnlineDataToUIReady = null;

                                SystemEvents.TimeChanged -= new EventHandler(SystemEvents_TimeChanged);
                                MMU.Instance.HardwareManager.OnBaseStationStatusChanged -= new EventHandler<DeviceStatusEventArgs>(hwm_OnBaseStationStatusChange);
                                (MMU.Instance.HardwareManager as HardwareManager).OnTransmitterConnectionOpen -= new System.EventHandler<TransmitterAddressEventArgs>(hwm_OnTransmitterConnectionOpen);
                                (MMU.Instance.HardwareManager as HardwareManager).OnTransmitterConnectionClose -= new System.EventHandler<TransmitterAddressEventArgs>(hwm_OnTransmitterConnectionClose);
                                (MMU.Instance.HardwareManager as HardwareManager).OnlineHeaderReceived -= new EventHandler<TransmitterOnlineHeaderEventArgs>(hwm_OnOnlineHeaderRecieved);
                                MMU.Instance.HardwareManager.OnTransmitterOnlineData -= new EventHandler<TransmitterOnlineDataEventArgs>(hwm_OnTransmitterOnlineDataEventHandler);
                                MMU.Instance.HardwareManager.OnTransmitterStatus -= new EventHandler<TransmitterStatusEventArgs>(hwm_OnTransmitterStatusEventHandler);
                                MMU.Instance.HardwareManager.OnBatteriesLevelChange -= new EventHandler<EventArgs<IBatteriesSnapshot>>(hwm_BatteriesLevelChangeEventHandler);
                                MMU.Instance.Events_OnTransmitterLowMemory -= new EventHandler<EventArgs>(hwm_MemoryLevelChangeEventHandler);
                                MMU.Instance.HardwareManager.OnBaseStationResponse -= new EventHandler<BaseStationResponseEventArgs>(hwm_OnBaseStationResponse);
                                MMU.Instance.HardwareManager.OnBaseStationTeamlist -= new EventHandler<BaseStationTeamlistEventArgs>(hwm_OnBaseStationTeamlist);

                                // Cleanup
                                if (_connectTimer != null)
                                    _connectTimer.Dispose();
                                _connectTimer = null;
                                if (_disconnectTimer != null)
                                    _disconnectTimer.Dispose();
                                _disconnectTimer = null;
                                if (_dataTimer != null)
                                    _dataTimer.Dispose(); ;
                                _dataTimer = null;

                                _state = OnlineModeManagerState.Disconnected;
                                _session_state = SessionState.Stopped;
                                _session_recorded = false;
                                _session_canceled = false;
                                _session_stopped = false;
                                _doCorrectErrors = false;
                                _onlineModeStartTime = DateTime.MinValue;

                                lock (_onlineExercisesSyncRoot)
                                {
                                if (_onlineExercises != null)
                                    _onlineExercises.Clear();
                                _onlineExercises = null;
                                }

                                if (_ignoredTransmitters != null)
                                    _ignoredTransmitters.Clear();
                                _ignoredTransmitters = null;

                                if (_appearedTransmitters != null)
                                    _appearedTransmitters.Clear();
                                _appearedTransmitters = null;

                                if (_onlinePlayers != null)
                                    _onlinePlayers.Clear();
                                _onlinePlayers = null;

                                if (_uiOnlinePlayers != null)
                                    _uiOnlinePlayers.Clear();
                                _uiOnlinePlayers = null;

                                if (_dataToUIContainer != null)
                                    _dataToUIContainer.Clear();
                                _dataToUIContainer = null;

                                if (_trainingSessionPrivate != null)
                                    _trainingSessionPrivate.Dispose();
                                _trainingSessionPrivate = null;
                            }
                            finally
                            {
                                _instance = null;
                            }
                        }
                    }
                }
            }
            _disposed = true;        // whether or not we're disposing or finalizing,
        }

        public bool FindPlayer(int playerId)
        {
            lock (_syncRoot)
            {
                // Nested inside other _syncRoot holders, such as GetPlayerTxAddress, without
                // blocking, since Monitor locks are reentrant.
                return _onlinePlayers.FindById(playerId) != null;
            }
        }

        public bool IsTransmitterIgnored(ulong address)
        {
            lock (_syncRoot)
            {
                // Only key presence is tested, whatever value the entry holds.
                return _ignoredTransmitters.ContainsKey(address);
            }
        }

        public IPlayer GetPlayer(int playerId)
        {
            lock (_syncRoot)
            {
                return _onlinePlayers.FindById(playerId);
            }
        }

        /// <summary>
        /// Linear search over a copy of the values that compares player ids by value, so both ids
        /// must be set. It takes no lock; its caller in this class holds _onlineExercisesSyncRoot.
        /// </summary>
        public OnlineExercise FindOnlineExercise(IPlayer player)
        {
            List<OnlineExercise> oExercises = new List<OnlineExercise>(_onlineExercises.Values);
            return oExercises.Find(exercise => { return exercise.Player != null ? (exercise.Player.Id.Value == player.Id.Value) : false; });
        }

        /// <summary>
        /// Tries the key of the player that currently owns the address first, then the address key.
        /// For example, address 26 owned by player 7 returns entry 7 if present, otherwise entry
        /// 26, which may be a player-less exercise waiting for a match.
        /// </summary>
        public OnlineExercise FindOnlineExercise_via_player(ulong deviceAddress)
        {
            IPlayer p = _onlinePlayers.FindByTXAddress(deviceAddress);
            if (p != null)
            {
                OnlineExercise r = FindOnlineExercise((ulong)p.Id);
                if (r != null)
                    return r;
            }
            return FindOnlineExercise(deviceAddress);
        }

        /// <summary>
        /// Plain key lookup. Transmitter addresses and player ids cast to ulong share the same key
        /// space.
        /// </summary>
        public OnlineExercise FindOnlineExercise(ulong deviceAddress)
        {
            if (_onlineExercises.ContainsKey(deviceAddress))
                return _onlineExercises[deviceAddress];
            else
                return null;
        }

        /// <summary>
        /// 0 stands for "no address", which matches the TxAddress &gt; 0 tests used elsewhere.
        /// </summary>
        public ulong GetPlayerTxAddress(int playerId)
        {
            lock (_syncRoot)
            {
                if (FindPlayer(playerId) && _onlinePlayers.FindById(playerId).TransmitterAddress.HasValue)
                    return _onlinePlayers.FindById(playerId).TransmitterAddress.Value;
                return 0;
            }
        }

        /// <summary>
        /// Decides whether a header request is due for a known, non-ignored address: when none was
        /// ever sent (MinValue), when the file start time has not been received, or when the last
        /// request is more than 30 s old. After a reply sets the timestamp to MaxValue, only the
        /// start-time test can fire. For example, a request at 10:00:00 with no reply gives true at
        /// 10:00:31.
        /// </summary>
        public bool CheckRequestOnlineFileHeader(OnlineExercise onlineExercise)
        {
            bool req = false;
            try
            {
                if (onlineExercise != null)
                {
                    if (onlineExercise.TxAddress > 0 && !_ignoredTransmitters.ContainsKey(onlineExercise.TxAddress))
                    {
                        if (onlineExercise.TxHeaderRequestTimestamp <= DateTime.MinValue || !onlineExercise.isTransmitterFileStartTimeReceived ||
                            (onlineExercise.TxHeaderRequestTimestamp < DateTime.Now
                            && DateTime.Now - onlineExercise.TxHeaderRequestTimestamp > TX_ONLINEFILEHEADER_REQ_TIMEOUT))
                        {
                            req = true;
                        }
                    }
                }
            }
            catch (Team2EngineException exp)
            {
                Logger.HandleException(exp);
            }
            return req;
        }
        /// <summary>
        /// Returns players whose exercise has delivered valid first data and whose address is not
        /// ignored.
        /// </summary>
        public IPlayer[] GetOnlineExePlayers()
        {
            lock (_syncRoot)
            {
                lock (_onlineExercisesSyncRoot)
                {
                    List<IPlayer> exuipr = new List<IPlayer>();
                    foreach (OnlineExercise exercise in _onlineExercises.Values)
                    {
                        if (exercise.Player != null && exercise.DataBegin > DateTime.MinValue && !_ignoredTransmitters.ContainsKey(exercise.TxAddress))
                        {
                            exuipr.Add(exercise.Player);
                        }
                    }
                    return exuipr.ToArray();
                }
            }
        }
        /// <summary>
        /// Replaces the UI's list without taking a lock. The data handler, StopSession, Disconnect
        /// and DisconnectCore read it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", MessageId = "System.Collections.Generic.List`1<Renridor.CardioGX.Engine.DMI.Player>", Justification = "This is logging information")]
        public void UIOnlinePlayers(IPlayer[] uiOnlinePlayers)
        {
            _uiOnlinePlayers.Clear();
            _uiOnlinePlayers.AddRange(uiOnlinePlayers);
        }
        /// <summary>
        /// Removes online players that are absent from the session list, together with their
        /// exercises under either key, transmitter address or player id. Each removed player must
        /// have both an id and an address. It always returns true.
        /// </summary>
        public bool RemoveUnusedOnlinePlayers(IPlayerCollection session_players)
        {
            lock (_syncRoot)
            {
                List<IPlayer> removingPlayers = new List<IPlayer>();
                foreach (IPlayer player in _onlinePlayers)
                {
                    if (session_players.Exists(player) == false)
                        removingPlayers.Add(player);
                }
                lock (_onlineExercisesSyncRoot)
                {
                    foreach (IPlayer remPl in removingPlayers)
                    {
                        if (_onlineExercises.ContainsKey((ulong)remPl.TransmitterAddress))
                            _onlineExercises.Remove((ulong)remPl.TransmitterAddress);
                        if (_onlineExercises.ContainsKey((ulong)remPl.Id))
                            _onlineExercises.Remove((ulong)remPl.Id);
                        LogWriter.AddMessage("RemoveUnusedOnlinePlayers: player_Id=" + remPl.Id.Value + ", tx=" + remPl.TransmitterAddress.Value +
                            " (" + remPl.TransmitterAddress.Value.ToString("X") + ")");
                        _onlinePlayers.Remove(remPl);
                    }
                    return true;
                }
            }
        }
        /// <summary>
        /// Clears only the player collection. Exercises and the ignored list stay, so existing
        /// exercises keep their player references.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Exception...TODO:")]
        public void RemoveAllPlayers()
        {
            lock (_syncRoot)
            {
                _onlinePlayers.Clear();
            }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Volatile so that the unlocked first check in Instance reads the published reference.
        /// </summary>
        private static volatile OnlineModeManager _instance;

        /// <summary>
        /// Read without locks by several handlers and by the data timer, and written under
        /// _syncRoot by the connect, session and disconnect methods.
        /// </summary>
        private OnlineModeManagerState _state;

        private SessionState _session_state;
        /// <summary>
        /// Decides, together with _session_canceled, whether DisconnectCore stops and saves the
        /// exercises.
        /// </summary>
        private bool _session_recorded;
        private bool _session_canceled;
        /// <summary>
        /// Set by StopSession. It blocks the 2-s UI hand-off and makes UpdateOnlineDataToUI deliver
        /// immediately instead.
        /// </summary>
        private bool _session_stopped;

        private DateTime _onlineModeStartTime;
        private OnlineSession _trainingSessionPrivate;
        private IPlayerCollection _onlinePlayers;
        /// <summary>
        /// Stored by ConnectCore and the ErrorCorrection property and reused by the reconnect
        /// timer; nothing else in this class reads it.
        /// </summary>
        private bool _doCorrectErrors;//options:: error correction 0={1,2,delay}

        //Indexanut exercise objektit, indeksi: transmitter address tai player id (player id ei ole ihan hyva ajatus
        //engine-interface avaruudesta EPO:iin bluetooth kuvausten mukaan). Transmitter adresseja voi tulla 
        //prosessin aikana enemman jos basestationille kytketaan enemman transmittereita kuin tahan mennessa tunnetaan
        private Dictionary<ulong, OnlineExercise> _onlineExercises;

        /// <summary>
        /// Set of held-back addresses: they get no stored samples, no UI events and no header
        /// requests. Values are null for rejected addresses and hold the transmitter for addresses
        /// with a player-less exercise, but only key presence is ever read.
        /// </summary>
        private Dictionary<ulong, ITransmitter> _ignoredTransmitters;
        private Dictionary<ulong, int> _appearedTransmitters;

        private System.Timers.Timer _connectTimer;
        private System.Timers.Timer _disconnectTimer;

        /// <summary>
        /// Accumulates per-exercise UI events until the next hand-off. StartOnlineExercise clears
        /// it entirely.
        /// </summary>
        private OnlineDataToUIContainer _dataToUIContainer;
        /// <summary>
        /// Created with due time 0 and a 2000 ms period in the constructor, and disposed only by
        /// Dispose.
        /// </summary>
        private System.Threading.Timer _dataTimer;

        #endregion

    }
}
