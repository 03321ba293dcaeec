using System;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// This interface represents session participant statistics
    /// </summary>
    public interface ISessionParticipantStatistics: IStoredEntity
    {
        /// <summary>
        /// Gets the session id.
        /// </summary>
        /// <value>The session id.</value>
        int SessionId { get; }

        /// <summary>
        /// Gets the exerciser id.
        /// </summary>
        /// <value>The exerciser id.</value>
        int ExerciserId { get; }

        /// <summary>
        /// Gets or sets the time in sport zones.
        /// </summary>
        /// <value>The time in sport zones.</value>
        TimeSpan[] TimeInSportZones { get; set; }

        /// <summary>
        /// Gets or sets the max HR.
        /// </summary>
        /// <value>The max HR.</value>
        int MaxHR { get; set; }

        /// <summary>
        /// Gets or sets the avg HR.
        /// </summary>
        /// <value>The avg HR.</value>
        int AvgHR { get; set; }

        /// <summary>
        /// Gets or sets the K cal.
        /// </summary>
        /// <value>The K cal.</value>
        double KCal { get; set; }

        /// <summary>
        /// Gets or sets the T load.
        /// </summary>
        /// <value>The T load.</value>
        double TLoad { get; set; }

        /// <summary>
        /// Gets or sets the total time.
        /// </summary>
        /// <value>The total time.</value>
        TimeSpan TotalTime { get; set; }

        /// <summary>
        /// Gets or sets the HR1. Short array
        /// </summary>
        /// <value>The HR1 data.</value>
        short[] HR1Data { get; set; }

        /// <summary>
        /// Gets or sets the exerciser HR max.
        /// </summary>
        /// <value>The exerciser HR max.</value>
        int ExerciserHRMax { get; set; }

        /// <summary>
        /// Gets or sets the exerciser anaerobic threshold.
        /// </summary>
        /// <value>The exerciser anaerobic threshold.</value>
        int ExerciserAnaerobicThreshold { get; set; }

        /// <summary>
        /// Gets or sets the feedback.
        /// </summary>
        /// <value>The feedback.</value>
        int Feedback { get; set; }
    }
}
