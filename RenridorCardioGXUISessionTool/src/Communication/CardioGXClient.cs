using System;
using System.Linq;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Windows.Forms;

using Renridor.CardioGX.Communication.DataContracts;
using Renridor.CardioGX.Communication;
using Renridor.CardioGX.UI.SessionTool.Communication.Commands;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Communication.ServiceContracts;
using Renridor.CardioGX.Engine;

namespace Renridor.CardioGX.UI.SessionTool.Communication
{
    /// <summary>
    /// CardioGXClient class represents a client-side part of communication with service.
    /// One instance per exerciser.
    /// </summary>
    public class CardioGXClient : ICardioGXClientCallback, IDisposable
    {

        /// <summary>
        /// With a value of 1, the first failed hardware check throws so the caller can retry, and
        /// the second shows the already-running message instead.
        /// </summary>
        private static readonly Int32 CONNECTION_ATTEMPTS = 1;

        /// <summary>
        /// This events fires when CardioGXClient received a message from the service
        /// about session list changing
        /// </summary>
        public event EventHandler<EventArgs<DateTime>> CallbackSessionListChanged;

        /// <summary>
        /// This event fires when CardioGXClient received a message from the service about session changing
        /// </summary>
        public event EventHandler<EventArgs<Int32>> CallbackSessionChanged;
            
        /// <summary>
        /// This event fires when CardioGXClient received a message from the service about exerciser changing
        /// </summary>
        public event EventHandler<EventArgs<Int32>> CallbackExerciserChanged;


        /// <summary>
        /// This event fires only when CardioGXClient successfully connected to service.
        /// </summary>
        public event EventHandler<EventArgs> ServiceConnected;
        
        /// <summary>
        /// This event fires only when CardioGXClient disconnect from service.
        /// </summary>
        public event EventHandler<EventArgs> ServiceDisconnected;
        
        /// <summary>
        /// This event fires only when CardioGXClient try to connect to service.
        /// </summary>
        public event EventHandler ServiceConnecting;
        
        /// <summary>
        /// This event fires only when CardioGXClient gets Faulted state. 
        /// Doesn't reconnect.
        /// </summary>
        public event EventHandler Faulted;

        /// <summary>
        /// This event fires when CardioGXClient has a log message.
        /// </summary>
        public event EventHandler<EventArgs<String>> LogMessageReceived;
        
        private OnlineSessionStatus    _status;
        
        private DuplexChannelFactory<ICardioGXService>  _channelFactory;    // channel that communicates with service

        private ICardioGXService                        _serviceProxy;      // proxy that communicates with service
        
        private Boolean                                 _isConnected;

        private Int32                                   _connectionAttemptsCounter = 0;
        private Int32                                   _connectionCounter = 0;

        /// <summary>
        /// InitClient() specifies service address and subscribes to service events
        /// </summary>
        /// <param name="connectString">service address string</param>
        public void InitClient(String connectString)
        {
            _connectionCounter = 0;
            _connectionAttemptsCounter = 0;
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None, false);
            SetBindingParameters(binding);
            _channelFactory = new DuplexChannelFactory<ICardioGXService>(this, binding, new EndpointAddress(connectString));

            // Only FinalizeSession gets an unlimited object graph, because it carries the exercise
            // data array of a whole session.
            foreach (OperationDescription opDesc in _channelFactory.Endpoint.Contract.Operations)
            {
                if (opDesc.Name == "FinalizeSession")
                {
                    DataContractSerializerOperationBehavior dataContractBehavior =
                      opDesc.Behaviors.Find<DataContractSerializerOperationBehavior>()
                      as DataContractSerializerOperationBehavior;
                    if (dataContractBehavior != null)
                    {
                        dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
                    }
                }
            }
            _status = OnlineSessionStatus.NotConnected;
        }

        private void SetBindingParameters(NetTcpBinding binding)
        {
            binding.MaxBufferSize = Int32.MaxValue;
            // 2147483647 equals Int32.MaxValue, which matches MaxBufferSize as buffered TCP
            // transfer requires.
            binding.MaxReceivedMessageSize = 2147483647;
            
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            binding.ReaderQuotas.MaxDepth = Int32.MaxValue;

            // Open and close fail after 1 second, so an absent service is detected quickly, while
            // calls may run for up to 3 minutes.
            binding.CloseTimeout = new TimeSpan(0, 0, 1);
            binding.OpenTimeout = new TimeSpan(0, 0, 1);
            binding.SendTimeout = new TimeSpan(0, 3, 0);
            binding.ReceiveTimeout = new TimeSpan(0, 3, 0);
            // This is one day, so an idle reliable session does not drop between notifications.
            if (binding.ReliableSession != null) // Mono has no reliable session on NetTcpBinding
                binding.ReliableSession.InactivityTimeout = new TimeSpan(1, 0,0,0);
        }


        /// <summary>
        /// Unsubscribe from service events and disconnect from service
        /// </summary>
        public void DisconnectService()
        {
            // With no proxy there is nothing to close, and only the status and attempt counter are
            // reset.
            IChannel channel = _serviceProxy as IChannel;
            if (channel != null)
            {
                try
                {
                    // Unsubscribe is sent before closing, because a closed channel can no longer
                    // carry the call.
                    if (!_serviceProxy.Unsubscribe())
                    {
                        LogWriter.AddMessage("Failed Unsubscribe!");
                    }

                    // Close on a faulted channel throws, so the channel is aborted instead.
                    // Mono: closing a duplex channel hangs, so there it is aborted after Unsubscribe.
                    if (channel.State != CommunicationState.Faulted && Type.GetType("Mono.Runtime") == null)
                    {
                        channel.Close();
                    }
                    else
                    {
                        channel.Abort();
                    }
                }
                catch (CommunicationException)
                {
                    channel.Abort();
                }
                catch (TimeoutException)
                {
                    channel.Abort();
                }
                catch (Exception e)
                {
                    LogWriter.AddMessage("CardioGXClient.DisconnectService Exception: "+e.Message);
                    channel.Abort();
                }

                // This message is logged even when the channel had to be aborted.
                LogMessage("CardioGXClient.DisconnectService() successfully disconnected from service.");
            }
            _status = OnlineSessionStatus.Disconnected;
            _connectionAttemptsCounter = 0;
        }
        
        /// <summary>
        /// Callback method that forward online status of exerciser container to CardioGXClient
        /// </summary>
        /// <param name="status">online status</param>
        public void GetOnlineStatus(OnlineSessionStatus status)
        {
            _status = status;
        }

        /// <summary>
        /// Callback method activated by CardioGXService to CardioGXClient when session with sessionId changed on the service,
        /// </summary>
        /// <param name="sessionId">id of changed session</param>
        public void OnSessionChanged(Int32 sessionId)
        {
            LogMessage("CardioGXClient.OnSessionChanged() callback received");
            if (CallbackSessionChanged != null)
            {
                EventArgs<Int32> args = new EventArgs<Int32>(sessionId);
                CallbackSessionChanged(this, args);
            }
        }

        /// <summary>
        /// Callback method activated by CardioGXService to CardioGXClient when session list contains specified date
        /// </summary>
        /// <param name="date">session list date</param>
        public void OnSessionListChanged(DateTime date)
        {
            LogMessage("CardioGXClient.OnSessionListChanged() callback received");
            if (CallbackSessionListChanged != null)
            {
                EventArgs<DateTime> args = new EventArgs<DateTime>(date);
                CallbackSessionListChanged(this, args);
            }
        }
        
        /// <summary>
        /// Callback method activated by CardioGXService to CardioGXClient when session contains exerciser with specified id
        /// </summary>
        /// <param name="exerciserId">id of chnaged exerciser</param>
        public void OnExerciserChanged(Int32 exerciserId)
        {
            LogMessage("CardioGXClient.OnExerciserChanged() callback received");
            if (CallbackExerciserChanged != null)
            {
                EventArgs<Int32> args = new EventArgs<Int32>(exerciserId);
                CallbackExerciserChanged(this, args);
            }
        }
        
        private Object connectSyncRoot = new Object();

        /// <summary>
        /// Try to connect to service if CardioGXClient has no connection established
        /// </summary>
        public void TryToConnectInternal()
        {
            Monitor.Enter(connectSyncRoot);
            try
            {
                // This reads IsConnected, which may call the service and may throw, so the lock
                // must be taken before it and is released in finally.
                if (!IsConnected)
                {
                    OnConnecting();
                    // The factory is opened only once and reused by every channel created later.
                    if (_channelFactory.State != CommunicationState.Opened)
                    {
                        _channelFactory.Open();
                        LogMessage("successfully connected to channel factory");
                    }

                    // The proxy is created and subscribed on the first connect; a proxy that
                    // is closed or faulted is recreated below.
                    if (_serviceProxy == null)
                    {
                        _serviceProxy = _channelFactory.CreateChannel();
                        ((IClientChannel)_serviceProxy).Faulted += CardioGXClient_Faulted;
                        LogMessage("Channel successfully created.");
                        if (_serviceProxy.Subscribe())
                        {
                            LogMessage("Successfully subscribed to service callback events.");
                        }
                        else
                        {
                            LogMessage("Failed subscribed to service callback events.");
                        }
                    }

                    // A faulted or closed channel cannot be reopened, so a new one is created and
                    // subscribed, and the Faulted handler is attached again.
                    if (((IClientChannel)_serviceProxy).State == CommunicationState.Faulted
                        || ((IClientChannel)_serviceProxy).State == CommunicationState.Closed)
                    {
                        _serviceProxy = _channelFactory.CreateChannel();
                        LogMessage("Successfully recreated client after Faulted State.");
                        if (_serviceProxy.Subscribe())
                        {
                            LogMessage("Successfully subscribed to service callback events.");
                        }
                        else
                        {
                            LogMessage("Failed subscribed to service callback events.");
                        }
                        ((IClientChannel)_serviceProxy).Faulted += CardioGXClient_Faulted;
                    }
                    
                    IChannel channel = _serviceProxy as IChannel;
                    // This assumes the proxy is non-null here, which the two branches above
                    // guarantee.
                    if (channel.State != CommunicationState.Opened)
                        channel.Open();

                    if (channel.State == CommunicationState.Opened)
                    {
                        // The counter is capped at Int32.MaxValue so it cannot overflow, and a
                        // successful open resets the attempt count.
                        if (_connectionCounter < Int32.MaxValue)
                            _connectionCounter++;
                        _connectionAttemptsCounter = 0; 
                        LogMessage("Successfully opened new connection to channel.");
                    }
                }
                
            }
            finally
            {
                Monitor.Exit(connectSyncRoot);
            }
            
        }
        
        private void OnConnecting()
        {
            if (ServiceConnecting != null)
            {
                ServiceConnecting(this, new EventArgs());
            }
        }

        private void CardioGXClient_Faulted(object sender, EventArgs e)
        {
            // Each fault counts as a connection attempt, which the IsConnected check compares
            // against CONNECTION_ATTEMPTS.
            _connectionAttemptsCounter++;
            _status = OnlineSessionStatus.Missing;

            if (Faulted != null)
                Faulted(sender, e);
        }
        
        private void LogMessage(String logEntry)
        {
            if (LogMessageReceived != null)
            {
                EventArgs<String> args = new EventArgs<String>(logEntry);
                LogMessageReceived(this, args);
            }
        }

        /// <summary>
        /// Represents CardioGXClient connected state (true or false)
        /// </summary>
        public Boolean IsConnected
        {
            get
            {
                IClientChannel channel = _serviceProxy as IClientChannel;
                Boolean isConnected = (channel != null && channel.State == CommunicationState.Opened);

                // Connect and disconnect events fire only when the observed channel state differs
                // from the cached flag, so repeated reads raise nothing new.
                if (_isConnected != isConnected)
                {
                    _isConnected = isConnected;

                    if (_isConnected)
                    {
                        try
                        {
                            // An open channel is not enough: the service must also grant hardware
                            // access before the client counts as connected.
                            if (!_serviceProxy.CanOperateWithHardware())
                            {
                                LogWriter.AddMessage("CardioGXClient.IsConnected: CanOperateWithHardware=false; attempts=" + _connectionAttemptsCounter + "; connections=" + _connectionCounter);

                                // The flag is cleared before throwing or returning, so the next
                                // read sees a mismatch again and re-runs this check.
                                _isConnected = false;
                                if (_connectionAttemptsCounter < CONNECTION_ATTEMPTS)
                                {
                                    _connectionAttemptsCounter++;
                                    // The exception leaves the getter, so callers such as
                                    // TryToConnectInternal see the failed attempt as an error.
                                    throw new CommunicationException("attempts="+_connectionAttemptsCounter);
                                }
                                else
                                {
                                    // Once the attempts are used up, the user is told and the log
                                    // is finished, and the getter returns false without raising
                                    // ServiceConnected.
                                    MessageBox.Show(GalaxyUIStrings.str_already_running, GalaxyUIStrings.str_already_running_header);
                                    LogWriter.FinishLog();
                                    return _isConnected;
                                    
                                }
                            }
                            
                            if (ServiceConnected != null)
                            {
                                ServiceConnected(this, EventArgs.Empty);
                            }
                        }
                        catch (FaultException fe)
                        {
                            LogMessage("FaultException when check IsConnected -> _serviceProxy.CanOperateWithHardware(): " + fe.Message);
                            LogWriter.AddMessage("FaultException when check IsConnected -> _serviceProxy.CanOperateWithHardware(): " + fe.Message);
                            _isConnected = false;
                            // Only a predefined receiver fault that is not also a sender fault is
                            // swallowed here; any other fault code propagates to the caller.
                            if (!fe.Code.IsPredefinedFault || !fe.Code.IsReceiverFault || fe.Code.IsSenderFault) 
                            {
                                throw;
                            }
                        }
                        catch (Exception e)
                        {
                            LogMessage("Exception when check IsConnected -> _serviceProxy.CanOperateWithHardware(): " + e.Message);
                            LogWriter.AddMessage("Exception when check IsConnected -> _serviceProxy.CanOperateWithHardware(): " + e.Message);
                            _isConnected = false;

                            // Any other exception is rethrown after the flag is cleared, so the
                            // state check runs again on the next read.
                            throw;
                        }
                    }
                    else
                    {
                        if (ServiceDisconnected != null)
                        {
                            ServiceDisconnected(this, EventArgs.Empty);
                        }
                    }
                }
                return _isConnected;
            }
        }
        /// <summary>
        /// Represents channel connection state
        /// </summary>
        public CommunicationState ConnectionState
        {
            get { return _serviceProxy == null ? CommunicationState.Closed : ((IClientChannel)_serviceProxy).State; }    
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose CardioGXClient object
        /// </summary>
        public void Dispose()
        {
            // DisconnectService is skipped when no proxy was ever created, so disposing an
            // unconnected client does nothing.
            if (_serviceProxy != null)
            {
                DisconnectService();
            }
        }

        #endregion

        #region Call service methods

        /// <summary>
        /// Returns service version
        /// </summary>
        /// <returns>service version</returns>
        public String GetServiceVersion()
        {
            return _serviceProxy.GetServerVersion();
        }

        /// <summary>
        /// Returns hardware settings
        /// </summary>
        /// <returns>hardware settings</returns>
        public HardwareSettings GetHardwareSettings()
        {
            return _serviceProxy.GetHardwareSettings();
        }

        /// <summary>
        /// Returns sessions ids from the database on specified date
        /// </summary>
        /// <param name="date">session list date</param>
        /// <returns>sessions ids from the database on specified date</returns>
        public Int32[] GetSessionsIds(DateTime date)
        {
            return _serviceProxy.GetSessionsIds(date);
        }

        public SessionSettings[] GetSessions(DateTime date)
        {
            return _serviceProxy.GetSessions(date);
        }
         
        public Int32[] GetParticipantsIds(Int32 sessionId)
        {
            return _serviceProxy.GetParticipantsIds(sessionId);
        }

        public SessionSettings GetSessionSettings(Int32 sessionId)
        {
            return _serviceProxy.GetSessionSettings(sessionId);
        }

        public CommonSettings GetCommonSettings()
        {
            return _serviceProxy.GetCommonSettings();
        }

        public ExerciserSettings GetExerciserSettings(Int32 sessionId, Int32 exerciserId)
        {
            return _serviceProxy.GetExerciserSettings(sessionId, exerciserId);
        }

        public void SetSessionPreRunningStatus(Int32 sessionId, Boolean isRunning)
        {
            _serviceProxy.SetSessionPreRunningStatus(sessionId, isRunning);
        }

        public void SetSessionRunningStatus(Int32 sessionId, Boolean isRunning)
        {
            _serviceProxy.SetSessionRunningStatus(sessionId, isRunning);
        }

        public void FinalizeSession(Int32 sessionId, FinishedSessionParameters finishedSession, ExerciseData[] exercisesData)
        {
            // Only the data array is checked here; sessionId and finishedSession are passed
            // through as they are.
            if (exercisesData == null)
                throw new ArgumentNullException("exercisesData");

            _serviceProxy.FinalizeSession(sessionId, finishedSession, exercisesData);
        }

        #endregion
    }
}
