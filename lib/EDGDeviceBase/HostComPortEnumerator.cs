using System;
using System.Collections;

using HostDrivers;

namespace EDGDeviceBase
{
	/// <summary>
	/// The host COM ports as the virtual-COM driver reported them when the enumerator was made;
	/// writes the settings of a virtual port back to the driver.
	/// </summary>
	public class HostComPortEnumerator : IEnumerable
	{
		private ArrayList m_HostComPorts = null;

		internal HostComPortEnumerator(ArrayList hostComPorts)
		{
			m_HostComPorts = hostComPorts;
		}

		public IEnumerator GetEnumerator()
		{
			return m_HostComPorts.GetEnumerator();
		}

		/// <summary>
		/// Writes the settings of an existing virtual port; false when the port is no virtual port
		/// of the driver or the driver refuses.
		/// </summary>
		public bool UpdateEDGComPort(HostComPortInfo info)
		{
			return VirtualComDriver.UpdatePort(info.PortIndex, info.ToDriverSettings());
		}
	}
}
