/*
 * Passes the actual timing of a finished session to FinalizeSession, alongside its exercise data.
 * Only BeginTime, EndTime and SessionDuration are serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class FinishedSessionParameters
    {
        private int _sessionId;
        private string _sessionName;
        private DateTime _beginTime;
        private DateTime _endTime;
        private TimeSpan _sessionDuration;

        [DataMember]
        public DateTime BeginTime
        {
            get { return _beginTime; }
            set { _beginTime = value; }
        }

        [DataMember]
        public DateTime EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        /// <summary>
        /// Stored on its own, not computed from BeginTime and EndTime, so the sender must keep the
        /// three values consistent.
        /// </summary>
        [DataMember]
        public TimeSpan SessionDuration
        {
            get { return _sessionDuration; }
            set { _sessionDuration = value; }
        }
    }
}
