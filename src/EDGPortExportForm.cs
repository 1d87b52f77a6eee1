using System;
using System.Collections;
using System.Windows.Forms;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	/// <summary>
	/// Lets the user pick the virtual COM ports whose mappings are exported; the picked
	/// HostComPortInfo are added to the list given to SetFormData.
	/// </summary>
	public class EDGPortExportForm : AdvFormBase
	{
		#region Variable Declaration

		protected static AdvDataNode m_LanguageDataNode = null;
		protected static AdvDataNode m_LayoutDataNode = null;
		protected static AdvDataNode m_ResourceDataNode = null;

		private static string m_ColSystemPort = "System Port";
		private static string m_ColModel = "Model";
		private static string m_ColAddr1 = "Address 1";
		private static string m_ColAddr2 = "Address 2";
		private static string m_ColDevicePort = "Device Port";
		private static string m_ColMode = "Mode";
		private static string m_ModeIP = "IP";
		private static string m_ModeRVCOM = "RVCOM";

		private bool m_AutomaticAnswerInstallation = true;
		private ArrayList m_PortList = null;

		private System.ComponentModel.IContainer components = null;
		private ListView listView1;
		private Button btSelectAll;
		private Button btClearAll;
		private Button btOK;
		private Button btCancel;

		#endregion

		#region Constructors

		public EDGPortExportForm(bool automaticAnswerInstallation)
		{
			InitializeComponent();
			LoadDataNode("EDGPortExportForm");
			m_AutomaticAnswerInstallation = automaticAnswerInstallation;
			AddColumns(listView1, m_LanguageDataNode);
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

		/// <summary>
		/// portList receives the chosen ports when the user presses OK; it stays empty otherwise.
		/// </summary>
		public void SetFormData(ArrayList portList)
		{
			m_PortList = portList;

			listView1.Items.Clear();
			foreach (HostComPortInfo info in LocalSerialPortManager.GetInstance().GetComPortEnumerator())
			{
				if (info.IsEDGVComPort)
				{
					AddPortItem(listView1, info).Checked = true;
				}
			}
		}

		/// <summary>
		/// The port list columns, shared with the import dialog.
		/// </summary>
		internal static void AddColumns(ListView listView, AdvDataNode languageDataNode)
		{
			listView.Columns.Add(languageDataNode["m_ColSystemPort"].GetString(m_ColSystemPort), 90);
			listView.Columns.Add(languageDataNode["m_ColModel"].GetString(m_ColModel), 60);
			listView.Columns.Add(languageDataNode["m_ColAddr1"].GetString(m_ColAddr1), 120);
			listView.Columns.Add(languageDataNode["m_ColAddr2"].GetString(m_ColAddr2), 120);
			listView.Columns.Add(languageDataNode["m_ColDevicePort"].GetString(m_ColDevicePort), 80);
			listView.Columns.Add(languageDataNode["m_ColMode"].GetString(m_ColMode), 60);
		}

		internal static ListViewItem AddPortItem(ListView listView, HostComPortInfo info)
		{
			ListViewItem item = listView.Items.Add(info.PortName);
			item.SubItems.Add(info.Model.ToString("X4"));
			item.SubItems.Add(info.Mode == 1 ? info.Mac1.ToString() : info.Addr1);
			item.SubItems.Add(info.Mode == 1 ? info.Mac2.ToString() : info.Addr2);
			item.SubItems.Add(info.Port.ToString());
			item.SubItems.Add(info.Mode == 1 ? m_ModeRVCOM : m_ModeIP);
			item.Tag = info;
			return item;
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
			foreach (ListViewItem item in listView1.CheckedItems)
			{
				m_PortList.Add(item.Tag);
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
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
			this.btOK.Text = "Export";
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
			// EDGPortExportForm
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
			this.Name = "EDGPortExportForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Export Virtual COM Port Mapping";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
