using System;
using System.Net;
using System.Text;

using EDGConfigBase;

namespace EDGConfigNew.WirelessConfigBackupRestore
{
	/// <summary>
	/// What a device restores: the file CfgFile from the FTP account, applied by BackupMode
	/// (Ipxconfig.Protocol.Mode: 0 all, 1 all but the LAN settings, 2 all with the LAN settings below;
	/// Protocol 1 = DHCP, 0 = the static IP, SubnetMask and Gateway).
	/// </summary>
	public class RestoreData
	{
		public byte BackupMode { get; set; }
		public byte Protocol { get; set; }
		public IPAddress IP { get; set; } = IPAddress.Any;
		public IPAddress SubnetMask { get; set; } = IPAddress.Any;
		public IPAddress Gateway { get; set; } = IPAddress.Any;
		public string CfgFile { get; set; } = string.Empty;

		/// <summary>
		/// Payload layout: BackupMode(1) Protocol(1) IP(4) SubnetMask(4) Gateway(4) CfgFile(128, UTF-8).
		/// </summary>
		public void Write(PacketWriter writer)
		{
			writer.U8(BackupMode).U8(Protocol).IP(IP).IP(SubnetMask).IP(Gateway).Str(CfgFile, 128);
		}

		public static RestoreData Read(PacketReader reader)
		{
			RestoreData data = new RestoreData();
			data.BackupMode = reader.U8();
			data.Protocol = reader.U8();
			data.IP = reader.IP();
			data.SubnetMask = reader.IP();
			data.Gateway = reader.IP();
			data.CfgFile = reader.Str(128);
			return data;
		}
	}
}
