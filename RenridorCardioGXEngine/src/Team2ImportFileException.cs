using System;
using System.Runtime.Serialization;
namespace Renridor.CardioGX.Engine
{
        /// <summary>
        /// - The class <see cref="Team2ImportFileException"/> extends the standard Team2EngineException
        ///	exception for errors related to importing of Project from xml file.
        /// </summary>
        [Serializable]
	public class Team2ImportFileException : Team2EngineException
	{
		#region Private members
		/// <summary>
		///   Member to indicate if the imported object was already in the system, which 
		///   was the cause of the exceptions throw. 
		/// </summary>
		private bool _importedObjectAlreadyExists;
		/// <summary>
		///   Read-only property to indicate if the imported object was already in the system, which 
		///   was the cause of the exceptions throw.
		/// </summary>
		public bool ImportedObjectAlreadyExists
		{
			// Only the constructors that take importedObjectAlreadyExists set this field. Every
			// other constructor leaves it false, so false covers both "not a duplicate" and "not
			// stated".
			get { return _importedObjectAlreadyExists; }
		}
		#endregion

        #region Consructors / Destructors
        /// <summary>Default constructor.</summary>
        public Team2ImportFileException():base() { }
        /// <summary>Serialization constructor that is called during deserialization.</summary>
        /// <param name="si">Info that is deserialized.</param>
        /// <param name="sc">Context of the sending side.</param>
        protected Team2ImportFileException(
            SerializationInfo si,
            StreamingContext sc) :
            base(si, sc)
        { }
        /// <summary>Constructor called to initialize the exception with a message.</summary>
        /// <param name="message">The message containing the details about the exception.</param>
        public Team2ImportFileException(string message):base(message){}
        /// <summary>
        /// Constructor called to create an instance of <see cref="Team2ImportFileException"/> class
        /// instance.
        /// </summary>
        /// <param name="importedObjectAlreadyExists">
        ///   Boolean indicating if the imported object was already existing in the system.
        /// </param>
        /// <param name="message">Text message describing the exception.</param>
        public Team2ImportFileException(bool importedObjectAlreadyExists, string message):base(message)
		{
			// True marks the failure as caused by an object that already exists in the system,
			// which lets a caller tell that case apart from other import failures.
			_importedObjectAlreadyExists = importedObjectAlreadyExists;
		}
		/// <summary>
		/// Constructor called to create an instance of <see cref="Team2ImportFileException"/> class
		/// instance.
		/// </summary>
		/// <param name="importedObjectAlreadyExists">
		///   Boolean indicating if the imported object was already existing in the system.
		/// </param>
		/// <param name="message">Text message describing the exception.</param>
		/// <param name="innerException">Exception referenced as the inner exception of this exception.</param>
		public Team2ImportFileException(bool importedObjectAlreadyExists, string message, Exception innerException):base(message, innerException)
		{
			// This works like the two-argument form, and also keeps the original error as
			// InnerException.
			_importedObjectAlreadyExists = importedObjectAlreadyExists;
		}
        /// <summary>Constructor called to initialize the exception with a message.</summary>
        /// <param name="message">The message containing the details about the exception.</param>
        /// <param name="innerException">Inner exception</param>
        public Team2ImportFileException(string message, Exception innerException)
            : base(message, innerException)
        { }
        #endregion
    }
}
