/*
 * Auto-mapping dialog for one device. SetFormData stores the device, fills the caption label and
 * the WizardFormAutoMap page with the device's Ethernet configs, and disables Map when no unused
 * COM port exists. Map reads the checked ports through ReadCheckedPorts, locks the form and calls
 * StartMapping. The OnMapped override then relists the page, unlocks the controls and shows the
 * result text. The data nodes are static, so all instances of this form share one set.
 */
using System;
using System.Windows.Forms;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	/// <summary>
	/// Maps the serial ports of one device to the next free local COM ports (device menu, auto
	/// mapping); the port list is the WizardFormAutoMap page.
	/// </summary>
	public class EDGPortMapAutoForm : EDGPortMapFormBase
	{
		#region Variable Declaration

		/// <summary>
		/// Static, and the overridden properties below read and write these fields, so every
		/// instance of this form uses the same nodes.
		/// </summary>
		protected static AdvDataNode m_LanguageDataNode = null;
		protected static AdvDataNode m_LayoutDataNode = null;
		protected static AdvDataNode m_ResourceDataNode = null;

		/// <summary>
		/// Static defaults that the constructor overwrites with the localized text; later instances
		/// start from the value already localized.
		/// </summary>
		private static string m_Message1 = "No available system com port left";
		private static string m_Message9 = "Please wait system to finish mapping COM port";
		private static string m_Message14 = "Please check the ports to map";
		/// <summary>
		/// SetFormData replaces the placeholders: a device named "Gate1" of type "T2" gives "Gate1
		/// (T2)".
		/// </summary>
		private static string m_MsgDevice = "%DeviceName% (%ModelName%)";

		private System.ComponentModel.IContainer components = null;
		private Label labDevice;
		private WizardFormAutoMap autoMapPage;
		private TextBox tbMessage;
		private Button btMap;
		private Button btClose;

		#endregion

		#region Constructors

		public EDGPortMapAutoForm(bool automaticAnswerInstallation)
		{
			InitializeComponent();
			LoadDataNode("EDGPortMapAutoForm");

			// Relies on LoadDataNode having set m_LanguageDataNode; each lookup falls back to the
			// current value when the key is absent.
			m_Message1 = m_LanguageDataNode["Message1"].GetString(m_Message1);
			m_Message2 = m_LanguageDataNode["Message2"].GetString(m_Message2);
			m_Message4 = m_LanguageDataNode["Message4"].GetString(m_Message4);
			m_Message5 = m_LanguageDataNode["Message5"].GetString(m_Message5);
			m_Message6 = m_LanguageDataNode["Message6"].GetString(m_Message6);
			m_Message7 = m_LanguageDataNode["Message7"].GetString(m_Message7);
			m_Message9 = m_LanguageDataNode["Message9"].GetString(m_Message9);
			m_Message14 = m_LanguageDataNode["Message14"].GetString(m_Message14);
			m_MsgDevice = m_LanguageDataNode["m_MsgDevice"].GetString(m_MsgDevice);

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
			labDevice.Text = m_MsgDevice.Replace("%DeviceName%", device.DeviceName).Replace("%ModelName%", device.DeviceTypeName);
			autoMapPage.SetFormData(device, GetEthernetConfigs(device));

			// With no unused COM port left, the message is shown and Map is disabled, so no
			// mapping can start from this form.
			if (LocalSerialPortManager.GetInstance().GetUnusedComPortIndex().Count == 0)
			{
				tbMessage.Text = m_Message1;
				btMap.Enabled = false;
			}
		}

		#endregion

		#region Private Methods

		private void btMap_Click(object sender, EventArgs e)
		{
			// When no ports are read, nothing is locked and no mapping starts.
			if (!ReadCheckedPorts(autoMapPage, tbMessage, m_Message14))
			{
				return;
			}

			// Close and the page are locked along with Map, so the form cannot be closed or
			// changed until OnMapped unlocks them.
			btMap.Enabled = btClose.Enabled = autoMapPage.Enabled = false;
			tbMessage.Text = m_Message9;

			StartMapping("AutoMappingFormThread");
		}

		/// <summary>
		/// Lists the ports again, so the COM ports just mapped are no longer offered.
		/// </summary>
		protected override void OnMapped(object sender, StringEventArgs e)
		{
			// The page is refilled before the controls are unlocked, so the user never sees the
			// stale list enabled.
			autoMapPage.SetFormData(m_Device, GetEthernetConfigs(m_Device));
			btMap.Enabled = btClose.Enabled = autoMapPage.Enabled = true;
			// TrimEnd drops trailing whitespace and newlines from the result text.
			tbMessage.Text = e.StringValue.TrimEnd();
		}

		private void btClose_Click(object sender, EventArgs e)
		{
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
			this.labDevice = new System.Windows.Forms.Label();
			this.autoMapPage = new SelvoNix.WizardFormAutoMap();
			this.tbMessage = new System.Windows.Forms.TextBox();
			this.btMap = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labDevice
			// 
			this.labDevice.AutoSize = true;
			this.labDevice.Location = new System.Drawing.Point(12, 9);
			this.labDevice.Name = "labDevice";
			// 
			// autoMapPage
			// 
			this.autoMapPage.Location = new System.Drawing.Point(12, 30);
			this.autoMapPage.Name = "autoMapPage";
			this.autoMapPage.Size = new System.Drawing.Size(520, 367);
			this.autoMapPage.TabIndex = 0;
			// 
			// tbMessage
			// 
			this.tbMessage.Location = new System.Drawing.Point(12, 403);
			this.tbMessage.Multiline = true;
			this.tbMessage.Name = "tbMessage";
			this.tbMessage.ReadOnly = true;
			this.tbMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbMessage.Size = new System.Drawing.Size(520, 70);
			this.tbMessage.TabIndex = 3;
			this.tbMessage.TabStop = false;
			// 
			// btMap
			// 
			this.btMap.Location = new System.Drawing.Point(322, 481);
			this.btMap.Name = "btMap";
			this.btMap.Size = new System.Drawing.Size(100, 23);
			this.btMap.TabIndex = 1;
			this.btMap.Text = "Map";
			this.btMap.Click += new System.EventHandler(this.btMap_Click);
			// 
			// btClose
			// 
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btClose.Location = new System.Drawing.Point(432, 481);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(100, 23);
			this.btClose.TabIndex = 2;
			this.btClose.Text = "Close";
			this.btClose.Click += new System.EventHandler(this.btClose_Click);
			// 
			// EDGPortMapAutoForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(544, 514);
			this.Controls.Add(this.labDevice);
			this.Controls.Add(this.autoMapPage);
			this.Controls.Add(this.tbMessage);
			this.Controls.Add(this.btMap);
			this.Controls.Add(this.btClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EDGPortMapAutoForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Auto Mapping Virtual Com Port";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
