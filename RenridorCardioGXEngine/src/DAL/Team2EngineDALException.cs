using System;
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Class that represents a fault type that is raised in
    /// event of a general Engine fault
    /// </summary>
    [Serializable()]
    public class Team2EngineDALException : Team2EngineException
    {
        #region Constructors
        /// <summary>
        /// No constructor here sets ErrorCode; it stays NO_ERROR unless assigned.
        /// </summary>
        public Team2EngineDALException() { }

        /// <summary>
        /// Used when deserializing; it passes the stored state to the base constructor.
        /// </summary>
        protected Team2EngineDALException(SerializationInfo si, StreamingContext sc)
            : base(si,sc) {
        }

        public Team2EngineDALException(string message)
            : base(message) { }

        public Team2EngineDALException(string message, Exception innerException)
            : base(message, innerException) { }
        #endregion
    }


}
