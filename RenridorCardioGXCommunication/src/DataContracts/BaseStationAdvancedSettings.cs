/*
 * Holds the detailed network and radio configuration of one base station as a flat WCF data
 * contract with no logic of its own, nested in BaseStationSettings.AdvancedSettings. The
 * DataContractSerializer writes each DataMember property under its property name, so renaming a
 * property changes the wire format, while the private field names never travel. Without an
 * explicit Order the serializer sorts members alphabetically, so the order of declarations in this
 * file does not affect the message. A new instance has every flag false, strings null, numbers
 * zero, BS_Mode Unconfigured and Wifi_encryption None. A received message that omits an element
 * leaves that member at the same default.
 */
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Communication.DataContracts
{
    [DataContract]
    public class BaseStationAdvancedSettings
    {
        private int _area_code;
        private BsMode _bs_Mode;
        private int _channel;
        /// <summary>
        /// Gateway, netmask and static IP addresses are plain strings; nothing here parses or
        /// validates them, so a malformed address passes through unchanged.
        /// </summary>
        private string _ethernet_gateway;
        private string _ethernet_netmask;
        private string _ethernet_static_IP;
        private bool _factorySettingsOn;
        private bool _is_AP;
        /// <summary>
        /// These addressing flags are independent booleans. The class does not stop a DHCP client
        /// flag and a static IP flag being set for the same interface, so consistency rests with
        /// whoever fills the object.
        /// </summary>
        private bool _is_DHCP_client_LAN;
        private bool _is_DHCP_client_Wifi;
        private bool _is_DHCP_server_LAN;
        private bool _is_DHCP_server_Wifi;
        private bool _is_Static_IP_LAN;
        private bool _is_Static_IP_Wifi;
        private bool _is_Wifi_client;
        private string _master_ID;
        private string _name;
        private string _nickname;
        private string _packet;
        private string _ssid;
        private int _team2version;
        private bool _wifiOn;
        private string _wifi_client_gateway;
        private string _wifi_client_netmask;
        private string _wifi_client_static_IP;
        private Wifi_encryption _wifi_encryption;
        private string _wifi_password;

        /// <summary>
        /// The fully qualified attribute is the same DataMemberAttribute as the short [DataMember]
        /// used further down, so this member serializes exactly like the others.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Area_code
        {
            get
            {
                return _area_code;
            }
            set
            {
                _area_code = value;
            }
        }

        /// <summary>
        /// BsMode's zero value is Unconfigured, so this is what an untouched or omitted member
        /// reads as.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public BsMode BS_Mode
        {
            get
            {
                return _bs_Mode;
            }
            set
            {
                _bs_Mode = value;
            }
        }

        [DataMember]
        public int Channel
        {
            // The channel is any int; no range is enforced here.
            get { return _channel; }
            set { _channel = value; }
        }

        [DataMember]
        public string Ethernet_gateway
        {
            get { return _ethernet_gateway; }
            set { _ethernet_gateway = value; }
        }

        [DataMember]
        public string Ethernet_netmask
        {
            get { return _ethernet_netmask; }
            set { _ethernet_netmask = value; }
        }        

        [DataMember]
        public string Ethernet_static_IP
        {
            get { return _ethernet_static_IP; }
            set { _ethernet_static_IP = value; }
        }

        [DataMember]
        public bool FactorySettingsOn
        {
            get { return _factorySettingsOn; }
            set { _factorySettingsOn = value; }
        }

       
        [DataMember]
        public bool Is_AP
        {
            get { return _is_AP; }
            set { _is_AP = value; }
        }


        [DataMember]
        public bool Is_DHCP_client_LAN
        {
            get { return _is_DHCP_client_LAN; }
            set { _is_DHCP_client_LAN = value; }
        }

        [DataMember]
        public bool Is_DHCP_client_Wifi
        {
            get { return _is_DHCP_client_Wifi; }
            set { _is_DHCP_client_Wifi = value; }
        }


        [DataMember]
        public bool Is_DHCP_server_LAN
        {
            get { return _is_DHCP_server_LAN; }
            set { _is_DHCP_server_LAN = value; }
        }

        [DataMember]
        public bool Is_DHCP_server_Wifi
        {
            get { return _is_DHCP_server_Wifi; }
            set { _is_DHCP_server_Wifi = value; }
        }

        [DataMember]
        public bool Is_Static_IP_LAN
        {
            get { return _is_Static_IP_LAN; }
            set { _is_Static_IP_LAN = value; }
        }


        [DataMember]
        public bool Is_Static_IP_Wifi
        {
            get { return _is_Static_IP_Wifi; }
            set { _is_Static_IP_Wifi = value; }
        }


        [DataMember]
        public bool Is_Wifi_client
        {
            get { return _is_Wifi_client; }
            set { _is_Wifi_client = value; }
        }


        [DataMember]
        public string Master_ID
        {
            get { return _master_ID; }
            set { _master_ID = value; }
        }


        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public string Nickname
        {
            get { return _nickname; }
            set { _nickname = value; }
        }

        [DataMember]
        public string Packet
        {
            get { return _packet; }
            set { _packet = value; }
        }


        [DataMember]
        public string SSID
        {
            get { return _ssid; }
            set { _ssid = value; }
        }


        [DataMember]
        public int Team2version
        {
            get { return _team2version; }
            set { _team2version = value; }
        }


        /// <summary>
        /// WifiOn is stored apart from the Is_AP and Is_Wifi_client role flags; the class does not
        /// tie them together.
        /// </summary>
        [DataMember]
        public bool WifiOn
        {
            get { return _wifiOn; }
            set { _wifiOn = value; }
        }



        [DataMember]
        public string Wifi_client_gateway
        {
            get { return _wifi_client_gateway; }
            set { _wifi_client_gateway = value; }
        }


        [DataMember]
        public string Wifi_client_netmask
        {
            get { return _wifi_client_netmask; }
            set { _wifi_client_netmask = value; }
        }


        [DataMember]
        public string Wifi_client_static_IP
        {
            get { return _wifi_client_static_IP; }
            set { _wifi_client_static_IP = value; }
        }


        /// <summary>
        /// The property shares its name with its enum type, which C# allows. Inside this class a
        /// bare Wifi_encryption is resolved to the type or the property by context.
        /// </summary>
        [DataMember]
        public Wifi_encryption Wifi_encryption
        {
            get { return _wifi_encryption; }
            set { _wifi_encryption = value; }
        }


        [DataMember]
        public string Wifi_password
        {
            get { return _wifi_password; }
            set { _wifi_password = value; }
        }

    }
}
