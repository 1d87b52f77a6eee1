using System;
using System.IO;

namespace EDGCommon
{
	/// <summary>
	/// The language, resource and layout trees, each read once from its XML file beside the program
	/// (Language.xml, Resource.xml, Layout.xml). A missing or unreadable file gives an empty tree,
	/// so every lookup falls back to the English default in the code.
	/// </summary>
	internal class AdvDataStore
	{
		#region Member Variables
		private static readonly object m_Lock = new object();
		private static AdvXmlDataNode m_Language;
		private static AdvXmlDataNode m_Resource;
		private static AdvXmlDataNode m_Layout;
		#endregion

		#region Properties
		public static string ProgramFolder
		{
			get
			{
				return AppDomain.CurrentDomain.BaseDirectory;
			}
		}

		public static AdvDataNode Language
		{
			get
			{
				lock (m_Lock)
				{
					return m_Language ?? (m_Language = Load("Language.xml"));
				}
			}
		}

		public static AdvDataNode Resource
		{
			get
			{
				lock (m_Lock)
				{
					return m_Resource ?? (m_Resource = Load("Resource.xml"));
				}
			}
		}

		public static AdvDataNode Layout
		{
			get
			{
				lock (m_Lock)
				{
					return m_Layout ?? (m_Layout = Load("Layout.xml"));
				}
			}
		}
		#endregion

		#region Private Methods
		private static AdvXmlDataNode Load(string fileName)
		{
			AdvXmlDataNode root = new AdvXmlDataNode();
			string path = Path.Combine(ProgramFolder, fileName);
			if (File.Exists(path))
				root.LoadFromXMLFile(path);
			// These trees are read-only: Save() never writes them back.
			root.FileName = null;
			return root;
		}
		#endregion
	}
}
