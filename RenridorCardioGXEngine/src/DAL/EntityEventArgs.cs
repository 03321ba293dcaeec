using System;

namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// Custom EventArgs class to keep events info about an entity
    /// </summary>
    public class EntityEventArgs : EventArgs
    {
        /// <summary>
        /// Entity instance being updated or inserted or udeleted.
        /// </summary>
        private object _entity;
        /// <summary>
        /// Receive-only entity instance.
        /// </summary>
        public object Entity
        {
            get { return _entity; }
        }

        /// <summary>
        /// C-tor requires an entity instance, can't be null.
        /// </summary>
        /// <param name="entity"></param>
        public EntityEventArgs(object entity)
        {
            // Rejecting null here lets handlers read Entity without checking it for null.
            if (entity == null)
					throw new ArgumentNullException("entity");
            _entity = entity;
        }
    }



}
