using System;

namespace Ipxconfig.Protocol
{
	/// <summary>
	/// How a restored configuration is applied; the values follow the order of the restore form's mode
	/// combo: everything, everything but the LAN settings, everything with the LAN settings given.
	/// </summary>
	public enum Mode : byte
	{
		All = 0,
		ExceptVLAN = 1,
		ExceptLan = 2,
	}
}
