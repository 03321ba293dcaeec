using System;
using System.Runtime.Serialization;
namespace Renridor.CardioGX.Engine
{
        /// <summary>
        /// - The class <see cref="Team2EngineCriticalException"/> extends the standard
        ///	Team2EngineException exception for 
        ///    errors related to critical such as low disk space or memory.
        /// </summary>
        [Serializable]
    public class Team2EngineCriticalException : Team2EngineException
    {
        #region private members
        /// <summary>
        /// Both flags are set only in constructors and never change afterwards.
        /// </summary>
        private bool _lowDiskSpace;
        private bool _lowMemory;
        #endregion
        /// <summary>
        /// Read-only property indicating whether the cause of the exception is low
        /// disk space.
        /// </summary>
        public bool IsLowDiskSpace
        {
            // Check the two properties separately, because a true value in one says nothing about
            // the other.
            get { return _lowDiskSpace; }
        }
        /// <summary>
        /// Read-only property indicating whether the cause of the exception is low
        /// amount of memory.
        /// </summary>
        public bool IsLowMemory
        {
            get { return _lowMemory; }
        }

        #region Constructors / Consructors / Destructors
        /// <summary>
        /// Constructor to create <see cref="Team2EngineCriticalException"/>.
        /// </summary>
        /// <param name="isLowDiskSpace">Indicates whether the cause is low disk space.</param>
        /// <param name="isLowMemory">Indicates whether the cause is low memory.</param>
        public Team2EngineCriticalException(bool isLowDiskSpace, bool isLowMemory) : base() 
        {
            // The flags are independent and are stored exactly as given. Nothing requires either
            // one to be true, so both may be true or both false.
            _lowDiskSpace = isLowDiskSpace;
            _lowMemory = isLowMemory;
        }
        /// <summary>Serialization constructor that is called during deserialization.</summary>
        /// <param name="si">Info that is deserialized.</param>
        /// <param name="sc">Context of the sending side.</param>
        protected Team2EngineCriticalException(
          SerializationInfo si,
          StreamingContext sc) :
            base(si, sc)
        { }
        /// <summary>Constructor called to initialize the exception with a message.</summary>
        /// <param name="isLowDiskSpace">Indicates whether the cause is low disk space.</param>
        /// <param name="isLowMemory">Indicates whether the cause is low memory.</param>
        /// <param name="message">The message containing the details about the exception.</param>
        public Team2EngineCriticalException(bool isLowDiskSpace, bool isLowMemory, string message)
            : base(message)
        {
            _lowDiskSpace = isLowDiskSpace;
            _lowMemory = isLowMemory;
        }
        /// <summary>Constructor called to initialize the exception with a message.</summary>
        /// <param name="isLowDiskSpace">Indicates whether the cause is low disk space.</param>
        /// <param name="isLowMemory">Indicates whether the cause is low memory.</param>
        /// <param name="message">The message containing the details about the exception.</param>
        /// <param name="innerException">Inner exception</param>
        public Team2EngineCriticalException(bool isLowDiskSpace, bool isLowMemory, string message, Exception innerException)
            : base(message, innerException)
        {
            _lowDiskSpace = isLowDiskSpace;
            _lowMemory = isLowMemory;
        }
        #endregion
    }
}
