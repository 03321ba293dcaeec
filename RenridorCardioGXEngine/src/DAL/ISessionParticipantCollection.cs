namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// This interface represents session participant collection
    /// </summary>
    public interface ISessionParticipantCollection: IStoredEntityCollection<ISessionParticipant>
    {
        /// <summary>
        /// Creates new session participant and adds it to the session.
        /// </summary>
        /// <param name="exerciser">Exerciser</param>
        /// <param name="participantType">Participant type</param>
        /// <param name="transmitterNumber">Transmitter number</param>
        /// <returns>ISessionParticipant</returns>
        ISessionParticipant AddPlannedSessionParticipant(IExerciser exerciser, PlannedSessionParticipantType participantType, int transmitterNumber);
    }
}
