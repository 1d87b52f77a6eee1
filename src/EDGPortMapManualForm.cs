/*
 * Manual mapping of one device serial port to one free local COM port. SetFormData stores the
 * device and fills the labels, the device-port list and the list of free COM ports. The mode
 * checkbox switches the shown addresses between IP and MAC. Map parses both selections, builds a
 * single PortMapData, checks it with EDGPortMapDirectManualForm.CheckCanMap and makes it the only
 * entry in m_PortMapDatas before starting the mapping thread. OnMapped unlocks the form and lists
 * the free COM ports again.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	/// <summary>
	/// Maps one chosen serial port of one device to one chosen free local COM port (device menu,
	/// manual mapping).
	/// </summary>
	public class EDGPortMapManualForm : EDGPortMapFormBase
	{
		#region Variable Declaration

		protected static AdvDataNode m_LanguageDataNode = null;
		protected static AdvDataNode m_LayoutDataNode = null;
		protected static AdvDataNode m_ResourceDataNode = null;

		private static string m_Message1 = "No available system com port left";
		private static string m_Message9 = "Please wait system to finish mapping COM port";
		private static string m_Message12 = "System reboot is required before using new mapped ports";
		/// <summary>
		/// This prefix also sets how many characters btMap_Click cuts off when it parses the device
		/// port, so parsing always matches the localized text.
		/// </summary>
		private static string m_Port = "Port ";

		private System.ComponentModel.IContainer components = null;
		private Label label1;
		private Label labModel;
		private GroupBox groupBox1;
		private Label labIP1;
		private Label labAddr1;
		private Label labIP2;
		private Label labAddr2;
		private Label label3;
		private ComboBox cbDevicePort;
		private GroupBox groupBox2;
		private Label label4;
		private ComboBox cbSystemPort;
		private CheckBox cbAutoReconnect;
		private CheckBox cbMode;
		private Button btMap;
		private Button btClose;
		private TextBox tbMessage;

		#endregion

		#region Constructors

		public EDGPortMapManualForm(bool automaticAnswerInstallation)
		{
			InitializeComponent();
			// Must come before the m_LanguageDataNode lookups below.
			LoadDataNode("EDGPortMapManualForm");

			m_Message1 = m_LanguageDataNode["Message1"].GetString(m_Message1);
			m_Message9 = m_LanguageDataNode["Message9"].GetString(m_Message9);
			m_Message12 = m_LanguageDataNode["Message12"].GetString(m_Message12);
			m_Port = m_LanguageDataNode["m_Port"].GetString(m_Port);

			m_AutomaticAnswerInstallation = automaticAnswerInstallation;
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

		public void SetFormData(DeviceBase device)
		{
			m_Device = device;

			labModel.Text = device.DeviceTypeName + " " + device.DeviceName;
			// The RVCOM checkbox is shown and usable only for devices that support RVCOM.
			cbMode.Visible = cbMode.Enabled = device.SupportRVCOM;
			// The second address row appears only when the device has more than one Ethernet port.
			labIP2.Visible = labAddr2.Visible = device.EthPortAmount > 1;
			// ShowAddresses reads m_Device, so it must run after m_Device is assigned above.
			ShowAddresses();

			cbDevicePort.Items.Clear();
			// Device ports are listed one-based: "Port 1" to "Port n".
			for (int i = 1; i <= device.ComPortAmount; i++)
			{
				cbDevicePort.Items.Add(m_Port + i.ToString());
			}
			// With no serial ports nothing is selected, so SelectedItem is null and Map ends in
			// the catch block.
			if (cbDevicePort.Items.Count > 0)
			{
				cbDevicePort.SelectedIndex = 0;
			}

			ResetSystemPorts();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Lists the free COM ports; with none left the form cannot map anything.
		/// </summary>
		private void ResetSystemPorts()
		{
			ArrayList unusedComPortIndex = LocalSerialPortManager.GetInstance().GetUnusedComPortIndex();

			cbSystemPort.Items.Clear();
			foreach (uint comPortIndex in unusedComPortIndex)
			{
				// The text always starts with the four characters "COM ", which btMap_Click
				// removes: "COM 7" parses to 7.
				cbSystemPort.Items.Add("COM " + comPortIndex.ToString());
			}

			// The list is cleared before this check, so with no free ports the combo box is empty
			// and Map is disabled.
			if (unusedComPortIndex.Count == 0)
			{
				tbMessage.Text = m_Message1;
				btMap.Enabled = false;
				return;
			}
			cbSystemPort.SelectedIndex = 0;
		}

		/// <summary>
		/// Address mode maps by the device's addresses, RVCOM mode by its MAC addresses.
		/// </summary>
		private void ShowAddresses()
		{
			labIP1.Text = cbMode.Checked ? "MAC 1" : "Address 1";
			labIP2.Text = cbMode.Checked ? "MAC 2" : "Address 2";
			// Index 0 is the device's first Ethernet port and index 1 its second.
			labAddr1.Text = cbMode.Checked ? m_Device.GetMACAddress(0).ToString() : m_Device.GetIPAddress(0);
			// A single-port device shows an empty second address.
			labAddr2.Text = m_Device.EthPortAmount <= 1 ? string.Empty :
				(cbMode.Checked ? m_Device.GetMACAddress(1).ToString() : m_Device.GetIPAddress(1));
		}

		private void cbMode_CheckedChanged(object sender, EventArgs e)
		{
			ShowAddresses();
		}

		private void btMap_Click(object sender, EventArgs e)
		{
			PortMapData data = null;
			try
			{
				ArrayList ethernetConfigs = GetEthernetConfigs(m_Device);
				// Indexing a missing first config throws, which the catch below reports.
				EthernetConfig eth1 = (EthernetConfig)ethernetConfigs[0];
				// A single-port device gets a blank second config (empty MAC, empty address), so
				// PortMapData always receives two pairs.
				EthernetConfig eth2 = m_Device.EthPortAmount > 1 ? (EthernetConfig)ethernetConfigs[1] : new EthernetConfig(new MACAddress(), string.Empty, null, null);

				// The prefixes are cut by length: "Port 2" gives 2 and "COM 7" gives 7.
				int devicePort = Int32.Parse(((string)cbDevicePort.SelectedItem).Substring(m_Port.Length));
				int systemPort = Int32.Parse(((string)cbSystemPort.SelectedItem).Substring(4));

				// The last argument is 1 for RVCOM mode and 0 for address mode.
				data = new PortMapData(eth1.MAC, eth2.MAC, eth1.Addr, eth2.Addr, devicePort, systemPort, (uint)(cbMode.Checked ? 1 : 0));

				// A device port may be mapped to at most two local COM ports.
				if (!(cbMode.Checked ? EDGPortMapDirectManualForm.CheckCanMap(data.Mac1, data.Mac2, devicePort) :
					EDGPortMapDirectManualForm.CheckCanMap(data.Addr1, data.Addr2, devicePort)))
				{
					return;
				}
			}
			catch (Exception exception)
			{
				// Failures while parsing, indexing or building the data are logged and shown, and
				// no mapping starts.
				AdvLog.WriteLog(MsgLevel.Error, exception.Message, this.ToString());
				MessageBox.Show(exception.Message);
				return;
			}

			// Cleared so that only this mapping is sent, never one left from an earlier Map.
			m_PortMapDatas.Clear();
			m_PortMapDatas.Add(data);
			m_AutoConnect = cbAutoReconnect.Checked;

			SetMapEnable(false);
			tbMessage.Text = m_Message9;

			StartMapping("ManualMappingFormThread");
		}

		/// <summary>
		/// Lists the free COM ports again, so the one just mapped is no longer offered.
		/// </summary>
		protected override void OnMapped(object sender, StringEventArgs e)
		{
			// Unlocking comes before ResetSystemPorts, so when no free port remains,
			// ResetSystemPorts disables Map again.
			SetMapEnable(true);
			ResetSystemPorts();
			tbMessage.Text = e.StringValue.TrimEnd();
		}

		private void SetMapEnable(bool enable)
		{
			btMap.Enabled = btClose.Enabled = cbDevicePort.Enabled = cbSystemPort.Enabled = cbAutoReconnect.Enabled = enable;
			// The mode checkbox is unlocked only for RVCOM devices, matching SetFormData.
			cbMode.Enabled = enable && m_Device.SupportRVCOM;
		}

		private void btClose_Click(object sender, EventArgs e)
		{
			// The restart reminder is shown on close when any mapping in this dialog asked for a
			// reboot.
			if (m_RebootRequired)
			{
				MessageBox.Show(m_Message12);
			}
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
			this.label1 = new System.Windows.Forms.Label();
			this.labModel = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labIP1 = new System.Windows.Forms.Label();
			this.labAddr1 = new System.Windows.Forms.Label();
			this.labIP2 = new System.Windows.Forms.Label();
			this.labAddr2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.cbDevicePort = new System.Windows.Forms.ComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cbSystemPort = new System.Windows.Forms.ComboBox();
			this.cbAutoReconnect = new System.Windows.Forms.CheckBox();
			this.cbMode = new System.Windows.Forms.CheckBox();
			this.btMap = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.tbMessage = new System.Windows.Forms.TextBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(20, 14);
			this.label1.Name = "label1";
			this.label1.Text = "Device";
			// 
			// labModel
			// 
			this.labModel.AutoSize = true;
			this.labModel.Location = new System.Drawing.Point(90, 14);
			this.labModel.Name = "labModel";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.labIP1);
			this.groupBox1.Controls.Add(this.labAddr1);
			this.groupBox1.Controls.Add(this.labIP2);
			this.groupBox1.Controls.Add(this.labAddr2);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.cbDevicePort);
			this.groupBox1.Location = new System.Drawing.Point(14, 38);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(300, 108);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Device";
			// 
			// labIP1
			// 
			this.labIP1.AutoSize = true;
			this.labIP1.Location = new System.Drawing.Point(6, 24);
			this.labIP1.Name = "labIP1";
			// 
			// labAddr1
			// 
			this.labAddr1.AutoSize = true;
			this.labAddr1.Location = new System.Drawing.Point(76, 24);
			this.labAddr1.Name = "labAddr1";
			// 
			// labIP2
			// 
			this.labIP2.AutoSize = true;
			this.labIP2.Location = new System.Drawing.Point(6, 50);
			this.labIP2.Name = "labIP2";
			// 
			// labAddr2
			// 
			this.labAddr2.AutoSize = true;
			this.labAddr2.Location = new System.Drawing.Point(76, 50);
			this.labAddr2.Name = "labAddr2";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(6, 78);
			this.label3.Name = "label3";
			this.label3.Text = "Serial Port";
			// 
			// cbDevicePort
			// 
			this.cbDevicePort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDevicePort.Location = new System.Drawing.Point(76, 75);
			this.cbDevicePort.Name = "cbDevicePort";
			this.cbDevicePort.Size = new System.Drawing.Size(200, 20);
			this.cbDevicePort.TabIndex = 0;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.cbSystemPort);
			this.groupBox2.Controls.Add(this.cbAutoReconnect);
			this.groupBox2.Controls.Add(this.cbMode);
			this.groupBox2.Location = new System.Drawing.Point(14, 152);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(300, 66);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Host";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(6, 18);
			this.label4.Name = "label4";
			this.label4.Text = "COM Port";
			// 
			// cbSystemPort
			// 
			this.cbSystemPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSystemPort.Location = new System.Drawing.Point(76, 15);
			this.cbSystemPort.Name = "cbSystemPort";
			this.cbSystemPort.Size = new System.Drawing.Size(205, 20);
			this.cbSystemPort.TabIndex = 0;
			// 
			// cbAutoReconnect
			// 
			this.cbAutoReconnect.AutoSize = true;
			this.cbAutoReconnect.Checked = true;
			this.cbAutoReconnect.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAutoReconnect.Location = new System.Drawing.Point(9, 41);
			this.cbAutoReconnect.Name = "cbAutoReconnect";
			this.cbAutoReconnect.TabIndex = 1;
			this.cbAutoReconnect.Text = "Auto Reconnect";
			// 
			// cbMode
			// 
			this.cbMode.AutoSize = true;
			this.cbMode.Location = new System.Drawing.Point(150, 41);
			this.cbMode.Name = "cbMode";
			this.cbMode.TabIndex = 2;
			this.cbMode.Text = "RVCOM Mode";
			this.cbMode.CheckedChanged += new System.EventHandler(this.cbMode_CheckedChanged);
			// 
			// btMap
			// 
			this.btMap.Location = new System.Drawing.Point(38, 225);
			this.btMap.Name = "btMap";
			this.btMap.Size = new System.Drawing.Size(104, 23);
			this.btMap.TabIndex = 3;
			this.btMap.Text = "Map";
			this.btMap.Click += new System.EventHandler(this.btMap_Click);
			// 
			// btClose
			// 
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btClose.Location = new System.Drawing.Point(174, 225);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(104, 23);
			this.btClose.TabIndex = 4;
			this.btClose.Text = "Close";
			this.btClose.Click += new System.EventHandler(this.btClose_Click);
			// 
			// tbMessage
			// 
			this.tbMessage.Location = new System.Drawing.Point(12, 256);
			this.tbMessage.Multiline = true;
			this.tbMessage.Name = "tbMessage";
			this.tbMessage.ReadOnly = true;
			this.tbMessage.Size = new System.Drawing.Size(300, 79);
			this.tbMessage.TabIndex = 6;
			this.tbMessage.TabStop = false;
			// 
			// EDGPortMapManualForm
			// 
			this.AcceptButton = this.btMap;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(327, 345);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labModel);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.btMap);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.tbMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EDGPortMapManualForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Manual Mapping Virtual Com Port";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
