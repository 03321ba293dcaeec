/*
 * Describes a point in an online exercise tied to a specific online session and a marker type,
 * with equality that adds both to the base marker's comparison.
 */
using System;

namespace Renridor.CardioGX.Engine.OnlineMode
{
    /// <summary>
    /// OnlineSessionMarker
    /// </summary>
    public class OnlineSessionMarker : OnlineExerciseMarker
    {
        private OnlineSession _onlineSession = null;
        private OnlineSessionMarkerType _sessionMarkerType;
        public OnlineSessionMarker(DateTime markerTime, string note, OnlineSession onlineSession, OnlineSessionMarkerType serviceMarkerType) : base(markerTime, note)
        {
            _onlineSession = onlineSession;
            _sessionMarkerType = serviceMarkerType;
        }

        public OnlineSession OnlineSession
        {
            get { return _onlineSession; }
        }

        public OnlineSessionMarkerType Type
        {
            get { return _sessionMarkerType; }
        }

        /// <summary>
        /// Base equality must hold first; then the other object must also be an OnlineSessionMarker
        /// with the same marker type and an equal session. The static Equals call treats two null
        /// sessions as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                var marker = obj as OnlineSessionMarker;
                return marker != null
                            && Equals(_onlineSession, marker._onlineSession)
                            && _sessionMarkerType.Equals(marker._sessionMarkerType);
            }
            return false;
        }

        public override string ToString()
        {
            // _trainingTime is inherited from the base marker.
            return "OnlineSessionMarker: TrainingTime: " + _trainingTime + " Type: " + _sessionMarkerType;
        }

        /// <summary>
        /// Only base state feeds the hash; because Equals requires base equality, equal markers
        /// still share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(OnlineSessionMarker marker, OnlineSessionMarker marker1)
        {
            // Returns true when both sides are null or the same instance.
            if (ReferenceEquals(marker, marker1))
            {
                return true;
            }

            // Casting to object stops this check from calling back into this operator.
            if ((object)marker == null || (object)marker1 == null)
            {
                return false;
            }

            return marker.Equals(marker1);
        }

        public static bool operator !=(OnlineSessionMarker marker, OnlineSessionMarker marker1)
        {
            return !(marker == marker1);
        }
    }
}
