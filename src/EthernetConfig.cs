/*
 * Holds the Ethernet settings of one interface as a mutable record: MAC address, address text,
 * subnet mask and gateway, each exposed through a plain get/set property.
 */
using EDGCommon;
using System.Net;

namespace SelvoNix
{
    public class EthernetConfig
    {
        MACAddress mac = new MACAddress();
        /// <summary>
        /// The address is kept as text and never parsed, so any string is accepted; these field
        /// defaults are replaced by the only constructor.
        /// </summary>
        string addr = string.Empty;
        IPAddress submask = IPAddress.None;
        IPAddress gateway = IPAddress.None;

        public EthernetConfig(MACAddress mac, string addr, IPAddress subnetMask, IPAddress gateway)
        {
            this.mac = mac;
            this.addr = addr;
            this.submask = subnetMask;
            this.gateway = gateway;
        }

        public MACAddress MAC
        {
            get { return mac; }
            set { mac = value; }
        }

        public string Addr
        {
            get { return addr; }
            set { addr = value; }
        }

        public IPAddress SubnetMask
        {
            get { return submask; }
            set { submask = value; }
        }

        public IPAddress Gateway
        {
            get { return gateway; }
            set { gateway = value; }
        }


    }
}
