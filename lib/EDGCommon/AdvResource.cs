using System;
using System.IO;

namespace EDGCommon
{
	/// <summary>
	/// Access to the resource settings (Resource.xml beside the program, one node per class) and the
	/// folder of icon and picture files.
	/// </summary>
	public class AdvResource
	{
		/// <summary>
		/// "&lt;program folder&gt;/Resource/", ending with a separator so a file name can be appended.
		/// </summary>
		public static string Path
		{
			get
			{
				return System.IO.Path.Combine(AdvDataStore.ProgramFolder, "Resource") + System.IO.Path.DirectorySeparatorChar;
			}
		}

		/// <summary>
		/// Resource node of a class; an empty node when nothing overrides the built-in file names.
		/// </summary>
		public static AdvDataNode GetDataNode(string name)
		{
			return AdvDataStore.Resource[name];
		}
	}
}
