/*
 * Lists devices that support virtual COM, taken from the device manager's found devices and from
 * the favorites list, and reports the selected one to the wizard. SetFormData must be called
 * before selection events fire, because the handlers use the wizard form and both managers it
 * stores. It also subscribes to the manager's attach events, so devices found later are added as
 * rows. Selecting a row looks the device up by its first MAC, first among found devices and then
 * among favorites.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	public class WizardFormChooseDevice : AdvUserControlBase
	{
		protected static AdvDataNode m_LanguageDataNode = null;
		protected static AdvDataNode m_LayoutDataNode = null;
		protected static AdvDataNode m_ResourceDataNode = null;

		/// <summary>
		/// Default header texts. The constructor replaces them with translated text from the
		/// language node, and being static that affects all instances.
		/// </summary>
		static string coltextModel = "Model Name";
		static string coltextName = "Device Name";
		static string coltextMac1 = "MAC Address 1";
		static string coltextMac2 = "MAC Address 2";
		static string coltextAddr1 = "Address 1";
		static string coltextAddr2 = "Address 2";

		ConfigurationWizardForm configWizardForm = null;

		DeviceManager deviceManager = null;
		DeviceFavoriteManager deviceFavoriteManager = null;
		
		private IContainer components;

		private ListView ListView1;

		public WizardFormChooseDevice()
		{
			InitializeComponent();

			this.LoadDataNode("WizardFormChooseDevice");

			coltextModel = m_LanguageDataNode["m_ColTextModel"].GetString(coltextModel);
			coltextName = m_LanguageDataNode["m_ColTextName"].GetString(coltextName);
			coltextMac1 = m_LanguageDataNode["m_ColTextMac1"].GetString(coltextMac1);
			coltextMac2 = m_LanguageDataNode["m_ColTextMac2"].GetString(coltextMac2);
			coltextAddr1 = m_LanguageDataNode["m_ColTextIp1"].GetString(coltextAddr1);
			coltextAddr2 = m_LanguageDataNode["m_ColTextIp2"].GetString(coltextAddr2);

			// The starting width is font size in points times header length plus 10. For example,
			// 9 pt and "Model Name" (10 characters) gives 100. AutoResizeColumns then fits each
			// column to its header.
			ListView1.Columns.Add("colModel", coltextModel, (int)(Font.SizeInPoints * coltextModel.Length + 10));
			ListView1.Columns.Add("colName", coltextName, (int)(Font.SizeInPoints * coltextName.Length + 10));
			ListView1.Columns.Add("colMac1", coltextMac1, (int)(Font.SizeInPoints * coltextMac1.Length + 10));
			ListView1.Columns.Add("colIp1", coltextAddr1, (int)(Font.SizeInPoints * coltextAddr1.Length + 10));
			ListView1.Columns.Add("colMac2", coltextMac2, (int)(Font.SizeInPoints * coltextMac2.Length + 10));
			ListView1.Columns.Add("colIp2", coltextAddr2, (int)(Font.SizeInPoints * coltextAddr2.Length + 10));

			ListView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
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

		public void SetFormData(ConfigurationWizardForm cwf, DeviceManager dm, DeviceFavoriteManager dfm)
		{
			configWizardForm = cwf;
			deviceManager = dm;
			deviceFavoriteManager = dfm;

			// Removing each handler before adding it keeps repeated SetFormData calls from
			// subscribing twice. Removing a handler that is not attached does nothing.
			deviceManager.DeviceAttached -= new EventHandler(HandleDeviceManagerDeviceAttached);
			deviceManager.DeviceDetached -= new EventHandler(HandleDeviceManagerDeviceDetached);
			deviceManager.DeviceAttached += new EventHandler(HandleDeviceManagerDeviceAttached);
			deviceManager.DeviceDetached += new EventHandler(HandleDeviceManagerDeviceDetached);

			ListView1.Items.Clear();
			foreach (DeviceBase device in deviceManager.FoundDevices)
			{
				AddDeviceToListView(device, EventArgs.Empty);
			}
			foreach (DeviceBase deviceInFavorite in deviceFavoriteManager.DeviceList)
			{
				AddDeviceToListView(deviceInFavorite, EventArgs.Empty);
			}

			// The list was just rebuilt with nothing selected, so the wizard's active device is
			// cleared.
			configWizardForm.SetActiveDevice(null);
		}

		private void HandleDeviceManagerDeviceAttached(object sender, EventArgs e)
		{
			DeviceBase device = sender as DeviceBase;
			AddDeviceToListView(device, EventArgs.Empty);
		}

		private void HandleDeviceManagerDeviceDetached(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Has the EventHandler signature so it can be passed back through BeginInvoke. Attach
		/// events may arrive on another thread, and the row must be added on the list's UI thread.
		/// </summary>
		private void AddDeviceToListView(object sender, EventArgs e)
		{
			if (ListView1.InvokeRequired)
			{
				ListView1.BeginInvoke(new EventHandler(AddDeviceToListView), new object[] { sender, e });
				return;
			}

			DeviceBase device = sender as DeviceBase;
			if (!device.SupportVirtualCOM)
			{
				return;
			}

			// Subitem order matches the constructor's columns: model, name, MAC 1, address 1, then
			// MAC 2 and address 2 only for devices with more than one Ethernet port.
			ListViewItem item = ListView1.Items.Add(device.DeviceTypeName);
			item.SubItems.Add(device.DeviceName);
			item.SubItems.Add(device.GetMACAddress(0).ToString());
			item.SubItems.Add(device.GetIPAddress(0));

			if (device.EthPortAmount > 1)
			{
				item.SubItems.Add(device.GetMACAddress(1).ToString());
				item.SubItems.Add(device.GetIPAddress(1));
			}
		}

		private void ListView1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ListView1.SelectedItems.Count <= 0)
			{
				configWizardForm.SetActiveDevice(null);
				return;
			}

			// Subitem 2 is the MAC Address 1 column.
			MACAddress mac = MACAddress.Parse(ListView1.SelectedItems[0].SubItems[2].Text);

			DeviceBase device = deviceManager.GetDeviceByMac(mac);
			if (device == null)
			{
				foreach (DeviceBase deviceInFavorite in deviceFavoriteManager.DeviceList)
				{
					if (deviceInFavorite.ContainMac(mac))
					{
						device = deviceInFavorite;
						break;
					}
				}
			}
			// Null when neither the device manager nor any favorite contains the MAC.
			configWizardForm.SetActiveDevice(device);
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
			this.ListView1 = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// ListView1
			// 
			this.ListView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ListView1.FullRowSelect = true;
			this.ListView1.Location = new System.Drawing.Point(0, 0);
			this.ListView1.Name = "ListView1";
			this.ListView1.Size = new System.Drawing.Size(600, 400);
			this.ListView1.TabIndex = 0;
			this.ListView1.UseCompatibleStateImageBehavior = false;
			this.ListView1.View = System.Windows.Forms.View.Details;
			this.ListView1.SelectedIndexChanged += new System.EventHandler(this.ListView1_SelectedIndexChanged);
			// 
			// WizardFormChooseDevice
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.Controls.Add(this.ListView1);
			this.Name = "WizardFormChooseDevice";
			this.Size = new System.Drawing.Size(600, 400);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
