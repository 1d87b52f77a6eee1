using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace EDGCommon
{
	/// <summary>
	/// Owner of the main TreeView and its ImageList. Every change of the tree goes through here
	/// and runs on the tree's UI thread (Invoke when called from another thread). Images are
	/// registered under a key; nodes name their image by key. Index 0 of the ImageList is a blank
	/// image used for nodes without a known key.
	/// </summary>
	public class AdvTreeViewManager
	{
		#region Member Variables
		/// <summary>
		/// The managed tree.
		/// </summary>
		public TreeView treeView;

		private readonly object m_Lock = new object();
		private ImageList m_ImageList;
		private Hashtable m_NameToImageIndex = new Hashtable();
		// Registered images in index order (index 0 = blank).
		private ArrayList m_Images = new ArrayList();
		#endregion

		#region Events
		/// <summary>
		/// Raised on the UI thread after an image was added.
		/// </summary>
		public event EventHandler ImageAdded;
		#endregion

		#region Constructors
		public AdvTreeViewManager(TreeView tree)
		{
			treeView = tree;
			m_ImageList = tree.ImageList;
			if (m_ImageList == null)
			{
				m_ImageList = new ImageList();
				m_ImageList.ColorDepth = ColorDepth.Depth32Bit;
				m_ImageList.ImageSize = new Size(16, 16);
			}
			m_ImageList.Images.Clear();
			m_Images.Add(new Bitmap(m_ImageList.ImageSize.Width, m_ImageList.ImageSize.Height));
			m_ImageList.Images.Add((Image)m_Images[0]);
			tree.ImageList = m_ImageList;
			tree.ImageIndex = 0;
			tree.SelectedImageIndex = 0;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Copy of the image key -> ImageList index table.
		/// </summary>
		public Hashtable NameToImageIndexTable
		{
			get
			{
				lock (m_Lock)
				{
					return (Hashtable)m_NameToImageIndex.Clone();
				}
			}
		}
		#endregion

		#region Images
		/// <summary>
		/// Registers an image under a key (a known key gets the new image). UpdateImageList puts the
		/// registered images into the tree's ImageList.
		/// </summary>
		public void AddImage(string key, Bitmap image)
		{
			if (key == null || image == null)
				return;
			lock (m_Lock)
			{
				if (m_NameToImageIndex.ContainsKey(key))
				{
					m_Images[(int)m_NameToImageIndex[key]] = image;
				}
				else
				{
					m_NameToImageIndex[key] = m_Images.Count;
					m_Images.Add(image);
				}
			}
			RunOnTree(delegate
			{
				EventHandler handler = ImageAdded;
				if (handler != null)
					handler(this, EventArgs.Empty);
			});
		}

		public void UpdateImageList()
		{
			RunOnTree(delegate
			{
				lock (m_Lock)
				{
					for (int i = 0; i < m_Images.Count; i++)
					{
						if (i < m_ImageList.Images.Count)
							m_ImageList.Images[i] = (Image)m_Images[i];
						else
							m_ImageList.Images.Add((Image)m_Images[i]);
					}
				}
				treeView.Refresh();
			});
		}

		public Image GetImageByIndex(int index)
		{
			lock (m_Lock)
			{
				if (index < 0 || index >= m_Images.Count)
					return null;
				return (Image)m_Images[index];
			}
		}

		/// <summary>
		/// Index of the image of key, else of the longest registered key it starts with (a device
		/// node's key is its type name and state), else 0.
		/// </summary>
		private int ImageIndexOf(string key)
		{
			lock (m_Lock)
			{
				int index = 0, length = 0;
				if (key == null)
					return index;
				foreach (DictionaryEntry entry in m_NameToImageIndex)
				{
					string name = (string)entry.Key;
					if (key.StartsWith(name) && name.Length > length)
					{
						index = (int)entry.Value;
						length = name.Length;
					}
				}
				return index;
			}
		}
		#endregion

		#region Nodes
		/// <summary>
		/// Adds <paramref name="node"/> under <paramref name="parent"/> (null: top level) with the image of
		/// <paramref name="imageKey"/>. With <paramref name="sort"/> the node goes to its place by text
		/// among its siblings, else at the end. With <paramref name="expand"/> the node and its parents
		/// are expanded. A node that is elsewhere in a tree is moved; one already under
		/// <paramref name="parent"/> stays in place.
		/// </summary>
		public void AddNode(TreeNode parent, TreeNode node, string imageKey, bool sort, bool expand)
		{
			if (node == null)
				return;
			RunOnTree(delegate
			{
				int imageIndex = ImageIndexOf(imageKey);
				node.ImageIndex = imageIndex;
				node.SelectedImageIndex = imageIndex;

				TreeNodeCollection nodes = parent == null ? treeView.Nodes : parent.Nodes;
				// A node already in place (a type node re-added for each device) stays where it is.
				if (!nodes.Contains(node))
				{
					if (node.TreeView != null || node.Parent != null)
						node.Remove();
					if (sort)
						nodes.Insert(SortedIndex(nodes, node.Text), node);
					else
						nodes.Add(node);
				}

				if (expand)
				{
					node.Expand();
					for (TreeNode up = node.Parent; up != null; up = up.Parent)
						up.Expand();
				}
			});
		}

		/// <summary>
		/// Removes <paramref name="node"/> when it lies below <paramref name="root"/> (null: anywhere in the tree).
		/// </summary>
		public void RemoveNode(TreeNode root, TreeNode node)
		{
			if (node == null)
				return;
			RunOnTree(delegate
			{
				for (TreeNode up = node.Parent; up != null; up = up.Parent)
				{
					if (root == null || up == root)
					{
						node.Remove();
						return;
					}
				}
				// also when an ancestor was detached before, so the node does not come back with it
				if (root == null || node.TreeView == null)
					node.Remove();
			});
		}

		/// <summary>
		/// Detaches the node from wherever it is; nothing happens when it is in no tree.
		/// </summary>
		public void RemoveNodeSelf(TreeNode node)
		{
			if (node == null)
				return;
			RunOnTree(delegate
			{
				if (node.TreeView != null || node.Parent != null)
					node.Remove();
			});
		}

		public void ClearNode(TreeNode node)
		{
			if (node == null)
				return;
			RunOnTree(delegate
			{
				node.Nodes.Clear();
			});
		}

		/// <summary>
		/// First node (depth first) below <paramref name="parent"/> (null: the whole tree) with this
		/// text; null when there is none.
		/// </summary>
		public TreeNode FindNodeByText(TreeNode parent, string text)
		{
			TreeNode found = null;
			RunOnTree(delegate
			{
				found = Find(parent == null ? treeView.Nodes : parent.Nodes, text);
			});
			return found;
		}

		public void SetNodeText(TreeNode node, string text)
		{
			if (node == null)
				return;
			RunOnTree(delegate
			{
				node.Text = text;
			});
		}

		/// <summary>
		/// Number of device nodes below a group node: the children of its type nodes.
		/// </summary>
		public int GetChildTotalCount(TreeNode node)
		{
			if (node == null)
				return 0;
			int count = 0;
			RunOnTree(delegate
			{
				foreach (TreeNode typeNode in node.Nodes)
					count += typeNode.Nodes.Count;
			});
			return count;
		}

		public void ExpandNode(TreeNode node)
		{
			if (node == null)
				return;
			RunOnTree(delegate
			{
				node.Expand();
			});
		}

		/// <summary>
		/// Puts the children of the node in order of their text.
		/// </summary>
		public static void SortTreeNode(TreeNode node)
		{
			if (node == null)
				return;
			MethodInvoker sortAction = delegate
			{
				TreeNode selected = node.TreeView == null ? null : node.TreeView.SelectedNode;
				TreeNode[] children = new TreeNode[node.Nodes.Count];
				node.Nodes.CopyTo(children, 0);
				Array.Sort(children, delegate (TreeNode a, TreeNode b) { return CompareText(a.Text, b.Text); });
				node.Nodes.Clear();
				node.Nodes.AddRange(children);
				if (selected != null && selected.TreeView != null)
					selected.TreeView.SelectedNode = selected;
			};
			TreeView tree = node.TreeView;
			if (tree != null && tree.IsHandleCreated && tree.InvokeRequired)
				tree.Invoke(sortAction);
			else
				sortAction();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Runs the action on the tree's UI thread and waits for it.
		/// </summary>
		private void RunOnTree(MethodInvoker action)
		{
			if (treeView.IsHandleCreated && treeView.InvokeRequired)
			{
				try
				{
					treeView.Invoke(action);
				}
				catch (ObjectDisposedException)
				{
					// window closed: nothing left to change
				}
				catch (InvalidOperationException)
				{
				}
			}
			else
			{
				action();
			}
		}

		private static int SortedIndex(TreeNodeCollection nodes, string text)
		{
			int index = 0;
			while (index < nodes.Count && CompareText(nodes[index].Text, text) <= 0)
				index++;
			return index;
		}

		private static int CompareText(string a, string b)
		{
			return String.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
		}

		private static TreeNode Find(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Text == text)
					return node;
				TreeNode found = Find(node.Nodes, text);
				if (found != null)
					return found;
			}
			return null;
		}
		#endregion
	}
}
