/*
 * Event data carrying a single TimeSpan, set in the constructor and readable only through the
 * property.
 */
using System;

namespace Renridor.CardioGX.UI.Controls
{
    public class SessionDurationEventArgs : EventArgs
    {
        #region member fields
        private TimeSpan timeSpan;
        #endregion

        public SessionDurationEventArgs(TimeSpan timeSpan)
        {
            this.timeSpan = timeSpan;
        }

        #region properties
        public TimeSpan TimeSpan
        {
            get { return timeSpan; }
        }
        #endregion
    }
}
