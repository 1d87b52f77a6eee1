// Stand-in for the Windows virtual-COM driver that LocalSerialPortManager drives: the driver's
// table of the virtual COM ports it created (one entry per port with that port's settings) is
// kept in an XML file beside the program's settings. COM1..COM256 exist on this host; a port is
// free unless the table maps it. A port counts as open while its entry carries Open="1".
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace HostDrivers
{
	public static class VirtualComDriver
	{
		public const uint FirstPort = 1;
		public const uint LastPort = 256;
		public const string TableFileName = "VirtualComPorts.xml";

		private static readonly object m_Lock = new object();
		private static string m_TableFolder = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// Folder of the port table: the folder of the program's settings (the exe folder).
		/// </summary>
		public static string TableFolder
		{
			get { return m_TableFolder; }
			set { m_TableFolder = value; }
		}

		public static string TablePath
		{
			get { return Path.Combine(m_TableFolder, TableFileName); }
		}

		public static bool PortExists(uint index)
		{
			return index >= FirstPort && index <= LastPort;
		}

		/// <summary>
		/// Every port in the table, by COM index, with its settings.
		/// </summary>
		public static SortedDictionary<uint, Dictionary<string, string>> ReadTable()
		{
			lock (m_Lock)
			{
				SortedDictionary<uint, Dictionary<string, string>> table = new SortedDictionary<uint, Dictionary<string, string>>();
				XmlDocument doc = Load();
				foreach (XmlElement port in doc.DocumentElement.SelectNodes("Port"))
				{
					uint index;
					if (!uint.TryParse(port.GetAttribute("Index"), out index) || !PortExists(index))
					{
						continue;
					}
					Dictionary<string, string> settings = new Dictionary<string, string>();
					foreach (XmlAttribute attribute in port.Attributes)
					{
						if (attribute.Name != "Index")
						{
							settings[attribute.Name] = attribute.Value;
						}
					}
					table[index] = settings;
				}
				return table;
			}
		}

		/// <summary>
		/// Installs a virtual port at the index, or replaces the settings of the one there.
		/// </summary>
		public static bool CreatePort(uint index, IDictionary<string, string> settings, out bool rebootRequired)
		{
			rebootRequired = false;
			return Write(index, settings, true);
		}

		/// <summary>
		/// Changes the settings of an existing virtual port; false when the driver has no port there.
		/// </summary>
		public static bool UpdatePort(uint index, IDictionary<string, string> settings)
		{
			return Write(index, settings, false);
		}

		public static bool IsPortOpen(uint index)
		{
			Dictionary<string, string> settings;
			return ReadTable().TryGetValue(index, out settings) && settings.ContainsKey("Open") && settings["Open"] == "1";
		}

		private static bool Write(uint index, IDictionary<string, string> settings, bool create)
		{
			if (!PortExists(index))
			{
				return false;
			}
			lock (m_Lock)
			{
				try
				{
					XmlDocument doc = Load();
					XmlElement port = (XmlElement)doc.DocumentElement.SelectSingleNode("Port[@Index='" + index + "']");
					if (port == null)
					{
						if (!create)
						{
							return false;
						}
						port = doc.CreateElement("Port");
						port.SetAttribute("Index", index.ToString());
						port.SetAttribute("Open", "0");
						doc.DocumentElement.AppendChild(port);
					}
					foreach (KeyValuePair<string, string> setting in settings)
					{
						port.SetAttribute(setting.Key, setting.Value ?? string.Empty);
					}
					doc.Save(TablePath);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		private static XmlDocument Load()
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				if (File.Exists(TablePath))
				{
					doc.Load(TablePath);
				}
			}
			catch (XmlException)
			{
				doc = new XmlDocument();
			}
			if (doc.DocumentElement == null)
			{
				doc.AppendChild(doc.CreateElement("VirtualComPorts"));
			}
			return doc;
		}
	}
}
