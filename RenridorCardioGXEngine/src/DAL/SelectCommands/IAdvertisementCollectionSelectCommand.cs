namespace Renridor.CardioGX.Engine.DAL.SelectCommands
{
    /// <summary>
    /// This interface represents advertisement select command.
    /// </summary>
    public interface IAdvertisementCollectionSelectCommand : ISelectCommand
    {
        /// <summary>
        /// Gets or sets the session type.
        /// </summary>
        /// <value>The session type.</value>
        ISessionType SessionType { get; set; }
    }
}
