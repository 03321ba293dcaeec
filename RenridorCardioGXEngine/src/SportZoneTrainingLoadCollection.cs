/*
 * Keeps one SportZoneTrainingLoad per sport zone snap on top of EntityCollection and finds an
 * entry by its snap. When built from a snap collection, each entry starts at load 0.
 */
using System;
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Engine
{
    [Serializable]
    public class SportZoneTrainingLoadCollection : EntityCollection<SportZoneTrainingLoad>
    {
        #region Constructor and Serialization members

        public SportZoneTrainingLoadCollection() : base()
        {
        }

        protected SportZoneTrainingLoadCollection(SerializationInfo si, StreamingContext context) :
            base(si, context)
        {
        }

        public SportZoneTrainingLoadCollection(SportZoneSnapCollection sportZoneSnapCollection)
        {
            if (sportZoneSnapCollection == null)
            {
                throw new ArgumentNullException("sportZoneSnapCollection");
            }

            // Entry order follows the source snaps; a null source throws before any entry is
            // added.
            foreach (SportZoneSnap sportZoneSnap in sportZoneSnapCollection)
            {
                _items.Add(new SportZoneTrainingLoad(sportZoneSnap, 0));
            }
        }

        public SportZoneTrainingLoad this[SportZoneSnap sportZoneSnap]
        {
            get
            {
                // Returns the first entry whose snap equals the key, or the type's default value
                // if none matches.
                return _items.Find(delegate(SportZoneTrainingLoad sportZoneTime)
                {
                    return sportZoneTime.SportZoneSnap.Equals(sportZoneSnap);
                });
            }
        }
        #endregion
    }
}
