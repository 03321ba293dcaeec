/*
 * Keeps one SportZoneTime per sport zone snap on top of EntityCollection and finds an entry by its
 * snap.
 */
using System;
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Engine
{
    [Serializable]
    public class SportZoneTimeCollection : EntityCollection<SportZoneTime>
    {
        #region Constructor and Serialization members

        public SportZoneTimeCollection() : base()
        {
        }

        protected SportZoneTimeCollection(SerializationInfo si, StreamingContext context) :
            base(si, context)
        {
        }

        /// <summary>
        /// Seeds each snap of the source with a zero TimeSpan, in the source's order; a null source
        /// throws before any entry is added.
        /// </summary>
        public SportZoneTimeCollection(SportZoneSnapCollection sportZoneSnapCollection)
        {
            if (sportZoneSnapCollection == null)
            {
                throw new ArgumentNullException("sportZoneSnapCollection");
            }

            foreach (SportZoneSnap sportZoneSnap in sportZoneSnapCollection)
            {
                _items.Add(new SportZoneTime(sportZoneSnap, new TimeSpan()));
            }
        }

        public SportZoneTime this[SportZoneSnap sportZoneSnap]
        {
            get
            {
                // Returns the first entry whose snap equals the key, or the type's default value
                // when none does.
                return _items.Find(delegate(SportZoneTime sportZoneTime)
                {
                    return sportZoneTime.SportZoneSnap.Equals(sportZoneSnap);
                });
            }
        }
        #endregion
    }
}
