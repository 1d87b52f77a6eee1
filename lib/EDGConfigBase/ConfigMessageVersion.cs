using System;

namespace EDGConfigBase
{
	/// <summary>
	/// Ports and message versions of the discovery/configuration protocol.
	/// A version above MESSAGE_VERSION marks a "new" device; above MESSAGE_VERSION_3 is not supported.
	/// </summary>
	public class ConfigMessageVersion
	{
		public const int MESSAGE_PORT_NORMAL = 5048;
		public const int MESSAGE_PORT_ADVANCE = 5058;

		public const ushort MESSAGE_VERSION = 0x100;
		public const ushort MESSAGE_VERSION_2 = 0x110;
		public const ushort MESSAGE_VERSION_3 = 0x120;
	}

	/// <summary>
	/// Device type codes of the packet header.
	/// </summary>
	public enum ConfigHeaderDeviceType
	{
		/// <summary>
		/// Placed in DeviceType and NodeId of a query: any device answers.
		/// </summary>
		QUERY_DEVICE = 0xFFFF,
	}

	/// <summary>
	/// Command codes of the configuration protocol.
	/// </summary>
	public enum Command : ushort
	{
		CFG_QRY_CMD = 0x0001,
		CFG_QRY_RESP = 0x8001,
	}
}
