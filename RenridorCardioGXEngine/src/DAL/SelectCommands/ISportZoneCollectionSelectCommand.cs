namespace Renridor.CardioGX.Engine.DAL.SelectCommands
{
    /// <summary>
    /// This interface represents sport zones select command.
    /// </summary>
    public interface ISportZoneCollectionSelectCommand : ISelectCommand
    {
        /// <summary>
        /// Gets or sets the session type.
        /// </summary>
        /// <value>The session type.</value>
        ISessionType SessionType { get; set; }
    }
}
