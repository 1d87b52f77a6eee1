/*
 * GetFormByNode builds the page once and fills it from the device data each time it is shown, so
 * edits that were not applied are reset. Controls are created by name in BuildPage and found again
 * by the same names in FillPage and HandlePageApply. Apply checks every address on the UI thread,
 * asks for a password when the device is locked, and then runs ApplyConfig on a background thread.
 * Page updates from worker threads go through BeginInvoke in RefreshPage and SetPageStatus.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

using EDGCommon;
using EDGConfigBase;

namespace EDGDeviceBase
{
	/// <summary>
	/// The device page shown in the main panel: type, name, firmware and per port addresses; name and
	/// addresses are editable and Apply sends them to the device.
	/// </summary>
	public abstract partial class DeviceBase
	{
		#region Page texts
		/// <summary>
		/// The defaults below are used until LoadPageLanguage replaces them from the language data;
		/// %Index% in m_PagePort is replaced by the port number.
		/// </summary>
		protected static string m_PageType = "Type";
		protected static string m_PageName = "Name";
		protected static string m_PageFirmware = "Firmware version";
		protected static string m_PagePort = "Ethernet port %Index%";
		protected static string m_PageIPAddress = "IP address";
		protected static string m_PageSubnetMask = "Subnet mask";
		protected static string m_PageGateway = "Gateway";
		protected static string m_PageMACAddress = "MAC address";
		protected static string m_PageApply = "Apply";
		protected static string m_PageBadAddress = "Not a valid IPv4 address";
		protected static string m_PageApplying = "Sending settings ...";
		protected static string m_PageApplied = "Settings applied";
		protected static string m_PageApplyFailed = "The device did not accept the settings";
		protected static string m_PagePasswordTitle = "Password";
		protected static string m_PagePasswordPrompt = "This device is protected by a password:";
		protected static string m_PageOK = "OK";
		protected static string m_PageCancel = "Cancel";
		#endregion

		/// <summary>
		/// Built on first use and kept; m_ErrorProvider is created with it in BuildPage, so it
		/// exists only once the page does.
		/// </summary>
		protected UserControl m_Page;
		protected Label m_TypePage;
		protected ErrorProvider m_ErrorProvider;

		/// <summary>
		/// Called once from LoadLanguage with the same language node; a missing key keeps the
		/// current text.
		/// </summary>
		private static void LoadPageLanguage(AdvDataNode node)
		{
			m_PageType = node["m_PageType"].GetString(m_PageType);
			m_PageName = node["m_PageName"].GetString(m_PageName);
			m_PageFirmware = node["m_PageFirmware"].GetString(m_PageFirmware);
			m_PagePort = node["m_PagePort"].GetString(m_PagePort);
			m_PageIPAddress = node["m_PageIPAddress"].GetString(m_PageIPAddress);
			m_PageSubnetMask = node["m_PageSubnetMask"].GetString(m_PageSubnetMask);
			m_PageGateway = node["m_PageGateway"].GetString(m_PageGateway);
			m_PageMACAddress = node["m_PageMACAddress"].GetString(m_PageMACAddress);
			m_PageApply = node["m_PageApply"].GetString(m_PageApply);
			m_PageBadAddress = node["m_PageBadAddress"].GetString(m_PageBadAddress);
			m_PageApplying = node["m_PageApplying"].GetString(m_PageApplying);
			m_PageApplied = node["m_PageApplied"].GetString(m_PageApplied);
			m_PageApplyFailed = node["m_PageApplyFailed"].GetString(m_PageApplyFailed);
			m_PagePasswordTitle = node["m_PagePasswordTitle"].GetString(m_PagePasswordTitle);
			m_PagePasswordPrompt = node["m_PagePasswordPrompt"].GetString(m_PagePasswordPrompt);
			m_PageOK = node["m_PageOK"].GetString(m_PageOK);
			m_PageCancel = node["m_PageCancel"].GetString(m_PageCancel);
		}

		/// <summary>
		/// The device page for the device node, a short description for the type node.
		/// </summary>
		public Control GetFormByNode(TreeNode node)
		{
			// The type node is shared by all devices of a type, so any of them can answer for it
			// with the type label.
			if (node != null && node == m_TypeNode)
			{
				if (m_TypePage == null)
				{
					m_TypePage = new Label();
					m_TypePage.Dock = DockStyle.Fill;
					m_TypePage.Text = DeviceTypeName;
				}
				return m_TypePage;
			}
			// A node that belongs to another device gets null.
			if (!ContainsNode(node))
				return null;
			if (m_Page == null)
				m_Page = BuildPage();
			// Refilled on every selection, so the fields show the device's current data.
			FillPage();
			return m_Page;
		}

		private static Label AddRow(TableLayoutPanel table, string caption, Control value)
		{
			Label label = new Label();
			label.Text = caption;
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			value.Anchor = AnchorStyles.Left;
			// The table has two columns and fills them left to right, so each call puts the
			// caption and its value in one row; an empty caption keeps the value in the second
			// column.
			table.Controls.Add(label);
			table.Controls.Add(value);
			return label;
		}

		/// <summary>
		/// The box in a holder with room for the error icon, which the error provider adds beside the
		/// box in its parent (in the page's table it would take a cell and shift the fields).
		/// </summary>
		private static Panel NewTextBox(string name)
		{
			TextBox textBox = new TextBox();
			textBox.Name = name;
			textBox.Width = 160;
			Panel holder = new Panel();
			// The holder is 20 pixels wider than the box, so the error icon fits. PageControl
			// searches nested controls, so the box can still be found by name inside its holder.
			holder.Size = new Size(textBox.Width + 20, textBox.Height);
			holder.Controls.Add(textBox);
			return holder;
		}

		private static Label NewValueLabel(string name)
		{
			Label label = new Label();
			label.Name = name;
			label.AutoSize = true;
			return label;
		}

		protected virtual UserControl BuildPage()
		{
			UserControl page = new UserControl();
			page.Dock = DockStyle.Fill;
			page.AutoScroll = true;
			m_ErrorProvider = new ErrorProvider();

			TableLayoutPanel table = new TableLayoutPanel();
			table.ColumnCount = 2;
			table.AutoSize = true;
			table.Padding = new Padding(10);
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

			// The names given here are the lookup keys used by FillPage, HandlePageApply and
			// SetPageStatus; a renamed control must be renamed there too.
			AddRow(table, m_PageType, NewValueLabel("lblType"));
			AddRow(table, m_PageName, NewTextBox("tbName"));
			AddRow(table, m_PageFirmware, NewValueLabel("lblFirmware"));
			for (int i = 0; i < EthPortAmount; i++)
			{
				Label portLabel = NewValueLabel("lblPort" + i.ToString());
				// Control names count from 0 and the caption from 1: i = 0 gives "tbIP0" and
				// "Ethernet port 1".
				portLabel.Text = m_PagePort.Replace("%Index%", (i + 1).ToString());
				portLabel.Font = new Font(portLabel.Font, FontStyle.Bold);
				AddRow(table, string.Empty, portLabel);
				AddRow(table, m_PageIPAddress, NewTextBox("tbIP" + i.ToString()));
				AddRow(table, m_PageSubnetMask, NewTextBox("tbMask" + i.ToString()));
				AddRow(table, m_PageGateway, NewTextBox("tbGateway" + i.ToString()));
				AddRow(table, m_PageMACAddress, NewValueLabel("lblMAC" + i.ToString()));
			}

			Button apply = new Button();
			apply.Name = "btnApply";
			apply.Text = m_PageApply;
			apply.Click += new EventHandler(HandlePageApply);
			AddRow(table, string.Empty, apply);
			AddRow(table, string.Empty, NewValueLabel("lblStatus"));

			page.Controls.Add(table);
			return page;
		}

		private Control PageControl(string name)
		{
			// Searches all nested controls and returns the first match, or null when none has the
			// name.
			Control[] found = m_Page.Controls.Find(name, true);
			return found.Length > 0 ? found[0] : null;
		}

		protected void FillPage()
		{
			if (m_Page == null)
				return;
			PageControl("lblType").Text = DeviceTypeName + Status;
			PageControl("tbName").Text = DeviceName;
			// The minor version is padded to two digits: 1 and 5 give "1.05".
			PageControl("lblFirmware").Text = string.Format("{0}.{1:d2}", MajorVersion, MinorVersion);
			for (int i = 0; i < EthPortAmount; i++)
			{
				PageControl("tbIP" + i.ToString()).Text = GetIPAddress(i);
				PageControl("tbMask" + i.ToString()).Text = GetSubnetMask(i).ToString();
				PageControl("tbGateway" + i.ToString()).Text = GetGateway(i).ToString();
				PageControl("lblMAC" + i.ToString()).Text = GetMACAddress(i).ToString();
			}
		}

		/// <summary>
		/// Called from worker threads after a login or a changed query reply. Once the page has a
		/// window, filling is queued on its UI thread; before that it is filled directly.
		/// </summary>
		protected void RefreshPage()
		{
			UserControl page = m_Page;
			if (page == null)
				return;
			if (page.IsHandleCreated)
				page.BeginInvoke(new MethodInvoker(FillPage));
			else
				FillPage();
		}

		private void SetPageStatus(string text, bool applyEnabled)
		{
			UserControl page = m_Page;
			if (page == null)
				return;
			MethodInvoker set = delegate
			{
				PageControl("lblStatus").Text = text;
				PageControl("btnApply").Enabled = applyEnabled;
			};
			// Queued only when called from another thread with a window present; otherwise the
			// controls are set directly.
			if (page.IsHandleCreated && page.InvokeRequired)
				page.BeginInvoke(set);
			else
				set();
		}

		/// <summary>
		/// Dotted decimal with exactly four parts, each 0..255.
		/// </summary>
		protected static bool TryParseIPv4(string text, out IPAddress address)
		{
			address = null;
			// Surrounding white space is trimmed, then the text is split at the dots: "1.2.3" has
			// three parts and fails.
			string[] parts = (text ?? string.Empty).Trim().Split('.');
			if (parts.Length != 4)
				return false;
			byte[] bytes = new byte[4];
			for (int i = 0; i < 4; i++)
			{
				if (parts[i].Length == 0 || parts[i].Length > 3 || !byte.TryParse(parts[i], out bytes[i]))
					return false;
			}
			address = new IPAddress(bytes);
			return true;
		}

		private bool ReadPageAddress(string name, out IPAddress address)
		{
			Control textBox = PageControl(name);
			if (TryParseIPv4(textBox.Text, out address))
				return true;
			// Marks the box, which sits in its holder, and puts the same text in the status line.
			m_ErrorProvider.SetError(textBox, m_PageBadAddress);
			PageControl("lblStatus").Text = m_PageBadAddress;
			return false;
		}

		protected virtual void HandlePageApply(object sender, EventArgs e)
		{
			// Removes the marks left by an earlier attempt before checking again.
			m_ErrorProvider.Clear();
			DeviceInfoData config = new DeviceInfoData();
			config.Name = PageControl("tbName").Text.Trim();
			for (int i = 0; i < EthPortAmount; i++)
			{
				DevicePortInfo port = new DevicePortInfo();
				// The || chain stops at the first bad field, so only that box is marked and
				// nothing is sent. MAC addresses are not read, because the page only edits the
				// name and addresses.
				if (!ReadPageAddress("tbIP" + i.ToString(), out port.IP)
					|| !ReadPageAddress("tbMask" + i.ToString(), out port.Mask)
					|| !ReadPageAddress("tbGateway" + i.ToString(), out port.Gateway))
					return;
				config.Ports.Add(port);
			}

			string password = null;
			if (IsLocked)
			{
				// Asked here on the UI thread, because the password dialog cannot be shown from
				// the worker.
				password = AskPassword();
				if (password == null)
					return;
			}
			// Apply stays disabled until ApplyConfig sets the status again; every path through it
			// enables the button.
			SetPageStatus(m_PageApplying, false);
			RunInBackground(delegate { ApplyConfig(config, password); }, "Apply " + DeviceTypeName);
		}

		/// <summary>
		/// Logs in first when a password is given (and saves it when the device takes it), then sends
		/// the settings; raises UpdateComplete with the device's answer.
		/// </summary>
		protected void ApplyConfig(DeviceInfoData config, string password)
		{
			bool ok = false;
			try
			{
				if (password != null)
				{
					// A wrong password ends the attempt before the settings are sent, and leaves
					// Apply enabled.
					if (!Login(password))
					{
						SetPageStatus(m_Message8, true);
						OnNotifyMessage(m_Message8);
						return;
					}
					// Stored only after the device accepted it, so TryToUnlockWithSavedPassword
					// can reuse it later.
					SavedPassword = password;
				}
				ok = ExecuteCommand((ushort)AdvWirelessProtocol.SETDEVICECONFIG, config.WriteConfig(), (ushort)AdvWirelessProtocol.SETDEVICECONFIGRES);
			}
			catch (TimeoutException)
			{
			}

			if (ok)
			{
				m_Info.Name = config.Name;
				// Copies only the fields that were sent, and only for ports both lists have; the
				// MACs and the other device data stay as they were.
				for (int i = 0; i < config.Ports.Count && i < m_Info.Ports.Count; i++)
				{
					m_Info.Ports[i].IP = config.Ports[i].IP;
					m_Info.Ports[i].Mask = config.Ports[i].Mask;
					m_Info.Ports[i].Gateway = config.Ports[i].Gateway;
				}
				// When the first port's address changed, later commands go to the new address on
				// the same port.
				if (m_Info.Ports.Count > 0 && m_RemoteEndPoint != null && !m_RemoteEndPoint.Address.Equals(m_Info.Ports[0].IP))
					m_RemoteEndPoint = new IPEndPoint(m_Info.Ports[0].IP, m_RemoteEndPoint.Port);
				UpdateNodeText();
			}
			SetPageStatus(ok ? m_PageApplied : m_PageApplyFailed, true);
			OnUpdateComplete(ok);
		}

		/// <summary>
		/// Asks the user for the device password; null when cancelled.
		/// </summary>
		protected virtual string AskPassword()
		{
			using (Form form = new Form())
			{
				form.Name = "PasswordForm";
				form.Text = m_PagePasswordTitle;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.MinimizeBox = false;
				form.MaximizeBox = false;
				form.ClientSize = new Size(300, 100);

				Label prompt = new Label();
				prompt.Text = m_PagePasswordPrompt;
				prompt.SetBounds(10, 10, 280, 20);
				TextBox password = new TextBox();
				password.Name = "tbPassword";
				password.UseSystemPasswordChar = true;
				password.SetBounds(10, 35, 280, 20);
				Button ok = new Button();
				ok.Text = m_PageOK;
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(130, 65, 75, 25);
				Button cancel = new Button();
				cancel.Text = m_PageCancel;
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(215, 65, 75, 25);
				form.Controls.AddRange(new Control[] { prompt, password, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;

				// The form is owned by the main window and freed by the using block; the text is
				// read before that happens.
				if (form.ShowDialog(m_MainForm) != DialogResult.OK)
					return null;
				// An empty entry is returned as an empty string, unlike cancelling, which gives
				// null.
				return password.Text;
			}
		}
	}
}
