// Stand-in for one real networked wireless AP device (the plugin's model) on a loopback address:
// answers discovery on its own UDP 5058 socket and TCP 5048 listener, and the unicast commands of the
// program (query, set config, reset, locate, login); other command codes go to the partial parts
// WirelessDevice.cs, WirelessConfigDevice.cs and FirmwareDevice.cs.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using EDGCommon;
using EDGConfigBase;
using SNXWirelessAP;

namespace DeviceStandIn
{
	public partial class SimulatedDevice
	{
		private StandInNetwork m_Network;
		private Socket m_Udp;
		private TcpListener m_Tcp;
		private DateTime m_SilentUntil = DateTime.MinValue;
		private bool m_Stopped;
		private bool m_Locating;
		private HashSet<string> m_Sessions = new HashSet<string>();
		private object m_SyncRoot = new object();

		public SimulatedDevice(StandInNetwork network, int index, string password)
		{
			m_Network = network;
			Index = index;
			Password = password;
			DeviceType = SNXWA100.TYPE_ID;
			HeaderMagic = ConfigDataBase.MAGIC;
			NodeIdHigh = 0x0200;
			NodeIdLow = (uint)(10 + index);
			Name = "AP-" + (10 + index).ToString();
			FirmwareMajor = 1;
			FirmwareMinor = 2;
			InBroadcastDomain = true;

			Ports = new DevicePortInfo[SNXWA100.ETH_PORTS];
			for (int i = 0; i < Ports.Length; i++)
			{
				Ports[i] = new DevicePortInfo();
				Ports[i].IP = new IPAddress(new byte[] { 127, 0, (byte)i, (byte)(10 + index) });
				Ports[i].Mask = IPAddress.Parse("255.0.0.0");
				Ports[i].Gateway = IPAddress.Parse("127.0.0.1");
				Ports[i].MAC = new MACAddress(new byte[] { 2, 0, 0, 0, (byte)i, (byte)(10 + index) });
			}
			Bands = new WirelessBandInfo[2];
			for (int b = 0; b < Bands.Length; b++)
			{
				Bands[b] = new WirelessBandInfo();
				Bands[b].BSSID = new MACAddress(new byte[] { 2, 0, 0, 0, (byte)(2 + b), (byte)(10 + index) });
				Bands[b].SSID = "StandIn-" + (b == 0 ? "2G-" : "5G-") + (10 + index).ToString();
				Bands[b].Channel = (byte)(b == 0 ? 1 + 5 * ((index - 1) % 3) : 36 + 4 * ((index - 1) % 4));
			}
		}

		#region State
		public int Index { get; private set; }
		public object SyncRoot { get { return m_SyncRoot; } }

		public ushort DeviceType { get; set; }
		/// <summary>
		/// Magic written into every reply (a wrong one makes the program ignore the device).
		/// </summary>
		public uint HeaderMagic { get; set; }
		public uint NodeIdHigh { get; private set; }
		public uint NodeIdLow { get; private set; }
		public string Name { get; set; }
		public byte FirmwareMajor { get; set; }
		public byte FirmwareMinor { get; set; }
		/// <summary>
		/// Null: not protected.
		/// </summary>
		public string Password { get; set; }

		public DevicePortInfo[] Ports { get; private set; }
		/// <summary>
		/// Radios: 0 = 2.4 GHz, 1 = 5 GHz.
		/// </summary>
		public WirelessBandInfo[] Bands { get; private set; }

		public IPAddress IP { get { return Ports[0].IP; } }
		public MACAddress MAC { get { return Ports[0].MAC; } }
		public bool Locating { get { return m_Locating; } }

		/// <summary>
		/// False: the device sits beyond the broadcast domain (only unicast and TCP reach it).
		/// </summary>
		public bool InBroadcastDomain { get; set; }

		/// <summary>
		/// Stopped or restarting: answers nothing.
		/// </summary>
		public bool IsSilent
		{
			get { return m_Stopped || DateTime.Now < m_SilentUntil; }
		}
		#endregion

		#region Life cycle
		internal void Open()
		{
			Bind(IP);
		}

		private void Bind(IPAddress ip)
		{
			Socket udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			udp.Bind(new IPEndPoint(ip, ConfigMessageVersion.MESSAGE_PORT_ADVANCE));
			TcpListener tcp = new TcpListener(ip, ConfigMessageVersion.MESSAGE_PORT_NORMAL);
			tcp.Start();
			Socket oldUdp = m_Udp;
			TcpListener oldTcp = m_Tcp;
			m_Udp = udp;
			m_Tcp = tcp;
			StandInNetwork.StartThread(delegate { UdpLoop(udp); }, "StandIn UDP " + ip);
			StandInNetwork.StartThread(delegate { TcpLoop(tcp); }, "StandIn TCP " + ip);
			if (oldUdp != null)
			{
				// the old socket still sends the pending reply, then goes
				ThreadPool.QueueUserWorkItem(delegate { Thread.Sleep(500); oldUdp.Close(); });
				oldTcp.Stop();
			}
		}

		internal void Close()
		{
			if (m_Udp != null)
				m_Udp.Close();
			if (m_Tcp != null)
				m_Tcp.Stop();
		}

		/// <summary>
		/// Stops answering (the device is switched off).
		/// </summary>
		public void Stop()
		{
			m_Stopped = true;
			m_Network.Log(this, "stopped");
		}

		public void Start()
		{
			m_Stopped = false;
			m_Network.Log(this, "started");
		}

		/// <summary>
		/// Restart: silent for the given seconds; logins and locating end.
		/// </summary>
		public void RestartSilently(int seconds)
		{
			lock (m_SyncRoot)
			{
				m_SilentUntil = DateTime.Now.AddSeconds(seconds);
				m_Sessions.Clear();
				m_Locating = false;
			}
			m_Network.Log(this, "restarting (" + seconds + " s)");
		}

		/// <summary>
		/// Moves port 1 to another loopback address; false when it is no free 127.x address.
		/// </summary>
		public bool SetIP(IPAddress ip)
		{
			if (ip.Equals(IP))
				return true;
			byte[] b = ip.GetAddressBytes();
			if (b.Length != 4 || b[0] != 127 || ip.Equals(IPAddress.Loopback) || m_Network.FindByIP(ip) != null)
				return false;
			try
			{
				Bind(ip);
			}
			catch (SocketException)
			{
				return false;
			}
			Ports[0].IP = ip;
			m_Network.Log(this, "now on " + ip);
			return true;
		}
		#endregion

		#region Settings snapshot
		/// <summary>
		/// The device settings as text lines key=value (name, addresses, radios).
		/// </summary>
		public string ExportSettings()
		{
			StringBuilder sb = new StringBuilder();
			lock (m_SyncRoot)
			{
				sb.AppendLine("Name=" + Name);
				for (int i = 0; i < Ports.Length; i++)
				{
					sb.AppendLine("IP" + i + "=" + Ports[i].IP);
					sb.AppendLine("Mask" + i + "=" + Ports[i].Mask);
					sb.AppendLine("Gateway" + i + "=" + Ports[i].Gateway);
				}
				for (int b = 0; b < Bands.Length; b++)
				{
					sb.AppendLine("SSID" + b + "=" + Bands[b].SSID);
					sb.AppendLine("Channel" + b + "=" + Bands[b].Channel);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Applies text from ExportSettings; the addresses only when includeLan.
		/// </summary>
		public void ImportSettings(string text, bool includeLan)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach (string line in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
					values[line.Substring(0, eq)] = line.Substring(eq + 1);
			}
			string value;
			lock (m_SyncRoot)
			{
				if (values.TryGetValue("Name", out value))
					Name = value;
				for (int b = 0; b < Bands.Length; b++)
				{
					if (values.TryGetValue("SSID" + b, out value))
						Bands[b].SSID = value;
					if (values.TryGetValue("Channel" + b, out value))
						Bands[b].Channel = byte.Parse(value);
				}
				if (!includeLan)
					return;
				for (int i = Ports.Length - 1; i >= 0; i--)
				{
					if (values.TryGetValue("Mask" + i, out value))
						Ports[i].Mask = IPAddress.Parse(value);
					if (values.TryGetValue("Gateway" + i, out value))
						Ports[i].Gateway = IPAddress.Parse(value);
					if (values.TryGetValue("IP" + i, out value))
					{
						if (i == 0)
							SetIP(IPAddress.Parse(value));
						else
							Ports[i].IP = IPAddress.Parse(value);
					}
				}
			}
		}
		#endregion

		#region Protocol
		private byte[] InfoPayload()
		{
			DeviceInfoData info = new DeviceInfoData();
			lock (m_SyncRoot)
			{
				info.Name = Name;
				info.FirmwareMajor = FirmwareMajor;
				info.FirmwareMinor = FirmwareMinor;
				info.PasswordProtected = Password != null;
				info.Ports.AddRange(Ports);
				info.Bands.AddRange(Bands);
			}
			return info.Write();
		}

		private byte[] BuildReply(ConfigDataBase request, ushort replyCode, byte[] payload)
		{
			ConfigDataBase reply = new ConfigDataBase();
			reply.HeaderMagic = HeaderMagic;
			reply.Command = replyCode;
			reply.MessageVersion = ConfigMessageVersion.MESSAGE_VERSION_3;
			reply.DeviceType = DeviceType;
			reply.NodeIdHigh = NodeIdHigh;
			reply.NodeIdLow = NodeIdLow;
			reply.MessageId = request.MessageId;
			reply.ExtraData = payload;
			return reply.ToArray();
		}

		/// <summary>
		/// The reply packet to a query.
		/// </summary>
		internal byte[] QueryReply(ConfigDataBase request)
		{
			return BuildReply(request, (ushort)Command.CFG_QRY_RESP, InfoPayload());
		}

		/// <summary>
		/// Answers a query from the broadcast domain, from the device's own socket.
		/// </summary>
		internal void AnswerQuery(ConfigDataBase request, EndPoint remote)
		{
			if (IsSilent)
				return;
			try
			{
				m_Udp.SendTo(QueryReply(request), remote);
			}
			catch (Exception)
			{
			}
		}

		private static byte[] Status(ReplyStatus status)
		{
			return new byte[] { (byte)status };
		}

		private bool IsLockedFor(EndPoint remote)
		{
			return Password != null && !m_Sessions.Contains(remote.ToString());
		}

		/// <summary>
		/// Handles one unicast packet; the reply packet, or null for no answer.
		/// </summary>
		internal byte[] HandlePacket(byte[] data, int length, EndPoint remote)
		{
			if (IsSilent)
				return null;
			byte[] packet = new byte[length];
			Array.Copy(data, packet, length);
			ConfigDataBase request = new ConfigDataBase();
			if (request.ParseDataBlob(packet, 0) == -1 || request.HeaderMagic != ConfigDataBase.MAGIC)
				return null;

			ushort command = request.Command;
			byte[] payload = request.ExtraData;
			ushort replyCode = 0;
			byte[] replyPayload = null;
			bool restart = false;
			IPAddress newIP = null;

			lock (m_SyncRoot)
			{
				switch (command)
				{
					case (ushort)Command.CFG_QRY_CMD:
						return QueryReply(request);

					case (ushort)AdvWirelessProtocol.LOGIN:
						replyCode = (ushort)AdvWirelessProtocol.LOGINRES;
						if (Password == null || new PacketReader(payload).Str(32) == Password)
						{
							m_Sessions.Add(remote.ToString());
							replyPayload = Status(ReplyStatus.OK);
						}
						else
						{
							replyPayload = Status(ReplyStatus.Failed);
						}
						m_Network.Log(this, "login " + (replyPayload[0] == 0 ? "accepted" : "refused"));
						break;

					case (ushort)AdvWirelessProtocol.SETDEVICECONFIG:
						replyCode = (ushort)AdvWirelessProtocol.SETDEVICECONFIGRES;
						DeviceInfoData config = DeviceInfoData.ReadConfig(payload);
						if (IsLockedFor(remote))
							replyPayload = Status(ReplyStatus.Locked);
						else if (config == null || config.Ports.Count == 0 || config.Ports.Count > Ports.Length)
							replyPayload = Status(ReplyStatus.Failed);
						else
						{
							if (!config.Ports[0].IP.Equals(IP))
							{
								byte[] b = config.Ports[0].IP.GetAddressBytes();
								// The same loopback-only rule as in SetIP applies to an address
								// set by command: an address outside 127.x is refused here, where
								// a real AP would take an ordinary network address.
								if (b[0] != 127 || config.Ports[0].IP.Equals(IPAddress.Loopback) || m_Network.FindByIP(config.Ports[0].IP) != null)
								{
									replyPayload = Status(ReplyStatus.Failed);
									break;
								}
								newIP = config.Ports[0].IP;
							}
							Name = config.Name;
							for (int i = 0; i < config.Ports.Count; i++)
							{
								Ports[i].Mask = config.Ports[i].Mask;
								Ports[i].Gateway = config.Ports[i].Gateway;
								if (i > 0)
									Ports[i].IP = config.Ports[i].IP;
							}
							replyPayload = Status(ReplyStatus.OK);
							m_Network.Log(this, "settings stored, name " + Name);
						}
						break;

					case (ushort)AdvWirelessProtocol.RESETDEVICE:
						replyCode = (ushort)AdvWirelessProtocol.RESETDEVICERES;
						restart = !IsLockedFor(remote);
						replyPayload = Status(restart ? ReplyStatus.OK : ReplyStatus.Locked);
						break;

					case (ushort)AdvWirelessProtocol.LOCATEDEVICE:
					case (ushort)AdvWirelessProtocol.STOPLOCATEDEVICE:
						m_Locating = command == (ushort)AdvWirelessProtocol.LOCATEDEVICE;
						replyCode = (ushort)(m_Locating ? AdvWirelessProtocol.LOCATEDEVICERES : AdvWirelessProtocol.STOPLOCATEDEVICERES);
						replyPayload = Status(ReplyStatus.OK);
						m_Network.Log(this, m_Locating ? "LOCATING (blinking)" : "locate stopped");
						break;

					default:
						bool handled = false;
						HandleWirelessCommand(command, payload, ref replyCode, ref replyPayload, ref handled);
						if (!handled)
							HandleConfigCommand(command, payload, ref replyCode, ref replyPayload, ref handled);
						if (!handled)
							HandleFirmwareCommand(command, payload, ref replyCode, ref replyPayload, ref handled);
						if (!handled)
							return null;
						break;
				}
			}

			if (newIP != null && !SetIP(newIP))
				replyPayload = Status(ReplyStatus.Failed);
			// the reply still goes out: silence is only checked for the next packets
			if (restart)
				RestartSilently(m_Network.ResetSeconds);
			return BuildReply(request, replyCode, replyPayload);
		}

		partial void HandleWirelessCommand(ushort command, byte[] payload, ref ushort replyCode, ref byte[] replyPayload, ref bool handled);
		partial void HandleConfigCommand(ushort command, byte[] payload, ref ushort replyCode, ref byte[] replyPayload, ref bool handled);
		partial void HandleFirmwareCommand(ushort command, byte[] payload, ref ushort replyCode, ref byte[] replyPayload, ref bool handled);

		private void UdpLoop(Socket udp)
		{
			byte[] buffer = new byte[65536];
			while (true)
			{
				EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
				int length;
				try
				{
					length = udp.ReceiveFrom(buffer, ref remote);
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
				try
				{
					byte[] reply = HandlePacket(buffer, length, remote);
					if (reply != null)
						udp.SendTo(reply, remote);
				}
				catch (Exception e)
				{
					m_Network.Log(this, "error: " + e.Message);
				}
			}
		}

		private void TcpLoop(TcpListener tcp)
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = tcp.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				StandInNetwork.StartThread(delegate
				{
					using (client)
					{
						try
						{
							NetworkStream stream = client.GetStream();
							stream.ReadTimeout = 5000;
							byte[] header = new byte[ConfigDataBase.HeaderLength];
							int read = 0;
							while (read < header.Length)
							{
								int n = stream.Read(header, read, header.Length - read);
								if (n <= 0)
									return;
								read += n;
							}
							ConfigDataBase request = new ConfigDataBase();
							if (IsSilent || request.ParseDataBlob(header, 0) == -1 || request.Command != (ushort)Command.CFG_QRY_CMD)
								return;
							byte[] reply = QueryReply(request);
							stream.Write(reply, 0, reply.Length);
							Thread.Sleep(200);
						}
						catch (Exception)
						{
						}
					}
				}, "StandIn TCP client");
			}
		}
		#endregion

		public override string ToString()
		{
			return string.Format("Device {0} {1} {2} {3} {4}{5}", Index, DeviceType == SNXWA100.TYPE_ID ? SNXWA100.MODEL_NAME : DeviceType.ToString("X4"),
				IP, MAC, Name, Password != null ? " (password)" : string.Empty);
		}
	}
}
