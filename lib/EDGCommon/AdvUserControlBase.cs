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
		#region Properties
		public virtual AdvDataNode LanguageDataNode { get; set; }

		public virtual AdvDataNode LayoutDataNode { get; set; }

		public virtual AdvDataNode ResourceDataNode { get; set; }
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
