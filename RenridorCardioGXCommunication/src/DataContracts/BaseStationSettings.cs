/*
 * Describes one base station as the service reports it: identity strings, radio channel, raw
 * status bytes, a list of ulong addresses, team groupings and a nested
 * BaseStationAdvancedSettings. HardwareSettings carries an array of these. Every member is a plain
 * serialized property, and the arrays and the nested object stay null until set.
 */
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class BaseStationSettings
    {
        /// <summary>
        /// Jagged array. Each inner ulong array is independent and may have its own length, and any
        /// inner array may be null.
        /// </summary>
        private ulong[][] _teamList;
        private string _essId;
        private ulong[] _addresses;
        private string _serial;
        private string _name;
        private string _nickName;
        private string _password;
        private int _channel;
        private byte[] _statusFlags;
        private bool _isMaster;
        private BaseStationAdvancedSettings _advancedSettings;
        private bool _isConfigured;

        [DataMember]
        public ulong[][] TeamList
        {
            get { return _teamList; }
            set { _teamList = value; }
        }

        [DataMember]
        public string EssId
        {
            get { return _essId; }
            set { _essId = value; }
        }

        [DataMember]
        public ulong[] Addresses
        {
            get { return _addresses; }
            set { _addresses = value; }
        }

        /// <summary>
        /// The wire name is SerialNumber, taken from the property, not from the field _serial.
        /// </summary>
        [DataMember]
        public string SerialNumber
        {
            get { return _serial; }
            set { _serial = value; }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public string NickName
        {
            get { return _nickName; }
            set { _nickName = value; }
        }

        [DataMember]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        [DataMember]
        public int Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        [DataMember]
        public byte[] StatusFlags
        {
            get { return _statusFlags; }
            set { _statusFlags = value; }
        }

        /// <summary>
        /// IsMaster is kept apart from AdvancedSettings.BS_Mode; nothing in this class keeps the
        /// two in step.
        /// </summary>
        [DataMember]
        public bool IsMaster
        {
            get { return _isMaster; }
            set { _isMaster = value; }
        }

        /// <summary>
        /// A nested contract that is null unless set, so readers must check it before reaching into
        /// its members.
        /// </summary>
        [DataMember]
        public BaseStationAdvancedSettings AdvancedSettings
        {
            get { return _advancedSettings; }
            set { _advancedSettings = value; }
        }

        [DataMember]
        public bool IsConfigured
        {
            get { return _isConfigured; }
            set { _isConfigured = value; }
        }
    }
}
