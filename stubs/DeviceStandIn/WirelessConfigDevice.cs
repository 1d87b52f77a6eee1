// Stand-in for the auto channel, configuration backup/restore and configuration synchronisation
// functions of a real wireless AP: channel factor and neighbour tables computed from the simulated
// APs' channels and distances, channel choice, radio up/down, and the configuration file exchanged with
// the program's FTP server (the device is the FTP client) or handed over in the sync commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

using EDGCommon;
using EDGConfigBase;
using EDGConfigNew.WirelessConfigBackupRestore;
using SNXWirelessAP;

namespace DeviceStandIn
{
	public partial class SimulatedDevice
	{
		/// <summary>
		/// Channels of each band, in channel order.
		/// </summary>
		private static readonly byte[][] m_BandChannels =
		{
			new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 },
			new byte[] { 36, 40, 44, 48, 52, 56, 60, 64, 149, 153, 157, 161, 165 },
		};

		/// <summary>
		/// Metres between two neighbouring devices (device n stands at n * this on a line).
		/// </summary>
		public const double Spacing = 12.0;

		private bool[] m_RadioUp = { true, true };

		/// <summary>
		/// Seconds the device is silent while it restarts after a restore: longer than the program's
		/// default tracking takes to notice a silent device (3 missed checks 10 s apart, each waiting
		/// 3 s for its reply), as a real AP's reboot is.
		/// </summary>
		private const int RestoreRestartSeconds = 45;

		/// <summary>
		/// Whether the radio of a band (0 = 2.4 GHz, 1 = 5 GHz) is up; it goes down while the AP waits
		/// for its auto channel.
		/// </summary>
		public bool IsRadioUp(int band)
		{
			return m_RadioUp[band];
		}

		/// <summary>
		/// Name of the backup file: model _ last 6 hex digits of the MAC.
		/// </summary>
		public string BackupFileName
		{
			get { return SNXWA100.MODEL_NAME + "_" + MAC.ToString().Replace(":", "").Substring(6) + ".cfg"; }
		}

		/// <summary>
		/// Signal (dBm) at which this device receives another one's radio on a band.
		/// </summary>
		public sbyte SignalFrom(SimulatedDevice other, int band)
		{
			double distance = Math.Max(1.0, Math.Abs(other.Index - Index) * Spacing);
			double rssi = -40 - 25 * Math.Log10(distance) - (band == 1 ? 6 : 0);
			return (sbyte)Math.Round(Math.Max(-100, rssi));
		}

		/// <summary>
		/// Interference load on a channel: every neighbour adds a weight for its signal, on a 2.4 GHz
		/// channel scaled by how far its channel overlaps (4 channels apart and more do not).
		/// </summary>
		private ushort ChannelFactor(int band, byte channel)
		{
			double factor = 0;
			foreach (SimulatedDevice other in m_Network.Devices)
			{
				if (other == this)
					continue;
				int apart = Math.Abs(other.Bands[band].Channel - channel);
				double overlap = band == 0 ? Math.Max(0, 5 - apart) / 5.0 : (apart == 0 ? 1.0 : 0.0);
				factor += overlap * Math.Max(0, SignalFrom(other, band) + 95) / 2.0;
			}
			return (ushort)Math.Round(factor);
		}

		partial void HandleConfigCommand(ushort command, byte[] payload, ref ushort replyCode, ref byte[] replyPayload, ref bool handled)
		{
			handled = true;
			replyCode = command;
			PacketReader r = new PacketReader(payload);
			PacketWriter w = new PacketWriter();
			try
			{
				switch ((AdvWirelessProtocol)command)
				{
					case AdvWirelessProtocol.GETWLANCHANNELFACTOR:
					case AdvWirelessProtocol.EX_GETWLANCHANNELFACTOR:
					{
						int band = r.U16() == 0 ? 0 : 1;
						w.U8((byte)ReplyStatus.OK).U8((byte)m_BandChannels[band].Length);
						foreach (byte channel in m_BandChannels[band])
							w.U8(channel).U16(ChannelFactor(band, channel));
						break;
					}
					case AdvWirelessProtocol.GETWLANSCAN:
					{
						// the radio stays down until the AP gets its channel (or is told to come up)
						int band = r.U16() == 0 ? 0 : 1;
						m_RadioUp[band] = false;
						w.U8((byte)ReplyStatus.OK).U8((byte)(m_Network.Devices.Count - 1));
						foreach (SimulatedDevice other in m_Network.Devices)
						{
							if (other != this)
								w.Mac(other.Bands[band].BSSID).U8((byte)SignalFrom(other, band));
						}
						m_Network.Log(this, "scanned band " + band + ", radio down");
						break;
					}
					case AdvWirelessProtocol.SETWLANCHANNEL:
					{
						int band = r.U16() == 0 ? 0 : 1;
						byte best = 0;
						int bestFactor = int.MaxValue;
						for (int count = r.U8(); count > 0; count--)
						{
							byte channel = r.U8();
							int factor = ChannelFactor(band, channel);
							if (Array.IndexOf(m_BandChannels[band], channel) >= 0 && factor < bestFactor)
							{
								best = channel;
								bestFactor = factor;
							}
						}
						if (best == 0)
						{
							w.U8((byte)ReplyStatus.Failed);
							break;
						}
						Bands[band].Channel = best;
						m_RadioUp[band] = true;
						w.U8((byte)ReplyStatus.OK).U8(best);
						m_Network.Log(this, "band " + band + " on channel " + best);
						break;
					}
					case AdvWirelessProtocol.SETWLANWIFIUP:
						m_RadioUp[0] = m_RadioUp[1] = true;
						w.U8((byte)ReplyStatus.OK);
						m_Network.Log(this, "radios up");
						break;

					case AdvWirelessProtocol.BACKUP_CONFIGURATION:
					{
						replyCode = (ushort)AdvWirelessProtocol.BACKUP_CONFIGURATION_RES;
						FtpInformation ftp = FtpInformation.Read(r);
						FtpTransfer(ftp, BackupFileName, Encoding.UTF8.GetBytes(ExportSettings()));
						w.U8((byte)ReplyStatus.OK);
						m_Network.Log(this, "configuration uploaded as " + BackupFileName);
						break;
					}
					case AdvWirelessProtocol.SET_RESTORE_CONFIGURATION:
					{
						FtpInformation ftp = FtpInformation.Read(r);
						RestoreData data = RestoreData.Read(r);
						string settings = Encoding.UTF8.GetString(FtpTransfer(ftp, data.CfgFile, null));
						if (!ApplySettings(settings, data.BackupMode == 0) || (data.BackupMode == 2 && !ApplyLan(data)))
						{
							w.U8((byte)ReplyStatus.Failed);
							break;
						}
						w.U8((byte)ReplyStatus.OK);
						m_Network.Log(this, "configuration " + data.CfgFile + " restored (mode " + data.BackupMode + ")");
						RestartSilently(RestoreRestartSeconds);
						break;
					}
					case AdvWirelessProtocol.CONFSYNC_CREATE:
						w.U8((byte)ReplyStatus.OK).Bytes(Encoding.UTF8.GetBytes(ExportSettings()));
						break;

					case AdvWirelessProtocol.CONFSYNC_RESTORE:
					{
						byte mode = r.U8();
						bool ok = mode <= 1 && ApplySettings(Encoding.UTF8.GetString(r.Bytes(r.Remaining)), mode == 0);
						w.U8((byte)(ok ? ReplyStatus.OK : ReplyStatus.Failed));
						m_Network.Log(this, "configuration synchronised (mode " + mode + ")");
						break;
					}
					default:
						handled = false;
						return;
				}
			}
			catch (Exception e)
			{
				// a short payload or a failed transfer
				m_Network.Log(this, "error: " + e.Message);
				w = new PacketWriter().U8((byte)ReplyStatus.Failed);
			}
			replyPayload = w.ToArray();
		}

		/// <summary>
		/// Applies a configuration file; the device name stays (it names the device, like its MAC).
		/// </summary>
		private bool ApplySettings(string settings, bool includeLan)
		{
			if (!settings.Contains("SSID0="))
				return false;
			StringBuilder kept = new StringBuilder();
			foreach (string line in settings.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (!line.StartsWith("Name="))
					kept.AppendLine(line);
			}
			ImportSettings(kept.ToString(), includeLan);
			return true;
		}

		/// <summary>
		/// LAN settings given with a restore: DHCP keeps the leased address, else the static ones.
		/// </summary>
		private bool ApplyLan(RestoreData data)
		{
			if (data.Protocol == 1)
				return true;
			if (!SetIP(data.IP))
				return false;
			Ports[0].Mask = data.SubnetMask;
			Ports[0].Gateway = data.Gateway;
			return true;
		}

		/// <summary>
		/// Uploads content as fileName to the FTP account, or (content null) downloads fileName.
		/// </summary>
		private static byte[] FtpTransfer(FtpInformation ftp, string fileName, byte[] content)
		{
			FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + ftp.IP + ":" + ftp.Port + "/" + Uri.EscapeDataString(fileName));
			request.Credentials = new NetworkCredential(FromBase64(ftp.UserName), FromBase64(ftp.Password));
			request.UsePassive = true;
			request.UseBinary = true;
			request.KeepAlive = false;
			request.Timeout = 5000;
			request.Method = content != null ? WebRequestMethods.Ftp.UploadFile : WebRequestMethods.Ftp.DownloadFile;
			if (content != null)
			{
				using (Stream stream = request.GetRequestStream())
					stream.Write(content, 0, content.Length);
				request.GetResponse().Close();
				return content;
			}
			using (WebResponse response = request.GetResponse())
			using (Stream stream = response.GetResponseStream())
			using (MemoryStream data = new MemoryStream())
			{
				stream.CopyTo(data);
				return data.ToArray();
			}
		}

		private static string FromBase64(byte[] ascii)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.ASCII.GetString(ascii)));
		}
	}
}
