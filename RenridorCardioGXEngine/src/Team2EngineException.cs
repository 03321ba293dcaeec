using System;
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Engine {
    /// <summary>
    /// Class that represents a fault type that is raised in
    /// event of a general Engine fault
    /// </summary>
    [Serializable()]
    public class Team2EngineException : Exception
    {
        private int _errorCode;

        public int ErrorCode
        {
            get { return _errorCode; }
            // Only code in this assembly can assign the code; others can only read it.
            internal set { _errorCode = value; }
        }

        /// <summary>
        /// Matches the field's default, so each constructor leaves ErrorCode at NO_ERROR until
        /// assigned.
        /// </summary>
        public const int NO_ERROR = 0;

        #region Constructors
        public Team2EngineException() { }

        protected Team2EngineException(SerializationInfo si, StreamingContext sc)
            : base(si,sc) {
        }

        public Team2EngineException(string message)
            : base(message) { }

        public Team2EngineException(string message, Exception innerException)
            : base(message, innerException) { }
        #endregion
    }


}
