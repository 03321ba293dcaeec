/*
 * Status values sent to clients through ICardioGXClientCallback.GetOnlineStatus.
 */
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public enum OnlineSessionStatus
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        Initialized,
        [EnumMember]
        Online,
        [EnumMember]
        SignIn,
        [EnumMember]
        Finished,

        /// <summary>
        /// NotConnected and Missing equal Unknown (0), and Disconnected equals Finished (4), so a
        /// receiver cannot tell an alias from its base value.
        /// </summary>
        NotConnected = Unknown,
        Missing = Unknown,
        Disconnected = Finished
    }
}
