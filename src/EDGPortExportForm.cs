using System;
using System.Collections;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	/// <summary>
	/// Lets the user pick the virtual COM ports whose mappings are exported; the picked
	/// HostComPortInfo are added to the list given to SetFormData.
	/// </summary>
	public class EDGPortExportForm : EDGPortListForm
	{
		#region Variable Declaration

		protected static AdvDataNode m_LanguageDataNode = null;
		protected static AdvDataNode m_LayoutDataNode = null;
		protected static AdvDataNode m_ResourceDataNode = null;

		#endregion

		#region Constructors

		public EDGPortExportForm(bool automaticAnswerInstallation)
			: base("EDGPortExportForm", "Export Virtual COM Port Mapping", "Export", automaticAnswerInstallation)
		{
		}

		#endregion

		#region Properties

		public override AdvDataNode LanguageDataNode
		{
			get { return m_LanguageDataNode; }
			set { m_LanguageDataNode = value; }
		}

		public override AdvDataNode LayoutDataNode
		{
			get { return m_LayoutDataNode; }
			set { m_LayoutDataNode = value; }
		}

		public override AdvDataNode ResourceDataNode
		{
			get { return m_ResourceDataNode; }
			set { m_ResourceDataNode = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// portList receives the chosen ports when the user presses OK; it stays empty otherwise.
		/// </summary>
		public void SetFormData(ArrayList portList)
		{
			ArrayList ports = new ArrayList();
			foreach (HostComPortInfo info in LocalSerialPortManager.GetInstance().GetComPortEnumerator())
			{
				if (info.IsEDGVComPort)
				{
					ports.Add(info);
				}
			}
			SetPorts(portList, ports);
		}

		#endregion
	}
}
