/*
 * Builds a process-wide MMU singleton lazily and only at runtime. On first use it starts logging,
 * claims a single-instance mutex and rejects guest accounts. It then hooks domain unload, process
 * exit and WinForms application exit, so that Dispose disposes the hardware, online-mode and
 * database managers and releases the mutex. BaseStation.ClassInstanceChanged is relayed as
 * BaseStationChangedEvent. Static helpers start or disconnect the hardware manager, check whether
 * the library may open and force the database manager into existence. The nested
 * StoredEntityFactory builds entities behind interfaces, and Changes hands out and commits
 * datastore sessions. Dispose clears the singleton, so a later Instance access builds a new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Principal;
using System.Reflection;
using System.IO;
using System.Security.Permissions;

using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.OnlineMode;
using Renridor.CardioGX.Engine.Hardware;
using Renridor.CardioGX.Settings;

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// Master Management Unit - shared class within an application.
    /// This class is used for initialisation the engine services:
    ///   -	OnlineModeManager
    ///   - HardwareManager
    /// 
    /// </summary>
    public class MMU
    {
        #region Private fields
        /// <summary>
        /// One static lock shared by singleton creation, the _initializing flag, the
        /// OnlineModeManager getter and the body of Dispose, so teardown cannot interleave with any
        /// of them.
        /// </summary>
        private static object _syncRoot = new object();
        /// <summary>
        /// Per-instance guard. Up to three exit events can each call Dispose, and this flag makes
        /// every call after the first do nothing.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Set true in the constructor and back to false only when Dispose finishes, so
        /// Is_initializing reports true for the whole life of an instance, not just while it is
        /// being built; a constructor that throws also leaves it true.
        /// </summary>
        private static bool _initializing;
        /// <summary>
        /// Volatile so that the unlocked first null check in Instance sees a fully published
        /// reference under double-checked locking.
        /// </summary>
        private static volatile MMU _instance;
        #endregion

        #region Events
        /// <summary>
        /// Raised when a base station instance changes
        /// </summary>
        public event EventHandler<EventArgs<StoredEntityState>> BaseStationChangedEvent;

        /// <summary>
        /// Forwards the static BaseStation notification to this instance's subscribers, keeping the
        /// original sender and arguments.
        /// </summary>
        private void OnBaseStationChangedEventHandler(object sender, EventArgs<StoredEntityState> args)
        {
            // When nobody has subscribed, the relay silently drops the notification.
            if (BaseStationChangedEvent != null)
            {
                BaseStationChangedEvent(sender, args);
            }
        }
        #endregion

        #region Constructor/Dispose
        /// <summary>
        /// Initializes a new instance of the <see cref="MMU"/>.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private MMU()
        {
            _disposed = false;

            // Written under _syncRoot so that Is_initializing, which reads it under the same lock,
            // never races this write.
            lock (_syncRoot)
                _initializing = true;

            // Always passes ReceptionTool, but the one-time guard in InitializeTeam2EngineLibrary
            // keeps an earlier choice; if a host first called it with SessionTool, Application
            // stays SessionTool.
            InitializeTeam2EngineLibrary(CardioGXApplication.ReceptionTool);

            // Release is still called when entry fails. The Team2EngineException thrown here is
            // not an UnauthorizedAccessException, so Instance wraps it again as "Couldn't create
            // MMU class Instance".
            if (!SingleLibraryInstanceMutexHelper.Instance.TryToEnter())
            {
                SingleLibraryInstanceMutexHelper.Instance.Release();
                throw new Team2EngineException("It is not allowed to start more than one instance of Renridor.CardioGX.Engine library");
            }

            // This check runs after the mutex has been entered. The UnauthorizedAccessException it
            // throws passes through Instance unwrapped.
            WindowsIdentity identity = WindowsIdentity.GetCurrent(); //test if not a guest user
            if (identity.IsGuest)
            {
                throw new UnauthorizedAccessException();
            }

            // The hooks are registered only after both checks pass, so a constructor that fails
            // leaves no handlers subscribed.
            AppDomain.CurrentDomain.DomainUnload += new EventHandler(CurrentDomain_DomainUnload);
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
            System.Windows.Forms.Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

            // BaseStation.ClassInstanceChanged is static, so it keeps this instance reachable
            // until Dispose removes the handler.
            BaseStation.ClassInstanceChanged += new EventHandler<EventArgs<StoredEntityState>>(OnBaseStationChangedEventHandler);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) here is the only call to the private overload, so its managed teardown
            // branch always runs.
            Dispose(true);
            GC.SuppressFinalize(this); // takes this object off the finalization queue and prevents finalization code for this dispose pattern from running.
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">True to release all resources.</param>
        private void Dispose(bool disposing)
        {
            // The outer check skips the lock once disposed. The inner check catches two exit
            // events that both passed the outer check at the same time.
            if (!_disposed)
            {
                lock (_syncRoot)
                {
                    if (!_disposed)
                    {
                        // Because the only caller passes true, this branch always runs on the
                        // first effective Dispose.
                        if (disposing)
                        {
                            // Teardown order is hardware manager, online-mode manager, database
                            // manager, then event hooks, then low-memory subscribers, then the
                            // mutex. An exception at any step skips the later steps, is logged and
                            // is not rethrown.
                            try
                            {
                                // Goes through the full IHardwareManager interface, because the
                                // public HardwareManager property only exposes the read-only view.
                                IHardwareManager readOnlyManager = Hardware.HardwareManager.Instance;
                                readOnlyManager.Dispose();
                                OnlineModeManager.Instance.Dispose();
                                DatabaseManager.Instance.Dispose();

                                // Removing a freshly built delegate works because delegate
                                // equality compares target and method, so it matches the one added
                                // in the constructor.
                                AppDomain.CurrentDomain.DomainUnload -= new EventHandler(CurrentDomain_DomainUnload);
                                AppDomain.CurrentDomain.ProcessExit -= new EventHandler(CurrentDomain_ProcessExit);
                                System.Windows.Forms.Application.ApplicationExit -= new EventHandler(Application_ApplicationExit);

                                BaseStation.ClassInstanceChanged -= new EventHandler<EventArgs<StoredEntityState>>(OnBaseStationChangedEventHandler);

                                Events_OnTransmitterLowMemory.Clear();

                                SingleLibraryInstanceMutexHelper.Instance.Release();
                            }
                            catch (Exception e)
                            {
                                Logger.HandleException(e);
                            }
                            finally
                            {
                                // Runs even when a teardown step threw. Clearing the reference
                                // lets the next Instance access build a fresh MMU.
                                _instance = null;

                                _initializing = false;
                            }
                        }
                    }
                }

                // Set after the lock is released, and even when the managed teardown failed, so a
                // failed Dispose is never retried.
                _disposed = true;
            }
        }

        /// <summary>
        /// Handlers for process exit, domain unload and WinForms application exit all route to
        /// Dispose, and _disposed turns the later calls into no-ops.
        /// </summary>
        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            Dispose();
        }

        private void CurrentDomain_DomainUnload(object sender, EventArgs e)
        {
            Dispose();
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            Dispose();
        }
        #endregion

        #region Properties
        /// <summary>
        /// OnlineModeManager instance object
        /// </summary>
        public OnlineModeManager OnlineModeManager
        {
            get
            {
                OnlineModeManager readOnlyManager;
                // Read under _syncRoot so that the caller never gets the manager in the middle of
                // Dispose, which disposes it under the same lock.
                lock (_syncRoot)
                    readOnlyManager = OnlineModeManager.Instance;
                return readOnlyManager;
            }
        }

        /// <summary>
        /// HardwareManager instance object
        /// </summary>
        public IHardwareManagerReadOnly HardwareManager
        {
            get
            {
                // Qualified with the Hardware namespace because the bare name HardwareManager here
                // refers to this property. Unlike OnlineModeManager, this getter takes no lock.
                return Hardware.HardwareManager.InstanceReadOnly;
            }
        }
        #endregion

        #region CardioGXApplication enum
        /// <summary>
        ///		Define app that will use this library module.
        /// </summary>
        public enum CardioGXApplication
        {
            ReceptionTool = 0,
            SessionTool = 1
        }
        #region Team2engineInitialized
        /// <summary>
        /// Process-wide guard for the one-time logger setup in InitializeTeam2EngineLibrary.
        /// </summary>
        private static bool _team2engineInitialized = false;

        /// <summary>
        /// Per-instance subscriber list; Dispose clears it.
        /// </summary>
        public Event<EventArgs> Events_OnTransmitterLowMemory = new Event<EventArgs>();

        /// <summary>
        /// Stays ReceptionTool until InitializeTeam2EngineLibrary stores the first caller's choice.
        /// </summary>
        private static MMU.CardioGXApplication _application = CardioGXApplication.ReceptionTool;

        public static CardioGXApplication Application
        {
            get { return _application; }
        }
        #endregion
        #endregion

        #region Static public methods
        /// <summary>
        ///  Initializes the team2 engine library.
        /// </summary>
        /// <param name="application">The application.</param>
        public static void InitializeTeam2EngineLibrary(CardioGXApplication application)
        {
            // Every call after the first returns at once, so the logger is set up once and the
            // first caller's application value is kept.
            if (_team2engineInitialized)
            {
                return;
            }
            // Path.GetFullPath resolves a relative AppLogsDirectory against the current working
            // directory, so the log location depends on where the process was started.
            Logger.Initialize(application, Path.GetFullPath(CardioGXSettingsService.Settings.AppLogsDirectory));
            // Builds one trace line with the OS version, executing assembly version, UTC and local
            // times and the daylight-saving flag, to identify the environment in the logs.
            string aboutMessage = "Os version: " + Environment.OSVersion.Version.ToString();
            aboutMessage += "; App version: " + Assembly.GetExecutingAssembly().GetName().Version;
            aboutMessage += "; Utc=" + DateTime.UtcNow + "; Local=" + DateTimeOffset.Now + "; IsDaylightSavingTime=" + DateTime.Now.IsDaylightSavingTime();
            aboutMessage += " ";

            Logger.TraceInformation(aboutMessage);

            // Recorded only after logging is set up. If Logger.Initialize throws, the flag stays
            // false and a later call tries again.
            _application = application;
            _team2engineInitialized = true;
        }

        /// <summary>
        /// Reports the hardware manager's own initialised flag without creating MMU.
        /// </summary>
        public static bool HardwareManagerInitialized()
        {
            return Hardware.HardwareManager.InstanceInitialized;
        }

        /// <summary>
        /// Initializes master HardwareManager instance
        /// </summary>
        public static void InitHardwareManager()
        {
            // Neither the constructor nor Instance calls this, so hosts must start the hardware
            // service separately.
            LogWriter.AddMessage("InitHardwareManager");
            IHardwareManager hardwareManager = Hardware.HardwareManager.Instance;
            hardwareManager.InitializeService();
        }

        /// <summary>
        /// Unitializes master HardwareManager instance
        /// </summary>
        public static void UnInitHardwareManager()
        {
            // Only disconnects the service. Disposing the hardware manager happens separately in
            // Dispose.
            LogWriter.AddMessage("UnInitHardwareManager");
            IHardwareManager hardwareManager = Hardware.HardwareManager.Instance;
            hardwareManager.DisconnectService();
        }

        /// <summary>
        /// Delegates factory cleanup to the hardware manager without disconnecting or disposing it.
        /// </summary>
        public static void UnInitFactories()
        {
            IHardwareManager hardwareManager = Hardware.HardwareManager.Instance;
            hardwareManager.CleanupFactories();
        }

        public static bool CanOpen()
        {
            // Probes the same single-instance mutex as the constructor and returns whether entry
            // succeeded. As in the constructor, Release is called only when entry fails.
            bool result = SingleLibraryInstanceMutexHelper.Instance.TryToEnter();
            if (!result)
            {
                SingleLibraryInstanceMutexHelper.Instance.Release();
            }
            return result;
        }

        public static bool Is_initializing()
        {
            bool result;
            // Locked read that pairs with the locked write in the constructor.
            lock (_syncRoot)
                result = _initializing;
            return result;
        }

        /// <summary>
        /// Retrieves instance object
        /// </summary>
        public static MMU Instance
        {
            get
            {
                // Fast path with no lock once the singleton exists; the second check inside the
                // lock stops two threads from both constructing.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            try
                            {
                                // Inside a designer, UsageMode is DesignTime, so nothing is
                                // created and the getter returns null; callers must allow for
                                // that.
                                if (LicenseManager.UsageMode == LicenseUsageMode.Runtime)
                                {
                                    // _instance is assigned before the two managers are touched.
                                    // If touching either one throws, the wrapped exception
                                    // propagates but the instance stays set, so the next access
                                    // returns it without retrying.
                                    _instance = new MMU();
                                    // touch these instances to create them
                                    { var dbMgr = DatabaseManager.Instance; }
                                    { var onlMgr = OnlineModeManager.Instance; }
                                }
                            }
                            catch (UnauthorizedAccessException)
                            {
                                // Guest rejection is rethrown unchanged; every other failure is
                                // wrapped in Team2EngineException with the original as inner
                                // exception.
                                throw;
                            }
                            catch (Exception err)
                            {
                                throw new Team2EngineException("Couldn't create MMU class Instance", err);
                            }
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Check if singleton instance exists.
        /// Needed for dispose operations
        /// </summary>
        /// <returns>True if instance exists</returns>
        public static bool Instance_exists()
        {
            // Unlike Instance, this check never creates the singleton, so shutdown code can test
            // for it without side effects.
            return (_instance != null);
        }
        #endregion

        #region StoredEntityFactory Nested classes
        /// <summary>
        /// StoredEntityFactory that includes all Database and Hardware entities
        /// </summary>
        public static class StoredEntityFactory
        {
            /// <summary>
            /// Create ISessionTypeCollection instance
            /// </summary>
            /// <returns></returns>
            public static ISessionTypeCollection CreateSessionTypeCollection()
            {
                // Each factory method returns a new object on every call and exposes only its
                // interface.
                return new SessionTypeCollection();
            }
            /// <summary>
            /// Create IExerciserCollection instance
            /// </summary>
            /// <returns></returns>
            public static IExerciserCollection CreateExerciserCollection()
            {
                return new ExerciserCollection();
            }
            /// <summary>
            /// Create IExerciser instance
            /// </summary>
            /// <returns></returns>
            public static IExerciser CreateExerciser()
            {
                return new Exerciser();
            }

            public static IExerciser CreateExerciser(long exerciserId)
            {
                return new Exerciser(exerciserId);
            }
            /// <summary>
            /// Create ISession instance
            /// </summary>
            /// <returns></returns>
            public static ISession CreateSession(ISessionType sessionType, string name, DateTime date, TimeSpan startTime, TimeSpan startTimeReal, TimeSpan duration, TimeSpan durationReal, bool recurenceEnabled,
                DateTime recurUntilDate, SessionRecurType recurType, bool highlightInstructor, string location)
            {
                return new Session(sessionType, name, date, startTime, startTimeReal, duration, durationReal, recurenceEnabled, recurUntilDate, recurType, highlightInstructor, location);
            }

            public static ISession CreateSession(long sessionId)
            {
                return new Session(sessionId);
            }

            public static ISessionCollection CreateSessionCollection()
            {
                return new SessionCollection();
            }

            /// <summary>
            /// Create ISessionType instance
            /// </summary>
            /// <param name="sessionTypeId"></param>
            /// <returns></returns>
            public static ISessionType CreateSessionType(long sessionTypeId)
            {
                return new SessionType(sessionTypeId);
            }
            /// <summary>
            /// Create IWizardSettings instance
            /// </summary>
            /// <returns></returns>
            public static IWizardSettings CreateWizardSettings()
            {
                return new WizardSettings();
            }

            /// <summary>
            /// Create ITransmitterCollection instance
            /// </summary>
            /// <returns></returns>
            public static ITransmitterCollection CreateTransmitterCollection()
            {
                return new TransmitterCollection();
            }

            /// <summary>
            /// The second argument is passed unchanged to the Transmitter constructor.
            /// </summary>
            public static ITransmitter CreateTransmitter(ulong address, int frienlyName)
            {
                return new Transmitter(address, frienlyName);
            }

            /// <summary>
            /// Create IBaseStationCollection instance
            /// </summary>
            /// <returns></returns>
            public static IBaseStationCollection CreateBasestationCollection()
            {
                return new BaseStationCollection();
            }

            /// <summary>
            /// The array of device addresses is handed directly to the BaseStation constructor.
            /// </summary>
            public static IBaseStation CreateBasestation(ulong[] deviceAddresses)
            {
                return new BaseStation(deviceAddresses);
            }

            #region SessionStatistics
            /// <summary>
            /// Create ISessionStatistics instance
            /// </summary>
            /// <param name="session"></param>
            /// <param name="sessionTypeName"></param>
            /// <param name="sportZonesType"></param>
            /// <param name="sportZoneNames"></param>
            /// <param name="sportZoneColors"></param>
            /// <param name="sportZoneValues"></param>
            /// <returns></returns>
            public static ISessionStatistics CreateSessionStatistics(ISession session, string sessionTypeName, SportZonesType sportZonesType, string[] sportZoneNames, Color[] sportZoneColors, int[] sportZoneValues)
            {
                return new SessionStatistics(session, sessionTypeName, sportZonesType, sportZoneNames, sportZoneColors, sportZoneValues);
            }

            /// <summary>
            /// Create ISessionStatistics instance
            /// </summary>
            /// <param name="sessionId"></param>
            /// <returns></returns>
            public static ISessionStatistics CreateSessionStatistics(long sessionId)
            {
                return new SessionStatistics(sessionId);
            }
            #endregion
            #region SessionParticipant
            /// <summary>
            /// Create ISessionParticipant instance
            /// </summary>
            /// <param name="sessionId"></param>
            /// <param name="exerciserId"></param>
            /// <returns></returns>
            public static ISessionParticipant CreateSessionParticipant(long sessionId, long exerciserId)
            {
                return new SessionParticipant(sessionId, exerciserId);
            }

            /// <summary>
            /// Create ISessionParticipantStatistics instance
            /// </summary>
            /// <param name="sessionId"></param>
            /// <param name="exerciserId"></param>
            /// <returns></returns>
            public static ISessionParticipantStatistics CreateSessionParticipantStatistics(long sessionId, long exerciserId)
            {
                return new SessionParticipantStatistics(sessionId, exerciserId);
            }

            /// <summary>
            /// Create ISessionParticipantStatistics instance
            /// </summary>
            /// <param name="participant"></param>
            /// <param name="exerciserHRMax"></param>
            /// <param name="exerciserAnaerobicThr"></param>
            /// <param name="hr1Data"></param>
            /// <param name="maxHR"></param>
            /// <param name="avgHR"></param>
            /// <param name="kCal"></param>
            /// <param name="tLoad"></param>
            /// <param name="timeInSportZones"></param>
            /// <param name="totalTime"></param>
            /// <param name="feedback"></param>
            /// <returns></returns>
            public static ISessionParticipantStatistics CreateSessionParticipantStatistics(ISessionParticipant participant, int exerciserHRMax,
                                                                                           int exerciserAnaerobicThr, short[] hr1Data, int maxHR,
                                                                                           int avgHR, double kCal, double tLoad,
                                                                                           TimeSpan[] timeInSportZones, TimeSpan totalTime,
                                                                                           int feedback)
            {
                // All statistics values are passed through as given; nothing here computes or
                // checks them.
                return new SessionParticipantStatistics(participant, exerciserHRMax, exerciserAnaerobicThr, hr1Data, maxHR,
                                                        avgHR, kCal, tLoad, timeInSportZones, totalTime, feedback);
            }

            public static ISessionParticipantCollection CreateSessionParticipantCollection(ISession session)
            {
                // Casts to the concrete Session type, so passing any other ISession implementation
                // throws InvalidCastException.
                return new SessionParticipantCollection((Session)session);
            }
            #endregion
        }
        #endregion

        #region Changes Nested classes
        /// <summary>
        /// Handle datastore changes
        /// </summary>
        public static class Changes
        {
            /// <summary>
            /// Create database datastore session
            /// </summary>
            /// <returns></returns>
            public static IDatastoreSession CreateDatastoreSession()
            {
                // Returns a new session from DatabaseManager each call; it is not pushed onto the
                // session stack that the Session property reads.
                return DatabaseManager.Instance.CreateDatastoreSession();
            }

            #region Nested members

            private static volatile object _changesLock = new object();
            /// <summary>
            /// Session treats the top of this stack as the current datastore session.
            /// </summary>
            private static Stack<IInternalDatastoreSession> _datastoreSession = new Stack<IInternalDatastoreSession>();
            private static Stack<IEntity> _changesObject = new Stack<IEntity>();
            #endregion

            /// <summary>
            /// Commit datastore changes
            /// </summary>
            /// <param name="session"></param>
            public static void Ok(IDatastoreSession session)
            {
                ((IInternalDatastoreSession)session).Commit();
            }

            public static IDatastoreSession Session
            {
                get
                {
                    IDatastoreSession result;
                    lock (_changesLock)
                    {
                        // An empty stack raises Team2EngineDALException instead of returning null.
                        // Peek leaves the session on the stack.
                        if (_datastoreSession.Count == 0)
                        {
                            throw new Team2EngineDALException("There is no opened DatastoreSession");
                        }
                        result = _datastoreSession.Peek();
                    }
                    return result;
                }
            }
        }
        #endregion

        #region static DataBase Methods
        /// <summary>
        /// Forces DatabaseManager into existence without building MMU, so the mutex, guest check
        /// and exit hooks are not involved.
        /// </summary>
        public static void InitDatabaseManager()
        {
            { var dbMgr = DatabaseManager.Instance; }
        }

        #endregion
    }
}
