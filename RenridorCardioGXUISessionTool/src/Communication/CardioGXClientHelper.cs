/*
 * Wraps a CardioGXClient so that service calls and connection attempts are retried and their
 * failures logged, and passes the client's events on to this helper's own subscribers. Public
 * getters hand a client method, as a private delegate, to a ProcessAction overload. On a timeout
 * or communication error, that overload logs the error, makes one reconnect attempt and tries
 * again, up to CONNECTION_ATTEMPTS times. The void-returning calls get a single attempt. When the
 * last attempt fails, the ServiceNotAvailable event fires and a ServiceNotAvailableException
 * reaches the caller. Connect sets the address and port, initializes the client with the resulting
 * net.tcp address and then connects; callback events are raised on thread-pool threads.
 */
using System;
using System.ServiceModel;
using System.Threading;
using Renridor.CardioGX.Communication.DataContracts;
using Renridor.CardioGX.Engine.Diagnostics;

namespace Renridor.CardioGX.UI.SessionTool.Communication
{
    /// <summary>
    /// Error handling helper class for the <see cref="CardioGXClient"/>
    /// </summary>
    internal class CardioGXClientHelper
    {
        #region Constants

        /// <summary>
        /// Pause in milliseconds between the connection attempts in ConnectInternal; ProcessAction
        /// retries without waiting.
        /// </summary>
        const int CONNECTION_ATTEMPT_INTERVAL = 500;
        /// <summary>
        /// Number of tries for ConnectInternal and for the ProcessAction overloads that return a
        /// value; the void overloads use one attempt instead.
        /// </summary>
        const int CONNECTION_ATTEMPTS = 3;
        
        #endregion
  

        #region Events
        /// <summary>
        /// Event fired when the client tries to connect to the server
        /// </summary>
        public event EventHandler ServiceConnecting;

        /// <summary>
        /// Event fired when the client is connected to the server
        /// </summary>
        public event EventHandler ServiceConnected;

        /// <summary>
        /// Event fired when the channel is in the Faulted state
        /// </summary>
        public event EventHandler ConnectionFaulted;

        /// <summary>
        /// Event fired when the client is disconected from the server
        /// </summary>
        public event EventHandler ServiceDisconnected;

        /// <summary>
        /// Event fired when the underlaying client receives a message to update 
        /// SessionList for a specific date
        /// </summary>
        public event EventHandler<Renridor.CardioGX.Engine.EventArgs<DateTime>> CallbackSessionListChanged;

        /// <summary>
        /// Event fired when the underlaying client receives a message to udpate 
        /// Session specification identified by sessionId
        /// </summary>
        public event EventHandler<Renridor.CardioGX.Engine.EventArgs<int>> CallbackSessionChanged;

        /// <summary>
        /// Event fired when the underlaying client receives a message to udpate
        /// ExerciserSetting
        /// </summary>
        public event EventHandler<Renridor.CardioGX.Engine.EventArgs<int>> CallbackExerciserChanged;

        /// <summary>
        /// Event fired when the client does not succeed to establish connection
        /// </summary>
        public event EventHandler ServiceNotAvailable;
        #endregion

        #region Fields
        /// <summary>
        /// The wrapped client, created and subscribed in the constructor and disposed in
        /// CloseClient; every public call goes through it.
        /// </summary>
        private CardioGXClient _client;

        /// <summary>
        /// Subscribes to the client's events once, so each client event reaches this helper's
        /// subscribers through the handlers below.
        /// </summary>
        public CardioGXClientHelper()
        {
            _client = new CardioGXClient();
            _client.ServiceConnected += OnServiceConnected;
            _client.ServiceDisconnected += OnServiceDisconnected;
            _client.ServiceConnecting += OnServiceConnecting;
            _client.LogMessageReceived += LogMessage;
            _client.Faulted += OnServiceFaulted;
            _client.CallbackExerciserChanged += OnCallbackExerciserChanged;
            _client.CallbackSessionListChanged += OnCallbackSessionListChanged;
            _client.CallbackSessionChanged += OnCallbackSessionChanged;

        }

        /// <summary>
        /// Raises CallbackSessionChanged on a thread-pool thread with this helper as sender, so the
        /// client's callback returns without waiting for subscribers. An exception thrown by a
        /// subscriber is logged here instead of escaping on the pool thread, where an unhandled
        /// exception would end the process.
        /// </summary>
        void OnCallbackSessionChanged(object sender, Engine.EventArgs<int> e)
        {
            ThreadPool.QueueUserWorkItem(delegate 
            {
                try
                {
                    // The null check runs when the work item executes, not when it was queued, so
                    // it sees the subscribers present at that moment.
                    if (CallbackSessionChanged != null)
                        CallbackSessionChanged(this, e);
                }
                catch (Exception ex)
                {
                    Logger.HandleException(ex);
                }
            });
        }

        /// <summary>
        /// Same pattern for a changed session list of a date: queued, raised with this helper as
        /// sender, subscriber exceptions logged.
        /// </summary>
        void OnCallbackSessionListChanged(object sender, Engine.EventArgs<DateTime> e)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (CallbackSessionListChanged != null)
                        CallbackSessionListChanged(this, e);
                }
                catch (Exception ex)
                {
                    Logger.HandleException(ex);
                }
            });
        }

        /// <summary>
        /// Same pattern for exerciser updates; the int in e is forwarded unchanged.
        /// </summary>
        void OnCallbackExerciserChanged(object sender, Engine.EventArgs<int> e)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (CallbackExerciserChanged != null)
                        CallbackExerciserChanged(this, e);
                }
                catch (Exception ex)
                {
                    Logger.HandleException(ex);
                }
            });
        }

        /// <summary>
        /// Gets the underlaying client Connected status
        /// </summary>
        public bool IsServiceConnected
        {
            // Returns false whenever reading the client's state throws, after logging the
            // exception; the last clause catches every exception type, so callers never get one
            // from this property.
            get
            {
                bool connected = false;
                try
                {
                    connected = _client.IsConnected;
                }
                catch (System.TimeoutException exception)
                {
                    LogException(exception);
                }
                catch (System.ServiceModel.CommunicationException exception)
                {
                    LogException(exception);
                }
                catch (Exception exception)
                {
                    LogException(exception);
                }
                return connected;
            }
        }

        /// <summary>
        /// Gets the underlaying CardioGXClient connection state <see cref="System.ServiceModel.CommunicationState"/>
        /// </summary>
        public CommunicationState ConnectionState
        {
            // Read straight from the client, without the exception handling of IsServiceConnected.
            get { return _client.ConnectionState; }
        }

        /// <summary>
        /// Gets the underlaying CardioGXClient connect string
        /// </summary>
        public string ConnectString
        {
            get {return "net.tcp://" + ServiceAddress + ":" + ServicePort.ToString() + "/" + ServiceName; }
        }

        public string ServiceAddress
        {
            get { return _serviceAddress; }
            private set { _serviceAddress = value; }
        }

        public int ServicePort
        {
            get { return _servicePort; }
            private set { _servicePort = value; }
        }

        public string ServiceName
        {
            get { return _serviceName; }
            private set { _serviceName = value; }
        }

        /// <summary>
        /// Defaults used until Connect is called; ConnectString reads the properties anew at each
        /// access.
        /// </summary>
        private int _servicePort = 51298;
        private string _serviceAddress = "localhost";
        private string _serviceName = "CardioGXService";
        #endregion

        #region Private Methods
        /// <summary>
        /// Forwards with the client as sender, unlike ServiceNotAvailable and the callback events,
        /// which pass this helper.
        /// </summary>
        private void OnServiceConnected(object sender, System.EventArgs e)
        {
            if (this.ServiceConnected != null)
            {
                this.ServiceConnected(sender, e);
            }
        }

        private void OnServiceConnecting(object sender, System.EventArgs e)
        {
            if (this.ServiceConnecting != null)
            {
                this.ServiceConnecting(sender, e);
            }
        }

        private void OnServiceDisconnected(object sender, System.EventArgs e)
        {
            if (this.ServiceDisconnected != null)
            {
                this.ServiceDisconnected(sender, e);
            }
        }

        /// <summary>
        /// The only connection event this helper raises itself; TryToReconnect calls it just before
        /// throwing.
        /// </summary>
        private void OnServiceNotAvailable()
        {
            if (this.ServiceNotAvailable != null)
            {
                this.ServiceNotAvailable(this, System.EventArgs.Empty);
            }
        }

        private void OnServiceFaulted(object sender, System.EventArgs e)
        {
            if (this.ConnectionFaulted != null)
            {
                this.ConnectionFaulted(sender, e);
            }
        }

        private void LogException(Exception e)
        {
            Renridor.CardioGX.Engine.Diagnostics.Logger.HandleException(e);
        }

        /// <summary>
        /// Every message the client reports is traced as an error, whatever its content.
        /// </summary>
        private void LogMessage(object sender, Engine.EventArgs<string> e)
        {
            Renridor.CardioGX.Engine.Diagnostics.Logger.TraceError(e.Value);
        }


        /// <summary>
        /// Retry loop for the read operations, here for calls keyed by two ids. A successful call
        /// returns its result at once. With CONNECTION_ATTEMPTS = 3: attempt 1 fails, and
        /// HandleException logs, tries a reconnect and sets the count to 2. Attempt 2 fails the
        /// same way and the count becomes 3. Attempt 3 fails and HandleException throws
        /// ServiceNotAvailableException. Only timeouts and communication errors are retried; any
        /// other exception leaves at once.
        /// </summary>
        private object ProcessAction(ActionFromCompositeIdDelegate action, int id, int id2)
        {
            int attemptCount = 1, maxAttempts = CONNECTION_ATTEMPTS;
            while (attemptCount <= maxAttempts)
            {
                try
                {
                    return action.Invoke(id, id2);
                }
                catch (System.TimeoutException timeout)
                {
                    // HandleException may throw from inside this catch block; an exception thrown
                    // there is not caught by the sibling CommunicationException clause, so it
                    // leaves the method.
                    HandleException(timeout, ref attemptCount, maxAttempts);
                }
                catch (System.ServiceModel.CommunicationException communicationException)
                {
                    HandleException(communicationException, ref attemptCount, maxAttempts);
                }
            }
            HandleException(new CommunicationException(), ref attemptCount, maxAttempts);
            return null;
        }

        /// <summary>
        /// Same retry loop for calls that take a date.
        /// </summary>
        private object ProcessAction(ActionFromDateTimeDelegate action, DateTime date)
        {
            int attemptCount = 1, maxAttempts = CONNECTION_ATTEMPTS;
            while (attemptCount <= maxAttempts)
            {
                try
                {
                    return action.Invoke(date);
                }
                catch (System.TimeoutException timeout)
                {
                    HandleException(timeout, ref attemptCount, maxAttempts);
                }
                catch (System.ServiceModel.CommunicationException communicationException)
                {
                    HandleException(communicationException, ref attemptCount, maxAttempts);
                }
            }
            HandleException(new CommunicationException(), ref attemptCount, maxAttempts);
            return null;
        }

        /// <summary>
        /// Same retry loop for calls that take a single id.
        /// </summary>
        private object ProcessAction(ActionFromIdDelegate action, int id)
        {
            int attemptCount = 1, 
                maxAttempts = CONNECTION_ATTEMPTS;
            while (attemptCount <= maxAttempts)
            {
                try
                {
                    return action.Invoke(id);
                }
                catch (System.TimeoutException timeout)
                {
                    HandleException(timeout, ref attemptCount, maxAttempts);
                }
                catch (System.ServiceModel.CommunicationException communicationException)
                {
                    HandleException(communicationException, ref attemptCount, maxAttempts);
                }
            }
            HandleException(new CommunicationException(), ref attemptCount, maxAttempts);
            return null;
        }

        /// <summary>
        /// The last-attempt check uses the count before the increment. With maxAttempts = 3, counts
        /// 1 and 2 trigger a reconnect and count 3 throws. Logging comes first, so the failing
        /// exception is recorded even when TryToReconnect throws.
        /// </summary>
        private void HandleException(Exception ex, ref int attempts, int maxAttempts)
        {
            LogException(ex);
            TryToReconnect(ex, attempts >= maxAttempts);
            ++attempts;
        }

        /// <summary>
        /// Same retry loop for calls without arguments.
        /// </summary>
        private object ProcessAction(ActionDelegate action)
        {
            int attemptCount = 1, maxAttempts = CONNECTION_ATTEMPTS;
            while (attemptCount <= maxAttempts)
            {
                try
                {
                    return action.Invoke();
                }
                catch (System.TimeoutException timeout)
                {
                    HandleException(timeout, ref attemptCount, maxAttempts);
                }
                catch (System.ServiceModel.CommunicationException communicationException)
                {
                    HandleException(communicationException, ref attemptCount, maxAttempts);
                }
            }
            HandleException(new CommunicationException(), ref attemptCount, maxAttempts);
            return null;
        }

        /// <summary>
        /// One attempt only: attemptCount 1 already equals maxAttempts 1, so the first timeout or
        /// communication error makes HandleException raise ServiceNotAvailable and throw, without a
        /// reconnect attempt.
        /// </summary>
        private void ProcessAction(ActionSetSessionPreRunningStatusDelegate action, int sessionId, bool isRunning)
        {
            int attemptCount = 1, maxAttempts = 1;
            while (attemptCount <= maxAttempts)
            {
                try
                {
                    action.Invoke(sessionId, isRunning);
                    return;
                }
                catch (System.TimeoutException timeout)
                {
                    HandleException(timeout, ref attemptCount, maxAttempts);
                }
                catch (System.ServiceModel.CommunicationException communicationException)
                {
                    HandleException(communicationException, ref attemptCount, maxAttempts);
                }
            }
            HandleException(new CommunicationException(), ref attemptCount, maxAttempts);
        }

        /// <summary>
        /// Same single-attempt handling for setting the running status.
        /// </summary>
        private void ProcessAction(ActionSetSessionRunningStatusDelegate action, int sessionId, bool isRunning)
        {
            int attemptCount = 1, maxAttempts = 1;
            while (attemptCount <= maxAttempts)
            {
                try
                {
                    action.Invoke(sessionId, isRunning );
                    return;
                }
                catch (System.TimeoutException timeout)
                {
                    HandleException(timeout, ref attemptCount, maxAttempts);
                }
                catch (System.ServiceModel.CommunicationException communicationException)
                {
                    HandleException(communicationException, ref attemptCount, maxAttempts);
                }
            }
            HandleException(new CommunicationException(), ref attemptCount, maxAttempts);
        }

        /// <summary>
        /// Same single-attempt handling when finalizing a session; the parameters and exercise data
        /// are passed to the client as given.
        /// </summary>
        private void ProcessAction(ActionFinalizeSessionDelegate action, int sessionId, FinishedSessionParameters finishedSession, ExerciseData[] exercisesData)
        {
            int attemptCount = 1, maxAttempts = 1;
            while (attemptCount <= maxAttempts)
            {
                try
                {
                    action.Invoke(sessionId, finishedSession, exercisesData);
                    return;
                }
                catch (System.TimeoutException timeout)
                {
                    HandleException(timeout, ref attemptCount, maxAttempts);
                }
                catch (System.ServiceModel.CommunicationException communicationException)
                {
                    HandleException(communicationException, ref attemptCount, maxAttempts);
                }
            }
            HandleException(new CommunicationException(), ref attemptCount, maxAttempts);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Address and port must be set before ConnectString is read, since the string is built
        /// from the properties; InitClient receives it before any connection attempt starts.
        /// </summary>
        public void Connect(string address, int port)
        {
            ServiceAddress = address;
            ServicePort = port;
            _client.InitClient(ConnectString);
            ConnectInternal();
        }

        /// <summary>
        /// Each failed call in the loop is followed by HandleException and a 500 ms pause.
        /// HandleException also calls TryToReconnect, which connects once more, so a server that
        /// stays down sees 5 connect calls and 2 pauses. ServiceNotAvailableException is then
        /// thrown on the third loop failure, and the Sleep after that throw is not reached. Unlike
        /// ProcessAction, every exception type is retried here, and a success ends the loop with
        /// break.
        /// </summary>
        internal void ConnectInternal()
        {
            int attemptCount = 1, maxAttempts = CONNECTION_ATTEMPTS;
            while (attemptCount <= maxAttempts)
            {
                try
                {
                    _client.TryToConnectInternal();
                    break;
                }
                catch (System.TimeoutException timeout)
                {
                    HandleException(timeout, ref attemptCount, maxAttempts);
                    Thread.Sleep(CONNECTION_ATTEMPT_INTERVAL);
                }
                catch (System.ServiceModel.CommunicationException communicationException)
                {
                    HandleException(communicationException, ref attemptCount, maxAttempts);
                    Thread.Sleep(CONNECTION_ATTEMPT_INTERVAL);
                }
                catch (Exception ex)
                {
                    HandleException(ex, ref attemptCount, maxAttempts);
                    Thread.Sleep(CONNECTION_ATTEMPT_INTERVAL);
                }
            }
        }

        /// <summary>
        /// When rethrowException is true, ServiceNotAvailable subscribers are notified first, and
        /// the thrown exception carries the last failure as its inner exception. Otherwise a single
        /// connect attempt is made; any exception from it is logged and dropped, so the caller's
        /// retry loop decides whether to try again.
        /// </summary>
        private void TryToReconnect(Exception lastException, bool rethrowException)
        {
            if (rethrowException)
            {
                OnServiceNotAvailable();
                throw new ServiceNotAvailableException("Cannot connect to server", lastException);
            }
            else
            {
                try
                {
                    _client.TryToConnectInternal();
                }
                catch (TimeoutException timeoutEx)
                {
                    LogException(timeoutEx);
                }
                catch (CommunicationException commEx)
                {
                    LogException(commEx);
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
            }
        }

        /// <summary>
        /// Detaches the handlers below before disposing the client, so those handlers do not
        /// forward any event raised during disposal.
        /// </summary>
        public void CloseClient()
        {
            _client.ServiceConnected -= OnServiceConnected;
            _client.ServiceDisconnected -= OnServiceDisconnected;
            _client.ServiceConnecting -= OnServiceConnecting;
            _client.LogMessageReceived -= LogMessage;
            _client.Faulted -= OnServiceFaulted;
            _client.Dispose();
        }

        /// <summary>
        /// The as operator turns a result of any other type into null. The direct casts in
        /// GetServiceVersion and GetParticipantsIds throw InvalidCastException on a mismatching
        /// type. A null result passes either way.
        /// </summary>
        public SessionSettings GetSessionSettings(int sessionId)
        {
            return ProcessAction(_client.GetSessionSettings, sessionId) as SessionSettings;
        }

        /// <summary>
        /// The method group matches the parameterless ActionDelegate, which selects the
        /// ProcessAction overload without arguments.
        /// </summary>
        public string GetServiceVersion()
        {
            return (string)ProcessAction(_client.GetServiceVersion);
        }

        public int[] GetParticipantsIds(int sessionId)
        {
            return (int[])(ProcessAction(_client.GetParticipantsIds, sessionId));
        }

        /// <summary>
        /// Resolved to the two-id overload; the participant id is passed to the client's
        /// GetExerciserSettings.
        /// </summary>
        public ExerciserSettings GetParticipantSettings(int sessionId, int participantId)
        {
            return ProcessAction(_client.GetExerciserSettings, sessionId, participantId) as ExerciserSettings;
        }

        /// <summary>
        /// Each of these getters is tried up to three times through ProcessAction before
        /// ServiceNotAvailableException reaches the caller.
        /// </summary>
        public HardwareSettings GetHardwareSettings()
        {
            return ProcessAction(_client.GetHardwareSettings) as HardwareSettings;
        }

        public CommonSettings GetCommonSettings()
        {
            return ProcessAction(_client.GetCommonSettings) as CommonSettings;
        }

        public SessionSettings[] GetSessions(DateTime date)
        {
            return ProcessAction(_client.GetSessions, date) as SessionSettings[];
        }

        /// <summary>
        /// A failure surfaces after one attempt; see the void ProcessAction overloads.
        /// </summary>
        public void FinalizeSession(int sessionId, FinishedSessionParameters finishedSession, ExerciseData[] exercisesData)
        {
            ProcessAction(_client.FinalizeSession, sessionId, finishedSession, exercisesData );
        }

        /// <summary>
        /// The explicit delegate construction selects the overload. Both status delegates share the
        /// signature (int, bool), so passing the method group alone would be ambiguous between
        /// them.
        /// </summary>
        public void SetSessionPreRunningStatus(int sessionId, bool isRunning)
        {
            ProcessAction(new ActionSetSessionPreRunningStatusDelegate(_client.SetSessionPreRunningStatus), sessionId, isRunning);
        }

        public void SetSessionRunningStatus(int sessionId, bool isRunning)
        {
            ProcessAction(new ActionSetSessionRunningStatusDelegate(_client.SetSessionRunningStatus), sessionId, isRunning);
        }

        #endregion

        #region Delegates
        /// <summary>
        /// Each delegate type selects one ProcessAction overload by its parameter list; the
        /// value-returning ones yield object, which the public callers cast.
        /// </summary>
        private delegate object ActionDelegate();
        private delegate object ActionFromIdDelegate(int id);
        private delegate object ActionFromCompositeIdDelegate(int id1, int id2);
        private delegate void ActionSetSessionPreRunningStatusDelegate(int sessionId, bool isRunning);
        private delegate void ActionSetSessionRunningStatusDelegate(int sessionId, bool isRunning);
        private delegate void ActionFinalizeSessionDelegate(int sessionId, FinishedSessionParameters finishedSessionParameters, ExerciseData[] exercisesData);
        private delegate object ActionFromDateTimeDelegate(DateTime date);
        #endregion
    }

    /// <summary>
    /// Derives from CommunicationException, so code catching CommunicationException also catches
    /// it; the protected constructor lets serialization restore it, matching the Serializable
    /// attribute.
    /// </summary>
    [Serializable]
    public class ServiceNotAvailableException : CommunicationException
    {
        public ServiceNotAvailableException() { }
        public ServiceNotAvailableException(string message) : base(message) { }
        protected ServiceNotAvailableException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        public ServiceNotAvailableException(string message, Exception innerException) : base(message, innerException) { }
    }
}
