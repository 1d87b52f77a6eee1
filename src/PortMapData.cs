/*
 * Holds one mapping record as plain mutable state: two MAC addresses, two address strings, two
 * ports and a mode value, each exposed through a property with no checks or side effects.
 */
namespace SelvoNix
{
	public class PortMapData
	{
		/// <summary>
		/// The only constructor assigns every field, so these defaults are replaced at
		/// construction, and a null argument leaves its field null.
		/// </summary>
		private EDGCommon.MACAddress mac1 = new EDGCommon.MACAddress();
		private EDGCommon.MACAddress mac2 = new EDGCommon.MACAddress();
		private string addr1 = string.Empty;
		private string addr2 = string.Empty;
		private int devicePort;
		private int systemPort;
		private uint mode;

		public PortMapData(EDGCommon.MACAddress mac1,
						   EDGCommon.MACAddress mac2,
						   string addr1,
						   string addr2,
						   int devicePort,
						   int systemPort,
						   uint mode)
		{
			// Values are stored as given, so negative ports or null references pass through
			// unchanged.
			Mac1 = mac1;
			Mac2 = mac2;
			Addr1 = addr1;
			Addr2 = addr2;
			DevicePort = devicePort;
			SystemPort = systemPort;
			Mode = mode;
		}

		#region Properties

		public EDGCommon.MACAddress Mac1
		{
			get
			{
				return mac1;
			}
			set
			{
				mac1 = value;
			}
		}

		public EDGCommon.MACAddress Mac2
		{
			get
			{
				return mac2;
			}
			set
			{
				mac2 = value;
			}
		}

		public string Addr1
		{
			get
			{
				return addr1;
			}
			set
			{
				addr1 = value;
			}
		}

		public string Addr2
		{
			get
			{
				return addr2;
			}
			set
			{
				addr2 = value;
			}
		}

		public int DevicePort
		{
			get
			{
				return devicePort;
			}
			set
			{
				devicePort = value;
			}
		}

		public int SystemPort
		{
			get
			{
				return systemPort;
			}
			set
			{
				systemPort = value;
			}
		}


		public uint Mode
		{
			get
			{
				return mode;
			}
			// Any uint is accepted; no range is enforced.
			set
			{
				mode = value;
			}
		}
		#endregion
	}
}
