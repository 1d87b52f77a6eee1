using System;
using System.Windows.Forms;

namespace EDGCommon
{
	/// <summary>
	/// Base of the product's user controls (wizard pages), the UserControl counterpart of
	/// AdvFormBase: language, layout and resource nodes loaded by class name with LoadDataNode,
	/// which also puts translated texts and stored layout on the controls.
	/// </summary>
	public class AdvUserControlBase : UserControl
	{
		#region Member Variables
		private AdvDataNode m_LanguageNode;
		private AdvDataNode m_LayoutNode;
		private AdvDataNode m_ResourceNode;
		#endregion

		#region Constructors
		public AdvUserControlBase()
		{
		}
		#endregion

		#region Properties
		public virtual AdvDataNode LanguageDataNode
		{
			get
			{
				return m_LanguageNode;
			}
			set
			{
				m_LanguageNode = value;
			}
		}

		public virtual AdvDataNode LayoutDataNode
		{
			get
			{
				return m_LayoutNode;
			}
			set
			{
				m_LayoutNode = value;
			}
		}

		public virtual AdvDataNode ResourceDataNode
		{
			get
			{
				return m_ResourceNode;
			}
			set
			{
				m_ResourceNode = value;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Sets the three nodes of <paramref name="name"/> through the properties and applies the
		/// language texts and layout to the controls.
		/// </summary>
		public void LoadDataNode(string name)
		{
			LanguageDataNode = AdvLanguage.GetDataNode(name);
			LayoutDataNode = AdvDataStore.Layout[name];
			ResourceDataNode = AdvResource.GetDataNode(name);
			AdvDataNodeApplier.Apply(this, LanguageDataNode, LayoutDataNode);
		}
		#endregion
	}
}
