/*
 * Holds connection strings for an LED hub: address, port, user name and password, all as text.
 */
using System;

namespace GarvoLio.Data
{
    [Serializable]
    public class LedHubInformation
    {
        public string IpAddress { get; set; }
        public string Port { get; set; }
        public string UserName { get; set; }
        public string PassWord { get; set; }
    }
}
