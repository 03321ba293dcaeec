namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Inernal datastore session interface
    /// </summary>
    internal interface IInternalDatastoreSession: IInternalReadOnlyDatastoreSession, IDatastoreSession
    {
        /// <summary>
        /// Commits transaction
        /// </summary>
        void Commit();

        /// <summary>
        /// Rollbacks transaction
        /// </summary>
        void Rollback(); 
    }
}
