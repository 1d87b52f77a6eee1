using System;
using System.Collections.Generic;

using EDGCommon;
using EDGConfigBase;
using EDGConfigNew;

namespace EDGDeviceBase
{
	/// <summary>
	/// Air peek (packet capture) and AP signal monitor commands of a wireless AP, and the reply data they
	/// fill. Each Async* method sends one command (null when it could not be sent); the caller waits with
	/// WaitForReply, which hands the reply to ApplyWirelessReply. Every reply payload starts with a
	/// ReplyStatus byte.
	/// </summary>
	public abstract partial class WirelessAPClientBase
	{
		#region Reply data
		/// <summary>
		/// Last stop-capture reply.
		/// </summary>
		public AirPeekRemainInfo AirPeekRemainInfo { get; private set; }

		/// <summary>
		/// Last capture status reply.
		/// </summary>
		public AirPeekStatusInfo AirPeekStatus { get; private set; }

		/// <summary>
		/// Result of the last signal scan reply.
		/// </summary>
		public bool ScanSignalReply { get; private set; }

		/// <summary>
		/// Last GETWLANSIGNALAP reply; null when the device had no such slot.
		/// </summary>
		public ScanedRSSIInfo ScanedRSSIInfo { get; private set; }

		/// <summary>
		/// Last GETMONITORAPINFO reply.
		/// </summary>
		public MonitorApStatus MonitorApStatus { get; private set; }
		#endregion

		#region Air peek
		public AdvCommandInfo AsyncStartWlanCapPak(StartWlanCapPkg.CapPacketParam param, StartWlanCapPkg.FtpInformation ftpInfo)
		{
			PacketWriter w = new PacketWriter();
			param.Write(w);
			ftpInfo.Write(w);
			return SendAdvCommand((ushort)AdvWirelessProtocol.AsyncStartAirPeek, w.ToArray());
		}

		public AdvCommandInfo AsyncStopWlanCapPak()
		{
			return SendAdvCommand((ushort)AdvWirelessProtocol.AsyncStopAirPeek, null);
		}

		public AdvCommandInfo AsyncGetAirPeekStatusMsg()
		{
			return SendAdvCommand((ushort)AdvWirelessProtocol.AsyncGetAirPeekStatusMsg, null);
		}
		#endregion

		#region Signal monitor
		public AdvCommandInfo AsyncScanWLanSignalApMSG(ScanWLanSignalApMsg.FtpInformation ftpInfo)
		{
			PacketWriter w = new PacketWriter();
			ftpInfo.Write(w);
			return SendAdvCommand((ushort)AdvWirelessProtocol.SCANWLANSIGNALAP, w.ToArray());
		}

		public AdvCommandInfo AsyncSetSignalApMSG(IList<SetSignalApMsg.ApInfo> apList, DateTime startTime)
		{
			return SendAdvCommand((ushort)AdvWirelessProtocol.SETSIGNALAP, SetSignalApMsg.Write(apList, startTime));
		}

		public AdvCommandInfo AsyncStopSignalApMSG()
		{
			return SendAdvCommand((ushort)AdvWirelessProtocol.STOPSIGNALAP, null);
		}

		/// <summary>
		/// Samples rssiBegin..rssiEnd (inclusive, 1-based) of monitored slot apSlot (1-based).
		/// </summary>
		public AdvCommandInfo AsyncGetWLanSignalApMSG(int apSlot, ushort rssiBegin, ushort rssiEnd)
		{
			byte[] payload = new PacketWriter().U8((byte)apSlot).U16(rssiBegin).U16(rssiEnd).ToArray();
			return SendAdvCommand((ushort)AdvWirelessProtocol.GETWLANSIGNALAP, payload);
		}

		public AdvCommandInfo AsyncGetMonitorApInfoMsg()
		{
			return SendAdvCommand((ushort)AdvWirelessProtocol.GETMONITORAPINFO, null);
		}
		#endregion

		/// <summary>
		/// Takes the data of the air peek and signal monitor replies.
		/// </summary>
		partial void ApplyWirelessReply(ushort replyCode, byte[] payload, ref bool result)
		{
			switch ((AdvWirelessProtocol)replyCode)
			{
				case AdvWirelessProtocol.AsyncStartAirPeekRes:
				case AdvWirelessProtocol.AsyncStopAirPeekRes:
				case AdvWirelessProtocol.AsyncGetAirPeekStatusMsgRes:
				case AdvWirelessProtocol.SCANWLANSIGNALAP:
				case AdvWirelessProtocol.SETSIGNALAP:
				case AdvWirelessProtocol.STOPSIGNALAP:
				case AdvWirelessProtocol.GETWLANSIGNALAP:
				case AdvWirelessProtocol.GETMONITORAPINFO:
					break;
				default:
					return;
			}
			PacketReader r = new PacketReader(payload);
			bool ok = false;
			try
			{
				ok = r.U8() == (byte)ReplyStatus.OK;
				switch ((AdvWirelessProtocol)replyCode)
				{
					case AdvWirelessProtocol.AsyncStopAirPeekRes:
						AirPeekRemainInfo = ok ? AirPeekRemainInfo.Read(r) : new AirPeekRemainInfo(string.Empty);
						break;
					case AdvWirelessProtocol.AsyncGetAirPeekStatusMsgRes:
						AirPeekStatus = ok ? AirPeekStatusInfo.Read(r) : new AirPeekStatusInfo(false, false);
						break;
					case AdvWirelessProtocol.SCANWLANSIGNALAP:
						ScanSignalReply = ok;
						break;
					case AdvWirelessProtocol.GETWLANSIGNALAP:
						ScanedRSSIInfo = ok ? ScanedRSSIInfo.Read(r) : null;
						break;
					case AdvWirelessProtocol.GETMONITORAPINFO:
						MonitorApStatus = ok ? MonitorApStatus.Read(r) : null;
						break;
				}
			}
			catch (ArgumentException)
			{
				// reply too short
				ok = false;
			}
			result &= ok;
		}
	}
}
