namespace Renridor.CardioGX.Engine.DAL.SelectCommands
{
    /// <summary>
    /// This interface represents participated sessions select command.
    /// </summary>
    public interface IPartipiatedSessionCollectionSelectCommand : ISelectCommand
    {
        /// <summary>
        /// Gets or sets the session exerciser.
        /// </summary>
        /// <value>The session exerciser.</value>
        IExerciser SessionExerciser { get; set; }
    }
}
