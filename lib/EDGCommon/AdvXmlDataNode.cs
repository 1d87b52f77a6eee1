using System;
using System.IO;
using System.Text;
using System.Xml;

namespace EDGCommon
{
	/// <summary>
	/// Root of an AdvDataNode tree that is kept in a file. The file the tree was loaded from (or
	/// last saved to) is remembered, so Save() on any node of the tree writes it back.
	/// </summary>
	public class AdvXmlDataNode : AdvDataNode
	{
		#region Member Variables
		protected string m_FileName;
		#endregion

		#region Constructors
		public AdvXmlDataNode()
			: base("Root")
		{
		}

		/// <summary>
		/// Tree kept in <paramref name="fileName"/>: loaded when the file exists, otherwise empty;
		/// the file is created by the first Save().
		/// </summary>
		public AdvXmlDataNode(string fileName)
			: this()
		{
			if (File.Exists(fileName))
				LoadFromXMLFile(fileName);
			m_FileName = fileName;
		}
		#endregion

		#region Properties
		/// <summary>
		/// File that Save() writes.
		/// </summary>
		internal string FileName
		{
			get
			{
				return m_FileName;
			}
			set
			{
				m_FileName = value;
			}
		}
		#endregion

		#region Public Methods
		public bool LoadFromXMLFile(string fileName)
		{
			try
			{
				XmlDocument document = new XmlDocument();
				document.Load(fileName);
				if (document.DocumentElement == null)
					return false;
				ReadElement(document.DocumentElement);
				m_FileName = fileName;
				return true;
			}
			catch (Exception ex)
			{
				AdvLog.WriteLog(MsgLevel.Low, "LoadFromXMLFile " + fileName + ": " + ex.Message, ToString());
				return false;
			}
		}

		/// <summary>
		/// Reads an INI file: each [section] becomes a child node, each key=value line a node under
		/// it with the value as text. Section and key names pass through AdvString.GetLegalString,
		/// so "[EDG COMPORT MAPPING]" is found as GetLegalString("EDG COMPORT MAPPING").
		/// Lines starting with ';' or '#' are comments. False when the file cannot be read or holds
		/// no section.
		/// </summary>
		public bool LoadFromINIFile(string fileName)
		{
			string[] lines;
			try
			{
				lines = File.ReadAllLines(fileName, Encoding.Default);
			}
			catch (Exception ex)
			{
				AdvLog.WriteLog(MsgLevel.Low, "LoadFromINIFile " + fileName + ": " + ex.Message, ToString());
				return false;
			}

			lock (SyncRoot)
			{
				Clear();
				m_Text = null;
				AdvDataNode section = null;
				bool anySection = false;
				foreach (string rawLine in lines)
				{
					string line = rawLine.Trim();
					if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
						continue;
					if (line.StartsWith("[") && line.EndsWith("]"))
					{
						section = this[AdvString.GetLegalString(line.Substring(1, line.Length - 2).Trim())];
						section.Text = null;
						anySection = true;
						continue;
					}
					int equal = line.IndexOf('=');
					if (section == null || equal <= 0)
						continue;
					string key = line.Substring(0, equal).Trim();
					string value = line.Substring(equal + 1).Trim();
					section[AdvString.GetLegalString(key)].Text = value;
				}
				if (!anySection)
					Clear();
				return anySection;
			}
		}

		public bool SaveToXMLFile(string fileName)
		{
			try
			{
				XmlDocument document = new XmlDocument();
				document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
				document.AppendChild(WriteElement(document));

				string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
				if (!Directory.Exists(folder))
					Directory.CreateDirectory(folder);

				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.IndentChars = "\t";
				settings.Encoding = new UTF8Encoding(false);
				// Written beside and then moved over the old file, so a failed write keeps it.
				string tempFile = fileName + ".tmp";
				using (XmlWriter writer = XmlWriter.Create(tempFile, settings))
				{
					document.Save(writer);
				}
				if (File.Exists(fileName))
					File.Delete(fileName);
				File.Move(tempFile, fileName);
				m_FileName = fileName;
				return true;
			}
			catch (Exception ex)
			{
				AdvLog.WriteLog(MsgLevel.Error, "SaveToXMLFile " + fileName + ": " + ex.Message, ToString());
				return false;
			}
		}

		/// <summary>
		/// Writes the tree to the file it was loaded from or last saved to.
		/// </summary>
		public override bool Save()
		{
			if (m_FileName == null)
				return false;
			lock (SyncRoot)
			{
				return SaveToXMLFile(m_FileName);
			}
		}
		#endregion
	}
}
