/*
 * Describes one transmitter by its ulong address, an int friendly name and team groupings, and is
 * delivered in HardwareSettings.TransmitterSettings.
 */
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class TransmitterSettings
    {
        private ulong _address;
        /// <summary>
        /// FriendlyName is an int, not text.
        /// </summary>
        private int _friendlyName;
        /// <summary>
        /// Same jagged shape as BaseStationSettings.TeamList: inner arrays may differ in length and
        /// may be null.
        /// </summary>
        private ulong[][] _teamList;

        [DataMember]
        public ulong Address
        {
            get { return _address; }
            set { _address = value; }
        }

        [DataMember]
        public int FriendlyName
        {
            get { return _friendlyName; }
            set { _friendlyName = value; }
        }

        [DataMember]
        public ulong[][] TeamList
        {
            get { return _teamList; }
            set { _teamList = value; }
        }

    }
}
