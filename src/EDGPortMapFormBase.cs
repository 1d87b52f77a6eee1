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
	/// What the auto and manual mapping forms and the configuration wizard share: the serial ports
	/// of one device are mapped to local COM ports on a worker thread, and the result lines come
	/// back to OnMapped on the UI thread.
	/// </summary>
	public class EDGPortMapFormBase : AdvFormBase
	{
		#region Variable Declaration

		protected static string m_Message2 = "Mapping System COM%SystemPort% is failed";
		protected static string m_Message4 = "System COM%SystemPort% has been mapped to %DeviceName% Address %IPAddress1%";
		protected static string m_Message5 = " and Address %IPAddress2%";
		protected static string m_Message6 = " port %DevicePort%";
		protected static string m_Message7 = "You have to restart the system before using the mapped COM port.";

		protected DeviceBase m_Device = null;
		protected bool m_AutomaticAnswerInstallation = true;
		protected bool m_RebootRequired = false;
		protected bool m_AutoConnect = true;
		protected ArrayList m_PortMapDatas = new ArrayList();

		#endregion

		#region Protected Methods

		/// <summary>
		/// The Ethernet settings of each Ethernet port of the device, as the device reports them.
		/// </summary>
		protected static ArrayList GetEthernetConfigs(DeviceBase device)
		{
			ArrayList ethernetConfigs = new ArrayList();
			for (int i = 0; i < device.EthPortAmount; i++)
			{
				ethernetConfigs.Add(new EthernetConfig(device.GetMACAddress(i), device.GetIPAddress(i), device.GetSubnetMask(i), IPAddress.None));
			}
			return ethernetConfigs;
		}

		/// <summary>
		/// Takes the ports checked on the page into m_PortMapDatas; false, with the reason shown in
		/// tbMessage, when they cannot be read or none is checked.
		/// </summary>
		protected bool ReadCheckedPorts(WizardFormAutoMap page, TextBox tbMessage, string noPortMessage)
		{
			try
			{
				m_PortMapDatas = (ArrayList)page.GetPortMapDatas().Clone();
			}
			catch (Exception exception)
			{
				AdvLog.WriteLog(MsgLevel.Error, exception.Message, this.ToString());
				tbMessage.Text = exception.Message;
				return false;
			}

			if (m_PortMapDatas.Count == 0)
			{
				tbMessage.Text = noPortMessage;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps m_PortMapDatas of m_Device on a worker thread of the given name.
		/// </summary>
		protected void StartMapping(string threadName)
		{
			Thread thread = new Thread(MapComPortThread);
			thread.Name = threadName;
			thread.Start();
		}

		/// <summary>
		/// Gets the result lines of StartMapping on the UI thread.
		/// </summary>
		protected virtual void OnMapped(object sender, StringEventArgs e)
		{
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Maps each PortMapData of m_Device to its system COM port with the model's default
		/// settings and hands OnMapped one result line per port; m_RebootRequired is raised when
		/// any port needs a restart.
		/// </summary>
		private void MapComPortThread()
		{
			StringBuilder message = new StringBuilder();
			LocalSerialPortManager lspm = LocalSerialPortManager.GetInstance();

			AdvInstallDriver installDriver = null;
			if (m_AutomaticAnswerInstallation)
			{
				installDriver = new AdvInstallDriver();
				installDriver.Start();
			}

			foreach (PortMapData data in m_PortMapDatas)
			{
				HostComPortInfo hostComInfo = new HostComPortInfo("COM" + data.SystemPort.ToString(), (uint)data.SystemPort);
				hostComInfo.Model = m_Device.DeviceType;
				hostComInfo.TcpRecvTimeout = m_Device.TcpRecvTimeout;
				hostComInfo.ConnDelay = m_Device.ConnDelay;
				hostComInfo.ConnTimeout = m_Device.ConnTimeout;
				hostComInfo.InitDelay = m_Device.InitDelay;
				hostComInfo.CloseDelay = m_Device.CloseDelay;
				hostComInfo.BaudRate = m_Device.DefBaudrate;
				hostComInfo.Parity = m_Device.DefParity;
				hostComInfo.DataBits = m_Device.DefDataBits;
				hostComInfo.StopBits = m_Device.DefStopBits;
				hostComInfo.FlowControl = m_Device.DefFlowControl;
				hostComInfo.IgnorePurge = 0;
				hostComInfo.Port = (uint)data.DevicePort;
				hostComInfo.Mac1 = data.Mac1;
				hostComInfo.Mac2 = data.Mac2;
				hostComInfo.Addr1 = data.Addr1;
				hostComInfo.Addr2 = data.Addr2;
				hostComInfo.AutoConnect = (uint)(m_AutoConnect ? 1 : 0);
				hostComInfo.Mode = data.Mode;

				AdvLog.WriteLog(MsgLevel.Info, "Mapping Address " + data.Addr1 + " and Address " + data.Addr2 + " Port " + data.DevicePort.ToString() +
					" to system serial COM" + data.SystemPort.ToString(), GetType().ToString());

				bool reboot = false;
				if (lspm.MapComPort(hostComInfo, out reboot))
				{
					string line = m_Message4.Replace("%SystemPort%", data.SystemPort.ToString());
					line = line.Replace("%DeviceName%", m_Device.DeviceTypeName);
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
				m_RebootRequired |= reboot;
			}

			if (installDriver != null)
			{
				installDriver.Stop();
			}

			if (m_RebootRequired)
			{
				message.Append(m_Message7).Append("\r\n");
			}
			this.BeginInvoke(new StringEventHandler(OnMapped), new object[] { this, new StringEventArgs(message.ToString()) });
		}

		#endregion
	}
}
