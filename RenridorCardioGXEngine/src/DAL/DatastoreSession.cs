using System;

using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.DAL.SelectCommands;
using Renridor.CardioGX.Engine.Diagnostics;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Represents a common session with db. DatastoreSession knows nothing concretely about storing
    /// logic of objects.
    /// </summary>
    internal class DatastoreSession: IInternalDatastoreSession
    {
        private bool _disposed;

        private DatabaseManager _databaseManager;
        private Transaction _transaction;

        /// <summary>
        /// Initializes a new instance of the <see cref="CardioGX.Engine.DAL.DatastoreSession"/> class.
        /// </summary>
        /// <param name="databaseManager">The manager of database.</param>
        /// <exception cref="Team2EngineDatabaseException">If database error happened.</exception>
        internal DatastoreSession(DatabaseManager databaseManager)
        {
            if (databaseManager == null) throw new ArgumentNullException("databaseManager");

            _databaseManager = DatabaseManager.Instance;
            _transaction = _databaseManager.BeginTransaction();

            // This check means every method that is called before Commit or Rollback can rely on
            // an open transaction.
            if (_transaction == null) throw new Team2EngineDatabaseException("Couldn't create DatastoreSession. Transaction is null");
        }

        public Transaction Transaction => _transaction;

        /// <summary>
        /// Loads <see cref="Entity"/>.
        /// </summary>
        /// <param name="entity">The <see cref="Entity"/> to load.</param>
        /// <returns>Loaded record ID.</returns>
        /// <exception cref="Team2EngineDALException"/>
        public Int32 Load(IEntity entity)
        {
            if (entity == null) throw new ArgumentNullException("entity");

            IDatastorable datastorable = entity as IDatastorable;
            if (datastorable == null) throw new Team2EngineDALException("Argument 'entity' has non-capable type.");

            // The transaction is null after Commit or Rollback, so the session cannot be reused.
            if (_transaction == null) throw new Team2EngineDALException("Couldn't Load entity. Transaction is closed.");

            // Only failures from the entity's own logic are wrapped. The argument and
            // closed-session checks above throw their own exceptions unwrapped.
            try
            {
                return datastorable.Load(_transaction);
            }
            catch (Exception e)
            {
                // The original exception becomes the inner exception, and the original, not the
                // wrapper, is logged.
                var exception = new Team2EngineDALException("Couldn't Load StoredEntityCollection", e);
                Logger.HandleException(e);

                throw exception;
            }
        }

        /// <summary>
        /// Loads <see cref="Entity"/> using Select command.
        /// </summary>
        /// <param name="entity">Stored entity to load.</param>
        /// <param name="selectCommand">Select command to use for loading entity.</param>
        /// <returns>Loaded record ID.</returns>
        /// <exception cref="Team2EngineDALException"/>
        public Int32 Load(IEntity entity, ISelectCommand selectCommand)
        {
            if (entity == null) throw new ArgumentNullException("entity");

            IDatastorable datastorable = entity as IDatastorable;
            if (datastorable == null) throw new Team2EngineDALException("Argument 'entity' has non-capable type.");

            if (_transaction == null) throw new Team2EngineDALException("Couldn't Load entity. Transaction is closed.");

            try
            {
                return datastorable.Load(_transaction, selectCommand);
            }
            catch (Exception e)
            {
                var exception = new Team2EngineDALException("Couldn't Load StoredEntityCollection", e);
                Logger.HandleException(e);

                throw exception;
            }
        }

        /// <summary>
        /// Saves <see cref="Entity"/>. If <paramref name="entity"/> has RecordID = NULL then inserts
        /// <paramref name="entity"/> into database, else updates it in.
        /// </summary>
        /// <param name="entity">The <see cref="Entity"/> to save.</param>
        /// <returns>Saving record ID.</returns>
        /// <exception cref="Team2EngineDALException"/>
        public Int32 Save(IEntity entity)
        {
            // Same as Save(entity, false).
            return Save(entity, false);
        }

        /// <summary>
        /// Saves <see cref="Entity"/>.
        /// </summary>
        /// <param name="entity">The <see cref="Entity"/> to save.</param>
        /// <param name="forceUpdate">Flag passed on to the entity's save logic.</param>
        /// <returns>Saving record ID.</returns>
        /// <exception cref="Team2EngineDALException"/>
        public Int32 Save(IEntity entity, bool forceUpdate)
        {
            if (entity == null) throw new ArgumentNullException("entity");

            IDatastorable datastorable = entity as IDatastorable;
            if (datastorable == null) throw new Team2EngineDALException("Argument 'entity' has non-capable type.");

            if (_transaction == null) throw new Team2EngineDALException("Couldn't Save entity. Transaction is closed.");

            try
            {
                return datastorable.Save(_transaction, forceUpdate);
            }
            catch (Exception e)
            {
                var exception = new Team2EngineDALException("Couldn't Save StoredEntity", e);
                Logger.HandleException(e);

                throw exception;
            }
        }

        /// <summary>
        /// Deletes <see cref="Entity"/> from the database.
        /// </summary>
        /// <param name="entity">The entity to delete from database.</param>
        /// <returns>Deleted record ID.</returns>
        /// <exception cref="Team2EngineDALException"/>
        public Int32 Delete(IEntity entity)
        {
            if (entity == null) throw new ArgumentNullException("entity");

            IDatastorable datastorable = entity as IDatastorable;
            if (datastorable == null) throw new Team2EngineDALException("Argument 'entity' has non-capable type.");

            if (_transaction == null) throw new Team2EngineDALException("Couldn't Delete entity. Transaction is closed.");

            try
            {
                return datastorable.Delete(_transaction);
            }
            catch (Exception e)
            {
                var exception = new Team2EngineDALException("Couldn't Delete StoredEntity", e);
                Logger.HandleException(e);

                throw exception;
            }
        }

        /// <summary>
        /// Commits the transaction to database.
        /// </summary>
        public void Commit()
        {
            if (_transaction == null) throw new Team2EngineDALException("Couldn't Commit transaction. Transaction is closed.");

            _databaseManager.CommitTransaction(_transaction);
            // Clearing the field marks the session closed, so Load, Save, Delete, Commit and
            // Rollback all throw afterwards, and Dispose does nothing.
            _transaction = null;
        }

        /// <summary>
        /// Rollbacks the transaction from database.
        /// </summary>
        public void Rollback()
        {
            if (_transaction == null) throw new Team2EngineDALException("Couldn't Rollback transaction. Transaction is closed.");

            _databaseManager.RollbackTransaction(_transaction);
            // Cleared only after RollbackTransaction returns; if it throws, the session still
            // holds the transaction and counts as open.
            _transaction = null;
        }
        #region IDisposable

        /// <summary>
        /// Releases all resource used by this <see cref="CardioGX.Engine.DAL.DatastoreSession"/> object.
        /// You must call this method when you no longer need the database session object.
        /// Rollbacks transaction if it isn't null.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Once Dispose has run, the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The finalizer passes false and leaves the transaction alone, since other managed
                // objects may already have been finalized by then.
                if (disposing)
                {
                    try
                    {
                        // A session that was already committed or rolled back has a null
                        // transaction, so disposing it never rolls anything back.
                        if (_transaction != null && _transaction.Connection != null)
                        {
                            Rollback();
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.HandleException(e);

                        throw;
                    }
                }
            }
            // Not reached when the rollback above throws and is rethrown, so a later Dispose call
            // tries the rollback again.
            _disposed = true;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="CardioGX.Engine.DAL.DatastoreSession"/> class.
        /// Allows an <see cref="CardioGX.Engine.DAL.DatastoreSession"/> to attempt freeing resources
        /// and perform other cleanup operations before the <see cref="CardioGX.Engine.DAL.DatastoreSession"/> is reclaimed by garbage collection.
        /// </summary>
        ~DatastoreSession()
        {
            Dispose(false);
        }

        #endregion
    }
}
