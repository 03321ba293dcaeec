using System;
using System.Runtime.Serialization;
namespace Renridor.CardioGX.Engine
{
        /// <summary>
        /// - The class <see cref="Team2EngineCalculationException"/> extends the standard 
        /// <see cref="Team2EngineException"/>.
        /// </summary>
        [Serializable]
    public class Team2EngineCalculationException : Team2EngineException
    {
        #region Constructors / Consructors / Destructors
        /// <summary>Default constructor.</summary>
        public Team2EngineCalculationException() : base() { }
        /// <summary>Serialization constructor that is called during deserialization.</summary>
        /// <param name="si">Info that is deserialized.</param>
        /// <param name="sc">Context of the sending side.</param>
        protected Team2EngineCalculationException(
          SerializationInfo si,
          StreamingContext sc) :
            base(si, sc)
        { }
        /// <summary>Constructor called to initialize the exception with a message.</summary>
        /// <param name="message">The message containing the details about the exception.</param>
        public Team2EngineCalculationException(string message) : base(message) { }
        /// <summary>Constructor called to initialize the exception with a message.</summary>
        /// <param name="message">The message containing the details about the exception.</param>
        /// <param name="innerException">Inner exception</param>
        public Team2EngineCalculationException(string message, Exception innerException)
            : base(message, innerException)
        { }
        #endregion
    }
}
