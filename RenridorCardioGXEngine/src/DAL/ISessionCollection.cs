using System;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// This interface represents session collection
    /// </summary>
    public interface ISessionCollection: IStoredEntityCollection<ISession>
    {
        /// <summary>
        /// Creates new session and adds it to the session collection. 
        /// </summary>
        /// <param name="session">Session</param>
        /// <param name="name">Name</param>
        /// <param name="date">Date</param>
        /// <param name="startTime">Start time</param>
        /// <param name="startTimeReal">Start time real</param>
        /// <param name="duration">Duration</param>
        /// <param name="durationReal">Duration Real</param>
        /// <param name="recurenceEnabled">Recurence enabled</param>
        /// <param name="recurUntilDate">Recur until date</param>
        /// <param name="recurType">Recur type</param>
        /// <param name="highlightInstructor">Highlight instructor</param>
        /// <param name="location">Location</param>
        /// <returns>ISession</returns>
        ISession AddSession(
            ISessionType session, 
            string name, 
            DateTime date, 
            TimeSpan startTime, 
            TimeSpan startTimeReal,
            TimeSpan duration, 
            TimeSpan durationReal, 
            bool recurenceEnabled,
            DateTime recurUntilDate, 
            SessionRecurType recurType, 
            bool highlightInstructor, 
            string location);
    }
}
