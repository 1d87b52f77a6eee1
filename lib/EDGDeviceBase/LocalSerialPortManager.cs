using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using EDGCommon;
using HostDrivers;

namespace EDGDeviceBase
{
	/// <summary>
	/// Singleton over the host COM ports and the virtual COM ports that the virtual-COM driver maps
	/// to device serial ports.
	/// </summary>
	public class LocalSerialPortManager
	{
		#region Variable Declaration

		private static LocalSerialPortManager m_Instance = null;
		private static readonly object m_InstanceLock = new object();

		private readonly object m_Lock = new object();
		// HostComPortInfo of every virtual port, as last read from the driver.
		private ArrayList m_HostComPorts = new ArrayList();

		/// <summary>
		/// User asked to restore all virtual ports to their defaults; StringValue is the caption.
		/// </summary>
		public event StringEventHandler RestoreVCOM;

		#endregion

		#region Constructors

		private LocalSerialPortManager()
		{
			Reload();
		}

		public static LocalSerialPortManager GetInstance()
		{
			lock (m_InstanceLock)
			{
				if (m_Instance == null)
				{
					m_Instance = new LocalSerialPortManager();
				}
				return m_Instance;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// True while any virtual port is open by an application.
		/// </summary>
		public bool IsEdgPortUsed
		{
			get
			{
				foreach (HostComPortInfo info in GetHostComPorts())
				{
					if (VirtualComDriver.IsPortOpen(info.PortIndex))
					{
						return true;
					}
				}
				return false;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Re-reads the port list from the driver.
		/// </summary>
		public void Reload()
		{
			ArrayList hostComPorts = new ArrayList();
			foreach (KeyValuePair<uint, Dictionary<string, string>> port in VirtualComDriver.ReadTable())
			{
				hostComPorts.Add(HostComPortInfo.FromDriverSettings(port.Key, port.Value));
			}
			lock (m_Lock)
			{
				m_HostComPorts = hostComPorts;
			}
		}

		/// <summary>
		/// True when the COM port exists on the host and is not mapped.
		/// </summary>
		public bool IsComPortFree(uint portIndex)
		{
			return VirtualComDriver.PortExists(portIndex) && FindPort(portIndex) == null;
		}

		/// <summary>
		/// Every free COM index (uint), ascending.
		/// </summary>
		public ArrayList GetUnusedComPortIndex()
		{
			ArrayList unused = new ArrayList();
			for (uint index = VirtualComDriver.FirstPort; index <= VirtualComDriver.LastPort; index++)
			{
				if (IsComPortFree(index))
				{
					unused.Add(index);
				}
			}
			return unused;
		}

		/// <summary>
		/// The first index from which count consecutive COM ports are free; when no such run
		/// exists, the first free index; 0 when none is free.
		/// </summary>
		public uint GetFreeComPortIndex(int count)
		{
			ArrayList unused = GetUnusedComPortIndex();
			for (int i = 0; i < unused.Count; i++)
			{
				int last = i + Math.Max(count, 1) - 1;
				if (last < unused.Count && (uint)unused[last] - (uint)unused[i] == (uint)(last - i))
				{
					return (uint)unused[i];
				}
			}
			return unused.Count > 0 ? (uint)unused[0] : 0;
		}

		/// <summary>
		/// COM indexes (uint) mapped to the serial port devicePort of the device with these
		/// addresses.
		/// </summary>
		public ArrayList GetMappedIndex(string addr1, string addr2, int devicePort)
		{
			ArrayList mapped = new ArrayList();
			foreach (HostComPortInfo info in GetHostComPorts())
			{
				if (info.Port == (uint)devicePort &&
					SameText(info.Addr1, addr1) && SameText(info.Addr2, addr2))
				{
					mapped.Add(info.PortIndex);
				}
			}
			return mapped;
		}

		/// <summary>
		/// COM indexes (uint) mapped to the serial port devicePort of the device with these MAC
		/// addresses.
		/// </summary>
		public ArrayList GetMappedIndex(MACAddress mac1, MACAddress mac2, int devicePort)
		{
			ArrayList mapped = new ArrayList();
			foreach (HostComPortInfo info in GetHostComPorts())
			{
				if (info.Port == (uint)devicePort &&
					SameMac(info.Mac1, mac1) && SameMac(info.Mac2, mac2))
				{
					mapped.Add(info.PortIndex);
				}
			}
			return mapped;
		}

		/// <summary>
		/// Creates the virtual port info.PortIndex with the settings of info, or gives an existing
		/// virtual port there these settings.
		/// </summary>
		public bool MapComPort(HostComPortInfo info, out bool rebootRequired)
		{
			rebootRequired = false;
			if (!VirtualComDriver.PortExists(info.PortIndex))
			{
				return false;
			}
			bool mapped = VirtualComDriver.CreatePort(info.PortIndex, info.ToDriverSettings(), out rebootRequired);
			Reload();
			return mapped;
		}

		public HostComPortEnumerator GetComPortEnumerator()
		{
			return new HostComPortEnumerator(GetHostComPorts());
		}

		#endregion

		#region Tree Node Methods

		// The device manager shows no local-port subtree in this version, so the manager owns no
		// tree node, menu or page.
		public bool ContainsNode(TreeNode node)
		{
			return false;
		}

		public ContextMenu GetContextMenuByNode(TreeNode node)
		{
			return null;
		}

		public Control GetFormByNode(TreeNode node)
		{
			return null;
		}

		#endregion

		#region Private Methods

		private ArrayList GetHostComPorts()
		{
			lock (m_Lock)
			{
				return (ArrayList)m_HostComPorts.Clone();
			}
		}

		private HostComPortInfo FindPort(uint portIndex)
		{
			foreach (HostComPortInfo info in GetHostComPorts())
			{
				if (info.PortIndex == portIndex)
				{
					return info;
				}
			}
			return null;
		}

		private static bool SameText(string a, string b)
		{
			return string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
		}

		private static bool SameMac(MACAddress a, MACAddress b)
		{
			return (a ?? new MACAddress()).Equals(b ?? new MACAddress());
		}

		#endregion
	}
}
