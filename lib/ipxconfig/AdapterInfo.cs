using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ipxconfig
{
	/// <summary>
	/// Addresses of the host's network adapters.
	/// </summary>
	public class AdapterInfo
	{
		/// <summary>
		/// Fills a new list with the IPv4 and IPv6 addresses of every adapter that is up, loopback
		/// included. IPv6 addresses carry their scope id (the adapter's interface index for
		/// link-local addresses, as the system reports it).
		/// </summary>
		public static void GetIPAddress(ref List<IPAddress> addresses)
		{
			addresses = new List<IPAddress>();
			NetworkInterface[] adapters;
			try
			{
				adapters = NetworkInterface.GetAllNetworkInterfaces();
			}
			catch (NetworkInformationException)
			{
				return;
			}

			foreach (NetworkInterface adapter in adapters)
			{
				if (adapter.OperationalStatus != OperationalStatus.Up && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
					continue;

				IPInterfaceProperties properties = adapter.GetIPProperties();
				int ipv6Index = -1;
				try
				{
					IPv6InterfaceProperties ipv6 = properties.GetIPv6Properties();
					if (ipv6 != null)
						ipv6Index = ipv6.Index;
				}
				catch (Exception)
				{
					// not every runtime reports IPv6 properties
				}

				foreach (UnicastIPAddressInformation info in properties.UnicastAddresses)
				{
					IPAddress address = info.Address;
					if (address.AddressFamily == AddressFamily.InterNetworkV6)
					{
						if (address.ScopeId == 0 && address.IsIPv6LinkLocal && ipv6Index > 0)
							address = new IPAddress(address.GetAddressBytes(), ipv6Index);
					}
					else if (address.AddressFamily != AddressFamily.InterNetwork)
					{
						continue;
					}
					if (!addresses.Contains(address))
						addresses.Add(address);
				}
			}
		}
	}
}
