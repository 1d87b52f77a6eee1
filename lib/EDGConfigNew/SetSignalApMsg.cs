using System;
using System.Collections.Generic;

using EDGCommon;
using EDGConfigBase;

namespace EDGConfigNew
{
	/// <summary>
	/// Monitor start command package (SETSIGNALAP). Payload:
	/// <code>
	/// StartTime(4, Unix seconds) Count(1) { BSSID(6) Channel(1) SSID(32) }
	/// </code>
	/// Slot i + 1 on the device is list entry i.
	/// </summary>
	public class SetSignalApMsg
	{
		/// <summary>
		/// One AP to monitor.
		/// </summary>
		public class ApInfo
		{
			public MACAddress BSSID { get; set; } = new MACAddress();
			/// <summary>
			/// 0 = unknown.
			/// </summary>
			public byte Channel { get; set; }
			/// <summary>
			/// ASCII SSID.
			/// </summary>
			public byte[] SSID { get; set; } = new byte[0];
		}

		public static byte[] Write(IList<ApInfo> apList, DateTime startTime)
		{
			PacketWriter w = new PacketWriter();
			w.U32(MessageTime.ToWire(startTime)).U8((byte)apList.Count);
			foreach (ApInfo ap in apList)
			{
				w.Mac(ap.BSSID).U8(ap.Channel);
				MessageTime.WriteSSID(w, ap.SSID);
			}
			return w.ToArray();
		}

		public static List<ApInfo> Read(byte[] payload, out DateTime startTime)
		{
			PacketReader r = new PacketReader(payload);
			startTime = MessageTime.FromWire(r.U32());
			List<ApInfo> list = new List<ApInfo>();
			for (int count = r.U8(); count > 0; count--)
			{
				list.Add(new ApInfo { BSSID = r.Mac(), Channel = r.U8(), SSID = r.Bytes(32) });
			}
			return list;
		}
	}
}
