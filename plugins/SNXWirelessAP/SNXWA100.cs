/*
 * Describes one device type to the host program by overriding the WirelessAPClientBase properties
 * with fixed values: its type id and model name, group and configuration server port, two Ethernet
 * and two serial ports, and a set of supported features that all return true. Holds no state, so
 * every instance reports the same values.
 */
using System;

using EDGDeviceBase;

namespace SNXWirelessAP
{
	/// <summary>
	/// Device-type plugin: the SNX-WA100 wireless AP client (2 Ethernet ports, 2 serial ports).
	/// </summary>
	public class SNXWA100 : WirelessAPClientBase
	{
		public const ushort TYPE_ID = 0x7A10;
		public const string MODEL_NAME = "SNX-WA100";
		public const int ETH_PORTS = 2;
		public const int COM_PORTS = 2;

		public SNXWA100()
		{
		}

		public override ushort DeviceType { get { return TYPE_ID; } }
		public override string DeviceTypeName { get { return MODEL_NAME; } }
		public override int DeviceGroup { get { return 4; } }
		public override int ConfigServerPort { get { return 5058; } }
		public override int EthPortAmount { get { return ETH_PORTS; } }
		public override int ComPortAmount { get { return COM_PORTS; } }

		public override bool SupportVirtualCOM { get { return true; } }
		public override bool SupportRVCOM { get { return true; } }
		public override bool SupportFirmwareUpdate { get { return true; } }
		public override bool SupportConfigSync { get { return true; } }
		public override bool SupportMultiWirelessAPAutoChannel { get { return true; } }
		public override bool SupportApSignalStrengthMonitor { get { return true; } }
		public override bool SupportGroupBackupRestoreConfiguration { get { return true; } }
	}
}
