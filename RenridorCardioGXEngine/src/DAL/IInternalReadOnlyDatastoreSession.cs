using Renridor.CardioGX.Engine.Database;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Inernal datastore session interface
    /// </summary>
    internal interface IInternalReadOnlyDatastoreSession: IDatastoreSession
    {
        /// <summary>
        /// Gets transaction
        /// </summary>
        /// <value>The transaction.</value>
        Transaction Transaction { get; }
    }
}
