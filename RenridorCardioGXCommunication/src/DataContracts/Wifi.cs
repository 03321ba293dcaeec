/*
 * Enums for base station Wi-Fi encryption and role, used by BaseStationAdvancedSettings. The first
 * members, None and Unconfigured, are the zero defaults of new objects.
 */
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public enum Wifi_encryption
    {
        [EnumMember]
        None,
        [EnumMember]
        WEP,
        [EnumMember]
        WPA1,
        [EnumMember]
        WAP1_2,
        [EnumMember]
        WPA2,
    }


    [DataContract]
    public enum BsMode
    {
        [EnumMember]
        Unconfigured,
        [EnumMember]
        Master,
        [EnumMember]
        Slave,
    }

}
