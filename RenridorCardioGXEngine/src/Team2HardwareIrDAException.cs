using System;
using System.Runtime.Serialization;
namespace Renridor.CardioGX.Engine
{
        /// <summary>
        /// - The class <see cref="Team2HardwareIrDAException"/> extends the standard Team2EngineException
        ///	exception for errors related to IrDA communication with the hardware.
        /// </summary>
        [Serializable]
    public class Team2HardwareIrDAException : Team2EngineException
    {
        #region Constructors / Consructors / Destructors
        /// <summary>
        /// Constructor to create <see cref="Team2HardwareIrDAException"/>.
        /// </summary>
        /// <param name="errorCode">Error code describing the cause of the exception.</param>
        public Team2HardwareIrDAException(IrDAErrorCode errorCode) : base()
        {
            // The enum is stored as its int value in the inherited ErrorCode, so callers compare
            // against the numbers rather than the names.
            ErrorCode = (int)errorCode;
        }
        /// <summary>Serialization constructor that is called during deserialization.</summary>
        /// <param name="si">Info that is deserialized.</param>
        /// <param name="sc">Context of the sending side.</param>
        protected Team2HardwareIrDAException(
          SerializationInfo si,
          StreamingContext sc) :
            base(si, sc)
        { }
        /// <summary>Constructor called to initialize the exception with a message.</summary>
        /// <param name="message">The message containing the details about the exception.</param>
        /// <param name="errorCode">Error code describing the cause of the exception.</param>
        public Team2HardwareIrDAException(string message, IrDAErrorCode errorCode)
            : base(message)
        {
            ErrorCode = (int)errorCode;
        }
        /// <summary>Constructor called to initialize the exception with a message.</summary>
        /// <param name="message">The message containing the details about the exception.</param>
        /// <param name="errorCode">Error code describing the cause of the exception.</param>
        /// <param name="innerException">Inner exception</param>
        public Team2HardwareIrDAException(string message, IrDAErrorCode errorCode, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = (int)errorCode;
        }
        #endregion

        /// <summary>
        /// Error codes for IrDA communication failures.
        /// </summary>
        public enum IrDAErrorCode : int
        {
            /// <summary>
            /// None is the default value of the enum type, so an IrDAErrorCode that was never
            /// assigned reads as None.
            /// </summary>
            None = 0,
            OpenIrDACommFailed = 1,
            CloseIrDACommFailed = 2,
            ConnectionClosed = 3,
            /// <summary>
            /// The numbering skips a value here. Keep existing numbers unchanged and give new
            /// members fresh values, because code holding the int relies on them.
            /// </summary>
            ReadMonitorInformationFailed = 5,
            ReadPlayerInformationFailed = 6,
            WritePlayerInformationFailed = 7,
            ReadExerciseInformationFailed = 8,
            ReadWatchSettionsFailed = 9,
            WriteWatchSettionsFailed = 10,
            ReadSportZonesSettingsFailed = 11,
            WriteSportZonesSettingsFailed = 12,
        }
    }
}
