using System;
using System.Net;

using EDGCommon;
using EDGConfigBase;

namespace EDGConfigNew
{
	/// <summary>
	/// Air peek (wireless packet capture) command package. Payload of AsyncStartAirPeek:
	/// <code>
	/// StartTime(4, Unix seconds) Band(1) Channel(2) Management(2) Control(2) Data(2) WirelessMac(6)
	/// FtpIP(4) FtpPort(2) UserNameLength(1) UserName PasswordLength(1) Password
	/// </code>
	/// The device uploads its capture files (*.pcap0) to the FTP account until it is stopped.
	/// </summary>
	public class StartWlanCapPkg
	{
		/// <summary>
		/// Management-frame filter bits; ALL (bit 15) captures every management frame.
		/// </summary>
		public enum MANAGEMENT : ushort
		{
			ALL = 0x8000
		}

		/// <summary>
		/// Control-frame filter bits; ALL (bit 15) captures every control frame.
		/// </summary>
		public enum CONTROL : ushort
		{
			ALL = 0x8000
		}

		/// <summary>
		/// Data-frame filter bits; ALL (bit 15) captures every data frame.
		/// </summary>
		public enum DATA : ushort
		{
			ALL = 0x8000
		}

		/// <summary>
		/// What to capture.
		/// </summary>
		public class CapPacketParam
		{
			public DateTime StartTime { get; set; }
			/// <summary>
			/// 0 = 2.4 GHz, 1 = 5 GHz.
			/// </summary>
			public byte Band { get; set; }
			/// <summary>
			/// Position (1-based) in the channel list of the band.
			/// </summary>
			public ushort Channel { get; set; }
			public MANAGEMENT Management { get; set; }
			public CONTROL Control { get; set; }
			public DATA Data { get; set; }
			/// <summary>
			/// Only frames of this station; the empty address means no filter.
			/// </summary>
			public MACAddress WirelessMac { get; set; } = new MACAddress();
			/// <summary>
			/// Local folder the FTP server stores the captures in (not sent).
			/// </summary>
			public string UploadFolder { get; set; }

			public void Write(PacketWriter w)
			{
				w.U32(MessageTime.ToWire(StartTime)).U8(Band).U16(Channel);
				w.U16((ushort)Management).U16((ushort)Control).U16((ushort)Data).Mac(WirelessMac);
			}

			public static CapPacketParam Read(PacketReader r)
			{
				return new CapPacketParam
				{
					StartTime = MessageTime.FromWire(r.U32()),
					Band = r.U8(),
					Channel = r.U16(),
					Management = (MANAGEMENT)r.U16(),
					Control = (CONTROL)r.U16(),
					Data = (DATA)r.U16(),
					WirelessMac = r.Mac(),
				};
			}
		}

		/// <summary>
		/// Where the AP uploads its captures; user name and password are the ASCII bytes of their Base64 text.
		/// </summary>
		public class FtpInformation
		{
			public IPAddress IP { get; set; }
			public ushort Port { get; set; }
			public byte[] UserName { get; set; }
			public byte[] Password { get; set; }

			public void Write(PacketWriter w)
			{
				w.IP(IP).U16(Port);
				MessageTime.WriteBlock(w, UserName);
				MessageTime.WriteBlock(w, Password);
			}

			public static FtpInformation Read(PacketReader r)
			{
				return new FtpInformation
				{
					IP = r.IP(),
					Port = r.U16(),
					UserName = MessageTime.ReadBlock(r),
					Password = MessageTime.ReadBlock(r),
				};
			}
		}
	}

	/// <summary>
	/// Shared encoding helpers of the wireless tool messages.
	/// </summary>
	internal static class MessageTime
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// A time as Unix seconds.
		/// </summary>
		public static uint ToWire(DateTime time)
		{
			if (time == DateTime.MinValue)
				return 0;
			return (uint)Math.Max(0, (time.ToUniversalTime() - Epoch).TotalSeconds);
		}

		/// <summary>
		/// Local time of Unix seconds (0 = DateTime.MinValue).
		/// </summary>
		public static DateTime FromWire(uint seconds)
		{
			if (seconds == 0)
				return DateTime.MinValue;
			return Epoch.AddSeconds(seconds).ToLocalTime();
		}

		/// <summary>
		/// Length-prefixed bytes (at most 255).
		/// </summary>
		public static void WriteBlock(PacketWriter w, byte[] data)
		{
			data = data ?? new byte[0];
			int length = Math.Min(data.Length, 255);
			byte[] block = new byte[length];
			Array.Copy(data, block, length);
			w.U8((byte)length).Bytes(block);
		}

		public static byte[] ReadBlock(PacketReader r)
		{
			return r.Bytes(r.U8());
		}

		/// <summary>
		/// SSID bytes in a NUL-padded field of 32 bytes.
		/// </summary>
		public static void WriteSSID(PacketWriter w, byte[] ssid)
		{
			byte[] field = new byte[32];
			if (ssid != null)
				Array.Copy(ssid, field, Math.Min(ssid.Length, field.Length));
			w.Bytes(field);
		}
	}
}
