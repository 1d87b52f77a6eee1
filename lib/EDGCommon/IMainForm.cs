using System;
using System.Windows.Forms;

namespace EDGCommon
{
	/// <summary>
	/// What the device managers need from the main window.
	/// </summary>
	public interface IMainForm
	{
		Form Form { get; }
		MainMenu MainMenu { get; }
		ToolBar ToolBar { get; }
		AdvTreeViewManager AdvTreeViewManager { get; }
		Panel MainPanel { get; }
		RichTextBox HelpRichTextBox { get; }

		void UpdateProgressBar(object sender, UpdateProgressBarEventArgs e);
		void UpdateStatusBarMessage(object sender, StringEventArgs e);
	}
}
