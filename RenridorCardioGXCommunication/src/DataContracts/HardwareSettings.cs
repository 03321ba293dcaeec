/*
 * Bundles the base station and transmitter settings returned by GetHardwareSettings into two
 * arrays.
 */
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class HardwareSettings
    {
        private BaseStationSettings[] _bsSettings;
        private TransmitterSettings[] _transmitterSettings;

        /// <summary>
        /// Starts both arrays empty, so an instance built locally can be iterated without null
        /// checks. The DataContractSerializer does not run this constructor, so a received instance
        /// whose message omits an array holds null there.
        /// </summary>
        public HardwareSettings()
        {
            _bsSettings = new BaseStationSettings[0];
            _transmitterSettings = new TransmitterSettings[0];
        }

        [DataMember]
        public BaseStationSettings[] BaseStationSettings
        {
            get { return _bsSettings; }
            set { _bsSettings = value; }
        }

        [DataMember]
        public TransmitterSettings[] TransmitterSettings
        {
            get { return _transmitterSettings; }
            set { _transmitterSettings = value; }
        }

    }
}
