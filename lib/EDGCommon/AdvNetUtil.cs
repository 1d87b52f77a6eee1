using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace EDGCommon
{
	/// <summary>
	/// Network helpers.
	/// </summary>
	public class AdvNetUtil
	{
		#region Member Variables
		private static readonly Random m_Random = new Random();
		// Dynamic/private port range.
		private const int m_MinPort = 49152;
		private const int m_MaxPort = 65535;
		#endregion

		#region Public Methods
		/// <summary>
		/// Every unicast address of every adapter that is up (loopback included).
		/// </summary>
		public static IPAddress[] GetLocalIPs()
		{
			List<IPAddress> addresses = new List<IPAddress>();
			try
			{
				foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (adapter.OperationalStatus != OperationalStatus.Up && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
						continue;
					foreach (UnicastIPAddressInformation info in adapter.GetIPProperties().UnicastAddresses)
					{
						if (!addresses.Contains(info.Address))
							addresses.Add(info.Address);
					}
				}
			}
			catch (NetworkInformationException ex)
			{
				AdvLog.LogException(ex, "AdvNetUtil");
			}
			return addresses.ToArray();
		}

		/// <summary>
		/// Binds the socket to a random port on the address, trying up to <paramref name="retries"/>
		/// ports; false when none could be bound.
		/// </summary>
		public static bool BindRandomPort(Socket socket, IPAddress address, int retries)
		{
			for (int i = 0; i < Math.Max(1, retries); i++)
			{
				int port;
				lock (m_Random)
				{
					port = m_Random.Next(m_MinPort, m_MaxPort + 1);
				}
				try
				{
					// Mono sets SO_REUSEADDR on every socket, which would let a port in use be taken
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
					socket.Bind(new IPEndPoint(address, port));
					return true;
				}
				catch (SocketException)
				{
					// port taken or address not bindable: next try
				}
				catch (ObjectDisposedException)
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// The IPv4 address as a number whose bytes in memory are the address bytes in network order
		/// (the value IPAddress.Address had); callers apply NetworkToHostOrder.
		/// </summary>
		public static long IPAddressToAddress(IPAddress address)
		{
			byte[] bytes = address.GetAddressBytes();
			if (bytes.Length != 4)
				throw new ArgumentException("Not an IPv4 address: " + address);
			return (long)BitConverter.ToUInt32(bytes, 0);
		}
		#endregion
	}
}
