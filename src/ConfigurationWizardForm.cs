/*
 * Runs a three-step wizard whose current step is held in m_Step and shown by ShowStep, which
 * switches the page panels and the Back, Next and Finish buttons. Next from step 0 builds the
 * Ethernet page for the chosen device; Next from step 1 checks the typed addresses and passes the
 * resulting configs to the mapping page. Finish reads the checked ports, locks the form and starts
 * the inherited mapping, whose result arrives in OnMapped. m_Device and the mapping helpers are
 * inherited from EDGPortMapFormBase and are shared by all steps.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	/// <summary>
	/// Configuration wizard: choose a device (WizardFormChooseDevice), confirm the addresses of its
	/// Ethernet ports (EthernetConfig), check the serial ports to map (WizardFormAutoMap), then the
	/// checked ports are mapped to local COM ports.
	/// </summary>
	public class ConfigurationWizardForm : EDGPortMapFormBase
	{
		#region Variable Declaration

		protected static AdvDataNode m_LanguageDataNode = null;
		protected static AdvDataNode m_LayoutDataNode = null;
		protected static AdvDataNode m_ResourceDataNode = null;

		private static string m_Step1 = "Step 1: Choose the device";
		private static string m_Step2 = "Step 2: Ethernet settings of the device";
		private static string m_Step3 = "Step 3: Choose the serial ports to map";
		private static string m_Ethernet = "Ethernet %Index%";
		private static string m_MAC = "MAC Address";
		private static string m_Address = "Address";
		private static string m_SubnetMask = "Subnet Mask";
		private static string m_Message1 = "Not allow empty value";
		private static string m_Message2 = "Please check the ports to map";
		private static string m_Message3 = "Please wait system to finish mapping COM port";
		private static string m_TextClose = "Close";

		/// <summary>
		/// Visible page: 0 choose device, 1 Ethernet, 2 ports to map; changed only through
		/// ShowStep.
		/// </summary>
		private int m_Step = 0;
		/// <summary>
		/// Ethernet settings accepted on step 1, with the typed addresses; replaced only when every
		/// address is non-empty.
		/// </summary>
		private ArrayList m_EthernetConfigs = new ArrayList();
		private TextBox[] m_AddressBoxes = new TextBox[0];

		private System.ComponentModel.IContainer components = null;
		private Label labStep;
		private Panel panelPage;
		private WizardFormChooseDevice chooseDevicePage;
		private Panel ethernetPage;
		private WizardFormAutoMap autoMapPage;
		private TextBox tbMessage;
		private Button btBack;
		private Button btNext;
		private Button btFinish;
		private Button btCancel;
		private ErrorProvider errorProvider = new ErrorProvider();

		#endregion

		#region Constructors

		public ConfigurationWizardForm(bool automaticAnswerInstallation)
		{
			InitializeComponent();
			LoadDataNode("ConfigurationWizardForm");

			m_Step1 = m_LanguageDataNode["m_Step1"].GetString(m_Step1);
			m_Step2 = m_LanguageDataNode["m_Step2"].GetString(m_Step2);
			m_Step3 = m_LanguageDataNode["m_Step3"].GetString(m_Step3);
			m_Ethernet = m_LanguageDataNode["m_Ethernet"].GetString(m_Ethernet);
			m_MAC = m_LanguageDataNode["m_MAC"].GetString(m_MAC);
			m_Address = m_LanguageDataNode["m_Address"].GetString(m_Address);
			m_SubnetMask = m_LanguageDataNode["m_SubnetMask"].GetString(m_SubnetMask);
			m_Message1 = m_LanguageDataNode["Message1"].GetString(m_Message1);
			m_Message2 = m_LanguageDataNode["Message2"].GetString(m_Message2);
			m_Message3 = m_LanguageDataNode["Message3"].GetString(m_Message3);
			m_TextClose = m_LanguageDataNode["m_TextClose"].GetString(m_TextClose);

			m_AutomaticAnswerInstallation = automaticAnswerInstallation;
			errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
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
		/// Must be called before the form is used: it hands the managers to the first page and
		/// resets to step 0.
		/// </summary>
		public void SetFormData(DeviceManager dm, DeviceFavoriteManager dfm)
		{
			chooseDevicePage.SetFormData(this, dm, dfm);
			ShowStep(0);
		}

		/// <summary>
		/// The device chosen on the first page; null when none is chosen.
		/// </summary>
		public void SetActiveDevice(DeviceBase device)
		{
			m_Device = device;
			btNext.Enabled = m_Step == 0 && device != null;
		}

		#endregion

		#region Private Methods

		private void ShowStep(int step)
		{
			m_Step = step;
			chooseDevicePage.Visible = step == 0;
			ethernetPage.Visible = step == 1;
			autoMapPage.Visible = step == 2;
			labStep.Text = step == 0 ? m_Step1 : (step == 1 ? m_Step2 : m_Step3);

			btBack.Enabled = step > 0;
			// Example: step 0 with no device turns Next off; step 1 turns Back and Next on and
			// Finish off; step 2 turns Back and Finish on and Next off.
			btNext.Enabled = step < 2 && (step > 0 || m_Device != null);
			btFinish.Enabled = step == 2;
			tbMessage.Text = string.Empty;
		}

		/// <summary>
		/// One row per Ethernet port of the device: its MAC address, the address to map by
		/// (editable) and its subnet mask.
		/// </summary>
		private void BuildEthernetPage()
		{
			// Rows from an earlier build are removed, so going back to step 0 and forward again
			// starts from the device's current configs and drops earlier edits.
			ethernetPage.Controls.Clear();
			m_AddressBoxes = new TextBox[m_Device.EthPortAmount];

			ArrayList ethernetConfigs = GetEthernetConfigs(m_Device);
			for (int i = 0; i < ethernetConfigs.Count; i++)
			{
				EthernetConfig config = (EthernetConfig)ethernetConfigs[i];
				// Each group box is 100 high and placed 110 apart: port 1 at top 10, port 2 at
				// 120, leaving a 10 pixel gap; the panel scrolls if they overflow.
				int top = 10 + i * 110;

				GroupBox group = new GroupBox();
				group.Text = m_Ethernet.Replace("%Index%", (i + 1).ToString());
				group.Location = new Point(10, top);
				group.Size = new Size(560, 100);

				AddRow(group, 0, m_MAC, config.MAC.ToString(), null);
				m_AddressBoxes[i] = new TextBox();
				m_AddressBoxes[i].Name = "tbAddress" + (i + 1).ToString();
				m_AddressBoxes[i].Text = config.Addr;
				AddRow(group, 1, m_Address, null, m_AddressBoxes[i]);
				// A null subnet mask shows as an empty label instead of being passed to ToString.
				AddRow(group, 2, m_SubnetMask, config.SubnetMask == null ? string.Empty : config.SubnetMask.ToString(), null);

				ethernetPage.Controls.Add(group);
			}
		}

		private static void AddRow(GroupBox group, int row, string caption, string value, Control input)
		{
			Label label = new Label();
			label.Text = caption;
			label.AutoSize = true;
			// Rows are 25 pixels apart and each value control sits 3 pixels above its caption; for
			// example, row 2 has its caption at 72 and its value at 69.
			label.Location = new Point(10, 22 + row * 25);
			group.Controls.Add(label);

			Control valueControl = input;
			// Read-only rows pass null and get a label holding value; the editable row passes its
			// own TextBox, and value is ignored.
			if (valueControl == null)
			{
				valueControl = new Label();
				valueControl.Text = value;
			}
			valueControl.Location = new Point(130, 19 + row * 25);
			valueControl.Size = new Size(200, 20);
			group.Controls.Add(valueControl);
		}

		/// <summary>
		/// The Ethernet settings with the addresses as entered; false when one is empty.
		/// </summary>
		private bool ReadEthernetPage()
		{
			// Fresh configs are fetched and only their addresses are overwritten, so every other
			// field comes from the device, not from the page.
			ArrayList ethernetConfigs = GetEthernetConfigs(m_Device);
			for (int i = 0; i < m_AddressBoxes.Length; i++)
			{
				string address = m_AddressBoxes[i].Text.Trim();
				if (address.Length == 0)
				{
					errorProvider.SetError(m_AddressBoxes[i], m_Message1);
					m_AddressBoxes[i].Focus();
					return false;
				}
				errorProvider.SetError(m_AddressBoxes[i], string.Empty);
				((EthernetConfig)ethernetConfigs[i]).Addr = address;
			}
			m_EthernetConfigs = ethernetConfigs;
			return true;
		}

		private void btNext_Click(object sender, EventArgs e)
		{
			if (m_Step == 0)
			{
				BuildEthernetPage();
				ShowStep(1);
			}
			else if (m_Step == 1)
			{
				// An empty address keeps the wizard on step 1.
				if (!ReadEthernetPage())
				{
					return;
				}
				autoMapPage.SetFormData(m_Device, m_EthernetConfigs);
				ShowStep(2);
			}
		}

		private void btBack_Click(object sender, EventArgs e)
		{
			// Back is enabled only above step 0, so this never goes below zero; returning from
			// step 2 keeps the Ethernet page and its typed addresses unchanged.
			ShowStep(m_Step - 1);
		}

		private void btFinish_Click(object sender, EventArgs e)
		{
			// Stays on the page when ReadCheckedPorts returns false; the message box and
			// m_Message2 are passed to it for that case.
			if (!ReadCheckedPorts(autoMapPage, tbMessage, m_Message2))
			{
				return;
			}

			// Everything that could change or leave the wizard is disabled while mapping runs;
			// Next is already off on step 2.
			btBack.Enabled = btFinish.Enabled = btCancel.Enabled = autoMapPage.Enabled = false;
			tbMessage.Text = m_Message3;

			StartMapping("ConfigurationWizardMappingThread");
		}

		/// <summary>
		/// The wizard ends here: the result stays shown until the user closes the form.
		/// </summary>
		protected override void OnMapped(object sender, StringEventArgs e)
		{
			// Only Cancel is enabled again, relabelled Close, so Back and Finish stay off and the
			// user can only close the form.
			tbMessage.Text = e.StringValue.TrimEnd();
			btCancel.Text = m_TextClose;
			btCancel.Enabled = true;
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
			// Closes explicitly as well, since the button's DialogResult alone closes only a form
			// shown with ShowDialog.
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
			this.labStep = new System.Windows.Forms.Label();
			this.panelPage = new System.Windows.Forms.Panel();
			this.chooseDevicePage = new SelvoNix.WizardFormChooseDevice();
			this.ethernetPage = new System.Windows.Forms.Panel();
			this.autoMapPage = new SelvoNix.WizardFormAutoMap();
			this.tbMessage = new System.Windows.Forms.TextBox();
			this.btBack = new System.Windows.Forms.Button();
			this.btNext = new System.Windows.Forms.Button();
			this.btFinish = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.panelPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// labStep
			// 
			this.labStep.AutoSize = true;
			this.labStep.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
			this.labStep.Location = new System.Drawing.Point(12, 9);
			this.labStep.Name = "labStep";
			// 
			// panelPage
			// 
			this.panelPage.Controls.Add(this.chooseDevicePage);
			this.panelPage.Controls.Add(this.ethernetPage);
			this.panelPage.Controls.Add(this.autoMapPage);
			this.panelPage.Location = new System.Drawing.Point(12, 30);
			this.panelPage.Name = "panelPage";
			this.panelPage.Size = new System.Drawing.Size(600, 400);
			// 
			// chooseDevicePage
			// 
			this.chooseDevicePage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chooseDevicePage.Name = "chooseDevicePage";
			// 
			// ethernetPage
			// 
			this.ethernetPage.AutoScroll = true;
			this.ethernetPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ethernetPage.Name = "ethernetPage";
			// 
			// autoMapPage
			// 
			this.autoMapPage.Location = new System.Drawing.Point(0, 0);
			this.autoMapPage.Name = "autoMapPage";
			this.autoMapPage.Size = new System.Drawing.Size(600, 400);
			// 
			// tbMessage
			// 
			this.tbMessage.Location = new System.Drawing.Point(12, 436);
			this.tbMessage.Multiline = true;
			this.tbMessage.Name = "tbMessage";
			this.tbMessage.ReadOnly = true;
			this.tbMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbMessage.Size = new System.Drawing.Size(600, 60);
			this.tbMessage.TabStop = false;
			// 
			// btBack
			// 
			this.btBack.Location = new System.Drawing.Point(246, 504);
			this.btBack.Name = "btBack";
			this.btBack.Size = new System.Drawing.Size(85, 23);
			this.btBack.TabIndex = 1;
			this.btBack.Text = "< Back";
			this.btBack.Click += new System.EventHandler(this.btBack_Click);
			// 
			// btNext
			// 
			this.btNext.Location = new System.Drawing.Point(337, 504);
			this.btNext.Name = "btNext";
			this.btNext.Size = new System.Drawing.Size(85, 23);
			this.btNext.TabIndex = 2;
			this.btNext.Text = "Next >";
			this.btNext.Click += new System.EventHandler(this.btNext_Click);
			// 
			// btFinish
			// 
			this.btFinish.Location = new System.Drawing.Point(428, 504);
			this.btFinish.Name = "btFinish";
			this.btFinish.Size = new System.Drawing.Size(85, 23);
			this.btFinish.TabIndex = 3;
			this.btFinish.Text = "Finish";
			this.btFinish.Click += new System.EventHandler(this.btFinish_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(527, 504);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(85, 23);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// ConfigurationWizardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(624, 537);
			this.Controls.Add(this.labStep);
			this.Controls.Add(this.panelPage);
			this.Controls.Add(this.tbMessage);
			this.Controls.Add(this.btBack);
			this.Controls.Add(this.btNext);
			this.Controls.Add(this.btFinish);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigurationWizardForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configuration Wizard";
			this.panelPage.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
