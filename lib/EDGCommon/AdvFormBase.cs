using System;
using System.Windows.Forms;

namespace EDGCommon
{
	/// <summary>
	/// Base of the product's forms. Each form keeps its language, layout and resource nodes (most
	/// forms override the three properties to keep them per class) and loads them by class name
	/// with LoadDataNode, which also puts translated texts and stored layout on the controls.
	/// </summary>
	public class AdvFormBase : Form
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

		/// <summary>
		/// Places <paramref name="target"/> next to <paramref name="reference"/>, <paramref name="distance"/>
		/// pixels away in the given direction.
		/// </summary>
		public void AdjustLocation(Control target, Control reference, LocationOffset offset, int distance)
		{
			AdvDataNodeApplier.AdjustLocation(target, reference, offset, distance);
		}
		#endregion
	}
}
