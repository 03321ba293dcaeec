/*
 * Defines enums shared by the data contracts. On an enum marked DataContract, only members marked
 * EnumMember belong to the contract. The unmarked aliases have the same number as a marked member,
 * so they travel under that member's name.
 */
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public enum SportZoneValueType
    {
        [EnumMember]
        MaxHR,
        [EnumMember]
        UpperThreshold,
        [EnumMember]
        LowerThreshold,
        [EnumMember]
        MinHR,
        [EnumMember]
        Percent,
        [EnumMember]
        Value,

    }

    [DataContract]
    public enum SportZonesType
    {
        [EnumMember]
        HR,
        /// <summary>
        /// The explicit 3 leaves 1 and 2 without a name. HRMax aliases HR (0) and Custom aliases
        /// AnaerobicThreshold (3).
        /// </summary>
        [EnumMember]
        AnaerobicThreshold = 3,
        HRMax = HR,
        Custom = AnaerobicThreshold
    }

    [DataContract]
    public enum PlayerSex
    {
        /// <summary>
        /// Value 0, so a new ExerciserSettings reports NotDefined until Sex is set.
        /// </summary>
        [EnumMember]
        NotDefined,
        [EnumMember]
        Female,
        [EnumMember]
        Male,
        NotSpecified = NotDefined
    }

    [DataContract]
    public enum ExerciseDataType
    {
        [EnumMember]
        HR1,
        [EnumMember]
        HR5,
        [EnumMember]
        RR
    }

    [DataContract]
    public enum WLANEncryption
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        WEP,
        [EnumMember]
        WPA
    }

}
