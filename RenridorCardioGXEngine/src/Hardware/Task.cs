/*
 * Holds a fixed description of one hardware command: its type and arguments, the callback reply it
 * expects, a timeout, a skip count, and what to do next. A follow-up on success or on timeout can
 * be another Task or an event handler. Every constructor chains to the six-argument one, and the
 * longer overloads each add one field or one pair of fields. Only the constructors assign fields,
 * and the class only stores these values; nothing in it runs them.
 */
using System;

namespace Renridor.CardioGX.Engine.Hardware
{
    public class Task
    {
        private TaskType _type;
        private object[] _args;
        private TaskType _expectedCallbackType;
        private object[] _expectedCallbackArgs;
        /// <summary>
        /// Used whenever a constructor receives a null timeout.
        /// </summary>
        private int _timeout = 5000;
        /// <summary>
        /// Stays zero unless the seven-argument overload sets it.
        /// </summary>
        private int _skipOnTimeoutCount;
        private Task _taskOnSuccess;
        private Task _taskOnTimeout;
        private EventHandler<EventArgs> _onSuccess;
        private EventHandler<EventArgs> _onTimeout;
        private EventHandler<EventArgs> _callback;

        public TaskType Type { get { return _type; } }
        public object[] Args { get { return _args; } }
        public TaskType ExpectedCallbackType { get { return _expectedCallbackType; } }
        public object[] ExpectedCallbackArgs { get { return _expectedCallbackArgs; } }
        public int Timeout { get { return _timeout; } }
        public int SkipOnTimeoutCount { get { return _skipOnTimeoutCount; } }
        public Task TaskOnSuccess { get { return _taskOnSuccess; } }
        public Task TaskOnTimeout { get { return _taskOnTimeout; } }
        public EventHandler<EventArgs> OnSuccess { get { return _onSuccess; } }
        public EventHandler<EventArgs> OnTimeout { get { return _onTimeout; } }
        public EventHandler<EventArgs> Callback { get { return _callback; } }

        /// <summary>
        /// Short form: expects no particular reply (TaskType.None), has no expected arguments and
        /// keeps the default timeout.
        /// </summary>
        public Task(EventHandler<EventArgs> callback, TaskType type, object[] args)
            : this(callback, type, args, TaskType.None, null, null)
        { }

        public Task(EventHandler<EventArgs> callback, TaskType type, object[] args, TaskType expectedCallbackType, object[] expectedCallbackArgs, int? timeout)
        {
            _callback = callback;
            _type = type;
            _expectedCallbackType = expectedCallbackType;
            // Both arrays are stored by reference, so later changes made by the caller show
            // through Args and ExpectedCallbackArgs.
            _args = args;
            _expectedCallbackArgs = expectedCallbackArgs;
            // A null timeout keeps 5000, while any other value replaces it unchecked; for example,
            // passing 2000 gives Timeout 2000, and zero or negative values are stored as they are.
            if (timeout != null)
                _timeout = (int)timeout;
        }

        public Task(EventHandler<EventArgs> callback, TaskType type, object[] args, TaskType expectedCallbackType, object[] expectedCallbackArgs, int? timeout, int skipOnTimeoutCount)
            : this(callback, type, args, expectedCallbackType, expectedCallbackArgs, timeout)
        {
            _skipOnTimeoutCount = skipOnTimeoutCount;
        }

        /// <summary>
        /// This overload and the three after it each set one success follow-up and one timeout
        /// follow-up; the two members they leave out stay null.
        /// </summary>
        public Task(EventHandler<EventArgs> callback, TaskType type, object[] args, TaskType expectedCallbackType, object[] expectedCallbackArgs, int? timeout, Task taskOnSuccess, Task taskOnTimeout)
            : this(callback, type, args, expectedCallbackType, expectedCallbackArgs, timeout)
        {
            _taskOnSuccess = taskOnSuccess;
            _taskOnTimeout = taskOnTimeout;
        }

        public Task(EventHandler<EventArgs> callback, TaskType type, object[] args, TaskType expectedCallbackType, object[] expectedCallbackArgs, int? timeout, EventHandler<EventArgs> onSuccess, EventHandler<EventArgs> onTimeout)
            : this(callback, type, args, expectedCallbackType, expectedCallbackArgs, timeout)
        {
            _onSuccess = onSuccess;
            _onTimeout = onTimeout;
        }

        public Task(EventHandler<EventArgs> callback, TaskType type, object[] args, TaskType expectedCallbackType, object[] expectedCallbackArgs, int? timeout, EventHandler<EventArgs> onSuccess, Task taskOnTimeout)
            : this(callback, type, args, expectedCallbackType, expectedCallbackArgs, timeout)
        {
            _onSuccess = onSuccess;
            _taskOnTimeout = taskOnTimeout;
        }

        /// <summary>
        /// The parameter named onSuccess is a Task here, so it fills TaskOnSuccess, not OnSuccess.
        /// </summary>
        public Task(EventHandler<EventArgs> callback, TaskType type, object[] args, TaskType expectedCallbackType, object[] expectedCallbackArgs, int? timeout, Task onSuccess, EventHandler<EventArgs> onTimeout)
            : this(callback, type, args, expectedCallbackType, expectedCallbackArgs, timeout)
        {
            _taskOnSuccess = onSuccess;
            _onTimeout = onTimeout;
        }
    }
}
