/*
 * Event data pairing a user action with the DateTime it applies to; both are fixed at construction
 * and read-only.
 */
using System;

namespace Renridor.CardioGX.UI.Controls
{
    public class SessionTimeEventArgs : EventArgs
    {
        #region member fields
        private DateTime time;
        private SessionUserAction userAction;
        #endregion

        public SessionTimeEventArgs(SessionUserAction userAction, DateTime time)
        {
            this.userAction = userAction;
            this.time = time;
        }

        #region properties
        public DateTime Time
        {
            get { return time; }
        }

        public SessionUserAction UserAction
        {
            get { return userAction; }
        }
        #endregion
        /// <summary>
        /// SessionStart and SessionEnd take the same values as Started and Stopped, so each pair
        /// compares equal.
        /// </summary>
        public enum SessionUserAction
        {
            Started,
            Stopped,
            SessionStart = Started,
            SessionEnd = Stopped
        }
    }
}
