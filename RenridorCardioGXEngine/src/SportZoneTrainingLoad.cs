/*
 * Pairs a sport zone snap with an integer training load; the load can be changed later, but the
 * snap is set only at construction. Equals compares both fields, and the serialization constructor
 * reads them back under their field names.
 */
using System;
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Engine
{ 
    [Serializable]
    public class SportZoneTrainingLoad
    {
        #region Constructor and Serialization members

        /// <summary>
        /// Internal, so only code in this assembly creates instances; the collection's snap
        /// constructor seeds each one with load 0.
        /// </summary>
        internal SportZoneTrainingLoad(SportZoneSnap sportZoneSnap, int trainingLoad)
        {
            _sportZoneSnap = sportZoneSnap;
            _trainingLoad = trainingLoad;
        }

        protected SportZoneTrainingLoad(SerializationInfo si, StreamingContext context)
        {
            _sportZoneSnap = (SportZoneSnap)si.GetValue("_sportZoneSnap", typeof(SportZoneSnap));
            _trainingLoad = (Int32)si.GetValue("_trainingLoad", typeof(Int32));
        }

        #endregion
        #region Members

        private Int32 _trainingLoad;
        public Int32 TrainingLoad
        {
            get { return _trainingLoad; }
            set { _trainingLoad = value; }
        }

        private SportZoneSnap _sportZoneSnap;
        public SportZoneSnap SportZoneSnap
        {
            get { return _sportZoneSnap; }
        }

        public override bool Equals(object obj)
        {
            var that = obj as SportZoneTrainingLoad;
            // Returns false for null or another type. A null snap on this instance throws
            // NullReferenceException.
            return that != null && (
                this._sportZoneSnap.Equals(that._sportZoneSnap) &&
                this._trainingLoad.Equals(that._trainingLoad));
        }

        public override string ToString()
        {
            return
                "SportZoneTime: " +
                "SportZoneSnap: " + _sportZoneSnap + " " +
                "TrainingLoad: " + _trainingLoad + "\n";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Clones SportZoneTrainingLoad object
        /// </summary>
        /// <returns>Clone of SportZoneTrainingLoad object</returns>
        public SportZoneTrainingLoad Clone()
        {
            // Builds a new instance from the same snap and load; the snap is passed as it is, not
            // cloned.
            return new SportZoneTrainingLoad(_sportZoneSnap, _trainingLoad);
        }

        #endregion
    }
}
