using System;
using System.Collections.Generic;
using System.Data;
using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.DAL.SelectCommands;
using Renridor.CardioGX.Engine.DAL.SelectCommands.BaseStationCollection;

namespace Renridor.CardioGX.Engine.Hardware
{
    /// <summary>
    /// Collection of BaseStations
    /// </summary>
    class BaseStationCollection : StoredEntityCollection<IBaseStation>, IBaseStationCollection
    {
        /// <summary>
        /// This one lock object guards Add, Remove, RemoveAt, Clear, both indexers and the
        /// Connected setter. Callers can lock SyncRoot themselves to make several calls on the
        /// collection act as one step.
        /// </summary>
        private object _syncRoot = new object();

        /// <summary>
        /// Creates new base stations collection
        /// </summary>
        internal BaseStationCollection() : base((StoredEntity)null)
        {
        }

        /// <summary>
        /// Gets the object that keeps the synchronization (used to create lock() statements e.g.)
        /// </summary>
        public object SyncRoot { get { return _syncRoot; } }

        /// <summary>
        /// Gets the Master Base Station in the collection.
        /// If no base stations exist or if no base station is configured to be Master, returns null.
        /// </summary>
        public IBaseStation MasterBaseStation
        {
            get
            {
                foreach (IBaseStation bs in (IEnumerable<IBaseStation>)this)
                    if (bs.IsMaster)
                        return bs;

                // Having no master is a valid state, so callers must handle null rather than treat
                // it as an error.
                return null; // No base station found but it's legitimate!
            }
        }

        private IBaseStation _connected;
        /// <summary>
        /// Gets/sets the connected station
        /// </summary>
        public IBaseStation Connected
        {          
            get { return _connected; }
            set {
                lock (SyncRoot)
                    _connected = value;
            }
        }

        /// <summary>
        /// Returns true if the given <see cref="IBaseStation"/> instance is in this collection.
        /// Note that instances are compared by their internal database ids only.
        /// </summary>
        /// <param name="basestation">the base station to be checked</param>
        /// <returns>true if the given <see cref="IBaseStation"/> instance is in this collection.</returns>
        public bool Contains(IBaseStation basestation)
        {
            return base.Contains(basestation as StoredEntity);
        }

        /// <summary>
        /// Returns <see cref="IBaseStation"/> instance at the given index.
        /// </summary>
        /// <param name="index">Index of the base station object to be returned</param>
        /// <returns>the base station at the given index</returns>
        public new IBaseStation this[int index]
        {
            get
            {
                lock (SyncRoot)
                    return base[index];
            }
        }

        /// <summary>
        /// Returns <see cref="IBaseStation"/> instance with the given serial number.
        /// </summary>
        /// <param name="serialNumber">serial number of the <see cref="IBaseStation"/> to be returned</param>
        /// <returns>the base station with the given serial number</returns>
        public IBaseStation this[string serialNumber]
        {
            get {
                lock (SyncRoot)
                    return _items.Find(delegate(StoredEntity baseStation) { return (baseStation as IBaseStation).SerialNumber == serialNumber; }) as IBaseStation; }
        }

        /// <summary>
        /// Returns first base station matching the given role
        /// </summary>
        /// <param name="role">the role to search for</param>
        /// <returns>first base station matching the given role, or null if not found</returns>
        public IBaseStation FindByRole(string role)
        {
            StoredEntity result = _items.Find(delegate(StoredEntity ent) { 
                IBaseStation bs = ent as IBaseStation;
                if (bs != null && bs.Role == role)
                {
                    // Only stations that already have a database id can match. A station added in
                    // memory but not yet stored is never returned by role.
                    if (ent.Id != null)
                        return true;
                    else
                        return false;
                } else
                    return false;
            });

            if (result != null)
                return result as IBaseStation;
            else
                return null;
        }

        /// <summary>
        /// Adds new <see cref="IBaseStation"/> to the collection.
        /// </summary>
        /// <param name="basestation">the base station to be added</param>
        /// <returns>the base station that was added to the collection.
        /// If the base station was already in the collection, the base station is not added again and null is returned.</returns>
        public IBaseStation Add(IBaseStation basestation)
        {
            lock (SyncRoot)
            {
                // A null argument throws before the list is touched, so the collection is left
                // unchanged.
                if (basestation == null) throw new ArgumentNullException("basestation");
                // Duplicates are decided by the list's Contains on StoredEntity. A second instance
                // equal by that comparison is rejected, and the caller gets null instead of an
                // exception.
                if (!_items.Contains(basestation as StoredEntity))
                {
                    _items.Add(basestation as StoredEntity);
                    return basestation;
                } else
                    return null;
            }
            
        }

        /// <summary>
        /// Adds the given base station to the collection.
        /// </summary>
        /// <param name="addresses">addresses of the unit</param>
        /// <returns>the base station that was added to the collection.
        /// If the base station was already in the collection, the base station is not added again and null is returned.</returns>
        public IBaseStation AddBaseStation(ulong[] addresses)
        {
            // A duplicate gives null here too, so callers cannot count on getting the new instance
            // back.
            return Add(new BaseStation(addresses));
        }

        /// <summary>
        /// Creates an instance of base station matching the given addresses.
        /// </summary>
        /// <param name="addresses">addresses of the unit</param>
        /// <returns>the created base station instance</returns>
        public IBaseStation MakeBaseStation(ulong[] addresses)
        {
            // The station is only built, not added, so the caller decides whether and when it
            // joins the collection.
            return new BaseStation(addresses);
        }

        /// <summary>
        /// Removes the given <see cref="IBaseStation"/> from the collection.
        /// </summary>
        public override bool Remove(IBaseStation basestation)
        {
            lock (SyncRoot)
                return base.Remove(basestation);
        }

        /// <summary>
        /// Removes the <see cref="IBaseStation"/> instance from the collection at the given index
        /// </summary>
        /// <param name="index">index of the base station to be removed</param>
        /// <returns>true if base station was Removed from the collection</returns>
        public override bool RemoveAt(int index)
        {
            lock (SyncRoot)
                return base.RemoveAt(index);
        }

        /// <summary>
        /// Clears the collection of base stations.
        /// </summary>
        public override void Clear()
        {
            lock (SyncRoot)
                base.Clear();
        }

        /// <summary>
        /// DbLoad reads each key row by this name, so it must match the column the select command
        /// returns.
        /// </summary>
        protected override string PrimaryKeyName { get { return "Basestation_ID"; } }

        protected override ISelectCommand DefaultSelectCommand
        {
            get
            {
                ISelectCommand command = new DefaultBaseStationCollectionSelectCommand();
                // Parameters are filled on every get, so each caller receives a fresh, prepared
                // command.
                FillSelectCommandParameters(command);
                return command;
            }
        }

        protected override List<StoredEntity> DbLoad(Transaction transaction, DataTable loadedKeys, ISelectCommand selectCommand)
        {
            if (loadedKeys == null) throw new ArgumentNullException("loadedKeyes");

            List<StoredEntity> result = new List<StoredEntity>();

            // One BaseStation is built and loaded per key row, in row order. An empty key table
            // gives an empty list.
            foreach (DataRow row in loadedKeys.Rows)
            {
                // Database integer keys come back boxed as long, so the value is unboxed to long
                // first and then narrowed to int. Casting the boxed object straight to int would
                // throw InvalidCastException.
                BaseStation bs = new BaseStation((int)(long)row[PrimaryKeyName]);
                // Each station loads inside the caller's transaction, with the same select
                // command.
                bs.Load(transaction, selectCommand);

                result.Add(bs);
            }

            return result;
        }

        protected override void FillSelectCommandParameters(ISelectCommand command)
        {
            // Nothing to do
        }
    }
}
