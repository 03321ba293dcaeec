using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Renridor.Team2.Communication.Interface
{
    public enum Wifi_encryption
    {
        _WIFI_NONE = 0,
        _WIFI_WPA = 1,
        Open = _WIFI_NONE,
        WPA = _WIFI_WPA,
    }

    public enum BsMode
    {
        Unconfigured,
        Master,
        Slave,
    }

    /// <summary>
    /// How the driver reaches the base station: over its own radio network (BS) or a WLAN.
    /// </summary>
    public enum Team2Mode
    {
        BS,
        WLAN,
    }

    /// <summary>
    /// Writes the public properties of a data object as "Name=value" pairs for the log.
    /// </summary>
    internal static class PropertyText
    {
        internal static string Of(object value, int indent, string separator, string prefix)
        {
            string tabs = new string('\t', Math.Max(0, indent));
            return string.Join(separator, value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => tabs + prefix + p.Name + "=" + Text(p.GetValue(value, null))));
        }

        static string Text(object value)
        {
            if (value is System.Collections.IEnumerable && !(value is string))
                return "[" + string.Join(",", ((System.Collections.IEnumerable)value).Cast<object>().Select(Text)) + "]";
            return value == null ? "null" : value.ToString();
        }
    }

    /// <summary>
    /// Settings of a base station, as read from and written to the station.
    /// </summary>
    public class BsSettings
    {
        public int Area_code { get; set; }
        public BsMode BS_Mode { get; set; }
        public int Channel { get; set; }
        public string Ethernet_gateway { get; set; }
        public string Ethernet_netmask { get; set; }
        public string Ethernet_static_IP { get; set; }
        public bool FactorySettings { get; set; }
        public bool Is_AP { get; set; }
        public bool Is_DHCP_client_LAN { get; set; }
        public bool Is_DHCP_client_Wifi { get; set; }
        public bool Is_DHCP_server_LAN { get; set; }
        public bool Is_DHCP_server_Wifi { get; set; }
        public bool Is_Static_IP_LAN { get; set; }
        public bool Is_Static_IP_Wifi { get; set; }
        public bool Is_Wifi_client { get; set; }
        public string Master_ID { get; set; }
        public string Name { get; set; }
        public string Nickname { get; set; }
        public string SSID { get; set; }
        public int Team2version { get; set; }
        public bool Wifi { get; set; }
        public string Wifi_client_gateway { get; set; }
        public string Wifi_client_netmask { get; set; }
        public string Wifi_client_static_IP { get; set; }
        public Wifi_encryption Wifi_encryption { get; set; }
        public string Wifi_password { get; set; }
    }

    /// <summary>
    /// State of a base station; ConnectedTransmitters row 0 holds the addresses of the connected
    /// transmitters, row 1 the radio address each one is connected through.
    /// </summary>
    public class BasestationStatus
    {
        public ulong[][] ConnectedTransmitters { get; set; }
        public int nbrOfConnections { get; set; }
        public int masterBatteryLeftPercent { get; set; }
        public bool masterLowBattery { get; set; }
        public int slave1BatteryLeftPercent { get; set; }
        public bool slave1LowBattery { get; set; }
        public int slave2BatteryLeftPercent { get; set; }
        public bool slave2LowBattery { get; set; }
        public string serialNbrOfSlave1 { get; set; }
        public string serialNbrOfSlave2 { get; set; }
        public bool Slave1_connection_status { get; set; }
        public bool Slave2_connection_status { get; set; }

        public string ToString(int indent, string separator, string prefix)
        {
            return PropertyText.Of(this, indent, separator, prefix);
        }
    }

    /// <summary>
    /// State of a heart-rate transmitter.
    /// </summary>
    public class TXStatus
    {
        public bool inCharger { get; set; }
        public bool lowBattery { get; set; }
        public bool criticalBattery { get; set; }
        public int batteryLeftPercent { get; set; }
        public int memoryFlags { get; set; }
        public int noPulse { get; set; }
        public int numberOfNewFiles { get; set; }
        public int numberOfOldFiles { get; set; }

        public string ToString(int indent, string separator)
        {
            return PropertyText.Of(this, indent, separator, string.Empty);
        }
    }

    /// <summary>
    /// Settings of a transmitter: its clock, friendly number and recording options.
    /// </summary>
    public class MCUSettings
    {
        public DateTime datetime { get; set; }
        public int friendlyname { get; set; }
        public int circularMemory { get; set; }
        public int samplingRate { get; set; }
        public bool online { get; set; }

        public string ToString(int indent, string separator)
        {
            return PropertyText.Of(this, indent, separator, string.Empty);
        }
    }

    /// <summary>
    /// Header of a transmitter's online stream: DateTime is the start of the stream its time
    /// stamps count from.
    /// </summary>
    public class OnlineHeader
    {
        public DateTime DateTime { get; set; }
        public ulong TXid { get; set; }
        public ulong User_id { get; set; }
    }

    /// <summary>
    /// Answer of a base station to the finder broadcast.
    /// </summary>
    public class BsFinderMessage
    {
        public BsMode BS_Mode { get; set; }
        public string BS_ip { get; set; }
        public string BS_ip_broadcast { get; set; }
        public string BS_serialnumber { get; set; }
        public string BS_sw_version { get; set; }

        public string ToString(int indent, string separator, string prefix)
        {
            return PropertyText.Of(this, indent, separator, prefix);
        }
    }

    /// <summary>
    /// The radio addresses of a base station.
    /// </summary>
    public class BasestationAddress
    {
        public string serialNbr { get; set; }
        public List<ulong> macRadio_addresses { get; set; }
    }

    public class DongleStatus
    {
        public int nbrOfConnections { get; set; }
        public ulong[] ConnectedTransmitters { get; set; }
    }

    /// <summary>
    /// Result of a Bluetooth device poll: resultCode 28001 when the device is accepted, countCode
    /// 0 when the poll fails.
    /// </summary>
    public class TX_DEVICE_INFO
    {
        public int resultCode { get; set; }
        public int countCode { get; set; }
    }

    /// <summary>
    /// Header of a file read from a transmitter's memory.
    /// </summary>
    public class FileHeader
    {
        public int fileNumber { get; set; }
        public DateTime dateTime { get; set; }
        public int length { get; set; }

        public override string ToString()
        {
            return PropertyText.Of(this, 0, "; ", string.Empty);
        }
    }
}
