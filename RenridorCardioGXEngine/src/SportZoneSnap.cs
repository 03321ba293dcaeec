using System;
using System.Drawing;
using System.Runtime.Serialization;
using Renridor.CardioGX.Engine.DAL;

namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// A sport zone as a session uses it: its name, colour and the limits, each read as its limit
    /// type says. In a player's zone set (IPlayerCore.PlayerSportZoneSet) both limits are heart
    /// rates [bpm], and an upper limit of int.MaxValue is open.
    /// </summary>
    [Serializable]
    public class SportZoneSnap
    {
        public SportZoneSnap(string name, Color color, SportZoneValueType upperLimitType, int upperLimit, SportZoneValueType lowerLimitType, int lowerLimit)
        {
            Name = name;
            Color = color;
            UpperLimitType = upperLimitType;
            UpperLimit = upperLimit;
            LowerLimitType = lowerLimitType;
            LowerLimit = lowerLimit;
        }

        public string Name { get; private set; }
        public Color Color { get; private set; }
        public SportZoneValueType UpperLimitType { get; private set; }
        public int UpperLimit { get; private set; }
        public SportZoneValueType LowerLimitType { get; private set; }
        public int LowerLimit { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as SportZoneSnap;
            return other != null && Name == other.Name && Color.ToArgb() == other.Color.ToArgb()
                && UpperLimitType == other.UpperLimitType && UpperLimit == other.UpperLimit
                && LowerLimitType == other.LowerLimitType && LowerLimit == other.LowerLimit;
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).GetHashCode() ^ UpperLimit ^ (LowerLimit << 8);
        }

        public override string ToString()
        {
            return string.Format("{0} {1}({2})-{3}({4})", Name, LowerLimit, LowerLimitType, UpperLimit, UpperLimitType);
        }
    }

    /// <summary>
    /// The sport zones of a session or of one player, with the zone set type they were made for.
    /// </summary>
    [Serializable]
    public class SportZoneSnapCollection : EntityCollection<SportZoneSnap>
    {
        public SportZoneSnapCollection()
        {
        }

        protected SportZoneSnapCollection(SerializationInfo si, StreamingContext context)
            : base(si, context)
        {
        }

        public SportZonesType SportZoneType { get; set; }

        /// <summary>
        /// The zone whose limits hold the heart rate (lower limit included, upper excluded); below
        /// every zone the lowest zone, above every zone the highest, so every rate, 0 included,
        /// has a zone while the collection is not empty.
        /// </summary>
        public SportZoneSnap FindByHR(int hr)
        {
            SportZoneSnap lowest = null, highest = null;
            foreach (SportZoneSnap zone in _items)
            {
                if (hr >= zone.LowerLimit && hr < zone.UpperLimit)
                    return zone;
                if (lowest == null || zone.LowerLimit < lowest.LowerLimit)
                    lowest = zone;
                if (highest == null || zone.LowerLimit > highest.LowerLimit)
                    highest = zone;
            }
            return (highest != null && hr >= highest.LowerLimit) ? highest : lowest;
        }
    }
}
