using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Engine.DAL.SelectCommands;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// This is the base collection that is used by various other collections within this library. 
    /// Each collection contains items that are <see cref="StoredEntity"/> objects.
    /// Each collection contains common functionality.
    /// </summary>
    /// <typeparam name="T">The Entity type contained by the collection.</typeparam>
    internal abstract class StoredEntityCollection<T> : EntityCollection<StoredEntity>, IDatastorable, IEnumerable<T>
        where T : class
    {
        /// <summary>
        /// The parent entity.
        /// </summary>
        private StoredEntity _parentEntity;

        /// <summary>
        /// Indicates if the collection of children of this entity is in the process of being modified.
        /// </summary>
        protected bool _modifying = false;

        /// <summary>
        /// Indicates if the collection of children of this entity has been modified.
        /// </summary>
        protected bool _modified = false;

        /// <summary>
        /// Collections are attached unless the constructor says otherwise. Only attached ones
        /// forward changes to the parent.
        /// </summary>
        private bool _isAttached = true;

        public event EventHandler<EntityEventArgs> Changed;

        /// <summary>
        /// Indicates if the collection has been modified during an update change.
        /// This is used to know if an event should be raised at the end of the modification.
        /// </summary>
        private bool _modifiedDuringUpdate = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentEntity">The parent entity that owns this collection.</param>
        protected StoredEntityCollection(StoredEntity parentEntity)
            : base()
        {
            _parentEntity = parentEntity;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentEntity">The parent entity that owns this collection.</param>
        protected StoredEntityCollection(StoredEntity parentEntity, bool isAttached)
            : base()
        {
            _parentEntity = parentEntity;
            _isAttached = isAttached;
        }

        internal virtual void CollectionItemsChangedEventHandler(object sender, EntityEventArgs args)
        {
            // These flags are set even while modifying, so an item change made during a bulk edit
            // is still reported once by EndModifying.
            _modified = true;
            _modifiedDuringUpdate = true;


            //First check to see if we should notify the parent that we have changed.
            if ((_isAttached == true) && (_modifying == false) && (_parentEntity != null))
            {
                _parentEntity.ComponentsChangedEventHandler(sender, args);
            }

            if ((_modifying == false) && (null != Changed))
            {
                Changed(this, new EntityEventArgs(this));
            }
        }

        /// <summary>
        /// Gets the current state of this collection.
        /// </summary>
        public StoredEntityState State
        {
            get
            {
                // Modified lasts from any change until a Load, Save or Delete resets it.
                if (_modified == false)
                {
                    return StoredEntityState.Normal;
                }
                else
                {
                    return StoredEntityState.Modified;
                }
            }
        }

        /// <summary>
        /// Uses the default select command to call DbLoad and load the collection items.
        /// </summary>
        /// <param name="transaction">The active Transaction object.</param>
        /// <returns>The number of items loaded or 0 if none were loaded.</returns>
        public virtual int Load(Transaction transaction)
        {
            return Load(transaction, DefaultSelectCommand);
        }

        /// <summary>
        /// Loads the collection items.
        /// </summary>
        /// <param name="transaction">The active Transaction object.</param>
        /// <param name="selectCommand">A valid ISelectCommand to use for selecting the items into the collection.</param>
        /// <returns>The number of items loaded or 0 if none were loaded.</returns>
        public virtual int Load(Transaction transaction, ISelectCommand selectCommand)
        {
            try
            {
                List<StoredEntity> loadedEntities = null;

                //If we have a select command then let's create the datatable 
                //that will contain only the requires keys.
                if (selectCommand != null)
                {
                    //Ensure that all query parameters are set correctly.
                    FillSelectCommandParameters(selectCommand);

                    DataSet dataSet = DatabaseManager.Instance.ExecuteDataReaderCommand(transaction, selectCommand.SqlCommand, selectCommand.SqlCommandType, selectCommand.SqlParameters);

                    // The first result table is passed to DbLoad as the loaded keys.
                    loadedEntities = DbLoad(transaction, dataSet.Tables[0], selectCommand);
                }
                else
                {
                    // With no select command, DbLoad gets neither keys nor command and decides the
                    // items itself.
                    loadedEntities = DbLoad(transaction, null, null);
                }

                try
                {
                    BeginModifying();

                    Clear();

                    if (loadedEntities == null)
                    {
                        loadedEntities = new List<StoredEntity>();
                    }

                    foreach (StoredEntity storedEntity in loadedEntities)
                    {
                        // Items are subscribed before they are added, so every stored item reports
                        // its changes to this collection.
                        storedEntity.Changed += new EventHandler<EntityEventArgs>(CollectionItemsChangedEventHandler);
                    }

                    AddRange(loadedEntities);

                    return loadedEntities.Count;
                }
                catch (Exception e)
                {
                    //An exception has occurred so let's make sure that no load
                    //was completed on the collection.  We'll clear it out and rethrow
                    //the exception so it can be logged.
                    this.Clear();
                    // The finally block still ends the modifying span and resets _modified.
                    throw;
                }
                finally
                {
                    EndModifying();

                    // This must follow EndModifying, because that notice sets _modified. A freshly
                    // loaded collection then reports Normal, even after a failed load.
                    _modified = false;
                }
            }
            catch (Team2EngineDatabaseException e)
            {
                Team2EngineDALException exception = new Team2EngineDALException("Couldn't Load StoredEntity", e);
                Logger.HandleException(e);
                throw exception;
            }
            catch (Team2EngineDALException e)
            {
                Team2EngineDALException exception = new Team2EngineDALException("Couldn't Load StoredEntity", e);
                Logger.HandleException(e);
                throw exception;
            }
        }

        /// <summary>
        /// Saves the entire collection of items to the database.
        /// </summary>
        /// <param name="transaction">The active Transaction object</param>
        /// <param name="forceUpdate">Indicates whether or not a forced update is occurring.</param>
        /// <returns>The number of items saved.</returns>
        public int Save(Transaction transaction, bool forceUpdate)
        {
            try
            {
                int saveCount = 0;

                //  Save all of the attached collection objects
                foreach (StoredEntity entity in _items)
                {
                    saveCount += entity.Save(transaction, forceUpdate);
                }

                //Since we are saving all the components in the collection
                //we can set the collection modification to false.
                _modified = false;
                return saveCount;
            }
            catch (Team2EngineDALException e)
            {
                Team2EngineDALException exception = new Team2EngineDALException("Couldn't Save StoredEntityCollection", e);
                Logger.HandleException(e);
                throw exception;
            }
        }

        /// <summary>
        /// Deletes the entire collection of Entities from the database.
        /// </summary>
        /// <param name="transaction">The active Transaction object.</param>
        /// <returns>The number of items deleted..</returns>
        public int Delete(Transaction transaction)
        {
            try
            {
                // The count is taken before the items are deleted and cleared. It is the number of
                // items, not a sum of what each Delete reports.
                int deleteCount = _items.Count;

                //  Delete all of the attached Entities
                foreach (StoredEntity storedEntity in _items)
                {
                    storedEntity.Delete(transaction);
                }

                // Clear raises the change notice and sets _modified, so _modified must be reset
                // after it.
                Clear();
                _modified = false;
                return deleteCount;
            }
            catch (Team2EngineDALException e)
            {
                Team2EngineDALException exception = new Team2EngineDALException("Couldn't Delete StoredEntityCollection", e);
                Logger.HandleException(e);
                throw exception;
            }
        }

        #region IEnumerable implementation

        IEnumerator IEnumerable.GetEnumerator()
        {
            // This enumerates the live list of StoredEntity items. Changing the collection during
            // the loop makes the enumerator throw.
            return _items.GetEnumerator();
        }

        #endregion //IEnumerable implementation.

        #region Collection Management Functions

        /// <summary>
        /// Anticipates searching by id so we'll provide an generic and simplified version of such a search.
        /// </summary>
        /// <param name="id">The id of the entity to find.</param>
        /// <returns>The entity found.</returns>
        public virtual T FindById(int id)
        {
            // This is a linear scan over every item, so duplicates can be detected.
            List<StoredEntity> entities = _items.FindAll(delegate(StoredEntity entity)
                {
                    return (entity.Id == id);
                });

            if (entities.Count == 0)
            {
                return null;
            }
            else if (entities.Count > 1)
            {
                // A duplicate id is treated as an error rather than returning the first match.
                throw new ArgumentException(String.Format("Multiple {0} found with the same id", typeof(T).ToString()));
            }

            // This is null when the match is not a T.
            return entities[0] as T;
        }

        #endregion //Collection Management Functions

        #region IEnumerable<T> implementation

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // ConvertAll builds a separate list, so changing the collection while enumerating does
            // not disturb the loop. Items that are not T come out as null.
            return _items.ConvertAll<T>(delegate(StoredEntity storedEntity) { return storedEntity as T; }).GetEnumerator();
        }

        #endregion //IEnumerable<T> implementation.

        #region Entity Collection Changed Event

        public virtual void Add(T storedEntity)
        {
            try
            {
                BeginModifying();

                (storedEntity as StoredEntity).Changed += new EventHandler<EntityEventArgs>(CollectionItemsChangedEventHandler);
                base.Add(storedEntity as StoredEntity);
                // Setting this makes EndModifying raise exactly one notice for the add.
                _modifiedDuringUpdate = true;
            }
            finally
            {
                EndModifying();
            }
        }

        public virtual void Clear()
        {
            // An empty collection is left alone and raises no notice.
            if (_items.Count > 0)
            {
                try
                {
                    BeginModifying();

                    foreach (StoredEntity item in _items)
                    {
                        // Unsubscribing stops cleared items from reporting into this collection.
                        item.Changed -= new EventHandler<EntityEventArgs>(CollectionItemsChangedEventHandler);
                    }

                    base.Clear();
                    _modifiedDuringUpdate = true;
                }
                finally
                {
                    EndModifying();
                }
            }
        }

        public virtual bool Remove(T storedEntity)
        {
            if (storedEntity == null)
            {
                throw new ArgumentNullException("storedEntity", String.Format("Couldn't remove {0}", typeof(T).ToString()));
            }

            try
            {
                BeginModifying();

                bool removed = base.Remove(storedEntity as StoredEntity);
                // A missing item raises no notice and keeps its handlers.
                if (removed == true)
                {
                    (storedEntity as StoredEntity).Changed -= new EventHandler<EntityEventArgs>(CollectionItemsChangedEventHandler);
                    _modifiedDuringUpdate = true;
                }
                return removed;
            }
            finally
            {
                EndModifying();
            }
        }

        public override bool RemoveAt(int position)
        {
            if (position < 0 || position >= _items.Count)
            {
                throw new ArgumentOutOfRangeException("position", String.Format("Couldn't remove {0}", typeof(T).ToString()));
            }

            try
            {
                BeginModifying();

                // The item is read before removal because the position no longer refers to it
                // afterwards.
                StoredEntity entity = _items[position];

                bool removed = base.RemoveAt(position);
                if (removed == true && entity != null)
                {
                    entity.Changed -= new EventHandler<EntityEventArgs>(CollectionItemsChangedEventHandler);
                    _modifiedDuringUpdate = true;
                }

                return removed;
            }
            finally
            {
                EndModifying();
            }
        }

        /// <summary>
        /// Sets sentinels telling the collection that we are going to modify items and we don't want events to be raised.
        /// </summary>
        public void BeginModifying()
        {
            // These flags are not counted, so calls do not nest: an inner EndModifying (for
            // example the one inside Clear during Load) clears _modifying and raises its notice
            // before the outer span ends.
            _modifying = true;
            // Resetting here means only changes made after this call decide whether EndModifying
            // raises a notice.
            _modifiedDuringUpdate = false;
        }

        /// <summary>
        /// Resets sentinels telling the collection that modification is complete and it's OK to raise events at will.
        /// </summary>
        public void EndModifying()
        {
            _modifying = false;
            if (_modifiedDuringUpdate == true)
            {
                // One notice for the whole bulk edit. It runs after _modifying is cleared, so it
                // reaches the parent and the Changed subscribers, and it sets _modified.
                CollectionItemsChangedEventHandler(this, new EntityEventArgs(this));
            }
        }

        public T this[int index]
        {
            get
            {
                if (index >= _items.Count || index < 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                // This is null when the item is not a T.
                return _items[index] as T;
            }
        }

        #endregion //Entity Collection Changed Event
        #region Reflection Methods/Properties

        /// <summary>
        /// Protected method that gets the primary key name and returns  it.
        /// </summary>
        /// <returns>A string representing the primary key name or null.</returns>
        protected abstract string PrimaryKeyName
        {
            get;
        }

        /// <summary>
        /// Loads the appropriate type of collection items from the database using the passed transaction.
        /// </summary>
        /// <param name="transaction">The active Transaction object.</param>
        /// <param name="loadedKeys">A DataTable containing the already loaded id keys.</param>
        /// <param name="selectCommand">The ISelectCommand being used to select the collection items.</param>
        /// <returns>A List of StoredEntity instances of the appropriate type or null.</returns>
        protected abstract List<StoredEntity> DbLoad(Transaction transaction, DataTable loadedKeys, ISelectCommand selectCommand);

        /// <summary>
        /// Gets the default select command pattern.
        /// </summary>
        protected abstract ISelectCommand DefaultSelectCommand
        {
            get;
        }

        /// <summary>
        /// Gets the query parameters from the Collection and sets them in the select command.
        /// </summary>
        /// <param name="selectCommand"></param>
        protected abstract void FillSelectCommandParameters(ISelectCommand selectCommand);

        #endregion //Reflection Methods/Properties
    }
}
