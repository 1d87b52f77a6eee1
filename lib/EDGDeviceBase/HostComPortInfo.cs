/*
 * Holds one host COM port, and for a port of the virtual-COM driver also the device address, MAC
 * addresses and serial settings mapped to it. ToDriverSettings turns the fields into the string
 * table the driver keeps, and FromDriverSettings builds an instance back from such a table. When a
 * key is missing or its value does not parse, the field initializer default is kept. The order of
 * m_ExtendedKeys pairs each key with its field on both paths.
 */
using System;
using System.Collections.Generic;

using EDGCommon;

namespace EDGDeviceBase
{
	/// <summary>
	/// One host COM port and, for a virtual port of the driver, its mapping to a device serial port
	/// with the driver settings of the port.
	/// </summary>
	public class HostComPortInfo
	{
		#region Variable Declaration

		private string m_PortName = string.Empty;
		private uint m_PortIndex = 0;
		private bool m_IsEDGVComPort = false;
		/// <summary>
		/// Set only by FromDriverSettings, and true only when every key in m_ExtendedKeys was
		/// present.
		/// </summary>
		private bool m_ValidExtention1 = false;

		/// <summary>
		/// Defaults that FromDriverSettings keeps when the Port, AutoConnect and Mode keys are
		/// missing; for example, a table with no Port key gives port 1.
		/// </summary>
		private uint m_Port = 1;
		private string m_Addr1 = string.Empty;
		private string m_Addr2 = string.Empty;
		private MACAddress m_Mac1 = new MACAddress();
		private MACAddress m_Mac2 = new MACAddress();
		private uint m_Model = 0;
		private uint m_AutoConnect = 1;
		private uint m_Mode = 0;

		private uint m_TcpRecvTimeout = 0;
		private uint m_ConnDelay = 0;
		private uint m_ConnTimeout = 0;
		private uint m_InitDelay = 0;
		private uint m_CloseDelay = 0;
		/// <summary>
		/// Field initializers give the extended settings their defaults, which the reads below keep
		/// when a key is absent; for example, a missing BaudRate stays 9600.
		/// </summary>
		private uint m_BaudRate = 9600;
		private uint m_Parity = 0;
		private uint m_DataBits = 8;
		private uint m_StopBits = 0;
		private uint m_FlowControl = 0;
		private uint m_IgnorePurge = 0;
		private uint m_EnableReadTimout = 0;
		private uint m_ReadTimeout = 0;
		private uint m_EnableSSL = 0;

		#endregion

		#region Constructors

		public HostComPortInfo(string portName, uint portIndex)
		{
			m_PortName = portName;
			m_PortIndex = portIndex;
		}

		#endregion

		#region Properties

		public string PortName { get { return m_PortName; } }
		public uint PortIndex { get { return m_PortIndex; } }

		/// <summary>
		/// True for a port read from the virtual-COM driver's table.
		/// </summary>
		public bool IsEDGVComPort { get { return m_IsEDGVComPort; } }

		/// <summary>
		/// True when the driver holds the extended settings (timeouts, serial parameters) of the port.
		/// </summary>
		public bool ValidExtention1 { get { return m_ValidExtention1; } }

		public uint Port { get { return m_Port; } set { m_Port = value; } }
		public string Addr1 { get { return m_Addr1; } set { m_Addr1 = value; } }
		public string Addr2 { get { return m_Addr2; } set { m_Addr2 = value; } }
		public MACAddress Mac1 { get { return m_Mac1; } set { m_Mac1 = value; } }
		public MACAddress Mac2 { get { return m_Mac2; } set { m_Mac2 = value; } }
		public uint Model { get { return m_Model; } set { m_Model = value; } }
		public uint AutoConnect { get { return m_AutoConnect; } set { m_AutoConnect = value; } }
		public uint Mode { get { return m_Mode; } set { m_Mode = value; } }

		public uint TcpRecvTimeout { get { return m_TcpRecvTimeout; } set { m_TcpRecvTimeout = value; } }
		public uint ConnDelay { get { return m_ConnDelay; } set { m_ConnDelay = value; } }
		public uint ConnTimeout { get { return m_ConnTimeout; } set { m_ConnTimeout = value; } }
		public uint InitDelay { get { return m_InitDelay; } set { m_InitDelay = value; } }
		public uint CloseDelay { get { return m_CloseDelay; } set { m_CloseDelay = value; } }
		public uint BaudRate { get { return m_BaudRate; } set { m_BaudRate = value; } }
		public uint Parity { get { return m_Parity; } set { m_Parity = value; } }
		public uint DataBits { get { return m_DataBits; } set { m_DataBits = value; } }
		public uint StopBits { get { return m_StopBits; } set { m_StopBits = value; } }
		public uint FlowControl { get { return m_FlowControl; } set { m_FlowControl = value; } }
		public uint IgnorePurge { get { return m_IgnorePurge; } set { m_IgnorePurge = value; } }
		public uint EnableReadTimout { get { return m_EnableReadTimout; } set { m_EnableReadTimout = value; } }
		public uint ReadTimeout { get { return m_ReadTimeout; } set { m_ReadTimeout = value; } }
		public uint EnableSSL { get { return m_EnableSSL; } set { m_EnableSSL = value; } }

		#endregion

		#region Driver Table

		/// <summary>
		/// The fourteen extended keys, in the same order as the values array in ToDriverSettings;
		/// reordering one list without the other pairs a key with the wrong field.
		/// </summary>
		private static readonly string[] m_ExtendedKeys = { "TcpRecvTimeout", "ConnDelay", "ConnTimeout", "InitDelay", "CloseDelay",
			"BaudRate", "Parity", "DataBits", "StopBits", "FlowControl", "IgnorePurge", "EnableReadTimout", "ReadTimeout", "EnableSSL" };

		/// <summary>
		/// The settings as the driver stores them for the port.
		/// </summary>
		internal Dictionary<string, string> ToDriverSettings()
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			// Model is written as at least four hex digits with no prefix, for example 255 becomes
			// "00FF", which FromDriverSettings reads back with the hex style.
			settings["Model"] = m_Model.ToString("X4");
			settings["Port"] = m_Port.ToString();
			settings["Addr1"] = m_Addr1 ?? string.Empty;
			settings["Addr2"] = m_Addr2 ?? string.Empty;
			// A null MAC is written as a new MACAddress instead, so the table never holds a null
			// value.
			settings["Mac1"] = (m_Mac1 ?? new MACAddress()).ToString();
			settings["Mac2"] = (m_Mac2 ?? new MACAddress()).ToString();
			settings["AutoConnect"] = m_AutoConnect.ToString();
			settings["Mode"] = m_Mode.ToString();
			uint[] values = { m_TcpRecvTimeout, m_ConnDelay, m_ConnTimeout, m_InitDelay, m_CloseDelay,
				m_BaudRate, m_Parity, m_DataBits, m_StopBits, m_FlowControl, m_IgnorePurge, m_EnableReadTimout, m_ReadTimeout, m_EnableSSL };
			for (int i = 0; i < m_ExtendedKeys.Length; i++)
			{
				settings[m_ExtendedKeys[i]] = values[i].ToString();
			}
			return settings;
		}

		/// <summary>
		/// A virtual port of the driver, read from its table entry.
		/// </summary>
		internal static HostComPortInfo FromDriverSettings(uint portIndex, IDictionary<string, string> settings)
		{
			// The name comes from the index alone, so index 5 gives "COM5".
			HostComPortInfo info = new HostComPortInfo("COM" + portIndex.ToString(), portIndex);
			info.m_IsEDGVComPort = true;
			info.m_Model = ReadUInt(settings, "Model", 0, true);
			info.m_Port = ReadUInt(settings, "Port", 1, false);
			info.m_Addr1 = settings.ContainsKey("Addr1") ? settings["Addr1"] : string.Empty;
			info.m_Addr2 = settings.ContainsKey("Addr2") ? settings["Addr2"] : string.Empty;
			info.m_Mac1 = ReadMac(settings, "Mac1");
			info.m_Mac2 = ReadMac(settings, "Mac2");
			info.m_AutoConnect = ReadUInt(settings, "AutoConnect", 1, false);
			info.m_Mode = ReadUInt(settings, "Mode", 0, false);

			// Each missing key clears the flag. A table that lacks only EnableSSL still gives
			// false, although the other values are read.
			info.m_ValidExtention1 = true;
			foreach (string key in m_ExtendedKeys)
			{
				info.m_ValidExtention1 &= settings.ContainsKey(key);
			}
			// Each field's current value is passed as the default, so a key that is missing or
			// does not parse leaves the initializer value.
			info.m_TcpRecvTimeout = ReadUInt(settings, "TcpRecvTimeout", info.m_TcpRecvTimeout, false);
			info.m_ConnDelay = ReadUInt(settings, "ConnDelay", info.m_ConnDelay, false);
			info.m_ConnTimeout = ReadUInt(settings, "ConnTimeout", info.m_ConnTimeout, false);
			info.m_InitDelay = ReadUInt(settings, "InitDelay", info.m_InitDelay, false);
			info.m_CloseDelay = ReadUInt(settings, "CloseDelay", info.m_CloseDelay, false);
			info.m_BaudRate = ReadUInt(settings, "BaudRate", info.m_BaudRate, false);
			info.m_Parity = ReadUInt(settings, "Parity", info.m_Parity, false);
			info.m_DataBits = ReadUInt(settings, "DataBits", info.m_DataBits, false);
			info.m_StopBits = ReadUInt(settings, "StopBits", info.m_StopBits, false);
			info.m_FlowControl = ReadUInt(settings, "FlowControl", info.m_FlowControl, false);
			info.m_IgnorePurge = ReadUInt(settings, "IgnorePurge", info.m_IgnorePurge, false);
			info.m_EnableReadTimout = ReadUInt(settings, "EnableReadTimout", info.m_EnableReadTimout, false);
			info.m_ReadTimeout = ReadUInt(settings, "ReadTimeout", info.m_ReadTimeout, false);
			info.m_EnableSSL = ReadUInt(settings, "EnableSSL", info.m_EnableSSL, false);
			return info;
		}

		/// <summary>
		/// With NumberStyles.None only plain decimal digits parse, so "-1", " 5" or "0x10" fall
		/// back to the default. With AllowHexSpecifier, "00FF" gives 255 with no prefix. A value
		/// above uint.MaxValue also fails and gives the default.
		/// </summary>
		private static uint ReadUInt(IDictionary<string, string> settings, string key, uint defaultValue, bool hex)
		{
			uint value;
			if (settings.ContainsKey(key) &&
				uint.TryParse(settings[key], hex ? System.Globalization.NumberStyles.AllowHexSpecifier : System.Globalization.NumberStyles.None, null, out value))
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// A missing key or a value MACAddress.TryParse rejects gives a new MACAddress, the same
		/// default the fields start with.
		/// </summary>
		private static MACAddress ReadMac(IDictionary<string, string> settings, string key)
		{
			MACAddress mac;
			if (settings.ContainsKey(key) && MACAddress.TryParse(settings[key], out mac))
			{
				return mac;
			}
			return new MACAddress();
		}

		#endregion
	}
}
