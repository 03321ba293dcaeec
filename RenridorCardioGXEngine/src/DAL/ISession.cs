using System;
using Renridor.CardioGX.Engine.Database;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Recur type enumaration
    /// </summary>
    public enum SessionRecurType
    {
        /// <summary>
        /// Daily
        /// </summary>
        Daily = 0,
        /// <summary>
        /// Weekly
        /// </summary>
        Weekly = 1
    }

    /// <summary>
    /// This interface represents session
    /// </summary>
    public interface ISession : IStoredEntity
    {
        /// <summary>
        /// Gets or sets the session type id
        /// </summary>
        /// <value>The session type id.</value>
        int? SessionTypeId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [session finalized].
        /// </summary>
        /// <value><c>true</c> if [session finalized]; otherwise, <c>false</c>.</value>
        bool SessionFinalized { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [session running].
        /// </summary>
        /// <value><c>true</c> if [session running]; otherwise, <c>false</c>.</value>
        bool SessionRunning { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>The date.</value>
        DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>The start time.</value>
        TimeSpan StartTime { get; set; }

        /// <summary>
        /// Gets or sets the start time real.
        /// </summary>
        /// <value>The start time real.</value>
        TimeSpan StartTimeReal { get; set; }

        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <value>The duration.</value>
        TimeSpan Duration { get; set; }

        /// <summary>
        /// Gets or sets the duration real.
        /// </summary>
        /// <value>The duration real.</value>
        TimeSpan DurationReal { get; set; }

        /// <summary>
        /// Gets or sets  if recurrence is enabled.
        /// </summary>
        /// <value>The enabled.</value>
        bool RecurrenceEnabled { get; set; }

        /// <summary>
        /// Gets or sets the recur until date.
        /// </summary>
        /// <value>The recur until date.</value>
        DateTime RecurUntilDate { get; set; }

        /// <summary>
        /// Gets or sets the type of the recur.
        /// </summary>
        /// <value>The type of the recur.</value>
        SessionRecurType RecurType { get; set; }

        /// <summary>
        /// Gets or sets the highlight instructor.
        /// </summary>
        /// <value>The highlight instructor.</value>
        bool HighlightInstructor { get; set; }

        /// <summary>
        /// Gets or sets the prev session id.
        /// </summary>
        /// <value>The prev session id.</value>
        int? PrevSessionId { get; set; }

        /// <summary>
        /// Gets or sets the next session id.
        /// </summary>
        /// <value>The next session id.</value>
        int? NextSessionId { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>The location.</value>
        string Location { get; set; }

        /// <summary>
        /// Gets the participant collection.
        /// </summary>
        /// <value>The participant collection.</value>
        ISessionParticipantCollection Participants { get; }
    }
}
