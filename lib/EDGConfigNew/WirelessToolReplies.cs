using System;
using System.Collections.Generic;

using EDGCommon;
using EDGConfigBase;

namespace EDGConfigNew
{
	/// <summary>
	/// Reply to AsyncStopAirPeek, after the status byte: LastFileName(64).
	/// </summary>
	public class AirPeekRemainInfo
	{
		public AirPeekRemainInfo(string lastFileName)
		{
			LastFileName = lastFileName ?? string.Empty;
		}

		/// <summary>
		/// Base name (before '_' and the extension) of the last capture file the device uploads.
		/// </summary>
		public string LastFileName { get; private set; }

		public void Write(PacketWriter w)
		{
			w.Str(LastFileName, 64);
		}

		public static AirPeekRemainInfo Read(PacketReader r)
		{
			return new AirPeekRemainInfo(r.Str(64));
		}
	}

	/// <summary>
	/// Reply to AsyncGetAirPeekStatusMsg, after the status byte: Flags(1: bit0 2.4 GHz, bit1 5 GHz capture running).
	/// </summary>
	public class AirPeekStatusInfo
	{
		public AirPeekStatusInfo(bool is2GPeeking, bool is5GPeeking)
		{
			Is2GPeeking = is2GPeeking;
			Is5GPeeking = is5GPeeking;
		}

		public bool Is2GPeeking { get; private set; }
		public bool Is5GPeeking { get; private set; }

		public void Write(PacketWriter w)
		{
			w.U8((byte)((Is2GPeeking ? 1 : 0) | (Is5GPeeking ? 2 : 0)));
		}

		public static AirPeekStatusInfo Read(PacketReader r)
		{
			byte flags = r.U8();
			return new AirPeekStatusInfo((flags & 1) != 0, (flags & 2) != 0);
		}
	}

	/// <summary>
	/// Reply to GETWLANSIGNALAP, after the status byte: BSSID(6) Channel(1) Count(2) { RSSI(1, signed dBm) }.
	/// Request payload: Slot(1, 1-based) Begin(2) End(2), an inclusive range of 1-based sample indexes.
	/// </summary>
	public class ScanedRSSIInfo
	{
		public ScanedRSSIInfo(MACAddress bssid, byte channel, List<sbyte> rssis)
		{
			BSSID = bssid;
			Channel = channel;
			RSSIs = rssis;
		}

		public MACAddress BSSID { get; private set; }
		public byte Channel { get; private set; }
		public List<sbyte> RSSIs { get; private set; }

		public void Write(PacketWriter w)
		{
			w.Mac(BSSID).U8(Channel).U16((ushort)RSSIs.Count);
			foreach (sbyte rssi in RSSIs)
				w.U8((byte)rssi);
		}

		public static ScanedRSSIInfo Read(PacketReader r)
		{
			MACAddress bssid = r.Mac();
			byte channel = r.U8();
			List<sbyte> rssis = new List<sbyte>();
			for (int count = r.U16(); count > 0; count--)
				rssis.Add((sbyte)r.U8());
			return new ScanedRSSIInfo(bssid, channel, rssis);
		}
	}

	/// <summary>
	/// One monitored slot of MonitorApStatus; an all-zero BSSID is an empty slot.
	/// </summary>
	public class MonitoredApInfo
	{
		public MonitoredApInfo(MACAddress bssid, byte channel, byte[] ssid)
		{
			BSSID = bssid;
			Channel = channel;
			SSID = ssid;
		}

		public MACAddress BSSID { get; private set; }
		public byte Channel { get; private set; }
		/// <summary>
		/// ASCII, NUL-padded.
		/// </summary>
		public byte[] SSID { get; private set; }
	}

	/// <summary>
	/// Reply to GETMONITORAPINFO, after the status byte:
	/// IsMonitor(1) StartTime(4, Unix seconds) Count(1) { BSSID(6) Channel(1) SSID(32) }.
	/// </summary>
	public class MonitorApStatus
	{
		public MonitorApStatus(bool isMonitor, DateTime startTime, IList<MonitoredApInfo> monitoredList)
		{
			IsMonitor = isMonitor;
			StartTime = startTime;
			MonitoredList = monitoredList;
		}

		/// <summary>
		/// Monitoring still running.
		/// </summary>
		public bool IsMonitor { get; private set; }
		public DateTime StartTime { get; private set; }
		public IList<MonitoredApInfo> MonitoredList { get; private set; }

		public void Write(PacketWriter w)
		{
			w.U8((byte)(IsMonitor ? 1 : 0)).U32(MessageTime.ToWire(StartTime)).U8((byte)MonitoredList.Count);
			foreach (MonitoredApInfo ap in MonitoredList)
			{
				w.Mac(ap.BSSID).U8(ap.Channel);
				MessageTime.WriteSSID(w, ap.SSID);
			}
		}

		public static MonitorApStatus Read(PacketReader r)
		{
			bool isMonitor = r.U8() != 0;
			DateTime startTime = MessageTime.FromWire(r.U32());
			List<MonitoredApInfo> list = new List<MonitoredApInfo>();
			for (int count = r.U8(); count > 0; count--)
				list.Add(new MonitoredApInfo(r.Mac(), r.U8(), r.Bytes(32)));
			return new MonitorApStatus(isMonitor, startTime, list);
		}
	}
}
