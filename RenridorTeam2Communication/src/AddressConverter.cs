using System;
using System.Net;

namespace Renridor.Team2.Communication
{
    /// <summary>
    /// Packs a device's IPv4 address and port into one number: the address in the upper 32 bits,
    /// the port in the lower 16. Takes "a.b.c.d", "a.b.c.d:port" or a URI such as
    /// "net.tcp://a.b.c.d:11100".
    /// </summary>
    public static class AddressConverter
    {
        public static ulong To_ulong(string address)
        {
            if (string.IsNullOrEmpty(address))
                return 0;

            string host = address;
            int port = 0;
            Uri uri;
            if (address.Contains("://") && Uri.TryCreate(address, UriKind.Absolute, out uri))
            {
                host = uri.Host;
                port = uri.IsDefaultPort ? 0 : uri.Port;
            }
            else if (address.Contains(":"))
            {
                host = address.Substring(0, address.IndexOf(':'));
                port = int.Parse(address.Substring(address.IndexOf(':') + 1));
            }

            byte[] bytes = IPAddress.Parse(host).GetAddressBytes();
            ulong ip = ((ulong)bytes[0] << 24) | ((ulong)bytes[1] << 16) | ((ulong)bytes[2] << 8) | bytes[3];
            return (ip << 16) | (ushort)port;
        }

        public static string To_ip_address(ulong address)
        {
            ulong ip = address >> 16;
            string text = string.Format("{0}.{1}.{2}.{3}", (ip >> 24) & 0xFF, (ip >> 16) & 0xFF, (ip >> 8) & 0xFF, ip & 0xFF);
            ulong port = address & 0xFFFF;
            return port == 0 ? text : text + ":" + port;
        }
    }
}
