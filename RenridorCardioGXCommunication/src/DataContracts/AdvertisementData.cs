/*
 * Carries one advertisement as a name and raw image bytes across the service boundary. Only the
 * two properties marked DataMember are serialized, not the private fields behind them.
 */
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class AdvertisementData
    {
        private byte[] _image;
        private string _name;

        [DataMember]
        public byte[] Image
        {
            get { return _image; }
            set { _image = value; }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
