using System;

namespace EDGCommon
{
	/// <summary>
	/// Access to the translation texts (Language.xml beside the program, one node per class).
	/// </summary>
	public class AdvLanguage
	{
		/// <summary>
		/// Language node of a class, e.g. "DeviceManager"; an empty node when there is no translation.
		/// </summary>
		public static AdvDataNode GetDataNode(string name)
		{
			return AdvDataStore.Language[name];
		}
	}
}
