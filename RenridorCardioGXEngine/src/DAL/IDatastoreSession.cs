using System;
using Renridor.CardioGX.Engine.DAL.SelectCommands;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// This interface represents datastore session. Datastore session must
    /// comply with ACID rules for ACiD tables. Model entities are not
    /// datastorable and cannot be loaded separatelly.
    /// </summary>
    public interface IDatastoreSession : IDisposable
    {
        /// <summary>
        /// Loads entity related data from database
        /// </summary>
        /// <param name="entity">Entity to load</param>
        /// <returns>Number of rows</returns>
        /// <exception cref="CardioGxException">Thrown if invalid object or integrity error</exception>
        int Load(IEntity entity);

        /// <summary>
        /// Loads entity related data from database by using specified select command
        /// </summary>
        /// <param name="entity">Entity to load</param>
        /// <param name="selectCommand">Select command</param>
        /// <returns>Number of rows</returns>
        /// <exception cref="CardioGxException">Thrown if invalid object or integrity error</exception>
        int Load(IEntity entity, ISelectCommand selectCommand);

        /// <summary>
        /// Saves entity related data to datastore
        /// </summary>
        /// <param name="entity">Entity to save</param>
        /// <returns>Number of rows</returns>
        /// <exception cref="CardioGxException">Thrown if invalid object or integrity error</exception>
        int Save(IEntity entity);

        /// <summary>
        /// Saves entity related data to datastore and
        /// can update data base even if not modified
        /// </summary>
        /// <param name="entity">Entity to save</param>
        /// <param name="forceUpdate">Update even if not modified</param>
        /// <returns>Number of rows</returns>
        /// <exception cref="CardioGxException">Thrown if invalid object or integrity error</exception>
        int Save(IEntity entity, bool forceUpdate);

        /// <summary>
        /// Deletes entity from datastore
        /// </summary>
        /// <param name="entity">Entity to delete</param>
        /// <returns>Number of rows</returns>
        /// <exception cref="CardioGxException">Thrown if invalid object or integrity error</exception>
        int Delete(IEntity entity);
    }
}
