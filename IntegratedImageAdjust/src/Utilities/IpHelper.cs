using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace LorviZa.Utilities
{
    /// <summary>
    /// IPv4 address helpers: checking an address typed by the user, the address as a number, and
    /// the address of this PC on the network of a device.
    /// </summary>
    public static class IpHelper
    {
        /// <summary>True for a dotted IPv4 address of four numbers 0-255 ("192.168.0.10").</summary>
        public static bool IsValidIPAddress(string ipAddress)
        {
            if (string.IsNullOrWhiteSpace(ipAddress))
            {
                return false;
            }
            string[] parts = ipAddress.Trim().Split('.');
            return parts.Length == 4 && parts.All(part => part.Length > 0 && part.Length <= 3 && part.All(char.IsDigit) && int.Parse(part) <= 255);
        }

        /// <summary>The address as a number, first byte highest (1.2.3.4 is 0x01020304); 0 when it is not valid.</summary>
        public static uint IPToLong(string ipAddress)
        {
            if (!IsValidIPAddress(ipAddress))
            {
                return 0;
            }
            return ipAddress.Trim().Split('.').Aggregate(0u, (value, part) => (value << 8) | uint.Parse(part));
        }

        /// <summary>
        /// The IPv4 address of this PC that is on the same network segment as the device (same
        /// address under the interface's mask); null when no interface is.
        /// </summary>
        public static IPAddress GetSameNetworkSegmentIP(string deviceIpAddress)
        {
            if (!IsValidIPAddress(deviceIpAddress))
            {
                return null;
            }
            uint device = IPToLong(deviceIpAddress);
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces().Where(a => a.OperationalStatus == OperationalStatus.Up))
            {
                foreach (UnicastIPAddressInformation unicast in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (unicast.Address.AddressFamily != AddressFamily.InterNetwork || unicast.IPv4Mask == null)
                    {
                        continue;
                    }
                    uint local = IPToLong(unicast.Address.ToString());
                    uint mask = IPToLong(unicast.IPv4Mask.ToString());
                    if (mask != 0 && (local & mask) == (device & mask))
                    {
                        return unicast.Address;
                    }
                }
            }
            return null;
        }
    }
}
