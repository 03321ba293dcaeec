/*
 * Defines event-argument types that carry values to event subscribers. There is a generic
 * one-value wrapper, an error message and code pair, a list of base-station finder messages, and a
 * communication state. The state types form a chain: the exception variant adds the exception that
 * came with the state, and the extended variant adds an error message and code. Each constructor
 * hands its shared part to its base. Every value is set once in a constructor and read back
 * through get-only properties.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Renridor.Team2.Communication.Interface;

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// Generic carrier for a single value. SessionType and WizardSettings use it as
    /// EventArgs&lt;StoredEntityState&gt;, and Transaction uses it as
    /// EventArgs&lt;TransactionEventArgs&gt;.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        private T _value;
        public T Value { get { return _value; } }

        public EventArgs( T value )
        {
            _value = value;
        }
    }

    public class BaseStationsErrorResponseEventArgs : EventArgs
    {
        private string _errorMessage;
        private Int32 _errorCode;

        /// <summary>
        /// Error message
        /// </summary>
        public string ErrorMessage { get { return _errorMessage; } }

        /// <summary>
        /// Error code
        /// </summary>
        public Int32 ErrorCode { get { return _errorCode; } }

        public BaseStationsErrorResponseEventArgs( string errorMessage, int errorCode )
        {
            _errorMessage = errorMessage;
            _errorCode = errorCode;
        }
    }

    public class BaseStationsFinderResponseEventArgs : EventArgs
    {
        private List<BsFinderMessage> _finderMessages;

        /// <summary>
        /// Array of BS finder messages <see cref="BsFinderMessage"/>.
        /// </summary>
        public List<BsFinderMessage> FinderMessages { get { return _finderMessages; } }

        public BaseStationsFinderResponseEventArgs( List<BsFinderMessage> finderMessages )
        {
            // The caller's list reference is stored as given. Later changes the caller makes to
            // that list show through FinderMessages.
            _finderMessages = finderMessages;
        }
    }

    public class CommunicationStateEventArgs : EventArgs
    {
        private CommunicationState _state;

        /// <summary>
        /// Communication state
        /// </summary>
        public CommunicationState State { get { return _state; } }

        public CommunicationStateEventArgs( CommunicationState state )
        {
            _state = state;
        }
    }

    public class CommunicationStateExceptionEventArgs : CommunicationStateEventArgs
    {
        private Exception _exception;

        /// <summary>
        /// Normally the exception that caused CommunicationState to go into faulted state
        /// </summary>
        public Exception Exception { get { return _exception; } }

        /// <summary>
        /// The exception is stored without a null check, so Exception may be null.
        /// </summary>
        public CommunicationStateExceptionEventArgs( CommunicationState state, Exception exception )
            : base( state )
        {
            _exception = exception;
        }
    }

    public class CommunicationStateExceptionExtEventArgs : CommunicationStateExceptionEventArgs
    {
        private String _errorMessage;
        private Int32 _errorCode;

        /// <summary>
        /// Error message
        /// </summary>
        public String ErrorMessage { get { return _errorMessage; } }

        /// <summary>
        /// Error code
        /// </summary>
        public Int32 ErrorCode { get { return _errorCode; } }

        /// <summary>
        /// The parameter order differs from the base constructor: the message and code come between
        /// the state and the exception.
        /// </summary>
        public CommunicationStateExceptionExtEventArgs( CommunicationState state, String errorMessage, Int32 errorCode, Exception exception )
            : base( state, exception )
        {
            _errorMessage = errorMessage;
            _errorCode = errorCode;
        }
    }
}
