/*
 * Gives a small window for trying one serial port: the user picks a port and baud rate, the Open
 * button opens or closes it, Send writes the typed text, and a 100 ms timer polls the port and
 * appends whatever arrived to the read-only box. m_SerialPort is the only state: it is null while
 * closed and set while open, and every handler checks or relies on that. The language strings
 * replace the built-in defaults when the form is built.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;

using EDGCommon;

namespace EDGToolUtility
{
	/// <summary>
	/// Opens one serial port by name, sends the typed text and shows what comes back.
	/// </summary>
	public class SimpleSerialTestForm : AdvFormBase
	{
		#region Variable Declaration

		/// <summary>
		/// Static, so every instance of this form shares the same language, layout and resource
		/// nodes through the overridden properties below.
		/// </summary>
		protected static AdvDataNode m_LanguageDataNode = null;
		protected static AdvDataNode m_LayoutDataNode = null;
		protected static AdvDataNode m_ResourceDataNode = null;

		/// <summary>
		/// Defaults used when the language node has no entry; %PortName% and %Error% are filled in
		/// by plain string replacement before display. Because the fields are static, a translated
		/// value read by one instance becomes the fallback for the next.
		/// </summary>
		private static string m_MsgOpened = "%PortName% is opened";
		private static string m_MsgClosed = "%PortName% is closed";
		private static string m_MsgOpenFailed = "Cannot open %PortName%: %Error%";
		private static string m_MsgSendFailed = "Cannot send: %Error%";
		private static string m_TextOpen = "Open";
		private static string m_TextClose = "Close";

		private SerialPort m_SerialPort = null;

		private IContainer components = null;
		private Label labPort;
		private ComboBox cbPortName;
		private Label labBaudRate;
		private ComboBox cbBaudRate;
		private Button btOpen;
		private TextBox tbSend;
		private Button btSend;
		private TextBox tbReceive;
		private Button btClear;
		private Label labStatus;
		private Timer timerRead;

		#endregion

		#region Constructors

		public SimpleSerialTestForm()
		{
			InitializeComponent();
			LoadDataNode("SimpleSerialTestForm");

			m_MsgOpened = m_LanguageDataNode["m_MsgOpened"].GetString(m_MsgOpened);
			m_MsgClosed = m_LanguageDataNode["m_MsgClosed"].GetString(m_MsgClosed);
			m_MsgOpenFailed = m_LanguageDataNode["m_MsgOpenFailed"].GetString(m_MsgOpenFailed);
			m_MsgSendFailed = m_LanguageDataNode["m_MsgSendFailed"].GetString(m_MsgSendFailed);
			m_TextOpen = m_LanguageDataNode["m_TextOpen"].GetString(m_TextOpen);
			m_TextClose = m_LanguageDataNode["m_TextClose"].GetString(m_TextClose);

			btOpen.Text = m_TextOpen;
			// The port list is read once here, so ports attached later appear only in a new form;
			// with no ports the box stays empty and a failed open is reported in the status label.
			cbPortName.Items.AddRange(SerialPort.GetPortNames());
			if (cbPortName.Items.Count > 0)
			{
				cbPortName.SelectedIndex = 0;
			}
			// 9600 is one of the fixed items of a drop-down list, so SelectedItem always holds a
			// number string for the int.Parse in btOpen_Click.
			cbBaudRate.SelectedItem = "9600";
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

		#region Private Methods

		private void btOpen_Click(object sender, EventArgs e)
		{
			// The same button toggles, so a click while a port is open closes it.
			if (m_SerialPort != null)
			{
				ClosePort();
				return;
			}

			string portName = cbPortName.Text.Trim();
			try
			{
				m_SerialPort = new SerialPort(portName, int.Parse((string)cbBaudRate.SelectedItem));
				m_SerialPort.Open();
			}
			catch (Exception ex)
			{
				// Reset to null so the form stays in the closed state and the next click tries to
				// open again.
				m_SerialPort = null;
				labStatus.Text = m_MsgOpenFailed.Replace("%PortName%", portName).Replace("%Error%", ex.Message);
				return;
			}

			labStatus.Text = m_MsgOpened.Replace("%PortName%", portName);
			btOpen.Text = m_TextClose;
			// Port and speed are locked while open, since changing them would not affect the
			// SerialPort already created.
			cbPortName.Enabled = cbBaudRate.Enabled = false;
			btSend.Enabled = true;
			timerRead.Start();
		}

		private void ClosePort()
		{
			// The timer stops first so no tick reads from a port being closed; the name is
			// captured before m_SerialPort is cleared so the status text can use it.
			timerRead.Stop();
			string portName = m_SerialPort.PortName;
			try
			{
				// Close errors are ignored so the controls always return to the closed state.
				m_SerialPort.Close();
			}
			catch (Exception)
			{
			}
			m_SerialPort = null;

			labStatus.Text = m_MsgClosed.Replace("%PortName%", portName);
			btOpen.Text = m_TextOpen;
			cbPortName.Enabled = cbBaudRate.Enabled = true;
			btSend.Enabled = false;
		}

		private void btSend_Click(object sender, EventArgs e)
		{
			try
			{
				// Write sends the text as it is, with no line ending added; btSend is enabled only
				// while the port is open.
				m_SerialPort.Write(tbSend.Text);
			}
			catch (Exception ex)
			{
				labStatus.Text = m_MsgSendFailed.Replace("%Error%", ex.Message);
			}
		}

		private void btClear_Click(object sender, EventArgs e)
		{
			tbReceive.Clear();
		}

		/// <summary>
		/// Polls the port, so it works whether or not the runtime raises DataReceived.
		/// </summary>
		private void timerRead_Tick(object sender, EventArgs e)
		{
			try
			{
				if (m_SerialPort != null && m_SerialPort.BytesToRead > 0)
				{
					// ReadExisting takes everything buffered, decoded as text; data arriving
					// between ticks is picked up on the next tick, at most about 100 ms later.
					tbReceive.AppendText(m_SerialPort.ReadExisting());
				}
			}
			catch (Exception ex)
			{
				labStatus.Text = ex.Message;
			}
		}

		private void SimpleSerialTestForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Releases the port so it is not left open after the window goes away.
			if (m_SerialPort != null)
			{
				ClosePort();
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
			this.components = new System.ComponentModel.Container();
			this.labPort = new System.Windows.Forms.Label();
			this.cbPortName = new System.Windows.Forms.ComboBox();
			this.labBaudRate = new System.Windows.Forms.Label();
			this.cbBaudRate = new System.Windows.Forms.ComboBox();
			this.btOpen = new System.Windows.Forms.Button();
			this.tbSend = new System.Windows.Forms.TextBox();
			this.btSend = new System.Windows.Forms.Button();
			this.tbReceive = new System.Windows.Forms.TextBox();
			this.btClear = new System.Windows.Forms.Button();
			this.labStatus = new System.Windows.Forms.Label();
			this.timerRead = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// labPort
			// 
			this.labPort.AutoSize = true;
			this.labPort.Location = new System.Drawing.Point(12, 15);
			this.labPort.Name = "labPort";
			this.labPort.Text = "Port";
			// 
			// cbPortName
			// 
			this.cbPortName.Location = new System.Drawing.Point(80, 12);
			this.cbPortName.Name = "cbPortName";
			this.cbPortName.Size = new System.Drawing.Size(150, 20);
			this.cbPortName.TabIndex = 0;
			// 
			// labBaudRate
			// 
			this.labBaudRate.AutoSize = true;
			this.labBaudRate.Location = new System.Drawing.Point(240, 15);
			this.labBaudRate.Name = "labBaudRate";
			this.labBaudRate.Text = "Baud Rate";
			// 
			// cbBaudRate
			// 
			this.cbBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbBaudRate.Items.AddRange(new object[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
			this.cbBaudRate.Location = new System.Drawing.Point(310, 12);
			this.cbBaudRate.Name = "cbBaudRate";
			this.cbBaudRate.Size = new System.Drawing.Size(90, 20);
			this.cbBaudRate.TabIndex = 1;
			// 
			// btOpen
			// 
			this.btOpen.Location = new System.Drawing.Point(410, 10);
			this.btOpen.Name = "btOpen";
			this.btOpen.Size = new System.Drawing.Size(80, 23);
			this.btOpen.TabIndex = 2;
			this.btOpen.Click += new System.EventHandler(this.btOpen_Click);
			// 
			// tbSend
			// 
			this.tbSend.Location = new System.Drawing.Point(12, 45);
			this.tbSend.Name = "tbSend";
			this.tbSend.Size = new System.Drawing.Size(388, 22);
			this.tbSend.TabIndex = 3;
			// 
			// btSend
			// 
			this.btSend.Enabled = false;
			this.btSend.Location = new System.Drawing.Point(410, 44);
			this.btSend.Name = "btSend";
			this.btSend.Size = new System.Drawing.Size(80, 23);
			this.btSend.TabIndex = 4;
			this.btSend.Text = "Send";
			this.btSend.Click += new System.EventHandler(this.btSend_Click);
			// 
			// tbReceive
			// 
			this.tbReceive.Location = new System.Drawing.Point(12, 78);
			this.tbReceive.Multiline = true;
			this.tbReceive.Name = "tbReceive";
			this.tbReceive.ReadOnly = true;
			this.tbReceive.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbReceive.Size = new System.Drawing.Size(478, 200);
			this.tbReceive.TabIndex = 5;
			// 
			// btClear
			// 
			this.btClear.Location = new System.Drawing.Point(410, 286);
			this.btClear.Name = "btClear";
			this.btClear.Size = new System.Drawing.Size(80, 23);
			this.btClear.TabIndex = 6;
			this.btClear.Text = "Clear";
			this.btClear.Click += new System.EventHandler(this.btClear_Click);
			// 
			// labStatus
			// 
			this.labStatus.Location = new System.Drawing.Point(12, 290);
			this.labStatus.Name = "labStatus";
			this.labStatus.Size = new System.Drawing.Size(390, 36);
			// 
			// timerRead
			// 
			this.timerRead.Interval = 100;
			this.timerRead.Tick += new System.EventHandler(this.timerRead_Tick);
			// 
			// SimpleSerialTestForm
			// 
			this.AcceptButton = this.btSend;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(502, 332);
			this.Controls.Add(this.labPort);
			this.Controls.Add(this.cbPortName);
			this.Controls.Add(this.labBaudRate);
			this.Controls.Add(this.cbBaudRate);
			this.Controls.Add(this.btOpen);
			this.Controls.Add(this.tbSend);
			this.Controls.Add(this.btSend);
			this.Controls.Add(this.tbReceive);
			this.Controls.Add(this.btClear);
			this.Controls.Add(this.labStatus);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SimpleSerialTestForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Simple Serial Test";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SimpleSerialTestForm_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
