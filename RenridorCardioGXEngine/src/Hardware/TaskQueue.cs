/*
 * Serializes requests to a Team2 inner service and dispatches its results on one dedicated
 * foreground thread, which polls every 10 ms and runs at most one task at a time. Producers call
 * Enqueue. Result tasks go into a callbacks list and other tasks into a requests list; duplicate
 * requests are dropped, and while Filtered is set so is every type outside a fixed set. The loop
 * thread's DequeueTask prefers callbacks and hands each task to Invoke. For a task that names an
 * expected callback type, it waits until a matching task appears in either list or the task's
 * timeout fires, then queues the follow-up task and raises the task's handler. Invoke forwards
 * results to the service handler and caches the latest values in a Buffer, while request types
 * call the service proxies; a ServiceException from any of them clears that cache and the
 * per-transmitter block list, then asks the handler to reset connections and reconnect.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Utilities;
using Renridor.Team2.Communication;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine.Hardware
{

    /// <summary>
    /// Owns the two task lists, the loop thread and the per-transmitter block list. An instance has
    /// to be disposed to stop its thread, because that thread is a foreground thread and otherwise
    /// keeps the process running.
    /// </summary>
    internal class TaskQueue : ITaskQueue, IDisposable
    {
        #region NESTED CLASSES

        /// <summary>
        /// Cache of the most recent results seen by Invoke; later tasks such as the refresh chain
        /// and the background requests read BSStatus and RefreshConnectionsCallback from here.
        /// After a service failure Invoke replaces the whole instance with a new one, so every
        /// cached value returns to its default at once.
        /// </summary>
        private class Buffer
        {
            /// <summary>
            /// Transmitter address that the cached TXStatus belongs to;
            /// TransmitterGetStatusCallback writes both together, so only the last transmitter's
            /// status is held.
            /// </summary>
            private UInt64 _txStatusAddress;
            private TXStatus _txStatus;
            /// <summary>
            /// Transmitter address paired with the cached MCUSettings; both are written together by
            /// TransmitterGetSettingsCallback.
            /// </summary>
            private UInt64 _mcuSettingsAddress;
            private MCUSettings _mcuSettings;
            private BsSettings _bsSettings;
            private BasestationStatus _bsStatus;
            private BasestationAddress[] _bsAddresses;
            /// <summary>
            /// Team list rows and the integer that arrived with them in
            /// BaseStationGetTeamListCallback, taken from Args[1] and Args[0] of that task.
            /// </summary>
            private UInt64[][] _bsTeamlist;
            int _bsTeamliistParameter;
            /// <summary>
            /// Written by both DongleAcceptCallback and DongleDoAuthenticationCallback, so
            /// whichever of those ran last determines the value.
            /// </summary>
            private TX_DEVICE_INFO _deviceInfo;
            /// <summary>
            /// Transmitter address paired with the cached transmitter team list, written together
            /// by TransmitterGetTeamListCallback.
            /// </summary>
            private UInt64 _txTeamlistAddress;
            private UInt64[][] _txTeamlist;

            /// <summary>
            /// Handler stored by RefreshAllConnectionsRequest and attached to every task that
            /// refresh chain queues, so the final status request of the chain can report completion
            /// through it.
            /// </summary>
            private EventHandler<EventArgs> _refreshConnectionsCallback;


            public UInt64 TXStatusAddress { get { return _txStatusAddress; } set { _txStatusAddress = value; } }
            public TXStatus TXStatus { get { return _txStatus; } set { _txStatus = value; } }


            public UInt64 MCUSettingsAddress { get { return _mcuSettingsAddress; } set { _mcuSettingsAddress = value; } }
            public MCUSettings MCUSettings { get { return _mcuSettings; } set { _mcuSettings = value; } }

            public BsSettings BSSettings { get { return _bsSettings; } set { _bsSettings = value; } }

            public BasestationStatus BSStatus { get { return _bsStatus; } set { _bsStatus = value; } }

            public BasestationAddress[] BSAddresses { get { return _bsAddresses; } set { _bsAddresses = value; } }

            public UInt64[][] BSTeamlist { get { return _bsTeamlist; } set { _bsTeamlist = value; } }

            public int BSTeamlistParameter { get { return _bsTeamliistParameter; } set { _bsTeamliistParameter = value; } }

            public TX_DEVICE_INFO DeviceInfo { get { return _deviceInfo; } set { _deviceInfo = value; } }

            public UInt64 TXTeamlistAddress { get { return _txTeamlistAddress; } set { _txTeamlistAddress = value; } }
            public UInt64[][] TXTeamlist { get { return _txTeamlist; } set { _txTeamlist = value; } }

            public EventHandler<EventArgs> RefreshConnectionsCallback { get { return _refreshConnectionsCallback; } set { _refreshConnectionsCallback = value; } }


        }


        /// <summary>
        /// Marks a failed service call. Invoke catches only this exception type and turns it into a
        /// full reset and reconnect, keeping the underlying error as InnerException so it can be
        /// logged.
        /// </summary>
        private class ServiceException : Exception
        {
            public ServiceException(Exception innerException) : base("Service proxy was faulted", innerException)
            {

            }
        }

        #endregion NESTED CLASSES


        #region STATIC FIELDS

        /// <summary>
        /// Shared by all instances; each constructor takes the current value and then increments
        /// it, so the first queue gets 0 and the second gets 1.
        /// </summary>
        static private UInt64 _queueCounter = 0x00;

        #endregion STATIC FIELDS

        #region INSTANCE FIELDS

        /// <summary>
        /// A task is held back only when all four conditions hold: some transmitter is blocked, the
        /// task type carries every bit of _requestToTransmitter, it does not carry every bit of
        /// TransmitterSetFilesDone, and Args[0] cast to UInt64 is a blocked address. The
        /// SetFilesDone exemption lets through the request that lifts the block. The cast is
        /// evaluated last, so tasks without those type bits need no Args at all. Example: after
        /// TransmitterDoFilesReading for address 7, a transmitter request for 7 stays queued while
        /// one for 8 can run.
        /// </summary>
        private bool Blocked(Task task)
        {
            return _tranismittersRequestBlocklist.Count > 0 &&
                   (task.Type & TaskType._requestToTransmitter) == TaskType._requestToTransmitter &&
                   (task.Type & TaskType.TransmitterSetFilesDone) != TaskType.TransmitterSetFilesDone &&
                   _tranismittersRequestBlocklist.Contains((UInt64)task.Args[0]);
        }
        /// <summary>
        /// Pending non-result tasks, served in insertion order but only after every unblocked
        /// callback; Enqueue keeps out a new request when a matching one is already here.
        /// </summary>
        private List<Task> _requests = new List<Task>();
        /// <summary>
        /// Pending result tasks, whose type carries the _directionResult bits. Dequeue serves an
        /// unblocked entry here before any request, and the callback wait in DequeueTask looks for
        /// expected callbacks here as well as in _requests.
        /// </summary>
        private List<Task> _callbacks = new List<Task>();

        /// <summary>
        /// Held by DequeueTask for the whole of one task, including the wait for its expected
        /// callback, so only one task is ever in flight.
        /// </summary>
        private object _processLock = new object();
        /// <summary>
        /// Guards both lists. C# locks are reentrant, so Enqueue can call QueueContainsRequest, and
        /// Enqueue(IEnumerable) can call Enqueue, while the lock is already held.
        /// </summary>
        private volatile object _queuesLock = new object();

        private Buffer _buffer = new Buffer();

        /// <summary>
        /// Receives every result event and is asked to reset and reconnect after a service failure;
        /// some background tasks also cast it to IHardwareManager or IHardwareManagerReadOnly to
        /// read per-transmitter state.
        /// </summary>
        private ITeam2InnerServiceHandler _serviceHandler;

        /// <summary>
        /// _proxy serves the cases whose call results, if any, are not read here; _serviceProxy
        /// serves the cases that return a state, flag or address, which Invoke reports to the
        /// handler right away.
        /// </summary>
        private ITeam2InnerService _proxy;
        private ITeam2InnerServiceR _serviceProxy;

        /// <summary>
        /// Set only by Dispose. The loop thread checks it, Enqueue then drops every task, and
        /// DequeueTask checks it at several points, including each pass of the callback wait.
        /// </summary>
        private bool _abort;

        /// <summary>
        /// Timer for the callback wait of the current task. It is disposed when the expected
        /// callback appears, when the timeout handler runs, or in Dispose.
        /// </summary>
        private Timeout _processTimeout;
        /// <summary>
        /// _inprocess is true from the moment a task is taken until its success or timeout handling
        /// is done. _inprocesswaiting is true only while DequeueTask waits for an expected
        /// callback; either the match or DequeueTimeOutHandler clears it, and clearing it ends the
        /// wait loop.
        /// </summary>
        private bool _inprocess;
        private bool _inprocesswaiting;
        /// <summary>
        /// Task whose timeout settings and handlers DequeueTimeOutHandler uses; it is set when a
        /// task is taken and replaced by each task that handler skips.
        /// </summary>
        private Task _lastTask;

        /// <summary>
        /// Transmitter addresses whose requests stay in the queue. TransmitterDoFilesReading adds
        /// an address; a successful TransmitterSetFilesDone or a TransmitterErrorCallback for that
        /// address removes it; a service failure clears the list. List.Remove drops one occurrence,
        /// so an address added twice needs two removals before it is free.
        /// </summary>
        private List<UInt64> _tranismittersRequestBlocklist = new List<ulong>();

        /// <summary>
        /// Sequence number of this instance, taken from _queueCounter.
        /// </summary>
        private UInt64 _counter;

        private Thread _loopThread;

        /// <summary>
        /// While true, Enqueue drops every task whose type is outside its list of initialization,
        /// start/stop, address and connection-status types. Set from outside; Invoke clears it when
        /// a base-station connection check returns false.
        /// </summary>
        private bool _filtered = false;
        public Boolean Filtered { get { return _filtered; } set { _filtered = value; } }

        private DateTime _baseStationGetStatusTimestamp = DateTime.MinValue;

        /// <summary>
        /// Local time at which the last BaseStationGetStatus request was sent, recorded just before
        /// the proxy call; it stays DateTime.MinValue until the first such request.
        /// </summary>
        public DateTime BaseStationGetStatusTimestamp { get { return _baseStationGetStatusTimestamp; } set { _baseStationGetStatusTimestamp = value; } }
        #endregion INSTANCE FIELDS

        #region CONSTRUCTORS

        /// <summary>
        /// Stores the service handler and both proxies, then starts the loop thread straight away,
        /// so queued tasks begin running as soon as the constructor returns.
        /// </summary>
        internal TaskQueue(ITeam2InnerServiceHandler serviceHandler, ITeam2InnerService proxy, ITeam2InnerServiceR serviceProxy)
        {
            _counter = _queueCounter++;

            _serviceHandler = serviceHandler;

            _proxy = proxy;
            _serviceProxy = serviceProxy;

            // Loop body: while not aborted, run one task if either list holds any, then sleep. A
            // single task can hold this thread for its whole callback wait, so tasks may run far
            // less often than once per 10 ms.
            _loopThread = new Thread(
                delegate()
                {
                    try
                    {
                        while (!_abort)
                        {
                            // Checked again inside DequeueTask; both reads take _queuesLock.
                            if (TasksExists)
                            {
                                DequeueTask();
                            }

                            // The sleep also follows every executed task, so an idle queue is
                            // polled about every 10 ms.
                            Thread.Sleep(10);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                    }
                }
                );

            // A foreground thread: the process cannot exit until Dispose stops it.
            _loopThread.IsBackground = false;
            _loopThread.Start();
        }
        #endregion CONSTRUCTORS

        #region INSTANCE PROPERTIES
        #endregion INSTANCE PROPERTIES

        #region INSTANCE METHODS

        /// <summary>
        /// Setting _abort makes the loop exit, makes Enqueue drop new tasks and breaks any callback
        /// wait; tasks still queued are never run. The loop gets one second to finish before
        /// Thread.Abort is tried, and a ThreadStateException from Abort is ignored.
        /// </summary>
        public void Dispose()
        {
            _abort = true;

            if (_processTimeout != null)
            {
                _processTimeout.Dispose();
            }

            if (!_loopThread.Join(1000))
            {
                try
                {
                    _loopThread.Abort();
                }
                catch (ThreadStateException)
                {
                }
            }
        }

        /// <summary>
        /// All admission happens under _queuesLock. While Filtered is set, only the listed types
        /// pass, compared by exact equality. After Dispose nothing passes. A result task always
        /// joins _callbacks, even if an identical one is already waiting. Any other task joins
        /// _requests unless QueueContainsRequest finds a match there. Example: two
        /// TransmitterGetStatus tasks for address 5 leave one request, while tasks for 5 and for 6
        /// leave two.
        /// </summary>
        public void Enqueue(Task task)
        {
            lock (_queuesLock)
            {
                if (!_filtered
                    || task.Type == TaskType.ServiceDoInitialization
                    || task.Type == TaskType.ServiceDoInitializationCallback
                    || task.Type == TaskType.ServiceDoReinitialization
                    || task.Type == TaskType.ServiceDoStartBaseStationClient
                    || task.Type == TaskType.ServiceDoStartDongleServer
                    || task.Type == TaskType.ServiceDoStopBaseStationClient
                    || task.Type == TaskType.ServiceDoStopDongleServer
                    || task.Type == TaskType.ServiceGetBaseStationAddresses
                    || task.Type == TaskType.ServiceGetDongleAddress
                    || task.Type == TaskType.ServiceIsBaseStationConnected
                    || task.Type == TaskType.BaseStationGetAddresses
                    || task.Type == TaskType.BaseStationGetAddressesCallback
                    || task.Type == TaskType.BaseStationConnectionStatusCallback
                    )
                {
                    if (!_abort)
                    {
                        // The type is tested for containing all _directionResult bits, so a
                        // combined flag value that includes them also counts as a result.
                        if ((task.Type & TaskType._directionResult) == TaskType._directionResult)
                        {
                            _callbacks.Add(task);
                        }
                        else
                        {
                            // The duplicate test uses flag containment and ArgumentsMatched, so a
                            // new request with null or empty Args counts as a duplicate of any
                            // queued request whose type carries its bits. The dropped task's
                            // follow-ups and handlers never run.
                            if (!QueueContainsRequest(task.Type, task.Args))
                            {
                                _requests.Add(task);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holding the lock across the loop keeps the batch contiguous: no other producer's task
        /// can land between its items, though each item still passes the same filter and duplicate
        /// checks.
        /// </summary>
        public void Enqueue(IEnumerable<Task> tasks)
        {
            lock (_queuesLock)
            {
                foreach (Task task in tasks)
                {
                    Enqueue(task);
                }
            }
        }

        #endregion INSTANCE METHODS

        #region CALLBACK METHODS

        /// <summary>
        /// No-op handler; the refresh chain gives it to every transmitter except the last, so
        /// completion is reported only once.
        /// </summary>
        public void SuccessHandler(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// No-op handler with the standard event signature.
        /// </summary>
        public void FailedHandler(object sender, EventArgs e)
        {
        }

        #endregion CALLBACK METHODS

        #region MAIN

        /// <summary>
        /// True when either list is non-empty, even if every entry is blocked; DequeueTask may then
        /// get null from Dequeue and does nothing on that pass.
        /// </summary>
        private bool TasksExists         {            get            {                bool result;                lock (_queuesLock)                {                    result = ((_callbacks.Count + _requests.Count) > 0) ? true : false;                }                return result;            }        }

        /// <summary>
        /// Removes and returns the first unblocked callback, or else the first unblocked request,
        /// scanning each list from the front; blocked tasks keep their places. Returns null when
        /// both lists are empty or fully blocked. Example: callbacks [X blocked] and requests [R1,
        /// R2] yield R1, leaving X and R2.
        /// </summary>
        private Task Dequeue()
        {
            lock (_queuesLock)
            {
                Task task = null;

                if (_callbacks.Count > 0)
                {
                    for (int i = 0; i < _callbacks.Count; i++)
                    {
                        if (!Blocked(_callbacks[i]))
                        {
                            task = _callbacks[i];
                            _callbacks.RemoveAt(i);
                            break;
                        }
                    }
                }

                if (task == null)
                {
                    if (_requests.Count > 0)
                    {
                        for (int i = 0; i < _requests.Count; i++)
                        {
                            if (!Blocked(_requests[i]))
                            {
                                task = _requests[i];
                                _requests.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }


                return task;
            }
        }

        /// <summary>
        /// Runs one task to completion on the loop thread. The flags are checked once without the
        /// lock and again under _processLock before anything is taken. A task whose
        /// ExpectedCallbackType is empty succeeds right after Invoke. Otherwise success waits for a
        /// matching queued task, and failure comes only from the timeout handler. In both success
        /// paths TaskOnSuccess is queued before OnSuccess is called.
        /// </summary>
        private void DequeueTask()
        {
            if (!_abort)
            {
                if (!_inprocess)
                {
                    if (TasksExists)
                    {
                        Task task;

                        // Everything below, including a possibly long callback wait, runs under
                        // _processLock.
                        lock (_processLock)
                        {
                            if (!_abort)
                            {
                                if (!_inprocess)
                                {
                                    task = Dequeue();
                                    // Recorded before the abort check so the timeout handler has a
                                    // task to work from; it may be null when everything queued is
                                    // blocked.
                                    _lastTask = task;

                                    if (!_abort)
                                    {
                                        if (task != null)
                                        {
                                            _inprocess = true;
                                            // Reset for the new task, so a flag left over from an
                                            // earlier task cannot affect this wait.
                                            _inprocesswaiting = false;

                                            // Invoke deals with a ServiceException itself by
                                            // resetting the connection, so control returns here
                                            // either way and the wait or success steps below still
                                            // run.
                                            Invoke(task);

                                            if (task.ExpectedCallbackType != TaskType.empty)
                                            {
                                                _inprocesswaiting = true;

                                                // The Timeout is given task.Timeout and
                                                // DequeueTimeOutHandler; that handler ends the wait
                                                // by clearing _inprocesswaiting.
                                                _processTimeout = new Timeout(task.Timeout, DequeueTimeOutHandler);

                                                // Busy wait: check for abort, sleep 10 ms, process
                                                // pending Windows Forms messages for this thread,
                                                // then look for the expected callback. Breaking on
                                                // _abort skips both success and timeout handling.
                                                while (_inprocesswaiting)
                                                {
                                                    if (_abort)
                                                        break;

                                                    Thread.Sleep(10);
                                                    Application.DoEvents();

                                                    // The match only inspects the lists. The matching
                                                    // task stays queued and is invoked later like any
                                                    // other task. If it is an unblocked callback,
                                                    // Dequeue takes it before any request, so a
                                                    // follow-up request queued below already sees what
                                                    // it caches, such as BSStatus.
                                                    if (QueueContains(task.ExpectedCallbackType, task.ExpectedCallbackArgs))
                                                    {
                                                        // Disposed before the flag is cleared.
                                                        // DequeueTimeOutHandler also checks both flags, so
                                                        // it does nothing once the wait has ended.
                                                        _processTimeout.Dispose();

                                                        _inprocesswaiting = false;

                                                        if (task.TaskOnSuccess != null)
                                                        {
                                                            Enqueue(task.TaskOnSuccess);
                                                        }

                                                        if (task.OnSuccess != null)
                                                        {
                                                            task.OnSuccess(task, null);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without an expected callback the task succeeds as
                                                // soon as Invoke returns, with the same order:
                                                // follow-up queued first, then the handler called.
                                                if (task.TaskOnSuccess != null)
                                                {
                                                    Enqueue(task.TaskOnSuccess);
                                                }

                                                if (task.OnSuccess != null)
                                                {
                                                    task.OnSuccess(task, null);
                                                }
                                            }

                                            // Reached after success, timeout or abort; allows the
                                            // next loop pass to take another task.
                                            _inprocess = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion MAIN

        #region EXPECTED EVENT DETECTION

        /// <summary>
        /// Acts only while a task is still waiting. Before reporting the timeout it discards
        /// further tasks through Dequeue without invoking them, so callbacks are discarded before
        /// requests and blocked tasks are left alone. Each discarded task becomes _lastTask, and
        /// the TaskOnTimeout and OnTimeout of the final _lastTask are the ones used. Clearing
        /// _inprocesswaiting last ends the wait loop in DequeueTask.
        /// </summary>
        private void DequeueTimeOutHandler(object sender, EventArgs e)
        {
            if (_inprocess && _inprocesswaiting)
            {
                _processTimeout.Dispose();

                // The bound is read again from _lastTask on every pass, so each skipped task's own
                // SkipOnTimeoutCount decides whether skipping continues. Example: A has 2 and the
                // queue holds [B, C]; B is dropped, and if B's count is 0 the loop stops there and
                // B's timeout handling runs.
                for (int i = 0; i < _lastTask.SkipOnTimeoutCount; i++)
                {
                    Task skipped = Dequeue();
                    // Skipping stops early when nothing unblocked is left in either list.
                    if (skipped == null)
                    {
                        break;
                    }
                    _lastTask = skipped;
                }

                // Like success, timeout queues the follow-up task first and then calls the
                // handler.
                if (_lastTask.TaskOnTimeout != null)
                {
                    Enqueue(_lastTask.TaskOnTimeout);
                }

                if (_lastTask.OnTimeout != null)
                {
                    _lastTask.OnTimeout(_lastTask, null);
                }

                _inprocesswaiting = false;
            }
        }

        /// <summary>
        /// Tells whether either list holds a task whose Type contains every bit of task_type and
        /// whose Args match args. An empty type always counts as present, and null args match any
        /// task of that type.
        /// </summary>
        private bool QueueContains(TaskType task_type, object[] args)
        {
            if (task_type == TaskType.empty)
            {
                return true;
            }

            // Candidates are copied under the lock and compared after it is released.
            List<Task> tasks = new List<Task>();

            lock (_queuesLock)
            {
                tasks.AddRange(_callbacks.FindAll(task => (task.Type & task_type) == task_type));
                tasks.AddRange(_requests.FindAll(task => (task.Type & task_type) == task_type));
            }

            // A null filter becomes an empty array, which ArgumentsMatched treats as matching
            // every candidate.
            if (args == null)
            {
                args = new object[] { };
            }

            foreach (Task task in tasks)
            {
                if (ArgumentsMatched(task.Args, args))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The same test restricted to _requests; Enqueue uses it to drop duplicates, so a waiting
        /// result never suppresses a new request.
        /// </summary>
        private bool QueueContainsRequest(TaskType task_type, object[] args)
        {
            if (task_type == TaskType.empty)
            {
                return true;
            }

            List<Task> tasks = new List<Task>();

            lock (_queuesLock)
            {
                tasks.AddRange(_requests.FindAll(task => (task.Type & task_type) == task_type));
            }

            if (args == null)
            {
                args = new object[] { };
            }

            foreach (Task task in tasks)
            {
                if (ArgumentsMatched(task.Args, args))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Positional comparison over the shorter of the two arrays. A null in input is a wildcard,
        /// extra entries on either side are ignored, and all other entries must be Equal. Boxed
        /// values compare by type as well as value, so input 5UL does not match an Int32 5.
        /// Example: original {7UL, 2} matches input {7UL} but not {null, 3}.
        /// </summary>
        private bool ArgumentsMatched(Object[] original, Object[] input)
        {
            if (input == null)
            {
                return true;
            }

            // A null original is treated as empty, so the loop compares nothing and the result is
            // a match.
            if (original == null)
            {
                original = new object[] { };
            }

            for (int i = 0; i < Math.Min(original.Length, input.Length); i++)
            {
                if (input[i] != null)
                {
                    if (!input[i].Equals(original[i]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion EXPECTED EVENT DETECTION


        #region INVOCATION --------------------------------------------------------------------------------------

        /// <summary>
        /// Dispatches one task by its exact Type value. Result types forward their Args, cast by
        /// position, to the service handler, and some also refresh _buffer. Service and device
        /// request types call a proxy. The refresh and background types queue further tasks built
        /// from the cached base-station status. A ServiceException raised anywhere in the switch is
        /// handled at the end; other exception types are not caught here.
        /// </summary>
        private void Invoke(Task task)
        {
            // Holds a failure from the direct-call cases so the handler and the task's Callback
            // are notified first and the exception is rethrown afterwards.
            Exception exception = null;

            try
            {
                switch (task.Type)
                {
                    // -------------------------------------
                    case TaskType.NotifyRequest:

                        // Runs the handler carried in Args[0] with this queue as sender and null
                        // event args; any other Args[0] value is ignored. NotifyCallback below
                        // behaves the same way.
                        if (task.Args[0] is EventHandler<EventArgs>)
                        {
                            (task.Args[0] as EventHandler<EventArgs>).Invoke(this, null);
                        }
                        break;

                    case TaskType.NotifyCallback:

                        if (task.Args[0] is EventHandler<EventArgs>)
                        {
                            (task.Args[0] as EventHandler<EventArgs>).Invoke(this, null);
                        }
                        break;

                    case TaskType.ResetIsOnlineRequest:
                        // Sets IsInCharger to false on every transmitter while holding the
                        // collection's SyncRoot; does nothing unless Args[0] is a transmitter
                        // collection.
                        if ((task.Args != null) && (task.Args.Length > 0) && (task.Args[0] is ITransmitterCollection))
                        {
                            ITransmitterCollection transmitters = task.Args[0] as ITransmitterCollection;
                            lock (transmitters.SyncRoot)
                            {
                                foreach (Transmitter transmitter in transmitters)
                                {
                                    transmitter.IsInCharger = false;
                                }
                            }
                        }
                        break;

                    // ------------------------------------- RESILTS
                    case TaskType.BaseStationErrorCallback:
                        _serviceHandler._OnBaseStationsErrorResponse(this,
                                 new BaseStationsErrorResponseEventArgs((string)task.Args[0], (int)task.Args[1]));
                        break;

                    case TaskType.FindBaseStationsCallback:
                        // Taken with 'as', so an Args[0] of another type reaches the event as
                        // null.
                        List<BsFinderMessage> finder_messages = task.Args[0] as List<BsFinderMessage>;
                        _serviceHandler._OnBaseStationsFinderResponse(this,
                                 new BaseStationsFinderResponseEventArgs(finder_messages));
                        break;

                    // Produces no action here, but it can still end a callback wait that expects
                    // this type, since the wait only looks at the lists.
                    case TaskType.BaseStationInfoCallback:
                        break;

                    case TaskType.BaseStationConnectionStatusCallback:
                        // Args[0] is the address and Args[1] the state; the event arguments take
                        // them in the opposite order.
                        _serviceHandler._OnBaseStationCommunicationState(this,
                                 new CommunicationStateAddressEventArgs((CommunicationState)task.Args[1], (UInt64)task.Args[0]));
                        break;

                    case TaskType.BaseStationGetTeamListCallback:
                        // The team list and its integer are cached before the event is raised, so
                        // a handler reading the Buffer sees the new values.
                        _buffer.BSTeamlistParameter = (int)task.Args[0];
                        _buffer.BSTeamlist = (UInt64[][])task.Args[1];
                        _serviceHandler._OnBaseStationTeamlist(this,
                                 new BaseStationTeamlistEventArgs((int)task.Args[0], (UInt64[][])task.Args[1]));
                        break;

                    case TaskType.BaseStationGetAddressesCallback:
                        // The address array is cached before the event is raised.
                        _buffer.BSAddresses = (BasestationAddress[])task.Args[0];
                        _serviceHandler._OnBaseStationAddresses(this,
                                 new BaseStationAddressesEventArgs((BasestationAddress[])task.Args[0]));
                        break;

                    // The settings are normalized before being cached and raised. A Team2version
                    // of 0 forces encryption to none. Otherwise, for WPA, every leading '-' is
                    // trimmed from the password, matching the '-' that BaseStationSetSettings
                    // prepends; for example a stored "-abc" or "--abc" becomes "abc". The event
                    // receives the same object, so it sees the normalized values.
                    case TaskType.BaseStationGetSettingsCallback:
                        BsSettings bs_settings = task.Args[0] as BsSettings;
                        LogWriter.AddMessage("QUEUE: TaskType.BaseStationGetSettingsCallback\n\tTeam2version: " + bs_settings.Team2version + " Wifi_encryption " + bs_settings.Wifi_encryption);
                        if (bs_settings.Team2version == 0)
                        {
                            bs_settings.Wifi_encryption = Renridor.Team2.Communication.Interface.Wifi_encryption._WIFI_NONE;
                        }
                        else
                        {
                            if (bs_settings.Wifi_encryption == Renridor.Team2.Communication.Interface.Wifi_encryption._WIFI_WPA)
                            {
                                bs_settings.Wifi_password = bs_settings.Wifi_password.TrimStart(new char[] { '-' });
                            }
                        }

                        _buffer.BSSettings = bs_settings;
                        _serviceHandler._OnBaseStationSettings(this,
                                 new BaseStationSettingsEventArgs((BsSettings)task.Args[0]));
                        break;

                    case TaskType.BaseStationGetStatusCallback:
                        // The BSStatus cached here is what the refresh and background cases read
                        // to find connected transmitters.
                        _buffer.BSStatus = (BasestationStatus)task.Args[0];
                        _serviceHandler._OnBaseStationStatus(this,
                                 new BaseStationStatusEventArgs((BasestationStatus)task.Args[0]));
                        break;

                    case TaskType.DongleAcceptCallback:
                        // The device info is only cached; no event is raised for either dongle
                        // callback.
                        _buffer.DeviceInfo = (TX_DEVICE_INFO)task.Args[0];
                        break;

                    case TaskType.DongleDoAuthenticationCallback:
                        _buffer.DeviceInfo = (TX_DEVICE_INFO)task.Args[0];
                        break;

                    case TaskType.TransmitterConnectionClosedCallback:
                        _serviceHandler._OnTransmitterConnectionClose(this,
                                 new TransmitterAddressEventArgs((UInt64)task.Args[0]));
                        break;

                    case TaskType.TransmitterGetFilesCallback:
                        _serviceHandler._OnTransmitterFilePackage(this,
                                 new TransmitterFilePackageEventArgs((UInt64)task.Args[0], (int)task.Args[1], (int)task.Args[2], (int)task.Args[3], (FileHeader)task.Args[4], (int[])task.Args[5]));
                        break;

                    case TaskType.TransmitterFileNotificationCallback:
                        _serviceHandler._OnTransmitterFilesCount(this,
                                 new TransmitterFilesCountEventArgs((UInt64)task.Args[0], (int)task.Args[1]));
                        break;

                    case TaskType.TransmitterFileReadingProgressCallback:
                        _serviceHandler._OnTransmitterFileReadingProgress(this,
                                 new TransmitterFileReadingProgressEventArgs((UInt64)task.Args[0], (Int32)task.Args[1]));
                        break;

                    case TaskType.TransmitterOkCallback:
                        _serviceHandler._OnTransmitterResponse(this,
                                 new TransmitterResponseEventArgs((UInt64)task.Args[0], (string)task.Args[1]));
                        break;

                    case TaskType.BaseStationOkCallback:
                        _serviceHandler._OnBaseStationResponse(this,
                                 new BaseStationResponseEventArgs((string)task.Args[0]));
                        break;

                    case TaskType.TransmitterOnlineDataCallback:
                        _serviceHandler._OnTransmitterOnlineData(this,
                                 new TransmitterOnlineDataEventArgs((UInt64)task.Args[0], (int)task.Args[1], (int)task.Args[2], (Int32[][])task.Args[3], (DateTime)task.Args[4]));
                        break;

                    case TaskType.TransmitterOnlineHeaderCallback:
                        _serviceHandler._OnTransmitterOnlineHeader(this,
                                 new TransmitterOnlineHeaderEventArgs((UInt64)task.Args[0], (OnlineHeader)task.Args[1]));
                        break;

                    case TaskType.TransmitterConnectionOpenedCallback:
                        _serviceHandler._OnTransmitterConnectionOpen(this,
                                 new TransmitterAddressEventArgs((UInt64)task.Args[0]));
                        break;

                    case TaskType.TransmitterGetSettingsCallback:
                        // Address and settings are cached as a pair, replacing whichever
                        // transmitter was cached before, then raised to the handler.
                        _buffer.MCUSettingsAddress = (UInt64)task.Args[0];
                        _buffer.MCUSettings = (MCUSettings)task.Args[1];

                        _serviceHandler._OnTransmitterSettings(this,
                                 new TransmitterSettingsEventArgs((UInt64)task.Args[0], (MCUSettings)task.Args[1]));
                        break;

                    case TaskType.TransmitterGetStatusCallback:
                        // Address and status are cached as a pair, so the Buffer keeps only the
                        // last transmitter's status.
                        _buffer.TXStatusAddress = (UInt64)task.Args[0];
                        _buffer.TXStatus = (TXStatus)task.Args[1];

                        _serviceHandler._OnTransmitterStatus(this,
                                 new TransmitterStatusEventArgs((UInt64)task.Args[0], (TXStatus)task.Args[1]));
                        break;

                    case TaskType.TransmitterGetTeamListCallback:
                        // Address and team list are cached as a pair before the event is raised.
                        _buffer.TXTeamlistAddress = (UInt64)task.Args[0];
                        _buffer.TXTeamlist = (UInt64[][])task.Args[1];

                        _serviceHandler._OnTransmitterTeamlist(this,
                                 new TransmitterTeamlistEventArgs((UInt64)task.Args[0], (UInt64[][])task.Args[1]));
                        break;

                    case TaskType.TransmitterErrorCallback:
                        // An error for a transmitter lifts its block so its queued requests can
                        // run again. It then raises the exception event, passing Args[1] as the
                        // text, Args[2] as the integer argument, and the transmitter looked up in
                        // HardwareManager by Args[0].
                        _tranismittersRequestBlocklist.Remove((UInt64)task.Args[0]);

                        _serviceHandler._OnTransmitterException(this, new EventArgs<Team2TransmitterException>(
                                 new Team2TransmitterException((string)task.Args[1], HardwareManager.InstanceReadOnly.Transmitters[(UInt64)task.Args[0]], (int)task.Args[2])
                                                                                                                   ));
                        break;

                    case TaskType.TransmitterFileUnpackErrorResponse:
                        // The message is built from Args[1]; for example 3 gives
                        // UNPACK_ERROR_FILE_3.
                        _serviceHandler._OnTransmitterException(this, new EventArgs<Team2TransmitterException>(
                                 new Team2TransmitterException(
                                       "UNPACK_ERROR_FILE_" + ((int)task.Args[1]),
                                       HardwareManager.InstanceReadOnly.Transmitters[(UInt64)task.Args[0]],
                                       (int)task.Args[2])));
                        break;


                    // -------------------------------------
                    case TaskType.ServiceDoInitialization:
                        // In this and the other proxy cases below, a failing call is wrapped in
                        // ServiceException, which leads to the reset and reconnect in the catch at
                        // the end.
                        try
                        {
                            _proxy.InitTeam2Service(false, false);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.ServiceDoReinitialization:
                        // Forces the reset-and-reconnect path without calling the service.
                        throw new ServiceException(new Exception("Reinitialization needed"));

                    // Pattern shared by the start, stop, dongle-address and connection cases.
                    // Default results are prepared, a failed proxy call is logged or kept, and
                    // then the handler and the task's own Callback are told the outcome, including
                    // any exception. Only after that is the failure rethrown as ServiceException.
                    // If the call throws, the state stays Closed and the out values keep their
                    // defaults.
                    case TaskType.ServiceDoStartBaseStationClient:
                        CommunicationState client_state = CommunicationState.Closed;
                        String client_ms = null;
                        int client_rps = 0;

                        try
                        {
                            string args = "QUEUE: TaskType.ServiceDoStartBaseStationClient\n";
                            args += "\tParam 0: " + (string)task.Args[0] + "\n";
                            args += "\tParam 1: " + (string)task.Args[1] + "\n";
                            args += "\tParam 2: " + (UInt64)task.Args[2] + "\n";
                            args += "\tParam 3: " + (Team2Mode)task.Args[3];
                            LogWriter.AddMessage(args);
                            // Args are used positionally: Args[0] and Args[1] are strings, Args[2]
                            // a UInt64 and Args[3] a Team2Mode; the state, message text and
                            // integer come back from the call.
                            client_state = _serviceProxy.Start_basestation_client(
                                (string)task.Args[0],
                                (string)task.Args[1],
                                (UInt64)task.Args[2],
                                (Team2Mode)task.Args[3],
                                out client_ms,
                                out client_rps
                                );
                        }
                        catch (Exception ex)
                        {
                            string msg = "TaskType.ServiceDoStartBaseStationClient: exception\n\tException " + ex.Message + " " + ex.StackTrace;
                            if (ex.InnerException != null)
                            {
                                msg += "InnerException " + ex.InnerException.Message + " " + ex.InnerException.StackTrace;
                            }
                            LogWriter.AddMessage(msg);
                            exception = ex;
                        }

                        // The address passed to the handler is derived from the string in Args[0]
                        // with AddressConverter; this step runs even when the start call failed.
                        UInt64 cp = AddressConverter.To_ulong((string)task.Args[0]);
                        _serviceHandler._OnBaseStationStartClient(this,
                                 new CommunicationStateAddressSNExtEventArgs(client_state, cp, (UInt64)task.Args[2], client_ms, client_rps, exception));
                        if (task.Callback != null)
                        {
                            task.Callback(this, new CommunicationStateAddressSNExtEventArgs(client_state, cp, (UInt64)task.Args[2], client_ms, client_rps, exception));
                        }

                        if (exception != null)
                        {
                            throw new ServiceException(exception);
                        }
                        break;

                    case TaskType.ServiceDoStopBaseStationClient:

                        CommunicationState client_stop_state = CommunicationState.Closed;

                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.ServiceDoStopBaseStationClient");
                            client_stop_state = _serviceProxy.StopBaseStationClient();
                            LogWriter.AddMessage("TaskType.ServiceDoStopBaseStationClient: state " + client_stop_state);
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }

                        // The handler and the Callback receive separate but equal event-args
                        // objects.
                        _serviceHandler._OnBaseStationStopClient(this,
                                 new CommunicationStateExceptionEventArgs(client_stop_state, exception));
                        if (task.Callback != null)
                        {
                            task.Callback(this, new CommunicationStateExceptionEventArgs(client_stop_state, exception));
                        }

                        if (exception != null)
                        {
                            throw new ServiceException(exception);
                        }
                        break;

                    case TaskType.ServiceDoStartDongleServer:
                        CommunicationState server_state = CommunicationState.Closed;
                        UInt64 server_cp = 0;
                        String server_ms = null;
                        int server_rps = 0;

                        try
                        {
                            // The dongle server reports its address through an out value, which
                            // stays 0 if the call throws.
                            server_state = _serviceProxy.StartBTServer(
                                   out server_cp,
                                   out server_ms,
                                   out server_rps
                                                                      );
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }

                        _serviceHandler._OnDongleStartServer(this,
                                 new CommunicationStateExceptionExtAddressEventArgs(server_state, server_cp, server_ms, server_rps, exception));
                        if (task.Callback != null)
                        {
                            task.Callback(this, new CommunicationStateExceptionExtAddressEventArgs(server_state, server_cp, server_ms, server_rps, exception));
                        }

                        if (exception != null)
                        {
                            throw new ServiceException(exception);
                        }
                        break;

                    case TaskType.ServiceDoStopDongleServer:
                        CommunicationState server_stop_state = CommunicationState.Closed;
                        String server_stop_ms = null;
                        int server_stop_rps = 0;

                        try
                        {
                            server_stop_state = _serviceProxy.StopBTServer(
                                   out server_stop_ms,
                                   out server_stop_rps
                                                                          );
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }

                        _serviceHandler._OnDongleStopServer(this,
                                 new CommunicationStateExceptionExtEventArgs(server_stop_state, server_stop_ms, server_stop_rps, exception));
                        if (task.Callback != null)
                        {
                            task.Callback(this, new CommunicationStateExceptionExtEventArgs(server_stop_state, server_stop_ms, server_stop_rps, exception));
                        }

                        if (exception != null)
                        {
                            throw new ServiceException(exception);
                        }
                        break;

                    case TaskType.ServiceGetDongleAddress:
                        UInt64 dongle_client_cp = 0;

                        try
                        {
                            // The address stays 0 if the search throws; the handler and Callback
                            // receive 0 before the failure is rethrown.
                            dongle_client_cp = _serviceProxy.searchBluetoothDongle();
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }

                        _serviceHandler._OnDongleAddress(this,
                                 new AddressEventArgs(dongle_client_cp));
                        if (task.Callback != null)
                        {
                            task.Callback(this, new AddressEventArgs(dongle_client_cp));
                        }

                        if (exception != null)
                        {
                            throw new ServiceException(exception);
                        }
                        break;

                    case TaskType.ServiceIsBaseStationConnected:
                        bool res = false;

                        try
                        {
                            // The serial number is logged only for the two-argument form, in
                            // decimal and in hexadecimal.
                            if ((task.Args != null) && (task.Args.Length == 2))
                            {
                                LogWriter.AddMessage("QUEUE: TaskType.ServiceIsBaseStationConnected: bs_ip_broadcast=" + task.Args[0] + "; bs_serialnumber=" + ((UInt64)task.Args[1]) + " (" + ((UInt64)task.Args[1]).ToString("X") + ")");
                            }

                            // With one argument the connection is checked by address, converted
                            // with Convert.ToUInt64; any other length uses Args[0] as a string and
                            // Args[1] as a UInt64 for the availability check.
                            if ((task.Args != null) && (task.Args.Length == 1))
                            {
                                res = _serviceProxy.basestationConnected(Convert.ToUInt64(task.Args[0]));
                            }
                            else
                            {
                                res = _serviceProxy.Basestation_available((string)task.Args[0], (UInt64)task.Args[1]);
                            }
                            LogWriter.AddMessage("TaskType.ServiceIsBaseStationConnected result = " + res);
                            // A false result lifts Filtered so every task type is accepted again;
                            // a call that throws leaves Filtered unchanged.
                            if (res == false) Filtered = false;
                        }
                        catch (Exception ex)
                        {
                            LogWriter.AddMessage("TaskType.ServiceIsBaseStationConnected Exception: " + ex.Message);
                            exception = ex;
                        }

                        // The handler gets the bare result, while the task's Callback gets it
                        // wrapped in EventArgs<bool>.
                        _serviceHandler._OnBaseStationConnection(res);
                        if (task.Callback != null)
                        {
                            task.Callback(this, new EventArgs<bool>(res));
                        }

                        if (exception != null)
                        {
                            throw new ServiceException(exception);
                        }
                        break;

                    // -------------------------------------
                    case TaskType.FindBaseStations:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.FindBaseStations");
                            _proxy.Find_BaseStations();
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.BaseStationDoApplySettings:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.BaseStationDoApplySettings");
                            _proxy.ApplyBasestationSettings();
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.BaseStationDoReceivingOnlineData:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.BaseStationDoReceivingOnlineData");
                            _proxy.startOnlineDataReceiving();
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.BaseStationGetAddresses:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.BaseStationGetAddresses: serial_number=" + (string)task.Args[0]);
                            _proxy.readBasestationAddresses((string)task.Args[0]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.BaseStationGetConfiguration:
                        // nothing: configuration via settings
                        break;

                    case TaskType.BaseStationGetSettings:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.BaseStationGetSettings");
                            _proxy.ReadBasestationSettings();
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.BaseStationGetStatus:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.BaseStationGetStatus");
                            // The timestamp is taken before the request is sent, so it marks the
                            // request, not the reply.
                            BaseStationGetStatusTimestamp = DateTime.Now;
                            _proxy.sendBasestationStatus();
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.BaseStationGetTeamList:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.BaseStationGetTeamList");
                            _proxy.ReadBasestationTeamList();
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.BaseStationSetSettings:
                        // For WPA, a '-' is prepended to the password before writing, the
                        // counterpart of the trim in BaseStationGetSettingsCallback. This changes
                        // the BsSettings object in Args[0] itself, and that same object is logged
                        // and written, so the caller's object holds the prefixed password
                        // afterwards.
                        BsSettings bsett = task.Args[0] as BsSettings;
                        if (bsett.Wifi_encryption == Renridor.Team2.Communication.Interface.Wifi_encryption._WIFI_WPA)
                        {
                            bsett.Wifi_password = '-' + bsett.Wifi_password;
                        }
                        // The log lists every field in the format below except the password.
                        string mesBsSetSett = "QUEUE: TaskType.BaseStationSetSettings\n";
                        string mesBsSetSett1 = "Area_code {0}\n"
                            + " BS_Mode {1}\n"
                            + " Channel {2}\n"
                            + " Ethernet_gateway {3}\n"
                            + " Ethernet_netmask {4}\n"
                            + " Ethernet_static_IP {5}\n"
                            + " FactorySettings {6}\n"
                            + " Is_AP {7}\n"
                            + " Is_DHCP_client_LAN {8}\n"
                            + " Is_DHCP_client_Wifi {9}\n"
                            + " Is_DHCP_server_LAN {10}\n"
                            + " Is_DHCP_server_Wifi {11}\n"
                            + " Is_Static_IP_LAN {12}\n"
                            + " Is_Static_IP_Wifi {13}\n"
                            + " Is_Wifi_client {14}\n"
                            + " Master_ID {15}\n"
                            + " Name {16}\n"
                            + " Nickname {17}\n"
                            + " SSID {18}\n"
                            + " Team2version {19}\n"
                            + " Wifi {20}\n"
                            + " Wifi_client_gateway {21}\n"
                            + " Wifi_client_netmask {22}\n"
                            + " Wifi_client_static_IP {23}\n"
                            + " Wifi_encryption {24}\n "
                            ;
                        object[] mes_args = new object[] {
                        bsett.Area_code.ToString(),
                        bsett.BS_Mode.ToString(),
                        bsett.Channel.ToString(),
                        bsett.Ethernet_gateway,
                        bsett.Ethernet_netmask,
                        bsett.Ethernet_static_IP,
                        bsett.FactorySettings.ToString(),
                        bsett.Is_AP.ToString(),
                        bsett.Is_DHCP_client_LAN.ToString(),
                        bsett.Is_DHCP_client_Wifi.ToString(),
                        bsett.Is_DHCP_server_LAN.ToString(),
                        bsett.Is_DHCP_server_Wifi.ToString(),
                        bsett.Is_Static_IP_LAN.ToString(),
                        bsett.Is_Static_IP_Wifi.ToString(),
                        bsett.Is_Wifi_client.ToString(),
                        bsett.Master_ID,
                        bsett.Name,
                        bsett.Nickname,
                        bsett.SSID,
                        bsett.Team2version,
                        bsett.Wifi.ToString(),
                        bsett.Wifi_client_gateway,
                        bsett.Wifi_client_netmask,
                        bsett.Wifi_client_static_IP,
                        bsett.Wifi_encryption.ToString()
                    };
                        LogWriter.AddMessage(mesBsSetSett + String.Format(mesBsSetSett1, mes_args));
                        try
                        {
                            _proxy.WriteBSSettings((BsSettings)task.Args[0]);
                        }
                        catch (Exception ex)
                        {
                            LogWriter.AddMessage("TaskType.BaseStationSetSettings: exception\nException " + ex.Message + " " + ex.StackTrace);
                            if (ex.InnerException != null)
                            {
                                LogWriter.AddMessage("InnerException " + ex.InnerException.Message + " " + ex.InnerException.StackTrace);
                            }
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.BaseStationSetTeamList:
                        try
                        {
                            // The log line reads row 1 of the team list, so the array needs at
                            // least two rows; a shorter one throws inside this try and is handled
                            // like a service failure.
                            LogWriter.AddMessage(string.Format("QUEUE: TaskType.BaseStationSetTeamList: {0}\n task.Args[0] = {1} \n task.Args[1] = {2}",
                                ((UInt64[][])task.Args[1])[1].Length, task.Args[0], ArrayConverter.Array2DToString((UInt64[][])task.Args[1])));
                            _proxy.WriteBasestationTeamList((int)task.Args[0], (UInt64[][])task.Args[1]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }
                        break;

                    case TaskType.DongleDoAuthenticationRemove:
                        try
                        {
                            _proxy.RemoveAuthentication((UInt64)task.Args[0]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.DongleDoAuthenticationStart:
                        try
                        {
                            _proxy.StartAuthentication();
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.DongleDoAuthenticationStop:
                        try
                        {
                            _proxy.StopAuthentication();
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.DongleDoInitialization:
                        // nothing
                        break;

                    case TaskType.DongleGetStatus:
                        try
                        {
                            _proxy.sendBluetoothDongleStatus();
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterDoFilesDelete:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.TransmitterDoFilesDelete: DeviceAddress=" + task.Args[0] + " (" + ((UInt64)task.Args[0]).ToString("X") + ")");
                            _proxy.deleteAllFiles((UInt64)task.Args[0]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterSetFilesDone:
                        try
                        {
                            // The transmitter is unblocked only after sendDoneToTransmitter
                            // returns; if that call throws, the ServiceException handling clears
                            // the whole block list instead.
                            _proxy.sendDoneToTransmitter((UInt64)task.Args[0], (int)task.Args[1]);
                            _tranismittersRequestBlocklist.Remove((UInt64)task.Args[0]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterGetFiles:
                        try
                        {
                            LogWriter.AddMessage(string.Format("QUEUE: TaskType.TransmitterGetFiles: DeviceAddress {0} ({1}) option {2} filenumber {3} length {4}",
                                task.Args[0], ((UInt64)task.Args[0]).ToString("X"), task.Args[1], task.Args[2], task.Args[3]));
                            _proxy.GetFile((UInt64)task.Args[0], (int)task.Args[1], (int)task.Args[2], (int)task.Args[3]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterGetFileHeader:
                        try
                        {
                            LogWriter.AddMessage(string.Format("QUEUE: TaskType.TransmitterGetFileHeader: DeviceAddress {0} ({1}) option {2} filenumber {3}",
                                task.Args[0], ((UInt64)task.Args[0]).ToString("X"), task.Args[1], task.Args[2]));

                            _proxy.GetFileHeader((UInt64)task.Args[0], (int)task.Args[1], (int)task.Args[2]);

                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterDoFilesReading:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.TransmitterDoFilesReading: DeviceAddress=" + task.Args[0] + " (" + ((UInt64)task.Args[0]).ToString("X") + "), option=" + (int)task.Args[1] + ", auto_send=" + (bool)task.Args[2]);
                            // The transmitter is blocked before file reading starts, so its other
                            // transmitter requests wait until SetFilesDone or an error callback
                            // arrives.
                            _tranismittersRequestBlocklist.Add((UInt64)task.Args[0]);
                            _proxy.startFileReading((UInt64)task.Args[0], (int)task.Args[1], (bool)task.Args[2]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterGetModuleInfo:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.TransmitterGetModuleInfo: DeviceAddress=" + task.Args[0] + " (" + ((UInt64)task.Args[0]).ToString("X") + ")");
                            _proxy.readModuleInfo((UInt64)task.Args[0]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterGetSettings:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.TransmitterGetSettings MCU: DeviceAddress=" + task.Args[0] + " (" + ((UInt64)task.Args[0]).ToString("X") + ")");
                            _proxy.readMCUSettings((ulong)task.Args[0]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterGetStatus:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.TransmitterGetStatus: DeviceAddress=" + task.Args[0] + " (" + ((UInt64)task.Args[0]).ToString("X") + ")");
                            _proxy.readTXStatus((UInt64)task.Args[0]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterGetTeamList:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.TransmitterGetTeamList: DeviceAddress=" + task.Args[0] + " (" + ((UInt64)task.Args[0]).ToString("X") + ")");
                            _proxy.readTransmitterTeamList((UInt64)task.Args[0]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterGetOnlineHeader:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.TransmitterGetOnlineHeader: DeviceAddress=" + task.Args[0] + " (" + ((UInt64)task.Args[0]).ToString("X") + ")");
                            _proxy.sendRRHeader((UInt64)task.Args[0]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterSetDefaults:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.TransmitterSetDefaults: DeviceAddress=" + task.Args[0] + " (" + ((UInt64)task.Args[0]).ToString("X") + ")");
                            _proxy.useFactoryDefaults((UInt64)task.Args[0]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterSetIndication:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.TransmitterSetIndication: DeviceAddress=" + task.Args[0] + " (" + ((UInt64)task.Args[0]).ToString("X") + "), type=" + (int)task.Args[1]);
                            _proxy.showTransmitterIndication((UInt64)task.Args[0], (int)task.Args[1]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterSetSettings:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.TransmitterSetSettings: DeviceAddress=" + task.Args[0] + " (" + ((UInt64)task.Args[0]).ToString("X") + "), datetime=" + DateTime.Now + ", tx_id=" + (int)task.Args[2]);
                            // The transmitter time is built here at invoke time from the local
                            // clock, cut to whole seconds; for example 10:15:30.750 becomes
                            // 10:15:30.
                            var datetime = DateTime.Now;
                            DateTime transmitterDateTime = new DateTime(datetime.Year, datetime.Month, datetime.Day, datetime.Hour, datetime.Minute, datetime.Second);
                            _proxy.writeMCUSettings(
                                (UInt64)task.Args[0],
                                (int)task.Args[1],
                                (int)task.Args[2],
                                transmitterDateTime,
                                (byte[])task.Args[4],
                                 (int)task.Args[5],
                                  (int)task.Args[6],
                                  (bool)task.Args[7]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.TransmitterSetTeamList:
                        try
                        {
                            LogWriter.AddMessage("QUEUE: TaskType.TransmitterSetTeamList: DeviceAddress=" + task.Args[0] + " (" + ((UInt64)task.Args[0]).ToString("X") + "), option=" + (int)task.Args[1] + ", allowed_radio=" + (UInt64)task.Args[2] + " (" + ((UInt64)task.Args[2]).ToString("X") + ")");
                            _proxy.editTransmitterTeamList((UInt64)task.Args[0], (int)task.Args[1], (UInt64)task.Args[2]);
                        }
                        catch (Exception ex)
                        {
                            throw new ServiceException(ex);
                        }

                        break;

                    case TaskType.RefreshAllConnectionsRequest:
                        // Starts a refresh chain. It stores the caller's handler, then queues a
                        // base-station status request that expects BaseStationGetStatusCallback,
                        // carries a RefreshAllConnectionsTransmittersInfoRequest as its follow-up,
                        // and has the stored handler attached.
                        _buffer.RefreshConnectionsCallback = (EventHandler<EventArgs>)task.Args[0];

                        Enqueue(new Task(null, TaskType.BaseStationGetStatus, null, TaskType.BaseStationGetStatusCallback, null, null, new Task(null, TaskType.RefreshAllConnectionsTransmittersInfoRequest, null), _buffer.RefreshConnectionsCallback));
                        break;

                    case TaskType.RefreshAllConnectionsTransmittersInfoRequest:
                        // Works from the BSStatus cached by the status callback; only row 0 of
                        // ConnectedTransmitters is used, and nothing is queued when that row is
                        // missing or empty.
                        if ((_buffer.BSStatus != null) &&
                            (_buffer.BSStatus.ConnectedTransmitters != null) &&
                            (_buffer.BSStatus.ConnectedTransmitters.Length > 0) &&
                            (_buffer.BSStatus.ConnectedTransmitters[0] != null))
                        {
                            // For each address in row 0 of ConnectedTransmitters, a settings
                            // request is queued, followed by a status request once its reply
                            // arrives. Only the entry at the last index reports completion through
                            // the refresh callback; the others use the no-op SuccessHandler.
                            for (int i = 0; i < _buffer.BSStatus.ConnectedTransmitters[0].Length; i++)
                            {
                                // Each task goes through Enqueue, so it is dropped if a matching
                                // settings request for the same address is already queued.
                                Enqueue(new Task(null,
                                    TaskType.TransmitterGetSettings, new object[] { _buffer.BSStatus.ConnectedTransmitters[0][i] },
                                    TaskType.TransmitterGetSettingsCallback, new object[] { _buffer.BSStatus.ConnectedTransmitters[0][i] },
                                    null,
                                    new Task(null,
                                        TaskType.TransmitterGetStatus, new object[] { _buffer.BSStatus.ConnectedTransmitters[0][i] },
                                        TaskType.TransmitterGetStatusCallback, new object[] { _buffer.BSStatus.ConnectedTransmitters[0][i] },
                                        null,
                                        (i == (_buffer.BSStatus.ConnectedTransmitters[0].Length - 1)) ? _buffer.RefreshConnectionsCallback : SuccessHandler,
                                        _buffer.RefreshConnectionsCallback),
                                    _buffer.RefreshConnectionsCallback
                                    ));
                            }
                        }
                        break;

                    case TaskType.BackgroundTransmittersRequestTeamlists:
                        // Queues a team-list request with no expected callback for each address in
                        // row 0; requests already queued for the same address are dropped by
                        // Enqueue.
                        if ((_buffer.BSStatus != null) &&
                            (_buffer.BSStatus.ConnectedTransmitters != null) &&
                            (_buffer.BSStatus.ConnectedTransmitters.Length > 0) &&
                            (_buffer.BSStatus.ConnectedTransmitters[0] != null))
                        {
                            foreach (UInt64 btx in _buffer.BSStatus.ConnectedTransmitters[0])
                            {
                                Enqueue(new Task(null,
                                    TaskType.TransmitterGetTeamList, new object[] { btx }
                                    ));
                            }
                        }
                        break;

                    case TaskType.BackgroundTransmittersRequestInfoForce:

                        // Queues status and then settings requests for every connected address,
                        // whatever is already known, with no callback wait.
                        if ((_buffer.BSStatus != null) &&
                            (_buffer.BSStatus.ConnectedTransmitters != null) &&
                            (_buffer.BSStatus.ConnectedTransmitters.Length > 0) &&
                            (_buffer.BSStatus.ConnectedTransmitters[0] != null))
                        {
                            foreach (UInt64 btx in _buffer.BSStatus.ConnectedTransmitters[0])
                            {
                                Enqueue(new Task(null,
                                    TaskType.TransmitterGetStatus, new object[] { btx }
                                    ));
                                Enqueue(new Task(null,
                                    TaskType.TransmitterGetSettings, new object[] { btx }
                                    ));
                            }
                        }
                        break;

                    case TaskType.BackgroundTransmittersRequestInfo:
                        // Requests only what is missing: status when the handler's transmitter
                        // entry has no Status, settings when it has no Settings, each with an
                        // expected callback. Addresses the handler has no entry for are skipped.
                        if ((_buffer.BSStatus != null) &&
                            (_buffer.BSStatus.ConnectedTransmitters != null) &&
                            (_buffer.BSStatus.ConnectedTransmitters.Length > 0) &&
                            (_buffer.BSStatus.ConnectedTransmitters[0] != null))
                        {
                            foreach (UInt64 btx in _buffer.BSStatus.ConnectedTransmitters[0])
                            {
                                if ((_serviceHandler as IHardwareManager).Transmitters[btx] != null)
                                {
                                    if ((_serviceHandler as IHardwareManager).Transmitters[btx].Status == null)
                                    {
                                        Enqueue(new Task(null,
                                            TaskType.TransmitterGetStatus, new object[] { btx },
                                            TaskType.TransmitterGetStatusCallback, new object[] { btx }
                                            , 500
                                            ));
                                    }

                                    if ((_serviceHandler as IHardwareManager).Transmitters[btx].Settings == null)
                                    {
                                        Enqueue(new Task(null,
                                            TaskType.TransmitterGetSettings, new object[] { btx },
                                            TaskType.TransmitterGetSettingsCallback, new object[] { btx }
                                            , 500
                                            ));
                                    }
                                }
                            }
                        }
                        break;

                    case TaskType.BackgroundTransmittersRequestStatuses:
                        // Queues a status request for each connected address the handler knows.
                        // Then, when Args is given, it queues a
                        // BackgroundTransmittersRequestCallback task carrying Args[0].
                        if ((_buffer.BSStatus != null) &&
                            (_buffer.BSStatus.ConnectedTransmitters != null) &&
                            (_buffer.BSStatus.ConnectedTransmitters.Length > 0) &&
                            (_buffer.BSStatus.ConnectedTransmitters[0] != null))
                        {
                            foreach (UInt64 btx in _buffer.BSStatus.ConnectedTransmitters[0])
                            {
                                if ((_serviceHandler as IHardwareManagerReadOnly).Transmitters[btx] != null)
                                {
                                    Enqueue(new Task(null,
                                        TaskType.TransmitterGetStatus, new object[] { btx },
                                        TaskType.TransmitterGetStatusCallback, new object[] { btx }, null
                                        ));
                                }
                            }
                        }
                        if (task.Args != null)
                        {
                            Enqueue(new Task(null,
                                TaskType.BackgroundTransmittersRequestCallback, new object[] { task.Args[0] }
                                ));
                        }
                        break;

                    // -------------------------------------
                    default:
                        // Unknown types are only logged. The task still counts as finished, so
                        // DequeueTask goes on to its success or wait handling.
                        LogWriter.AddMessage("No task action of type=" + task.Type);
                        break;
                }
            }
            catch (ServiceException ex)
            {
                // Everything tied to the old connection is reset, in this order: the inner error
                // is logged, the cached Buffer is replaced, all transmitter blocks are dropped,
                // and the handler is asked to reset connections and then to reconnect. Tasks still
                // in either list are kept.
                if (ex.InnerException != null)
                {
                    Logger.HandleException(ex.InnerException);
                }

                _buffer = new Buffer();
                _tranismittersRequestBlocklist.Clear();
                _serviceHandler.ConnectionsReset();

                _serviceHandler.Reconnect();
            }
        }

        #endregion INVOCATION -----------------------------------------------------------------------------------



    }
}
