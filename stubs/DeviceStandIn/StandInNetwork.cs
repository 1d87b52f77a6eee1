// Stand-in for the network segment the real devices share: the broadcast domain on 127.0.0.1:5048,
// 127.0.0.1:5058 and [::1]:5058 fans each query out to every simulated device, which answers from its
// own loopback address. One network at a time per process (later ones wait for Dispose).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using EDGConfigBase;

namespace DeviceStandIn
{
	public class StandInNetwork : IDisposable
	{
		private static SemaphoreSlim m_OneAtATime = new SemaphoreSlim(1, 1);

		private List<SimulatedDevice> m_Devices = new List<SimulatedDevice>();
		private List<Socket> m_Listeners = new List<Socket>();
		private bool m_Disposed;

		/// <summary>
		/// count devices on 127.0.0.11, .12, ...; all protected by password unless it is null.
		/// </summary>
		public StandInNetwork(int count, string password = null)
		{
			if (!m_OneAtATime.Wait(TimeSpan.FromSeconds(120)))
				throw new TimeoutException("Another stand-in network is still running.");
			ResetSeconds = 3;
			try
			{
				for (int i = 1; i <= count; i++)
				{
					SimulatedDevice device = new SimulatedDevice(this, i, password);
					device.Open();
					m_Devices.Add(device);
				}
				Listen(new IPEndPoint(IPAddress.Loopback, ConfigMessageVersion.MESSAGE_PORT_NORMAL));
				Listen(new IPEndPoint(IPAddress.Loopback, ConfigMessageVersion.MESSAGE_PORT_ADVANCE));
				Listen(new IPEndPoint(IPAddress.IPv6Loopback, ConfigMessageVersion.MESSAGE_PORT_ADVANCE));
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		public IList<SimulatedDevice> Devices
		{
			get { return m_Devices.AsReadOnly(); }
		}

		public SimulatedDevice this[int index]
		{
			get { return m_Devices[index]; }
		}

		/// <summary>
		/// Seconds a device stays silent after a reset command.
		/// </summary>
		public int ResetSeconds { get; set; }

		/// <summary>
		/// Written to the console for every device event.
		/// </summary>
		public bool Verbose { get; set; }

		public SimulatedDevice FindByIP(IPAddress ip)
		{
			return m_Devices.Find(d => d.IP.Equals(ip));
		}

		internal void Log(SimulatedDevice device, string text)
		{
			if (Verbose)
				Console.WriteLine("{0:HH:mm:ss} {1}: {2}", DateTime.Now, device, text);
		}

		internal static void StartThread(ThreadStart work, string name)
		{
			Thread thread = new Thread(work);
			thread.Name = name;
			thread.IsBackground = true;
			thread.Start();
		}

		private void Listen(IPEndPoint endPoint)
		{
			Socket socket = new Socket(endPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
			try
			{
				socket.Bind(endPoint);
			}
			catch (SocketException)
			{
				socket.Close();
				if (endPoint.AddressFamily == AddressFamily.InterNetworkV6)
					return;		// no IPv6 loopback here
				throw;
			}
			m_Listeners.Add(socket);
			StartThread(delegate { ListenLoop(socket); }, "StandIn fan-out " + endPoint);
		}

		/// <summary>
		/// A query goes to every device, which answers from its own socket (the IPv6 listener answers
		/// for them itself). Other packets go to the device named by the header's node id.
		/// </summary>
		private void ListenLoop(Socket socket)
		{
			byte[] buffer = new byte[65536];
			bool v6 = socket.AddressFamily == AddressFamily.InterNetworkV6;
			while (true)
			{
				EndPoint remote = new IPEndPoint(v6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
				int length;
				try
				{
					length = socket.ReceiveFrom(buffer, ref remote);
				}
				catch (SocketException e)
				{
					if (e.SocketErrorCode == SocketError.ConnectionReset)
						continue;
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}

				ConfigDataBase request = new ConfigDataBase();
				if (request.ParseDataBlob(buffer, 0) == -1 || request.HeaderMagic != ConfigDataBase.MAGIC)
					continue;
				foreach (SimulatedDevice device in m_Devices.ToArray())
				{
					if (!device.InBroadcastDomain)
						continue;
					try
					{
						if (request.Command == (ushort)Command.CFG_QRY_CMD && !v6)
						{
							device.AnswerQuery(request, remote);
						}
						else if (request.Command == (ushort)Command.CFG_QRY_CMD
							|| (request.NodeIdHigh == device.NodeIdHigh && request.NodeIdLow == device.NodeIdLow))
						{
							byte[] reply = device.HandlePacket(buffer, length, remote);
							if (reply != null)
								socket.SendTo(reply, remote);
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public void Dispose()
		{
			if (m_Disposed)
				return;
			m_Disposed = true;
			foreach (Socket socket in m_Listeners)
				socket.Close();
			foreach (SimulatedDevice device in m_Devices)
				device.Close();
			m_OneAtATime.Release();
		}
	}
}
