/*
 * Each row of the ListView holds one HostComPortInfo in its Tag, and its text columns are built
 * from that object's fields. A subclass calls the protected constructor, which loads the language
 * node and then builds the localized column headers, and then calls SetPorts to fill the rows and
 * register the list that receives the result. When the form closes, the FormClosed handler copies
 * the Tag of every checked row into that list. It does this only if DialogResult is OK.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	/// <summary>
	/// The checked list of virtual COM ports shared by the export and import dialogs: the list given
	/// to SetPorts keeps only the checked HostComPortInfo when the user presses OK, and is emptied
	/// when the user cancels.
	/// </summary>
	public class EDGPortListForm : AdvFormBase
	{
		#region Variable Declaration

		/// <summary>
		/// Default column headers, used when the language node has no entry under the matching key.
		/// </summary>
		private static string m_ColSystemPort = "System Port";
		private static string m_ColModel = "Model";
		private static string m_ColAddr1 = "Address 1";
		private static string m_ColAddr2 = "Address 2";
		private static string m_ColDevicePort = "Device Port";
		private static string m_ColMode = "Mode";
		/// <summary>
		/// Mode column text: RVCOM when HostComPortInfo.Mode is 1, IP for any other value.
		/// </summary>
		private static string m_ModeIP = "IP";
		private static string m_ModeRVCOM = "RVCOM";

		protected bool m_AutomaticAnswerInstallation = true;
		/// <summary>
		/// Null until SetPorts runs, and FormClosed dereferences it, so SetPorts must be called
		/// before the form can close.
		/// </summary>
		private ArrayList m_PortList = null;

		private System.ComponentModel.IContainer components = null;
		private ListView listView1;
		private Button btSelectAll;
		private Button btClearAll;
		private Button btOK;
		private Button btCancel;

		#endregion

		#region Constructors

		/// <summary>
		/// name is the form's name (and data node), text its caption, okText the OK button's text.
		/// </summary>
		protected EDGPortListForm(string name, string text, string okText, bool automaticAnswerInstallation)
		{
			InitializeComponent();
			this.Name = name;
			this.Text = text;
			btOK.Text = okText;
			// Must run before the columns are added, because the headers are read from
			// LanguageDataNode.
			LoadDataNode(name);
			m_AutomaticAnswerInstallation = automaticAnswerInstallation;
			listView1.Columns.Add(LanguageDataNode["m_ColSystemPort"].GetString(m_ColSystemPort), 90);
			listView1.Columns.Add(LanguageDataNode["m_ColModel"].GetString(m_ColModel), 60);
			listView1.Columns.Add(LanguageDataNode["m_ColAddr1"].GetString(m_ColAddr1), 120);
			listView1.Columns.Add(LanguageDataNode["m_ColAddr2"].GetString(m_ColAddr2), 120);
			listView1.Columns.Add(LanguageDataNode["m_ColDevicePort"].GetString(m_ColDevicePort), 80);
			listView1.Columns.Add(LanguageDataNode["m_ColMode"].GetString(m_ColMode), 60);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Lists the ports, all checked; portList receives the checked ones when the form closes.
		/// </summary>
		protected void SetPorts(ArrayList portList, IEnumerable ports)
		{
			m_PortList = portList;

			listView1.Items.Clear();
			// The foreach casts every element to HostComPortInfo, so an element of any other type
			// throws InvalidCastException.
			foreach (HostComPortInfo info in ports)
			{
				ListViewItem item = listView1.Items.Add(info.PortName);
				// Model is shown as four uppercase hex digits: 10 becomes "000A".
				item.SubItems.Add(info.Model.ToString("X4"));
				// In mode 1 the two address columns show the MAC addresses instead of the Addr
				// strings.
				item.SubItems.Add(info.Mode == 1 ? info.Mac1.ToString() : info.Addr1);
				item.SubItems.Add(info.Mode == 1 ? info.Mac2.ToString() : info.Addr2);
				item.SubItems.Add(info.Port.ToString());
				item.SubItems.Add(info.Mode == 1 ? m_ModeRVCOM : m_ModeIP);
				// The Tag keeps the same object, so the caller's list gets back the very instances
				// it passed in.
				item.Tag = info;
				item.Checked = true;
			}
		}

		#endregion

		#region Private Methods

		private void btSelect_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in listView1.Items)
			{
				// Both Select All and Clear All use this handler: the sender is btSelectAll to
				// check every row, and anything else clears them.
				item.Checked = sender == btSelectAll;
			}
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			// DialogResult must be OK before Close, because the FormClosed handler reads it to
			// decide whether to copy the checked rows.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void EDGPortListForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Cleared first so that Cancel, Escape or the title-bar close all leave the list
			// empty.
			m_PortList.Clear();
			if (this.DialogResult != DialogResult.OK)
			{
				return;
			}
			// CheckedItems follows list order, so the result keeps the order of the ports passed
			// to SetPorts.
			foreach (ListViewItem item in listView1.CheckedItems)
			{
				m_PortList.Add(item.Tag);
			}
		}

		#endregion

		#region Component Codes

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.btSelectAll = new System.Windows.Forms.Button();
			this.btClearAll = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.CheckBoxes = true;
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(12, 41);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(540, 280);
			this.listView1.TabIndex = 2;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// btSelectAll
			// 
			this.btSelectAll.Location = new System.Drawing.Point(12, 12);
			this.btSelectAll.Name = "btSelectAll";
			this.btSelectAll.Size = new System.Drawing.Size(79, 23);
			this.btSelectAll.TabIndex = 0;
			this.btSelectAll.Text = "Select All";
			this.btSelectAll.Click += new System.EventHandler(this.btSelect_Click);
			// 
			// btClearAll
			// 
			this.btClearAll.Location = new System.Drawing.Point(97, 12);
			this.btClearAll.Name = "btClearAll";
			this.btClearAll.Size = new System.Drawing.Size(79, 23);
			this.btClearAll.TabIndex = 1;
			this.btClearAll.Text = "Clear All";
			this.btClearAll.Click += new System.EventHandler(this.btSelect_Click);
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(366, 330);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(90, 23);
			this.btOK.TabIndex = 3;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(462, 330);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(90, 23);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			// 
			// EDGPortListForm
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(564, 363);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.btSelectAll);
			this.Controls.Add(this.btClearAll);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EDGPortListForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Virtual COM Port Mapping";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EDGPortListForm_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
