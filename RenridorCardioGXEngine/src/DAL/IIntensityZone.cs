using System;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Sport zone entity state enumaration
    /// </summary>
    public enum StoredEntityState
    {   
        /// <summary>
        /// Normal state. This state applies to already loaded or saved to database objects
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Added state. This state applies to objects that were added to 
        /// a storable list that itself belongs to a stored object. This state
        /// is applicable only when at least one of its parents is loaded.
        /// </summary>
        Added = 1,

        /// <summary>
        /// Modified state. This state applies to object which were loaded
        /// but were modified in the application
        /// </summary>
        Modified = 2,

        /// <summary>
        /// Not loaded state. This state applies to object which were not loaded
        /// and were not added to a storable list of a stored object. This
        /// is also default state. Most common case is when reference objects are
        /// not immediatelly loaded
        /// </summary>
        NotLoaded = 3,

        /// <summary>
        /// Deleted state. This state applies to an objects which were deleted
        /// from a database. After db entry is removed from database object adopts this state.
        /// </summary>
        Deleted = 4
    }

    /// <summary>
    /// This interface represents a storable entity which can
    /// be saved and loaded from a datastore.
    /// It represents an object with multiple properies. 
    /// Order of storable object usage:
    /// <example>
    /// <para>1. Create a new storable object</para>
    /// <para>2. ) Call BeginModifying() </para>
    /// <para>3. ) Set Property values </para>
    /// <para>3.1. ) by using methods GetValue/GetValueAsInt/GetValueAsString/... or directly if object is created from an implementing class </para>
    /// <para>4. ) Call EndModifying() </para>
    /// <para>5. ) Save()/Delete() </para>
    /// 
    /// NOTE! 
    /// - If BeginModifying() was not called and properties were not modified then method Save() will return zero. 
    /// - Delete() method is oficially applicable only for loaded objects
    /// 
    /// When loading from datastore order of storable object usage:
    /// <example>
    /// <para>1. ) call Load() method </para>
    /// <para>1.1. ) after calling load methood IStorabele will call BeginModyfying()</para>
    /// <para>1.2. ) For each returned column value calls method Read()</para>
    /// <para>2. ) After all values were read EndModifying() is called.</para>
    /// </example>
    /// </example>
    /// 
    /// </summary>
    public interface IStoredEntity: IEntity
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        int? Id { get;}

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        StoredEntityState State { get; }

        /// <summary>
        /// Event which is triggered when value is changed
        /// </summary>
        event EventHandler<EntityEventArgs> Changed;

        /// <summary>
        /// Begins modifying
        /// </summary>
        void BeginModifying();
		
        /// <summary>
        /// Ends modifying
        /// </summary>
        void EndModifying();
    }
}
