using System;
using System.Collections;
using System.Windows.Forms;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	/// <summary>
	/// Lets the user pick which ports of a loaded mapping file are restored: the list given to
	/// SetFormData keeps only the picked HostComPortInfo, and is emptied when the user cancels.
	/// </summary>
	public class EDGPortImportForm : AdvFormBase
	{
		#region Variable Declaration

		protected static AdvDataNode m_LanguageDataNode = null;
		protected static AdvDataNode m_LayoutDataNode = null;
		protected static AdvDataNode m_ResourceDataNode = null;

		private bool m_AutomaticAnswerInstallation = true;
		private ArrayList m_HostComPorts = null;

		private System.ComponentModel.IContainer components = null;
		private ListView listView1;
		private Button btSelectAll;
		private Button btClearAll;
		private Button btOK;
		private Button btCancel;

		#endregion

		#region Constructors

		public EDGPortImportForm(bool automaticAnswerInstallation)
		{
			InitializeComponent();
			LoadDataNode("EDGPortImportForm");
			m_AutomaticAnswerInstallation = automaticAnswerInstallation;
			EDGPortExportForm.AddColumns(listView1, m_LanguageDataNode);
		}

		#endregion

		#region Properties

		public override AdvDataNode LanguageDataNode
		{
			get { return m_LanguageDataNode; }
			set { m_LanguageDataNode = value; }
		}

		public override AdvDataNode LayoutDataNode
		{
			get { return m_LayoutDataNode; }
			set { m_LayoutDataNode = value; }
		}

		public override AdvDataNode ResourceDataNode
		{
			get { return m_ResourceDataNode; }
			set { m_ResourceDataNode = value; }
		}

		#endregion

		#region Public Methods

		public void SetFormData(ArrayList hostComPorts)
		{
			m_HostComPorts = hostComPorts;

			listView1.Items.Clear();
			foreach (HostComPortInfo info in hostComPorts)
			{
				EDGPortExportForm.AddPortItem(listView1, info).Checked = true;
			}
		}

		#endregion

		#region Private Methods

		private void btSelectAll_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in listView1.Items)
			{
				item.Checked = true;
			}
		}

		private void btClearAll_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in listView1.Items)
			{
				item.Checked = false;
			}
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void EDGPortImportForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			m_HostComPorts.Clear();
			if (this.DialogResult != DialogResult.OK)
			{
				return;
			}
			foreach (ListViewItem item in listView1.CheckedItems)
			{
				m_HostComPorts.Add(item.Tag);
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
			this.btSelectAll.Click += new System.EventHandler(this.btSelectAll_Click);
			// 
			// btClearAll
			// 
			this.btClearAll.Location = new System.Drawing.Point(97, 12);
			this.btClearAll.Name = "btClearAll";
			this.btClearAll.Size = new System.Drawing.Size(79, 23);
			this.btClearAll.TabIndex = 1;
			this.btClearAll.Text = "Clear All";
			this.btClearAll.Click += new System.EventHandler(this.btClearAll_Click);
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(366, 330);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(90, 23);
			this.btOK.TabIndex = 3;
			this.btOK.Text = "Import";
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
			// EDGPortImportForm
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
			this.Name = "EDGPortImportForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Import Virtual COM Port Mapping";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EDGPortImportForm_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
