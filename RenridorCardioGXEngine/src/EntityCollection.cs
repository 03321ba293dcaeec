namespace Renridor.CardioGX.Engine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// Represents an Entity Collection
    /// </summary>
    /// <typeparam name="T">The specified type</typeparam>
    public class EntityCollection<T> : IEnumerable<T>, ISerializable
    {
        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)_items.GetEnumerator();
        }

        #endregion

        #region IEnumerable<T> Members

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return (IEnumerator<T>)_items.GetEnumerator();
        }

        #endregion
        #region ISerializable Members

        /// <summary>
        /// Special constructor used for deserializing values.         
        /// </summary>
        /// <param name="si"></param>
        /// <param name="context"></param>
        public EntityCollection(SerializationInfo si, StreamingContext context)
        {
            // Items are read back by the same "_count" and "_item" plus index keys written in
            // GetObjectData, e.g. "_item0", "_item1".
            _items = new List<T>();

            // Reset the property value using the GetValue method.            
            int count = si.GetInt32("_count");
            for (int ix = 0; ix < count; ix++)
            {
                _items.Add((T)si.GetValue("_item" + ix, typeof(T)));
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo si, StreamingContext context)
        {
            // Records the runtime type so that a derived collection deserializes as its own class.
            si.SetType(this.GetType());
            si.AddValue("_count", _items.Count);

            for (int ix = 0; ix < _items.Count; ix++)
            {
                si.AddValue("_item" + ix, _items[ix], typeof(T));
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the EntityCollection class
        /// </summary>
        public EntityCollection()
        {
            _items = new List<T>();
        }

        #region Methods

        /// <summary>
        /// Adds an item to the collection
        /// </summary>
        /// <param name="item">The item</param>
        public virtual void Add(T item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// Adds a range of items to the collection
        /// </summary>
        /// <param name="range">The range of items</param>
        public virtual void AddRange(IEnumerable<T> range)
        {
            _items.AddRange(range);
        }

        /// <summary>
        /// Gets the number of items
        /// </summary>
        public virtual int Count
        {
            get
            {
                return _items.Count;
            }
        }

        /// <summary>
        /// Removes the first occurrence of the item in the collection
        /// </summary>
        /// <param name="item">The item to be removed</param>
        /// <returns>True if the item is removed</returns>
        public virtual bool Remove(T item)
        {
            return _items.Remove(item);
        }

        /// <summary>
        /// Removes the item at the index position
        /// </summary>
        /// <param name="position">The index position</param>
        /// <returns>True if the item is removed</returns>
        public virtual bool RemoveAt(int position)
        {
            // List.RemoveAt throws on an out-of-range position, so this method never returns
            // false; it either returns true or throws.
            int itemCount = _items.Count;
            _items.RemoveAt(position);
            return itemCount - _items.Count == 1;
        }

        /// <summary>
        /// Removes all items from the collection
        /// </summary>
        public virtual void Clear()
        {
            _items.Clear();
        }

        /// <summary>
        /// Gets or sets the item at the index position
        /// </summary>
        public virtual T this[int index]
        {
            get
            {
                // Checked explicitly so that an invalid index reports the name "index" instead of
                // the list's own message.
                if (index >= _items.Count || index < 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                return _items[index];
            }

            set
            {
                if (index >= _items.Count || index < 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                _items[index] = value;
            }
        }

        /// <summary>
        /// Determines whether this collection contains the specific element
        /// </summary>
        /// <param name="item">The item to verify</param>
        /// <returns>True if the item is in the collection</returns>
        public virtual bool Contains(T item)
        {
            // Uses the item type's Equals, so for advertisements an unsaved item matches only the
            // same instance.
            return _items.Contains(item);
        }

        #endregion

        #region Vars

        /// <summary>
        /// Collection of items
        /// </summary>
        protected List<T> _items;

        #endregion
    }
}
