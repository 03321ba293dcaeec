namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// This interface represents session type collection
    /// </summary>
    public interface ISessionTypeCollection : IStoredEntityCollection<ISessionType>
    {
        /// <summary>
        /// Creates new session type with a provided name and adds it to the collection.
        /// </summary>
        /// <param name="sessionName">Session type name</param>
        /// <returns>ISessionType</returns>
        ISessionType AddSessionType(string sessionName);

        /// <summary>
        /// Finds the session type by name.
        /// </summary>
        /// <param name="sessionName">Session type name</param>
        /// <returns>ISessionType</returns>
        ISessionType FindByName(string sessionName);
    }
}
