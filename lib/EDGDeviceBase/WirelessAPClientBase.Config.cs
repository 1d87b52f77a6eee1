using System;
using System.Collections.Generic;

using EDGCommon;
using EDGConfigBase;
using EDGConfigNew.WirelessConfigBackupRestore;

namespace EDGDeviceBase
{
	/// <summary>
	/// Auto channel, configuration backup and configuration restore commands of a wireless AP, and the
	/// reply data they fill. Each Async* method sends one command (null when it could not be sent); the
	/// caller waits with WaitForReply, which hands the reply to ApplyConfigReply. Every reply payload
	/// starts with a ReplyStatus byte. Payloads:
	/// <code>
	/// GETWLANCHANNELFACTOR / EX_GETWLANCHANNELFACTOR  Band(2)  ->  Count(1) { Channel(1) Factor(2) }
	/// GETWLANSCAN             Band(2)                          ->  Count(1) { BSSID(6) RSSI(1, signed dBm) }
	/// SETWLANCHANNEL          Band(2) Count(1) { Channel(1) }  ->  Channel(1) the AP took
	/// SETWLANWIFIUP           -                                ->  -
	/// BACKUP_CONFIGURATION    FtpInformation                   ->  BACKUP_CONFIGURATION_RES (0x1011)
	/// SET_RESTORE_CONFIGURATION  FtpInformation RestoreData    ->  - (the AP then restarts)
	/// </code>
	/// The 2.4 GHz factor table is answered with GETWLANCHANNELFACTOR, the 5 GHz one with
	/// EX_GETWLANCHANNELFACTOR.
	/// </summary>
	public abstract partial class WirelessAPClientBase
	{
		#region Reply data
		private IDictionary<uint, ushort> m_FactorTable = new Dictionary<uint, ushort>();
		private IDictionary<MACAddress, sbyte> m_ScanTable = new Dictionary<MACAddress, sbyte>();
		private int m_SelectedChannel = -1;

		/// <summary>
		/// Channel -> interference factor of the last factor reply, in channel order.
		/// </summary>
		public IDictionary<uint, ushort> FactorTable
		{
			get { return m_FactorTable; }
		}

		/// <summary>
		/// Neighbour BSSID -> RSSI (dBm) of the last scan reply.
		/// </summary>
		public IDictionary<MACAddress, sbyte> ScanTable
		{
			get { return m_ScanTable; }
		}

		/// <summary>
		/// Result of the last backup reply.
		/// </summary>
		public bool BackupReply { get; private set; }

		/// <summary>
		/// Result of the last restore reply; true means the AP restarts with the restored configuration.
		/// </summary>
		public bool RestoreReply { get; private set; }
		#endregion

		#region Auto channel
		public AdvCommandInfo AsyncGetWLanChannelFactor(EnumWirelessBand band)
		{
			AdvWirelessProtocol command = band == EnumWirelessBand.BAND_2G ? AdvWirelessProtocol.GETWLANCHANNELFACTOR : AdvWirelessProtocol.EX_GETWLANCHANNELFACTOR;
			return SendAdvCommand((ushort)command, new PacketWriter().U16((ushort)band).ToArray());
		}

		public AdvCommandInfo AsyncGetWLanScan(EnumWirelessBand band)
		{
			return SendAdvCommand((ushort)AdvWirelessProtocol.GETWLANSCAN, new PacketWriter().U16((ushort)band).ToArray());
		}

		/// <summary>
		/// Brings the radios back up (they go down while the AP scans for auto channel).
		/// </summary>
		public AdvCommandInfo AsyncSetWLanWifiUp()
		{
			return SendAdvCommand((ushort)AdvWirelessProtocol.SETWLANWIFIUP, null);
		}

		/// <summary>
		/// Lets the AP pick one of the candidate channels; returns the channel it took, -1 when it
		/// refused. Throws when the command cannot be sent or no reply comes.
		/// </summary>
		public int SetWLanChannel(IList<byte> candidateChannels, EnumWirelessBand band)
		{
			PacketWriter w = new PacketWriter().U16((ushort)band).U8((byte)candidateChannels.Count);
			foreach (byte channel in candidateChannels)
				w.U8(channel);
			AdvCommandInfo command = SendAdvCommand((ushort)AdvWirelessProtocol.SETWLANCHANNEL, w.ToArray());
			if (command == null)
				throw new Exception(DeviceName + ": " + AdvWirelessProtocol.SETWLANCHANNEL + " could not be sent.");
			m_SelectedChannel = -1;
			if (!WaitForReply(command, (ushort)AdvWirelessProtocol.SETWLANCHANNEL))
				return -1;
			return m_SelectedChannel;
		}
		#endregion

		#region Backup / restore
		public AdvCommandInfo AsyncBackupConfiguration(FtpInformation ftpInfo)
		{
			PacketWriter w = new PacketWriter();
			ftpInfo.Write(w);
			BackupReply = false;
			return SendAdvCommand((ushort)AdvWirelessProtocol.BACKUP_CONFIGURATION, w.ToArray());
		}

		public AdvCommandInfo AsyncRestoreConfiguration(FtpInformation ftpInfo, RestoreData data)
		{
			PacketWriter w = new PacketWriter();
			ftpInfo.Write(w);
			data.Write(w);
			RestoreReply = false;
			return SendAdvCommand((ushort)AdvWirelessProtocol.SET_RESTORE_CONFIGURATION, w.ToArray());
		}
		#endregion

		/// <summary>
		/// Takes the data of the auto channel, backup and restore replies.
		/// </summary>
		partial void ApplyConfigReply(ushort replyCode, byte[] payload, ref bool result)
		{
			switch ((AdvWirelessProtocol)replyCode)
			{
				case AdvWirelessProtocol.GETWLANCHANNELFACTOR:
				case AdvWirelessProtocol.EX_GETWLANCHANNELFACTOR:
				case AdvWirelessProtocol.GETWLANSCAN:
				case AdvWirelessProtocol.SETWLANCHANNEL:
				case AdvWirelessProtocol.SETWLANWIFIUP:
				case AdvWirelessProtocol.BACKUP_CONFIGURATION_RES:
				case AdvWirelessProtocol.SET_RESTORE_CONFIGURATION:
					break;
				default:
					return;
			}
			PacketReader r = new PacketReader(payload);
			bool ok = false;
			try
			{
				ok = r.U8() == (byte)ReplyStatus.OK;
				if (ok)
				{
					switch ((AdvWirelessProtocol)replyCode)
					{
						case AdvWirelessProtocol.GETWLANCHANNELFACTOR:
						case AdvWirelessProtocol.EX_GETWLANCHANNELFACTOR:
							Dictionary<uint, ushort> factors = new Dictionary<uint, ushort>();
							for (int count = r.U8(); count > 0; count--)
							{
								byte channel = r.U8();
								factors[channel] = r.U16();
							}
							m_FactorTable = factors;
							break;
						case AdvWirelessProtocol.GETWLANSCAN:
							Dictionary<MACAddress, sbyte> neighbours = new Dictionary<MACAddress, sbyte>();
							for (int count = r.U8(); count > 0; count--)
							{
								MACAddress bssid = r.Mac();
								neighbours[bssid] = (sbyte)r.U8();
							}
							m_ScanTable = neighbours;
							break;
						case AdvWirelessProtocol.SETWLANCHANNEL:
							m_SelectedChannel = r.U8();
							break;
					}
				}
			}
			catch (ArgumentException)
			{
				ok = false;
			}

			if (replyCode == (ushort)AdvWirelessProtocol.BACKUP_CONFIGURATION_RES)
				BackupReply = ok;
			else if (replyCode == (ushort)AdvWirelessProtocol.SET_RESTORE_CONFIGURATION)
				RestoreReply = ok;
			result &= ok;
		}
	}
}
