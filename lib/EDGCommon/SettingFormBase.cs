using System;
using System.Windows.Forms;

namespace EDGCommon
{
	/// <summary>
	/// Base of the settings pages that the main window shows in its content panel for a settings
	/// node of the tree.
	/// </summary>
	public class SettingFormBase : UserControl
	{
		public SettingFormBase()
		{
		}
	}
}
