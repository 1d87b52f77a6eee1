using System;
using System.Net;

using EDGConfigBase;

namespace EDGConfigNew
{
	/// <summary>
	/// Signal scan command package (SCANWLANSIGNALAP). Payload:
	/// <code>
	/// FtpIP(4) FtpPort(2) Band(1) UserNameLength(1) UserName PasswordLength(1) Password
	/// </code>
	/// The AP scans the band and uploads its scan file (lines "BSSID|channel|signal|SSID") to the FTP
	/// account before it replies.
	/// </summary>
	public class ScanWLanSignalApMsg
	{
		/// <summary>
		/// Where the AP uploads its scan file, plus the band to scan; user name and password are the ASCII
		/// bytes of their Base64 text.
		/// </summary>
		public class FtpInformation
		{
			public IPAddress IP { get; set; }
			public ushort Port { get; set; }
			/// <summary>
			/// 0 = 2.4 GHz, 1 = 5 GHz.
			/// </summary>
			public byte Band { get; set; }
			public byte[] UserName { get; set; }
			public byte[] Password { get; set; }

			public void Write(PacketWriter w)
			{
				w.IP(IP).U16(Port).U8(Band);
				MessageTime.WriteBlock(w, UserName);
				MessageTime.WriteBlock(w, Password);
			}

			public static FtpInformation Read(PacketReader r)
			{
				return new FtpInformation
				{
					IP = r.IP(),
					Port = r.U16(),
					Band = r.U8(),
					UserName = MessageTime.ReadBlock(r),
					Password = MessageTime.ReadBlock(r),
				};
			}
		}
	}
}
