/*
 * Wraps service-wide settings, here only a language string, as returned by GetCommonSettings.
 */
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class CommonSettings
    {
        private string language;

        [DataMember]
        public string Language
        {
            get { return language; }
            set { language = value; }
        }
    }
}
