namespace Renridor.CardioGX.Engine.DAL
{
    using System;
    using System.Data;
    using Renridor.CardioGX.Engine.Database;
    using Renridor.CardioGX.Engine.Diagnostics;
    using Renridor.CardioGX.Engine.DAL.SelectCommands;

    /// <summary>
    /// Represents a stored entity
    /// </summary>
    internal abstract class StoredEntity : IStoredEntity, IDatastorable
    {
        #region abstract methods

        /// <summary>
        /// FOR INTERNAL USE ONLY
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="modification"></param>
        protected abstract void OnClassInstanceChanged(object sender, StoredEntityState modification);

        /// <summary>
        /// Loads the stored entity from the DataRow
        /// </summary>
        /// <param name="loadedData">The Data to load</param>
        /// <param name="properties"></param>
        protected abstract void DbLoad(DataRow loadedData, SelectPropertiesEnum properties);

        #endregion

        /// <summary>
        /// Gets the name of the primary key. Assumes the primary key doesn't have a Null value
        /// </summary>
        protected abstract string PrimaryKeyName { get; }

        /// <summary>
        /// Gets the select statement that only returns one row
        /// </summary>
        protected abstract string SelectSql { get; }

        /// <summary>
        /// Gets a select statement that doesn't return rows but does INSERT
        /// </summary>
        protected abstract string InsertSql { get; }

        /// <summary>
        /// Gets a select statement that doesn't return rows but does UPDATE
        /// </summary>
        protected abstract string UpdateSql { get; }

        /// <summary>
        /// Gets a delete SQL string
        /// </summary>
        protected abstract string DeleteSql { get; }

        /// <summary>
        /// Gets the select command type
        /// </summary>
        protected abstract CommandType SelectCommandType { get; }

        /// <summary>
        /// Gets the insert command type
        /// </summary>
        protected abstract CommandType InsertCommandType { get; }

        /// <summary>
        /// Gets the update command type
        /// </summary>
        protected abstract CommandType UpdateCommandType { get; }

        /// <summary>
        /// Gets the delete command type
        /// </summary>
        protected abstract CommandType DeleteCommandType { get; }

        /// <summary>
        /// Gets the SQL parameters corresponding to the SelectSql
        /// </summary>
        protected abstract IDataParameter[] SelectSqlParameters { get; }

        /// <summary>
        /// Gets the SQL parameters corresponding to the InsertSql
        /// </summary>
        protected abstract IDataParameter[] InsertSqlParameters { get; }

        /// <summary>
        /// Gets the SQL parameters corresponding to the UpdateSql
        /// </summary>
        protected abstract IDataParameter[] UpdateSqlParameters { get; }

        /// <summary>
        /// Gets the SQL parameters corresponding to the DeleteSql
        /// </summary>
        protected abstract IDataParameter[] DeleteSqlParameters { get; }

        /// <summary>
        /// Gets list of components (i.e. this object's parts).
        /// </summary>
        protected abstract IDatastorable[] Components{get;}

        #region vars

        /// <summary>
        /// Specifies the current stored entity state
        /// </summary>
        private StoredEntityState _state;

        /// <summary>
        /// Specifies if we are in the middle of changing of the instance's properties
        /// </summary>
        private bool _modifying;

        /// <summary>
        /// Specifies if we are in the middle of loading a item
        /// </summary>
        private bool _loading;

        /// <summary>
        /// Specifies the transaction of the class instance's modification
        /// </summary>
        private Transaction _transaction;

        /// <summary>
        /// Specifies the last modification
        /// </summary>
        private StoredEntityState _lastModification;

        /// <summary>
        /// Specifies the state reached while modifying
        /// </summary>
        private StoredEntityState _modifyingState;

        #endregion

        
        #region events

        /// <summary>
        /// Defines an event that fires when the class instance is changed
        /// </summary>
        public event EventHandler<EntityEventArgs> Changed;

        #endregion

        /// <summary>
        /// Relays a change in any component as a change of this entity, except while Load is
        /// running, so that loading components does not mark the parent Modified.
        /// </summary>
        internal virtual void ComponentsChangedEventHandler(object sender, EntityEventArgs e)
        {
            if (_loading == false)
            {
                Modified();
            }
        }

        #region Private methods

        /// <summary>
        /// Checks if the stored entity is in the correct state
        /// </summary>
        /// <param name="state">When the remote state is in a NotLoaded</param>
        private void CheckStoredEntityState(StoredEntityState state)
        {
            // Only Deleted and NotLoaded restrict transitions; every other current state accepts
            // any requested state.
            switch (_state)
            {
                case StoredEntityState.Deleted:
                    throw new Team2EngineDALException("Couldn't change state of deleted entity");

                // A NotLoaded entity may only be loaded or saved (both request Normal) or deleted;
                // property changes throw until it has been loaded.
                case StoredEntityState.NotLoaded:
                    switch (state)
                    {
                        case StoredEntityState.Normal:
                        case StoredEntityState.Deleted:
                            return;
                        default:
                            throw new Team2EngineDALException("Couldn't change state of not loaded entity");
                    }

                default:
                    return;
            }
        }

        #endregion

        /// <summary>
        /// Starts a batch of property changes: Modified still updates the state but the Changed
        /// event is held back until EndModifying.
        /// </summary>
        public void BeginModifying()
        {
            _modifying = true;
            _modifyingState = StoredEntityState.Normal;
        }

        /// <summary>
        /// Raises one Changed event for the whole batch, and only if at least one Modified call
        /// happened since BeginModifying.
        /// </summary>
        public void EndModifying()
        {
            _modifying = false;
            if (_modifyingState != StoredEntityState.Normal)
            {
                if (_state == StoredEntityState.Modified
                    || _state == StoredEntityState.Added)
                {
                    Modified();
                }
            }
        }

        #region StoredEntity members

        /// <summary>
        /// Called by setters before they assign, so a deleted or not yet loaded entity throws
        /// before any field changes.
        /// </summary>
        protected void Modifying()
        {
            CheckStoredEntityState(StoredEntityState.Modified);
        }

        /// <summary>
        /// An Added entity stays Added so that Save still performs an INSERT rather than an UPDATE.
        /// </summary>
        protected void Modified()
        {
            Modifying();
            if (_state != StoredEntityState.Added)
                this._state = StoredEntityState.Modified;

            // Records for EndModifying that a change happened during the batch, since any state
            // reached here is Added or Modified, never Normal.
            _modifyingState = _state;

            if (Changed != null && _modifying == false)
            {
                Changed(this, new EntityEventArgs(this));
            }
        }

        /// <summary>
        /// Initializes a new empty instance of the StoredEntity class
        /// </summary>
        protected StoredEntity()
        {
            // A new entity has no row yet; Save inserts it and assigns the rowid as its
            // identifier.
            _id = null;
            _state = StoredEntityState.Added;
        }

        /// <summary>
        /// Initialize a new instance of the StoredEntity class
        /// </summary>
        /// <param name="id"></param>
        protected StoredEntity(long id)
        {
            // The identifier is known but the fields are empty until Load runs, so setters throw
            // in this state.
            this._id = id;
            this._state = StoredEntityState.NotLoaded;
        }

        /// <summary>
        /// Gets the item identifier in the database
        /// </summary>
        public int? Id
        {
            // The cast narrows the 64-bit identifier, so values above int.MaxValue do not
            // round-trip through Id.
            get { return ((int?)_id); }
        }

        /// <summary>
        /// Gets the current state of the instance's data loaded from the database
        /// </summary>
        public StoredEntityState State
        {
            get { return this._state; }
        }

        /// <summary>
        /// FOR INTERNAL USE ONLY. Resets the class caching
        /// </summary>
        internal virtual void Reset()
        {
            this._id = null;
        }

        /// <summary>
        /// FOR INTERNAL USE ONLY. Sets default properties
        /// </summary>
        protected virtual void SetDefaults()
        {
        }

        /// <summary>
        /// Loads the current instance with the caching data related to its identifier
        /// </summary>
        /// <param name="transaction">The process transaction</param>
        /// <returns>The number of caching lines loaded. If zero, no items found</returns>
        public int Load(Transaction transaction)
        {
            return Load(transaction, null);
        }

        /// <summary>
        /// Loads the current instance with the caching data related to its identifier
        /// </summary>
        /// <param name="selectCommand"></param>
        /// <param name="transaction">The process transaction</param>
        /// <returns>The number of caching lines loaded. If zero, no items found</returns>
        public int Load(Transaction transaction, ISelectCommand selectCommand)
        {
            // Returns 1 on success; a missing row does not return zero but throws, because
            // anything other than exactly one row is treated as a failure.
            try
            {
                // Suppresses component change relays while components are loaded; the finally
                // block always clears it.
                _loading = true;
                CheckStoredEntityState(StoredEntityState.Normal);

                // An empty SelectSql skips the row load, letting a type consist only of
                // components.
                if (!string.IsNullOrEmpty(SelectSql))
                {
                    var result = DatabaseManager.Instance.ExecuteDataReaderCommand(transaction, SelectSql, SelectCommandType, SelectSqlParameters);
                    if (result == null
                        || result.Tables == null
                        || result.Tables.Count != 1
                        || result.Tables[0].Rows == null
                        || result.Tables[0].Rows.Count != 1)
                    {
                        throw new Team2EngineDatabaseException("Couldn't get Data from DataSet");
                    }

                    // Without a select command no property flags are passed, so DbLoad receives
                    // None.
                    DbLoad(result.Tables[0].Rows[0], selectCommand != null ? selectCommand.Properties : SelectPropertiesEnum.None);
                }

                // Handle subcomponents
                if (Components != null)
                {
                    // check for whether properties were skipped.
                    if ( selectCommand == null || 
                        (selectCommand != null && (int)SelectPropertiesEnum.SkipSubcomponents != ((int)selectCommand.Properties & (int) SelectPropertiesEnum.SkipSubcomponents)))
                    {
                        foreach (var component in Components)
                        {
                            if (component != null)
                            {
                                component.Load(transaction);
                            }
                        }
                    }
                }

                // Reached only after the row and components loaded without an exception; any
                // failure leaves the previous state.
                _state = StoredEntityState.Normal;
                
                return 1;
            }
            catch (Team2EngineDatabaseException ex1)
            {
                Team2EngineDALException ex2 = new Team2EngineDALException("Couldn't Load StoredEntity", ex1);
                Logger.HandleException(ex1);
                throw ex2;
            }
            catch (Team2EngineDALException ex1)
            {
                Team2EngineDALException ex2 = new Team2EngineDALException("Couldn't Load StoredEntity", ex1);
                Logger.HandleException(ex1);
                throw ex2;
            }
            finally
            {
                _loading = false;
            }
        }

        /// <summary>
        /// Saves the current instance on the database
        /// </summary>
        /// <param name="transaction">The process transaction</param>
        /// <param name="forceUpdate">Forces the update</param>
        /// <returns>1 if succeeded, 0 otherwise</returns>
        public int Save(Transaction transaction, bool forceUpdate)
        {
            // Every save must run inside a transaction, because completion of that transaction is
            // what raises the class-level change notification.
            if (transaction == null)
            {
                throw new ArgumentNullException("transaction");
            }
            // The entity may join only one open transaction at a time; the same transaction may be
            // reused for further saves.
            if (_transaction != null && !_transaction.Equals(transaction))
            {
                throw new InvalidOperationException("Previous transaction hasn't been closed");
            }

            try
            {
                // A Normal entity skips its own row unless forceUpdate is set, but components are
                // still saved below.
                if (forceUpdate || _state != StoredEntityState.Normal)
                {
                    CheckStoredEntityState(StoredEntityState.Normal);

                    if (_state == StoredEntityState.Added)
                    {
                        IDataParameter[] insertSqlParams = this.InsertSqlParameters;
                        if (insertSqlParams == null || insertSqlParams.Length == 0)
                        {
                            throw new Team2EngineDALException("InsertSqlParamenter is null or empty");
                        }

                        // The insert and the rowid query run as one scalar command, so the new
                        // Advertisement_ID, e.g. 42, comes back as a long and is narrowed to int.
                        string sqlQuery = InsertSql + ";SELECT last_insert_rowid() AS RecordID;";
                        _id = (int)(long)DatabaseManager.Instance.ExecuteScalarQueryCommand(transaction, sqlQuery, InsertCommandType, insertSqlParams);
                        _lastModification = StoredEntityState.Added;
                    }
                    else if (_state == StoredEntityState.Modified || forceUpdate)
                    {
                        if (UpdateSqlParameters == null || UpdateSqlParameters.Length == 0)
                        {
                            throw new Team2EngineDALException("UpdateSqlParameters is null or empty");
                        }

                        DatabaseManager.Instance.ExecuteNonQueryCommand(transaction, UpdateSql, UpdateCommandType, UpdateSqlParameters);
                        // A row inserted and then updated in the same transaction is still
                        // reported as Added when it commits.
                        if (_lastModification != StoredEntityState.Added)
                        {
                            _lastModification = StoredEntityState.Modified;
                        }
                    }

                    _transaction = transaction;
                    // Subscribes on every save, including repeated saves in the same transaction;
                    // the handler unsubscribes itself only once.
                    _transaction.TransactionCompleted += new EventHandler<EventArgs<TransactionEventArgs>>(TransactionCompletedEventHandler);
                    _state = StoredEntityState.Normal;
                }

                // Components are saved whether or not this entity's own row was written.
                if (Components != null)
                {
                    foreach (var component in Components)
                    {
                        if (component != null)
                            component.Save(transaction, forceUpdate);
                    }
                }

                return 1;
            }
            catch (Team2EngineDatabaseException ex1)
            {
                Team2EngineDALException ex2 = new Team2EngineDALException("Couldn't Save StoredEntity", ex1);
                Logger.HandleException(ex1);
                throw ex2;
            }
            catch (Team2EngineDALException ex1)
            {
                Team2EngineDALException ex2 = new Team2EngineDALException("Couldn't Save StoredEntity", ex1);
                Logger.HandleException(ex1);
                throw ex2;
            }
        }

        /// <summary>
        /// Fires when the transaction is completed
        /// </summary>
        /// <param name="sender">The process transaction</param>
        /// <param name="args">The transaction event args</param>
        private void TransactionCompletedEventHandler(object sender, EventArgs<TransactionEventArgs> args)
        {
            Transaction transaction = sender as Transaction;
            // Ignores completion of any transaction other than the one this entity last joined.
            if (transaction != null && transaction.Equals(_transaction))
            {
                _transaction.TransactionCompleted -= new EventHandler<EventArgs<TransactionEventArgs>>(TransactionCompletedEventHandler);
                _transaction = null;

                // Listeners hear about the change only after a commit; on rollback the pending
                // modification is discarded without notification.
                if (args.Value == TransactionEventArgs.Commited)
                {
                    if (_lastModification == StoredEntityState.Added
                        || _lastModification == StoredEntityState.Modified
                        || _lastModification == StoredEntityState.Deleted)
                    {
                        OnClassInstanceChanged(this, _lastModification);
                    }
                }
                else if (_lastModification == StoredEntityState.Added)
                {
                    _id = null;
                    _state = StoredEntityState.Added;
                }
                _lastModification = StoredEntityState.Normal;
            }
        }

        /// <summary>
        /// Deletes the object from the database
        /// </summary>
        /// <param name="transaction">The process transaction</param>
        /// <returns>1 if succeeded, 0 otherwise</returns>
        public int Delete(Transaction transaction)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException("transaction");
            }
            if (_transaction != null && !_transaction.Equals(transaction))
            {
                throw new InvalidOperationException("Previous transaction hasn't been closed");
            }

            // The parameters are read before the try block, so for an entity without an identifier
            // the exception from the getter is not wrapped or logged here.
            IDataParameter[] deleteSqlParams = this.DeleteSqlParameters;
            if (deleteSqlParams == null || deleteSqlParams.Length == 0)
            {
                throw new Team2EngineDALException("DeleteSqlParameters is null or empty");
            }
            
            try
            {
                CheckStoredEntityState(StoredEntityState.Deleted);
                // An unsaved entity has no row, so it is only marked Deleted and no notification
                // follows.
                if (_id != null)
                {
                    // Components are deleted first, inside the same transaction, before the owning
                    // row.
                    if (Components != null)
                    {
                        foreach(var component in Components)
                        {
                            if (component != null)
                                component.Delete(transaction);
                        }
                    }

                    DatabaseManager.Instance.ExecuteNonQueryCommand(transaction, DeleteSql, DeleteCommandType, deleteSqlParams);
                    _lastModification = StoredEntityState.Deleted;
                    _transaction = transaction;
                    _transaction.TransactionCompleted += new EventHandler<EventArgs<TransactionEventArgs>>(TransactionCompletedEventHandler);
                }

                this._state = StoredEntityState.Deleted;
                return 1;
            }
            catch (Team2EngineDatabaseException ex1)
            {
                Team2EngineDALException ex2 = new Team2EngineDALException("Couldn't Delete StoredEntity", ex1);
                Logger.HandleException(ex1);
                throw ex2;
            }
            catch (Team2EngineDALException ex1)
            {
                Team2EngineDALException ex2 = new Team2EngineDALException("Couldn't Delete StoredEntity", ex1);
                Logger.HandleException(ex1);
                throw ex2;
            }
        }
        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            var storedEntity = obj as StoredEntity;
            if (storedEntity == null || storedEntity.GetType() != this.GetType())
            {
                return false;
            }

            // An entity that was never saved equals only itself; saved entities of the same type
            // compare by identifier and _removed flag.
            if (this._id == null)
            {
                return ReferenceEquals(this, storedEntity);
            }
            return Equals(this._id, storedEntity._id)
                && this._removed == storedEntity._removed;
        }

        public override string ToString()
        {
            return string.Format("StoredEntity: Id: {0} State: {1} Removed: {2}", this._id, this._state, this._removed);
        }

        /// <summary>
        /// The hash changes once Save assigns an identifier, so an unsaved entity placed in a hash
        /// set or dictionary is not found after saving.
        /// </summary>
        public override int GetHashCode()
        {
            if (_id != null)
            {
                return Id.Value;
            }
            return base.GetHashCode();
        }

        #endregion

        #region vars

        /// <summary>
        /// FOR INTERNAL USE ONLY: Specifies the entity's identifier in the database
        /// </summary>
        protected long? _id;

        /// <summary>
        /// Specifies if the item is removed
        /// </summary>
        protected bool _removed = false;

        #endregion
    }
}
