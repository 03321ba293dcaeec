using Renridor.CardioGX.Engine.Database;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Planned session participant type enumeration
    /// </summary>
    public enum PlannedSessionParticipantType
    {
        /// <summary>
        /// Regular participant
        /// </summary>
        Regular = 0,
        /// <summary>
        /// Instructor
        /// </summary>
        Instructor = 1
    }

    /// <summary>
    /// This interface represents session participant
    /// </summary>
    public interface ISessionParticipant : IStoredEntity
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
        /// Gets or sets the type of the participant.
        /// </summary>
        /// <value>The type of the participant.</value>
        PlannedSessionParticipantType ParticipantType { get; set; }

        /// <summary>
        /// Gets or sets the transmitter number.
        /// </summary>
        /// <value>The transmitter number.</value>
        int TransmitterNumber { get; set; }
    }
}
