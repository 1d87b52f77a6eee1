using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	/// <summary>
	/// Maps the serial ports of one device to the next free local COM ports (device menu, auto
	/// mapping); the port list is the WizardFormAutoMap page.
	/// </summary>
	public class EDGPortMapAutoForm : AdvFormBase
	{
		#region Variable Declaration

		protected static AdvDataNode m_LanguageDataNode = null;
		protected static AdvDataNode m_LayoutDataNode = null;
		protected static AdvDataNode m_ResourceDataNode = null;

		private static string m_Message1 = "No available system com port left";
		private static string m_Message2 = "Mapping System COM%SystemPort% is failed";
		private static string m_Message4 = "System COM%SystemPort% has been mapped to %DeviceName% Address %IPAddress1%";
		private static string m_Message5 = " and Address %IPAddress2%";
		private static string m_Message6 = " port %DevicePort%";
		private static string m_Message7 = "You have to restart the system before using the mapped COM port.";
		private static string m_Message9 = "Please wait system to finish mapping COM port";
		private static string m_Message14 = "Please check the ports to map";
		private static string m_MsgDevice = "%DeviceName% (%ModelName%)";

		private DeviceBase m_Device = null;
		private bool m_AutomaticAnswerInstallation = true;
		private bool m_RebootRequired = false;
		private ArrayList m_PortMapDatas = null;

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

			if (LocalSerialPortManager.GetInstance().GetUnusedComPortIndex().Count == 0)
			{
				tbMessage.Text = m_Message1;
				btMap.Enabled = false;
			}
		}

		/// <summary>
		/// The Ethernet settings of each Ethernet port of the device, as the device reports them.
		/// </summary>
		internal static ArrayList GetEthernetConfigs(DeviceBase device)
		{
			ArrayList ethernetConfigs = new ArrayList();
			for (int i = 0; i < device.EthPortAmount; i++)
			{
				ethernetConfigs.Add(new EthernetConfig(device.GetMACAddress(i), device.GetIPAddress(i), device.GetSubnetMask(i), IPAddress.None));
			}
			return ethernetConfigs;
		}

		/// <summary>
		/// Maps each PortMapData of the device to its system COM port with the model's default
		/// settings; returns one result line per port. rebootRequired is raised when any port needs
		/// a restart.
		/// </summary>
		internal static string MapPorts(DeviceBase device, ArrayList portMapDatas, bool autoConnect, bool automaticAnswerInstallation, ref bool rebootRequired)
		{
			StringBuilder message = new StringBuilder();
			LocalSerialPortManager lspm = LocalSerialPortManager.GetInstance();

			AdvInstallDriver installDriver = null;
			if (automaticAnswerInstallation)
			{
				installDriver = new AdvInstallDriver();
				installDriver.Start();
			}

			foreach (PortMapData data in portMapDatas)
			{
				HostComPortInfo hostComInfo = new HostComPortInfo("COM" + data.SystemPort.ToString(), (uint)data.SystemPort);
				hostComInfo.Model = device.DeviceType;
				hostComInfo.TcpRecvTimeout = device.TcpRecvTimeout;
				hostComInfo.ConnDelay = device.ConnDelay;
				hostComInfo.ConnTimeout = device.ConnTimeout;
				hostComInfo.InitDelay = device.InitDelay;
				hostComInfo.CloseDelay = device.CloseDelay;
				hostComInfo.BaudRate = device.DefBaudrate;
				hostComInfo.Parity = device.DefParity;
				hostComInfo.DataBits = device.DefDataBits;
				hostComInfo.StopBits = device.DefStopBits;
				hostComInfo.FlowControl = device.DefFlowControl;
				hostComInfo.IgnorePurge = 0;
				hostComInfo.Port = (uint)data.DevicePort;
				hostComInfo.Mac1 = data.Mac1;
				hostComInfo.Mac2 = data.Mac2;
				hostComInfo.Addr1 = data.Addr1;
				hostComInfo.Addr2 = data.Addr2;
				hostComInfo.AutoConnect = (uint)(autoConnect ? 1 : 0);
				hostComInfo.Mode = data.Mode;

				AdvLog.WriteLog(MsgLevel.Info, "Mapping Address " + data.Addr1 + " and Address " + data.Addr2 + " Port " + data.DevicePort.ToString() +
					" to system serial COM" + data.SystemPort.ToString(), typeof(EDGPortMapAutoForm).ToString());

				bool reboot = false;
				if (lspm.MapComPort(hostComInfo, out reboot))
				{
					string line = m_Message4.Replace("%SystemPort%", data.SystemPort.ToString());
					line = line.Replace("%DeviceName%", device.DeviceTypeName);
					line = line.Replace("%IPAddress1%", data.Addr1);
					if (!string.IsNullOrEmpty(data.Addr2))
					{
						line += m_Message5.Replace("%IPAddress2%", data.Addr2);
					}
					line += m_Message6.Replace("%DevicePort%", data.DevicePort.ToString());
					message.Append(line).Append("\r\n");
				}
				else
				{
					message.Append(m_Message2.Replace("%SystemPort%", data.SystemPort.ToString())).Append("\r\n");
				}
				rebootRequired |= reboot;
			}

			if (installDriver != null)
			{
				installDriver.Stop();
			}

			if (rebootRequired)
			{
				message.Append(m_Message7).Append("\r\n");
			}
			return message.ToString();
		}

		#endregion

		#region Private Methods

		private void btMap_Click(object sender, EventArgs e)
		{
			try
			{
				m_PortMapDatas = (ArrayList)autoMapPage.GetPortMapDatas().Clone();
			}
			catch (Exception exception)
			{
				AdvLog.WriteLog(MsgLevel.Error, exception.Message, this.ToString());
				tbMessage.Text = exception.Message;
				return;
			}

			if (m_PortMapDatas.Count == 0)
			{
				tbMessage.Text = m_Message14;
				return;
			}

			btMap.Enabled = btClose.Enabled = autoMapPage.Enabled = false;
			tbMessage.Text = m_Message9;

			Thread thread = new Thread(MapComPortThread);
			thread.Name = "AutoMappingFormThread";
			thread.Start();
		}

		private void MapComPortThread()
		{
			string message = MapPorts(m_Device, m_PortMapDatas, true, m_AutomaticAnswerInstallation, ref m_RebootRequired);
			this.BeginInvoke(new StringEventHandler(OnMapped), new object[] { this, new StringEventArgs(message) });
		}

		/// <summary>
		/// Lists the ports again, so the COM ports just mapped are no longer offered.
		/// </summary>
		private void OnMapped(object sender, StringEventArgs e)
		{
			autoMapPage.SetFormData(m_Device, GetEthernetConfigs(m_Device));
			btMap.Enabled = btClose.Enabled = autoMapPage.Enabled = true;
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
