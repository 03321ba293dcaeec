/*
 * Plain holder for a finished session's begin time, end time and duration, with get/set properties
 * over private fields. The exercise controller fills it from the page's session time events and
 * hands it to the upload command.
 */
using System;

namespace Renridor.CardioGX.UI.SessionTool.Exercise
{
    public class FinishedSessionParams
    {
        DateTime _beginTime;
        DateTime _endTime;
        TimeSpan _sessionDuration;

        public FinishedSessionParams()
        {
                
        }

        public DateTime BeginTime
        {
            get
            {
                return _beginTime;
            }
            set
            {
                _beginTime = value;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
            }
        }

        /// <summary>
        /// Set separately from the two times, and nothing here checks it against EndTime minus
        /// BeginTime.
        /// </summary>
        public TimeSpan SessionDuration
        {
            get
            {
                return _sessionDuration;
            }
            set
            {
                _sessionDuration = value;
            }
        }
    }
}
