using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace EDGCommon
{
	/// <summary>
	/// One node of a settings, language or resource tree. A node has a name, an optional text value
	/// and child nodes; the tree is read from and written to XML by AdvXmlDataNode.
	/// Reading a child that does not exist creates it as a new empty node (never null), so a node
	/// read for a group with nothing below it is still saved.
	/// </summary>
	public class AdvDataNode
	{
		#region Member Variables
		protected string m_NodeName;
		protected string m_Text;
		protected AdvDataNode m_Parent;
		protected bool m_Attached = true;
		protected ArrayList m_ChildNodes = new ArrayList();
		// Children handed out by the indexer but not written yet, so the same object is returned
		// again for the same name.
		protected Hashtable m_PendingNodes = new Hashtable();
		#endregion

		#region Constructors
		protected AdvDataNode(string nodeName)
		{
			m_NodeName = nodeName;
		}

		protected AdvDataNode(string nodeName, AdvDataNode parent)
		{
			m_NodeName = nodeName;
			m_Parent = parent;
			m_Attached = false;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Child node by name; created on demand, never null.
		/// </summary>
		public AdvDataNode this[string key]
		{
			get
			{
				lock (SyncRoot)
				{
					foreach (AdvDataNode child in m_ChildNodes)
					{
						if (child.m_NodeName == key)
							return child;
					}
					AdvDataNode created = new AdvDataNode(key, this);
					created.Attach();
					return created;
				}
			}
		}

		/// <summary>
		/// Value of the node; null when the node holds no value.
		/// </summary>
		public string Text
		{
			get
			{
				return m_Text;
			}
			set
			{
				lock (SyncRoot)
				{
					m_Text = value;
					Attach();
				}
			}
		}

		public string NodeName
		{
			get
			{
				return m_NodeName;
			}
			set
			{
				lock (SyncRoot)
				{
					if (m_Parent != null && !m_Attached)
					{
						m_Parent.m_PendingNodes.Remove(m_NodeName);
						m_NodeName = value;
						m_Parent.m_PendingNodes[m_NodeName] = this;
					}
					else
					{
						m_NodeName = value;
					}
				}
			}
		}

		/// <summary>
		/// Live list of the child nodes (AdvDataNode).
		/// </summary>
		public ArrayList ChildNodes
		{
			get
			{
				return m_ChildNodes;
			}
		}

		/// <summary>
		/// Top node of the tree this node belongs to.
		/// </summary>
		public AdvDataNode Root
		{
			get
			{
				AdvDataNode node = this;
				while (node.m_Parent != null)
					node = node.m_Parent;
				return node;
			}
		}

		/// <summary>
		/// One lock object for the whole tree.
		/// </summary>
		protected object SyncRoot
		{
			get
			{
				return Root;
			}
		}
		#endregion

		#region Public Methods
		public bool IsNodeExists(string name)
		{
			lock (SyncRoot)
			{
				foreach (AdvDataNode child in m_ChildNodes)
				{
					if (child.m_NodeName == name)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Removes all children.
		/// </summary>
		public void Clear()
		{
			lock (SyncRoot)
			{
				m_ChildNodes.Clear();
				m_PendingNodes.Clear();
			}
		}

		/// <summary>
		/// Writes the whole tree back to the file it came from (see AdvXmlDataNode).
		/// </summary>
		public virtual bool Save()
		{
			AdvDataNode root = Root;
			if (root != this)
				return root.Save();
			return false;
		}

		public string GetString(string defaultValue)
		{
			string text = m_Text;
			if (text == null)
				return defaultValue;
			return text;
		}

		public int GetInt32(int defaultValue)
		{
			int value;
			if (Int32.TryParse(Trimmed(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				return value;
			return defaultValue;
		}

		public uint GetUInt32(uint defaultValue)
		{
			uint value;
			if (UInt32.TryParse(Trimmed(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				return value;
			return defaultValue;
		}

		/// <summary>
		/// Text read as hex without prefix ("001A" gives 0x1A); the default when missing or bad.
		/// </summary>
		public ushort GetUInt16InHex(ushort defaultValue)
		{
			string text = Trimmed();
			if (text != null && text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				text = text.Substring(2);
			ushort value;
			if (UInt16.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
				return value;
			return defaultValue;
		}

		/// <summary>
		/// "true"/"false" in any case, or a number (0 = false).
		/// </summary>
		public bool GetBoolean(bool defaultValue)
		{
			string text = Trimmed();
			bool value;
			if (Boolean.TryParse(text, out value))
				return value;
			int number;
			if (Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				return number != 0;
			return defaultValue;
		}

		public override string ToString()
		{
			return m_NodeName;
		}
		#endregion

		#region XML
		/// <summary>
		/// Replaces name, value and children of this node with those of an XML element.
		/// </summary>
		protected internal void ReadElement(XmlElement element)
		{
			lock (SyncRoot)
			{
				m_NodeName = XmlConvert.DecodeName(element.LocalName);
				m_ChildNodes.Clear();
				m_PendingNodes.Clear();
				m_Text = null;
				foreach (XmlNode xmlNode in element.ChildNodes)
				{
					if (xmlNode is XmlElement)
					{
						AdvDataNode child = new AdvDataNode(null, this);
						child.ReadElement((XmlElement)xmlNode);
						child.m_Attached = true;
						m_ChildNodes.Add(child);
					}
					else if (xmlNode is XmlText || xmlNode is XmlCDataSection || xmlNode is XmlSignificantWhitespace)
					{
						m_Text = (m_Text ?? String.Empty) + xmlNode.Value;
					}
				}
				// <Key></Key> holds an empty value, <Key/> none.
				if (m_Text == null && !element.IsEmpty && !element.HasChildNodes)
					m_Text = String.Empty;
			}
		}

		protected internal XmlElement WriteElement(XmlDocument document)
		{
			lock (SyncRoot)
			{
				XmlElement element = document.CreateElement(XmlConvert.EncodeLocalName(m_NodeName));
				if (m_Text != null)
				{
					if (m_Text.Length > 0)
						element.AppendChild(document.CreateTextNode(m_Text));
					else
						element.IsEmpty = false;
				}
				foreach (AdvDataNode child in m_ChildNodes)
					element.AppendChild(child.WriteElement(document));
				return element;
			}
		}
		#endregion

		#region Private Methods
		private string Trimmed()
		{
			string text = m_Text;
			return text == null ? null : text.Trim();
		}

		/// <summary>
		/// A node handed out by the indexer joins its parent (and the parent its own parent) once a
		/// value is written into it.
		/// </summary>
		protected void Attach()
		{
			if (m_Attached || m_Parent == null)
				return;
			m_Parent.Attach();
			if (m_Parent.m_PendingNodes[m_NodeName] == this)
				m_Parent.m_PendingNodes.Remove(m_NodeName);
			m_Parent.m_ChildNodes.Add(this);
			m_Attached = true;
		}
		#endregion
	}
}
