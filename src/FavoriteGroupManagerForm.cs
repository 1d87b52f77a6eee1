/*
 * The constructor copies each child of the FavoriteGroups node into two parallel lists, one of
 * node objects and one of pending names, mirrored by the list box items. Index i refers to the
 * same group in all three. Rename and Remove change only these lists. The node is written only by
 * ApplyChanges, so Cancel discards every edit.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using EDGCommon;

namespace SelvoNix
{
	/////////////////////////////////////////////////
	// class FavoriteGroupManagerForm
	/////////////////////////////////////////////////
	/// <summary>
	/// Lists the groups of the FavoriteGroups settings node and lets the user rename and remove
	/// them. OK writes the changes into the node and saves the settings; the favourites manager
	/// then rebuilds its tree from the node.
	/// </summary>
	public class FavoriteGroupManagerForm : AdvFormBase
	{
		#region Member Variables
		/// <summary>
		/// Defaults replaced in the constructor by the localized text under the matching keys.
		/// </summary>
		private static string m_Message1 = "You should not use number as first character of group name.";
		private static string m_Message2 = "A group with the same name already exists.";
		private static string m_Message3 = "Do you want to remove group '%GroupName%'?";
		private static string m_Message4 = "Confirm";

		private AdvDataNode m_FavoriteGroupsNode;
		/// <summary>
		/// One entry per group still listed: the group's settings node and its name after OK.
		/// </summary>
		private ArrayList m_GroupNodes = new ArrayList();
		/// <summary>
		/// Parallel to m_GroupNodes and lbGroups.Items; every change must update all three at the
		/// same index.
		/// </summary>
		private ArrayList m_GroupNames = new ArrayList();

		private ListBox lbGroups;
		private Button btRename;
		private Button btRemove;
		private Button btOK;
		private Button btCancel;
		#endregion

		public FavoriteGroupManagerForm(AdvDataNode favoriteGroupsNode)
		{
			InitializeComponent();
			LoadDataNode("FavoriteGroupManagerForm");
			m_Message1 = LanguageDataNode["Message1"].GetString(m_Message1);
			m_Message2 = LanguageDataNode["Message2"].GetString(m_Message2);
			m_Message3 = LanguageDataNode["Message3"].GetString(m_Message3);
			m_Message4 = LanguageDataNode["Message4"].GetString(m_Message4);

			m_FavoriteGroupsNode = favoriteGroupsNode;
			foreach (AdvDataNode groupNode in m_FavoriteGroupsNode.ChildNodes)
			{
				m_GroupNodes.Add(groupNode);
				m_GroupNames.Add(groupNode.NodeName);
				lbGroups.Items.Add(groupNode.NodeName);
			}
			if (lbGroups.Items.Count > 0)
				lbGroups.SelectedIndex = 0;
		}

		#region Public Methods
		/// <summary>
		/// Renames the listed group at <paramref name="index"/>. The rules of creating a group
		/// apply: no empty name, no digit first, no name another group has (in any case).
		/// </summary>
		public bool RenameGroup(int index, string newName)
		{
			// A null or empty name is refused without a message.
			if (newName == null || newName.Length == 0)
				return false;
			// Only the first character is tested: "2Lab" is refused, but "Lab2" is accepted.
			if (Char.IsNumber(newName, 0))
			{
				MessageBox.Show(this, m_Message1);
				return false;
			}
			for (int i = 0; i < m_GroupNames.Count; i++)
			{
				// The group's own index is skipped, so a change of case only, such as "lab" to
				// "Lab", is allowed.
				if (i != index && String.Compare((string)m_GroupNames[i], newName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					MessageBox.Show(this, m_Message2);
					return false;
				}
			}
			m_GroupNames[index] = newName;
			lbGroups.Items[index] = newName;
			return true;
		}

		public void RemoveGroup(int index)
		{
			// Removing at the same index from all three lists keeps them aligned.
			m_GroupNodes.RemoveAt(index);
			m_GroupNames.RemoveAt(index);
			lbGroups.Items.RemoveAt(index);
			// The selection moves to the item that took the removed one's place, or to the new
			// last item: removing index 2 of 3 selects index 1.
			if (lbGroups.Items.Count > 0)
				lbGroups.SelectedIndex = Math.Min(index, lbGroups.Items.Count - 1);
		}

		/// <summary>
		/// Writes the listed names into the node, drops the groups no longer listed and saves.
		/// </summary>
		public void ApplyChanges()
		{
			// The loop runs over a copy because removing from ChildNodes inside it would change
			// the collection being enumerated.
			foreach (AdvDataNode groupNode in (ArrayList)m_FavoriteGroupsNode.ChildNodes.Clone())
			{
				// An index of -1 means the user removed this group; otherwise the name at that
				// index is written.
				int index = m_GroupNodes.IndexOf(groupNode);
				if (index < 0)
					m_FavoriteGroupsNode.ChildNodes.Remove(groupNode);
				else
					groupNode.NodeName = (string)m_GroupNames[index];
			}
			// Saves from the root, so the whole settings tree is written.
			m_FavoriteGroupsNode.Root.Save();
		}
		#endregion

		#region Private Methods
		private void btRename_Click(object sender, EventArgs e)
		{
			int index = lbGroups.SelectedIndex;
			if (index < 0)
				return;

			StringInputForm sif = new StringInputForm();
			sif.AllowSpace = false;
			sif.InputString = (string)m_GroupNames[index];
			if (sif.ShowDialog(this) == DialogResult.OK)
				RenameGroup(index, sif.InputString);
			sif.Dispose();
		}

		private void btRemove_Click(object sender, EventArgs e)
		{
			int index = lbGroups.SelectedIndex;
			if (index < 0)
				return;

			if (MessageBox.Show(this, m_Message3.Replace("%GroupName%", (string)m_GroupNames[index]), m_Message4, MessageBoxButtons.YesNo) == DialogResult.No)
				return;
			RemoveGroup(index);
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			// Changes are written and saved before DialogResult is set, so the caller sees OK only
			// after the save.
			ApplyChanges();
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Double-clicking the list runs the rename handler too; Cancel closes only through its
		/// DialogResult, leaving the node untouched.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbGroups = new ListBox();
			this.btRename = new Button();
			this.btRemove = new Button();
			this.btOK = new Button();
			this.btCancel = new Button();
			this.SuspendLayout();
			// 
			// lbGroups
			// 
			this.lbGroups.Location = new Point(12, 12);
			this.lbGroups.Name = "lbGroups";
			this.lbGroups.Size = new Size(210, 160);
			this.lbGroups.DoubleClick += new EventHandler(this.btRename_Click);
			// 
			// btRename
			// 
			this.btRename.Location = new Point(233, 12);
			this.btRename.Name = "btRename";
			this.btRename.Size = new Size(75, 24);
			this.btRename.Text = "Rename";
			this.btRename.Click += new EventHandler(this.btRename_Click);
			// 
			// btRemove
			// 
			this.btRemove.Location = new Point(233, 42);
			this.btRemove.Name = "btRemove";
			this.btRemove.Size = new Size(75, 24);
			this.btRemove.Text = "Remove";
			this.btRemove.Click += new EventHandler(this.btRemove_Click);
			// 
			// btOK
			// 
			this.btOK.Location = new Point(152, 184);
			this.btOK.Name = "btOK";
			this.btOK.Size = new Size(75, 24);
			this.btOK.Text = "OK";
			this.btOK.Click += new EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(233, 184);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 24);
			this.btCancel.Text = "Cancel";
			// 
			// FavoriteGroupManagerForm
			// 
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(320, 220);
			this.Controls.Add(this.lbGroups);
			this.Controls.Add(this.btRename);
			this.Controls.Add(this.btRemove);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "FavoriteGroupManagerForm";
			this.Text = "Favorite Group Manager";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
