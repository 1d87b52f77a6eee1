using System;
using System.Collections;

using EDGCommon;

namespace SelvoNix
{
	/// <summary>
	/// Lets the user pick which ports of a loaded mapping file are restored: the list given to
	/// SetFormData keeps only the picked HostComPortInfo, and is emptied when the user cancels.
	/// </summary>
	public class EDGPortImportForm : EDGPortListForm
	{
		#region Variable Declaration

		protected static AdvDataNode m_LanguageDataNode = null;
		protected static AdvDataNode m_LayoutDataNode = null;
		protected static AdvDataNode m_ResourceDataNode = null;

		#endregion

		#region Constructors

		public EDGPortImportForm(bool automaticAnswerInstallation)
			: base("EDGPortImportForm", "Import Virtual COM Port Mapping", "Import", automaticAnswerInstallation)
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

		public void SetFormData(ArrayList hostComPorts)
		{
			SetPorts(hostComPorts, hostComPorts);
		}

		#endregion
	}
}
