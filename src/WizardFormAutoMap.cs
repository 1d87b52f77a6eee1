/*
 * Builds the mapping step of a wizard, where each serial port of one device becomes a row that can
 * be mapped to a local COM port. SetFormData must run first: it stores the device and its Ethernet
 * configs, fills the start-port list with unused local COM ports and adds one row per device port.
 * Checking rows or changing the start port runs listView1_ItemChecked, which gives checked rows
 * consecutive free COM numbers. GetPortMapDatas then turns the checked rows into PortMapData
 * records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	public class WizardFormAutoMap : AdvUserControlBase
	{
		protected static AdvDataNode m_LanguageDataNode = null;
		protected static AdvDataNode m_LayoutDataNode = null;
		protected static AdvDataNode m_ResourceDataNode = null;

		/// <summary>
		/// Static, so the translated text loaded in the constructor applies to every instance.
		/// GetPortMapDatas strips exactly this many characters to read the device port number.
		/// </summary>
		static string m_Port = "Port ";

		LocalSerialPortManager lspm = LocalSerialPortManager.GetInstance();

		DeviceBase device = null;
		System.Collections.ArrayList ethernetConfigs = null;

		/// <summary>
		/// Reused buffer: GetPortMapDatas clears and refills it on each call and returns this same
		/// list.
		/// </summary>
		System.Collections.ArrayList portMapDatas = new System.Collections.ArrayList();
		
		private IContainer components;

		private Label label1;
		private Button btClearAll;
		private Button btSelectAll;
		private ListView listView1;
		private ColumnHeader chDeviceIP1;
		private ColumnHeader chDeviceIP2;
		private ColumnHeader chDevicePort;
		private ColumnHeader chSystemPort;
		private ComboBox cbStartPort;
		private CheckBox cbMode;

		public WizardFormAutoMap()
		{
			InitializeComponent();

			this.LoadDataNode("WizardFormAutoMap");

			m_Port = m_LanguageDataNode["m_Port"].GetString(m_Port);
		}

		public override AdvDataNode LanguageDataNode
		{
			get
			{
				return m_LanguageDataNode;
			}
			set
			{
				m_LanguageDataNode = value;
			}
		}

		public override AdvDataNode LayoutDataNode
		{
			get
			{
				return m_LayoutDataNode;
			}
			set
			{
				m_LayoutDataNode = value;
			}
		}

		public override AdvDataNode ResourceDataNode
		{
			get
			{
				return m_ResourceDataNode;
			}
			set
			{
				m_ResourceDataNode = value;
			}
		}

		public void SetFormData(DeviceBase device, System.Collections.ArrayList ethernetConfigs)
		{
			this.device = device;
			this.ethernetConfigs = ethernetConfigs;

			if (this.device == null)
			{
				return;
			}

			// The RVCOM checkbox is shown and enabled only when the device supports it.
			cbMode.Visible = cbMode.Enabled = device.SupportRVCOM;

			System.Collections.ArrayList freeComPortIndex = lspm.GetUnusedComPortIndex();

			cbStartPort.Items.Clear();

			foreach (uint index in freeComPortIndex)
			{
				cbStartPort.Items.Add("COM " + index.ToString());
			}			

			// Detached while the rows are rebuilt, because cbStartPort was just cleared and the
			// handler would parse its null SelectedItem.
			listView1.ItemChecked -= new ItemCheckedEventHandler(listView1_ItemChecked);
			listView1.Items.Clear();

			// One row per device port, numbered from 1. Every row shows the same one or two
			// addresses, and only the port column differs.
			for (int i = 1; i <= device.ComPortAmount; i++)
			{
				EthernetConfig ethConfig1 = (EthernetConfig)this.ethernetConfigs[0];
				string ethConfig2Addr;

				if (device.EthPortAmount > 1)
				{
					ethConfig2Addr = ((EthernetConfig)this.ethernetConfigs[1]).Addr;
				}
				else
				{
					ethConfig2Addr = string.Empty;
				}

				// Ports that fail CheckCanMap get no row at all.
				if (CheckCanMap(ethConfig1.Addr, ethConfig2Addr, i))
				{
					ListViewItem item = listView1.Items.Add(ethConfig1.Addr);
					item.SubItems.Add(ethConfig2Addr);
					item.SubItems.Add(m_Port + i.ToString());
					item.SubItems.Add(string.Empty);
				}
			}	

			listView1.ItemChecked += new ItemCheckedEventHandler(listView1_ItemChecked);
			// Setting the selection raises SelectedIndexChanged, which fills the System Port
			// column.
			cbStartPort.SelectedItem = "COM " + lspm.GetFreeComPortIndex(device.EthPortAmount * device.ComPortAmount).ToString();
		}		

		/// <summary>
		/// Reads the device port from the text after m_Port, so "Port 3" gives 3. It reads the
		/// system port from the text after "COM ", so "COM 7" gives 7. The second MAC and IP are
		/// filled only when the device has more than one Ethernet port. Otherwise they stay a
		/// default MACAddress and an empty string.
		/// </summary>
		public System.Collections.ArrayList GetPortMapDatas()
		{
			this.portMapDatas.Clear();

			foreach (ListViewItem item in listView1.CheckedItems)
			{
				MACAddress macAddress1 = ((EthernetConfig)(this.ethernetConfigs[0])).MAC;				
				MACAddress macAddress2 = new MACAddress();

				string ip1 = item.SubItems[0].Text;
				string ip2 = string.Empty;

				// Skips the row prefix m_Port, whatever its translation.
				int devicePort = int.Parse(item.SubItems[2].Text.Substring(m_Port.Length));
				int systemPort = int.Parse(item.SubItems[3].Text.Substring(4));
				// The same RVCOM flag, 1 or 0, applies to every row.
				uint isRvcom = (uint)(cbMode.Checked ? 1 : 0);
				if (device.EthPortAmount > 1)
				{
					macAddress2 = ((EthernetConfig)(this.ethernetConfigs[1])).MAC;
					ip2 = item.SubItems[1].Text;
				}

				PortMapData data = new PortMapData(
														macAddress1,
														macAddress2,
														ip1,
														ip2,
														devicePort,
														systemPort,
														isRvcom
													);

				this.portMapDatas.Add(data);
			}

			return this.portMapDatas;
		}		

		private void cbStartPort_SelectedIndexChanged(object sender, EventArgs e)
		{
			listView1_ItemChecked(this, null);
		}

		/// <summary>
		/// Hands out COM numbers to checked rows in list order, starting at the selected port and
		/// skipping numbers lspm reports as in use. For example, start COM 3 with COM 4 busy and
		/// two checked rows gives COM 3 and COM 5. Unchecked rows get an empty cell and use up no
		/// number.
		/// </summary>
		private void listView1_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			string startPortText = (string)cbStartPort.SelectedItem;
			// "COM 5".Substring(3) is " 5". uint.Parse accepts the leading space by default.
			uint nextIndex = uint.Parse(startPortText.Substring(3, startPortText.Length - 3));

			foreach (ListViewItem item in listView1.Items)
			{
				while (!lspm.IsComPortFree(nextIndex))
				{
					nextIndex++;

					// If no free port is found up to 4096, the row is unchecked instead.
					if (nextIndex > 4096u)
					{
						item.Checked = false;
						break;
					}
				}
						
				if (item.Checked)
				{					
					item.SubItems[3].Text = "COM " + nextIndex++;
				}
				else
				{
					item.SubItems[3].Text = string.Empty;
				}
			}
		}		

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

		/// <summary>
		/// A port is offered only when GetMappedIndex returns null or fewer than two entries.
		/// </summary>
		bool CheckCanMap(string addr1, string addr2, int port)
		{
			System.Collections.ArrayList mapIndexes = EDGDeviceBase.LocalSerialPortManager.GetInstance().GetMappedIndex(addr1, addr2, port);

			if (mapIndexes != null && mapIndexes.Count >= 2)
			{
				return false;
			}

			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.btClearAll = new System.Windows.Forms.Button();
			this.btSelectAll = new System.Windows.Forms.Button();
			this.listView1 = new System.Windows.Forms.ListView();
			this.chDeviceIP1 = new System.Windows.Forms.ColumnHeader();
			this.chDeviceIP2 = new System.Windows.Forms.ColumnHeader();
			this.chDevicePort = new System.Windows.Forms.ColumnHeader();
			this.chSystemPort = new System.Windows.Forms.ColumnHeader();
			this.cbStartPort = new System.Windows.Forms.ComboBox();
			this.cbMode = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 12);
			this.label1.TabIndex = 17;
			this.label1.Text = "From System Port";
			// 
			// btClearAll
			// 
			this.btClearAll.AutoSize = true;
			this.btClearAll.Location = new System.Drawing.Point(428, 1);
			this.btClearAll.Name = "btClearAll";
			this.btClearAll.Size = new System.Drawing.Size(79, 23);
			this.btClearAll.TabIndex = 2;
			this.btClearAll.Text = "Clear All";
			this.btClearAll.UseVisualStyleBackColor = true;
			this.btClearAll.Click += new System.EventHandler(this.btClearAll_Click);
			// 
			// btSelectAll
			// 
			this.btSelectAll.AutoSize = true;
			this.btSelectAll.Location = new System.Drawing.Point(343, 1);
			this.btSelectAll.Name = "btSelectAll";
			this.btSelectAll.Size = new System.Drawing.Size(79, 23);
			this.btSelectAll.TabIndex = 1;
			this.btSelectAll.Text = "Select All";
			this.btSelectAll.UseVisualStyleBackColor = true;
			this.btSelectAll.Click += new System.EventHandler(this.btSelectAll_Click);
			// 
			// listView1
			// 
			this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listView1.CheckBoxes = true;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chDeviceIP1,
            this.chDeviceIP2,
            this.chDevicePort,
            this.chSystemPort});
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(3, 31);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(514, 333);
			this.listView1.TabIndex = 3;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView1_ItemChecked);
			// 
			// chDeviceIP1
			// 
			this.chDeviceIP1.Text = "Address 1";
			this.chDeviceIP1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.chDeviceIP1.Width = 145;
			// 
			// chDeviceIP2
			// 
			this.chDeviceIP2.Text = "Address 2";
			this.chDeviceIP2.Width = 145;
			// 
			// chDevicePort
			// 
			this.chDevicePort.Text = "Device Port";
			this.chDevicePort.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.chDevicePort.Width = 100;
			// 
			// chSystemPort
			// 
			this.chSystemPort.Text = "System Port";
			this.chSystemPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.chSystemPort.Width = 100;
			// 
			// cbStartPort
			// 
			this.cbStartPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStartPort.FormattingEnabled = true;
			this.cbStartPort.Location = new System.Drawing.Point(97, 3);
			this.cbStartPort.Name = "cbStartPort";
			this.cbStartPort.Size = new System.Drawing.Size(132, 20);
			this.cbStartPort.TabIndex = 0;
			this.cbStartPort.SelectedIndexChanged += new System.EventHandler(this.cbStartPort_SelectedIndexChanged);
			// 
			// cbMode
			// 
			this.cbMode.AutoSize = true;
			this.cbMode.Location = new System.Drawing.Point(235, 5);
			this.cbMode.Name = "cbMode";
			this.cbMode.Size = new System.Drawing.Size(96, 16);
			this.cbMode.TabIndex = 18;
			this.cbMode.Text = "RVCOM Mode";
			this.cbMode.UseVisualStyleBackColor = true;
			// 
			// WizardFormAutoMap
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.Controls.Add(this.cbMode);
			this.Controls.Add(this.cbStartPort);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btClearAll);
			this.Controls.Add(this.btSelectAll);
			this.Controls.Add(this.listView1);
			this.Name = "WizardFormAutoMap";
			this.Size = new System.Drawing.Size(520, 367);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
