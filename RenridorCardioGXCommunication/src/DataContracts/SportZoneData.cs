/*
 * Defines one sport zone: a display name and color plus a lower and an upper limit. Each limit is
 * an int paired with a SportZoneValueType that says how to read it, such as Percent or Value.
 */
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class SportZoneData
    {
        private string _name;
        /// <summary>
        /// System.Drawing.Color is fully qualified because that namespace is not imported in this
        /// file.
        /// </summary>
        private System.Drawing.Color _color;
        /// <summary>
        /// Each limit must be read with its type. For example, UpperLimit 85 with Percent and
        /// LowerLimit 120 with Value are different kinds of number. The class does no conversion
        /// and does not check that the lower limit is below the upper one.
        /// </summary>
        private SportZoneValueType _upperLimitType;
        private int _upperLimit;
        private SportZoneValueType _lowerLimitType;
        private int _lowerLimit;

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public System.Drawing.Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        [DataMember]
        public SportZoneValueType UpperLimitType
        {
            get { return _upperLimitType; }
            set { _upperLimitType = value; }
        }

        [DataMember]
        public int UpperLimit
        {
            get { return _upperLimit; }
            set { _upperLimit = value; }
        }

        [DataMember]
        public SportZoneValueType LowerLimitType
        {
            get { return _lowerLimitType; }
            set { _lowerLimitType = value; }
        }

        [DataMember]
        public int LowerLimit
        {
            get { return _lowerLimit; }
            set { _lowerLimit = value; }
        }
    }
}
