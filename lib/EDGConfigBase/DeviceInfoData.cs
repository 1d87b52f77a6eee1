using System;
using System.Collections.Generic;
using System.Net;

using EDGCommon;

namespace EDGConfigBase
{
	/// <summary>
	/// First byte of the payload of every reply to a unicast command.
	/// </summary>
	public enum ReplyStatus : byte
	{
		OK = 0,
		Failed = 1,
		Locked = 2,
	}

	/// <summary>
	/// Addresses of one Ethernet port.
	/// </summary>
	public class DevicePortInfo
	{
		public IPAddress IP = IPAddress.Any;
		public IPAddress Mask = IPAddress.Any;
		public IPAddress Gateway = IPAddress.Any;
		public MACAddress MAC = new MACAddress();
	}

	/// <summary>
	/// Radio of one wireless band (index 0 = 2.4 GHz, 1 = 5 GHz).
	/// </summary>
	public class WirelessBandInfo
	{
		public MACAddress BSSID = new MACAddress();
		public string SSID = string.Empty;
		public byte Channel;
	}

	/// <summary>
	/// Payload of a query reply (CFG_QRY_RESP), written by the device and read by the program:
	/// <code>
	/// Name(32) FirmwareMajor(1) FirmwareMinor(1) Flags(1: bit0 password protected)
	/// PortCount(1) { IP(4) Mask(4) Gateway(4) MAC(6) } BandCount(1) { BSSID(6) SSID(32) Channel(1) }
	/// </code>
	/// The set-config payload (SETDEVICECONFIG) is Name(32) PortCount(1) { IP(4) Mask(4) Gateway(4) }.
	/// </summary>
	public class DeviceInfoData
	{
		public const int NameLength = 32;
		public const int SSIDLength = 32;

		public string Name = string.Empty;
		public byte FirmwareMajor;
		public byte FirmwareMinor;
		public bool PasswordProtected;
		public List<DevicePortInfo> Ports = new List<DevicePortInfo>();
		public List<WirelessBandInfo> Bands = new List<WirelessBandInfo>();

		public byte[] Write()
		{
			PacketWriter w = new PacketWriter();
			w.Str(Name, NameLength).U8(FirmwareMajor).U8(FirmwareMinor).U8((byte)(PasswordProtected ? 1 : 0));
			w.U8((byte)Ports.Count);
			foreach (DevicePortInfo port in Ports)
				w.IP(port.IP).IP(port.Mask).IP(port.Gateway).Mac(port.MAC);
			w.U8((byte)Bands.Count);
			foreach (WirelessBandInfo band in Bands)
				w.Mac(band.BSSID).Str(band.SSID, SSIDLength).U8(band.Channel);
			return w.ToArray();
		}

		/// <summary>
		/// Null when the payload is too short.
		/// </summary>
		public static DeviceInfoData Read(byte[] payload)
		{
			try
			{
				PacketReader r = new PacketReader(payload);
				DeviceInfoData info = new DeviceInfoData();
				info.Name = r.Str(NameLength);
				info.FirmwareMajor = r.U8();
				info.FirmwareMinor = r.U8();
				info.PasswordProtected = (r.U8() & 1) != 0;
				int portCount = r.U8();
				for (int i = 0; i < portCount; i++)
				{
					DevicePortInfo port = new DevicePortInfo();
					port.IP = r.IP();
					port.Mask = r.IP();
					port.Gateway = r.IP();
					port.MAC = r.Mac();
					info.Ports.Add(port);
				}
				int bandCount = r.U8();
				for (int i = 0; i < bandCount; i++)
				{
					WirelessBandInfo band = new WirelessBandInfo();
					band.BSSID = r.Mac();
					band.SSID = r.Str(SSIDLength);
					band.Channel = r.U8();
					info.Bands.Add(band);
				}
				return info;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		public byte[] WriteConfig()
		{
			PacketWriter w = new PacketWriter();
			w.Str(Name, NameLength).U8((byte)Ports.Count);
			foreach (DevicePortInfo port in Ports)
				w.IP(port.IP).IP(port.Mask).IP(port.Gateway);
			return w.ToArray();
		}

		/// <summary>
		/// Null when the payload is too short.
		/// </summary>
		public static DeviceInfoData ReadConfig(byte[] payload)
		{
			try
			{
				PacketReader r = new PacketReader(payload);
				DeviceInfoData info = new DeviceInfoData();
				info.Name = r.Str(NameLength);
				int portCount = r.U8();
				for (int i = 0; i < portCount; i++)
				{
					DevicePortInfo port = new DevicePortInfo();
					port.IP = r.IP();
					port.Mask = r.IP();
					port.Gateway = r.IP();
					info.Ports.Add(port);
				}
				return info;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}
	}
}
