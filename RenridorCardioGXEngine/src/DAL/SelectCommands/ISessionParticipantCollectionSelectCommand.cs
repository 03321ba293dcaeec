namespace Renridor.CardioGX.Engine.DAL.SelectCommands
{
    /// <summary>
    /// This interface represents session participants select command.
    /// </summary>
    public interface ISessionParticipantCollectionSelectCommand : ISelectCommand
    {
        /// <summary>
        /// Gets or sets the planned session.
        /// </summary>
        /// <value>The planned session.</value>
        ISession PlannedSession { get; set; }
    }
}
