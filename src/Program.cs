using System;
using System.IO;
using System.Windows.Forms;

using EDGCommon;

namespace SelvoNix
{
	/////////////////////////////////////////////////
	// class Program
	/////////////////////////////////////////////////
	public static class Program
	{
		/// <summary>
		/// Settings file beside the program; created by the first save.
		/// </summary>
		public const string SettingsFileName = "SelvoNix.settings.xml";

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			MainForm mainForm = CreateMainForm(Path.Combine(Application.StartupPath, SettingsFileName));
			Application.Run(mainForm);
		}

		/// <summary>
		/// Loads the settings root from <paramref name="settingsFile"/> and builds the main window
		/// with both managers initiated. Main uses it with the file beside the program.
		/// </summary>
		internal static MainForm CreateMainForm(string settingsFile)
		{
			AdvXmlDataNode root = new AdvXmlDataNode(settingsFile);
			return new MainForm(root);
		}
	}
}
