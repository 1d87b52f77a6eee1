using System;
using System.Net;

using EDGConfigBase;

namespace EDGConfigNew.WirelessConfigBackupRestore
{
	/// <summary>
	/// FTP account a device uses to upload its configuration backup or to fetch a configuration to
	/// restore. UserName and Password are the ASCII bytes of the Base64 text of the account.
	/// </summary>
	public class FtpInformation
	{
		public IPAddress IP { get; set; } = IPAddress.Any;
		public ushort Port { get; set; }
		public byte[] UserName { get; set; } = new byte[0];
		public byte[] Password { get; set; } = new byte[0];

		/// <summary>
		/// Payload layout: IP(4) Port(2) UserLength(1) User PasswordLength(1) Password.
		/// </summary>
		public void Write(PacketWriter writer)
		{
			writer.IP(IP).U16(Port).U8((byte)UserName.Length).Bytes(UserName).U8((byte)Password.Length).Bytes(Password);
		}

		public static FtpInformation Read(PacketReader reader)
		{
			FtpInformation info = new FtpInformation();
			info.IP = reader.IP();
			info.Port = reader.U16();
			info.UserName = reader.Bytes(reader.U8());
			info.Password = reader.Bytes(reader.U8());
			return info;
		}
	}
}
