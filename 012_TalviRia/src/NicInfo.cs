/*
 * Describes one network adapter by its description text, MAC and IP address, DNS domain, and
 * whether DHCP is used along with the DHCP server.
 */
namespace TalviRia
{
    public class NicInfo
    {
        public NicInfo(string discription, string macAddress, string ipAddress, bool dhcp, string dhcpServer, string dnsDomain)
        {
            this.Discription = discription;
            this.MacAddress = macAddress;
            this.IpAddress = ipAddress;
            // Dhcp and DhcpServer are stored independently; nothing here keeps them consistent
            // with each other.
            this.Dhcp = dhcp;
            this.DhcpServer = dhcpServer;
            this.DnsDomain = dnsDomain;
        }

        public string Discription { get; private set; }
        public string MacAddress { get; private set; }
        public string IpAddress { get; private set; }
        public bool Dhcp { get; private set; }
        public string DhcpServer { get; private set; }
        public string DnsDomain { get; private set; }
    }
}
