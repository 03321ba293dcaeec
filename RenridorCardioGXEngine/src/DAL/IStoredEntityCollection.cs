using System;
using System.Collections;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Stored entity collection interface
    /// </summary>
	public interface IStoredEntityCollection<T> : IEntity, IEnumerable<T> where T: class
	{
        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        new StoredEntityState State { get; }

        /// <summary>
		/// Adds the specified sport activity
		/// </summary>
		/// <param name="sportActivity">Sport activity</param>
        /// <returns>T</returns>
		T Add(T sportActivity);

        /// <summary>
        /// Removes the specified element
        /// </summary>
        /// <param name="sportActivity">Exerciser activity</param>
        /// <returns>True if item is contained</returns>
        bool Remove(T sportActivity);

        /// <summary>
        /// Removes an element with provided index
        /// </summary>
        /// <param name="positon">Element positions</param>
        /// <returns>True if item is contained</returns>
        bool RemoveAt(int positon);

        /// <summary>
        /// Clear all collection
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets the <see cref="T"/> at the specified index.
        /// Please note that this collection is unordered. 
        /// Do not use this method in performance critical loops.
        /// </summary>
        T this[int index]
        {
            // Items come back in no fixed order, so an index is only meaningful until the
            // collection changes; use FindById for stable lookups.
            get;
        }

        /// <summary>
        /// Gets a number of elements in the list.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Finds the by id.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <returns>T</returns>
        T FindById(int entityId);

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
