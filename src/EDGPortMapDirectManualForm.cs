/*
 * Maps one serial port of a chosen device type to a free local COM port, with the device reached
 * by one or two IP addresses or, for types that support it, by one or two MAC addresses.
 * SetFormData must be called first: it stores the device manager and the local serial port manager
 * that the other methods use, and fills the device-type and free-COM lists. The Map button checks
 * and parses the input into the form's fields, then refuses a device port already mapped to two or
 * more COM ports. Otherwise it starts a worker thread that builds a HostComPortInfo from those
 * fields and the type's defaults, asks the port manager to map it, and refreshes the form. Results
 * reach the controls through helpers that marshal onto the UI thread, and a reboot flag collects
 * across mappings until the form closes.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using EDGCommon;
using EDGConfigBase;
using EDGDeviceBase;

namespace SelvoNix
{
    /// <summary>
    /// Values the worker thread needs are copied from the controls into instance fields by
    /// btMap_Click on the UI thread before the thread starts. The two check boxes are still read
    /// directly by the thread.
    /// </summary>
    public class EDGPortMapDirectManualForm : AdvFormBase
    {
        /// <summary>
        /// Lets SetbtMapEnable queue itself onto the UI thread through BeginInvoke when it is
        /// called from the worker thread.
        /// </summary>
        public delegate void SetbtMapEnableEventHandler(bool enable);

        #region Variable Declaration 宣告變數

        #region Protected 保護變數

        // Static
        protected static AdvDataNode m_LanguageDataNode = null;
        /// <summary>
        /// Static, so every instance of this form shares these nodes through the overridden
        /// properties below.
        /// </summary>
        protected static AdvDataNode m_LayoutDataNode = null;
        protected static AdvDataNode m_ResourceDataNode = null;
        #endregion

        #region Private 私有變數

        // Object Type
        private DeviceManager m_DeviceManager = null;
        /// <summary>
        /// Set from LocalSerialPortManager.GetInstance() in SetFormData. The static CheckCanMap
        /// overloads fetch the instance themselves because they cannot use this field.
        /// </summary>
        private LocalSerialPortManager m_LSPM = null;

        // Gui Name
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox cbDevicePort;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labIP1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox cbSystemPort;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btMap;
        private Button btClose;
        private CheckBox cbAutoReconnect;
        private TextBox tbMessage;
        private System.Windows.Forms.Label labIP2;
        private EDGCommon.MaskedTextBox mtbIP2;
        private EDGCommon.MaskedTextBox mtbIP1;
        private ComboBox cbDeviceType;
        private EDGCommon.MaskedTextBox mtbMac1;
        private Label labMac1;
        private CheckBox cbMode;
        private EDGCommon.MaskedTextBox mtbMac2;
        private Label labMac2;

        // Value Type
        private ushort m_DeviceType;
        /// <summary>
        /// One-based number parsed from the device port list, so "Port 2" gives 2. It is passed
        /// unchanged as hostComInfo.Port.
        /// </summary>
        private int m_DevicePort;        
        /// <summary>
        /// Index parsed from an item of the form "COM n". It gives both the port name "COMn" and
        /// the index in MapComPortThread.
        /// </summary>
        private int m_SystemPort;
        /// <summary>
        /// Only ever ORed with the result of each mapping, so once one mapping needs a reboot, the
        /// close button and every later result message keep saying so.
        /// </summary>
        private bool m_RebootRequired;
        /// <summary>
        /// When true, MapComPortThread runs an AdvInstallDriver from just before the MapComPort
        /// call until just after it. The parameterless constructor passes true.
        /// </summary>
        private bool m_AutomaticAnswerInstallation = true;

        /// <summary>
        /// Written on the UI thread by btMap_Click and read by the worker thread. An empty m_Addr2
        /// or an empty m_Mac2 means no second address.
        /// </summary>
        private string m_Addr1 = String.Empty;
        private string m_Addr2 = String.Empty;
        private MACAddress m_Mac1 = new MACAddress();
        private MACAddress m_Mac2 = new MACAddress();

        /// <summary>
        /// Built-in texts. The constructor replaces each one from the language node, and because
        /// they are static the replacement holds for all later instances. The %Name% markers are
        /// filled in with String.Replace where each message is used.
        /// </summary>
        private static string m_Message1 = "No available system com port left";
        private static string m_Message2 = "Mapping is failed";
        private static string m_Message3 = "Service is unable to restart. Mapping is failed";
        private static string m_Message4 = "System COM%SystemPort% has been mapped to \n%DeviceName% Address %IPAddress1%";
        private static string m_Message5 = " and Address %IPAddress2%";
        private static string m_Message6 = " port %DevicePort%";
        private static string m_Message7 = "\nYou have to restart the system before using the mapped COM port.";
        private static string m_Message8 = "Internal Program Error! Please report this problem.";        
        private static string m_Message9 = "Please wait system to finish mapping COM port";
        private static string m_Message10 = "The device Address %IPAddress% serial port %DevicePort% has been mapped to ";
        private static string m_Message11 = "Can't map more";
        private static string m_Message12 = "System reboot is required before using new mapped ports";
        private static string m_Message13 = "Not allow empty value";
        private static string m_MsgVcomWarning = "Please stop all handing to Virtual COM Port";
        /// <summary>
        /// Prefix used both to build the device port items and to strip them back to a number. Both
        /// steps read this one field, so the parse matches whatever translation is loaded.
        /// </summary>
        private static string m_Port = "Port ";

        // Component
        private ErrorProvider errorProvider = new ErrorProvider();
        #endregion
        #endregion

        #region Constructors 建構子
        public EDGPortMapDirectManualForm()
            : this(true)
        {
        }

        public EDGPortMapDirectManualForm(bool automaticanswerinstallation)
        {
            // Controls must exist before AdjustLocation runs, and LoadDataNode must run before
            // m_LanguageDataNode is read below.
            InitializeComponent();
            LoadDataNode("EDGPortMapDirectManualForm");

            //@Language Neutral
            m_Message1 = m_LanguageDataNode["Message1"].GetString(m_Message1);
            m_Message2 = m_LanguageDataNode["Message2"].GetString(m_Message2);
            m_Message3 = m_LanguageDataNode["Message3"].GetString(m_Message3);
            m_Message4 = m_LanguageDataNode["Message4"].GetString(m_Message4);
            m_Message5 = m_LanguageDataNode["Message5"].GetString(m_Message5);
            m_Message6 = m_LanguageDataNode["Message6"].GetString(m_Message6);
            m_Message7 = m_LanguageDataNode["Message7"].GetString(m_Message7);
            m_Message8 = m_LanguageDataNode["Message8"].GetString(m_Message8);
            m_Message9 = m_LanguageDataNode["Message9"].GetString(m_Message9);
            m_Message10 = m_LanguageDataNode["Message10"].GetString(m_Message10);
            m_Message11 = m_LanguageDataNode["Message11"].GetString(m_Message11);
            m_Message12 = m_LanguageDataNode["Message12"].GetString(m_Message12);
            m_Message13 = m_LanguageDataNode["Message13"].GetString(m_Message13);

            m_Port = m_LanguageDataNode["m_Port"].GetString(m_Port);

            m_MsgVcomWarning = m_LanguageDataNode["m_MsgVcomWarning"].GetString(m_MsgVcomWarning);

            m_AutomaticAnswerInstallation = automaticanswerinstallation;

            // Error icons set in btMap_Click stay still rather than flashing.
            errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;

            this.AdjustLocation(this.cbMode, this.cbAutoReconnect, LocationOffset.RightBottom, 10);
        }
        #endregion

        #region Properties 屬性
        #region Language DataNode variable 語言資料變數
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
        #endregion

        #region Layout DataNode variable 版面配置資料變數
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
        #endregion

        #region Resource DataNode variable 資源資料變數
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
        #endregion
        #endregion

        #region Public Methods 公開方法

        /// <summary>
        /// Must run before the form is used, because OnResetFormData, the event handlers and the
        /// worker thread all dereference m_DeviceManager and m_LSPM.
        /// </summary>
        public void SetFormData(DeviceManager deviceManager)
        {
            m_DeviceManager = deviceManager;
            m_LSPM = LocalSerialPortManager.GetInstance();

            OnResetFormData();
        }

        /// <summary>
        /// Can be called from the worker thread after a mapping. In that case it re-queues itself
        /// on the UI thread and returns at once, so the lists are rebuilt asynchronously.
        /// </summary>
        public void OnResetFormData()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new NoArgsEventHandler(OnResetFormData));
                return;
            }

            // The selected type is remembered by its text, because clearing Items drops the
            // selection, and the rebuilt list is sorted and may hold a different set of names.
            string itemText = null;

            if (cbDeviceType.SelectedItem != null)
            {
                itemText = (string)cbDeviceType.SelectedItem;
            }

            cbDeviceType.Items.Clear();

            // Only types whose DeviceBase exists and reports SupportVirtualCOM are offered. The
            // combo box is Sorted, so the insertion order does not matter.
            foreach (ushort deviceType in m_DeviceManager.GetSupportDeviceType)
            {
                DeviceBase deviceData = m_DeviceManager.GetTypeByID(deviceType);

                if (deviceData == null || !deviceData.SupportVirtualCOM)
                {
                    continue;
                }

                cbDeviceType.Items.Add(deviceData.DeviceTypeName);
            }

            if (itemText != null)
            {
                cbDeviceType.SelectedItem = itemText;
            }

            // Falls back to the first type whenever nothing ends up selected, for example on the
            // first fill or when the remembered type is no longer listed.
            if (cbDeviceType.Items.Count > 0 && cbDeviceType.SelectedIndex == -1)
            {
                cbDeviceType.SelectedIndex = 0;
            }

            // Items are written as "COM " plus the index. btMap_Click relies on that exact
            // four-character prefix when it parses the number back out.
            ArrayList unusedComPortIndex = m_LSPM.GetUnusedComPortIndex();

            cbSystemPort.Items.Clear();
            
            foreach (uint comPortIndex in unusedComPortIndex)
            {
                cbSystemPort.Items.Add("COM " + comPortIndex.ToString());
            }

            // With no free COM port the form cannot map anything, so it tells the user and closes.
            // After a mapping that used the last free port, this closes the form on refresh.
            if (unusedComPortIndex.Count == 0)
            {
                MessageBox.Show(m_Message1);
                this.Close();
                return;
            }

            cbSystemPort.SelectedIndex = 0;
        }

        /// <summary>
        /// Queues itself onto the target control's thread with the same arguments when needed. Only
        /// the Enabled and Text attributes are applied, and any other attribute is ignored.
        /// </summary>
        protected virtual void SetControl(object sender, SetControlEventArgs e)
        {
            if (e.Control.InvokeRequired)
            {
                e.Control.BeginInvoke(new SetControlEventHandler(SetControl), new object[] { sender, e });
                return;
            }

            switch (e.Attribute)
            {
                case ControlAttributes.Enabled:
                    e.Control.Enabled = e.BooleanValue;
                    break;
                case ControlAttributes.Text:
                    e.Control.Text = e.StringValue;
                    break;
            }
        }

        #endregion

        #region Private Methods 私有方法

        /// <summary>
        /// Checks that the first address of the active mode is filled, parses the inputs into
        /// fields, rejects a port already mapped twice, logs, then disables the controls and starts
        /// the mapping thread.
        /// </summary>
        private void btMap_Click(object sender, EventArgs e)
        {
            // Only the first field of the active mode is required. The second address is optional
            // in both modes.
            if (!cbMode.Checked)
            {
                if (mtbIP1.Text.Length == 0)
                {
                    errorProvider.SetError(mtbIP1, m_Message13);
                    mtbIP1.Focus();
                    return;
                }
                else
                {
                    // An empty error string removes the icon left by an earlier failed attempt.
                    errorProvider.SetError(mtbIP1, String.Empty);
                }
            }
            else
            {
                if (mtbMac1.Text.Length == 0)
                {
                    errorProvider.SetError(mtbMac1, m_Message13);
                    mtbMac1.Focus();
                    return;
                }
                else
                {
                    errorProvider.SetError(mtbMac1, String.Empty);
                }
            }

            // Any exception here, such as a malformed MAC, a null selected item or non-numeric
            // port text, is logged and shown, and the click ends before any thread starts.
            try
            {
                if (cbMode.Checked) // mac address mode
                {
                    m_Mac1 = MACAddress.Parse(mtbMac1.Text);
                    // An empty second MAC maps no second address, whatever an earlier map set.
                    if (mtbMac2.Text.Length > 0)
                    {
                        m_Mac2 = MACAddress.Parse(mtbMac2.Text);
                    }
                    else
                    {
                        m_Mac2 = new MACAddress();
                    }
                }
                else // IP address mode
                {
                    m_Addr1 = mtbIP1.Text;
                    // An empty second address maps no second address, whatever an earlier map set.
                    if (mtbIP2.Text.Length > 0)
                    {
                        m_Addr2 = mtbIP2.Text;
                    }
                    else
                    {
                        m_Addr2 = String.Empty;
                    }
                }
                // The prefixes are cut by length: device port items are built as m_Port + number,
                // whatever m_Port's translation. System port items are "COM " + index, so
                // Substring(4) yields the index, e.g. "COM 7" gives 7.
                m_DevicePort = Int32.Parse(((string) cbDevicePort.SelectedItem).Substring(m_Port.Length));
                m_SystemPort = Int32.Parse(((string) cbSystemPort.SelectedItem).Substring(4));

                // The type is looked up by the name shown in the list, which OnResetFormData
                // filled from DeviceTypeName.
                DeviceBase deviceBase = m_DeviceManager.GetTypeByName((string) cbDeviceType.SelectedItem);

                if (deviceBase == null)
                {
                    MessageBox.Show(m_Message8);
                    return;
                }

                m_DeviceType = deviceBase.DeviceType;

                // check one device port can be mapped two com port or not
                if (cbMode.Checked) // mac address mode
                {
                    // CheckCanMap shows its own error box, so a refusal only needs to return here.
                    if (!CheckCanMap(m_Mac1, m_Mac2, m_DevicePort))
                    {
                        return;
                    }
                }
                else // IP address mode
                {
                    if (!CheckCanMap(m_Addr1, m_Addr2, m_DevicePort))
                    {
                        return;
                    }
                }

                string logMessage = "Mapping Address " + m_Addr1 + " and Address " + m_Addr2;
                logMessage += " Port " + m_DevicePort.ToString() + " to system serial COM" + m_SystemPort.ToString();
                AdvLog.WriteLog(MsgLevel.Info, logMessage, this.ToString());                
            }
            catch (Exception exception)
            {
                AdvLog.WriteLog(MsgLevel.Error, exception.Message, this.ToString());
                MessageBox.Show(exception.Message);
                return;
            }

            // The controls are disabled before the thread starts so that a second click cannot
            // start a parallel mapping. The thread re-enables them when it finishes.
            SetbtMapEnable(false);
            SetMessage(m_Message9);

            // Thread's IsBackground defaults to false, so a mapping in progress keeps running even
            // after the form is closed.
            Thread thread = new Thread(MapComPortThread);
            thread.Name = "ManualDirectMappingFormThread";
            thread.Start();
        }

        /// <summary>
        /// Reminds the user about a pending reboot before closing if any mapping made during this
        /// form's life required one.
        /// </summary>
        private void btClose_Click(object sender, EventArgs e)
        {
            if (m_RebootRequired)
            {
                MessageBox.Show(m_Message12);
            }

            this.Close();
        }

        /// <summary>
        /// Handle select device type event and relist the device port.
        /// </summary>
        private void cbDeviceType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list is cleared first, so an unselected or unknown type leaves the device port
            // list empty.
            cbDevicePort.Items.Clear();

            string deviceName = (string) cbDeviceType.SelectedItem;

            if (deviceName == null)
            {
                return;
            }

            DeviceBase deviceType = m_DeviceManager.GetTypeByName(deviceName);

            if (deviceType == null)
            {
                return;
            }
            
            // MAC fields appear only for types that support RVCOM and start disabled, since the
            // form begins in IP mode. The second address row appears only when EthPortAmount is
            // above 1.
            labMac1.Visible = mtbMac1.Visible = deviceType.SupportRVCOM;
            labMac1.Enabled = mtbMac1.Enabled = false;
            labIP1.Visible = mtbIP1.Visible = true;
            labIP1.Enabled = mtbIP1.Enabled = true;
            if (deviceType.EthPortAmount > 1)
            {
                labMac2.Visible = mtbMac2.Visible = deviceType.SupportRVCOM;
                labMac2.Enabled = mtbMac2.Enabled = false;
                labIP2.Visible = mtbIP2.Visible = true;
                labIP2.Enabled = mtbIP2.Enabled = true;
            }
            else
            {
                labMac2.Visible = mtbMac2.Visible = false;
                labMac2.Enabled = mtbMac2.Enabled = false;
                labIP2.Visible = mtbIP2.Visible = false;
                labIP2.Enabled = mtbIP2.Enabled = false;
            }
            // Builds items from m_Port and a one-based number. For example, ComPortAmount 4 gives
            // "Port 1" to "Port 4".
            for (int portIndex = 0; portIndex < deviceType.ComPortAmount; portIndex++)
            {
                cbDevicePort.Items.Add(m_Port + (portIndex + 1));
            }

            if (cbDevicePort.Items.Count > 0)
            {
                cbDevicePort.SelectedIndex = 0;
            }

            // Unchecking raises cbMode_CheckedChanged only if the box was checked. The enable
            // states set above already match IP mode either way.
            cbMode.Visible = cbMode.Enabled = deviceType.SupportRVCOM;
            cbMode.Checked = false;
        }

        /// <summary>
        /// Turns on the address fields of the chosen mode and turns off the others. The second row
        /// is changed only while mtbMac2 is visible, which cbDeviceType_SelectedIndexChanged allows
        /// only for two-port RVCOM types.
        /// </summary>
        private void cbMode_CheckedChanged(object sender, EventArgs e)
        {
            if (cbMode.Checked) // mac address mode
            {
                labMac1.Enabled = mtbMac1.Enabled = true;
                labIP1.Enabled = mtbIP1.Enabled = false;
                if (mtbMac2.Visible)
                {
                    labMac2.Enabled = mtbMac2.Enabled = true;
                    labIP2.Enabled = mtbIP2.Enabled = false;
                }
            }
            else // IP address mode
            {
                labMac1.Enabled = mtbMac1.Enabled = false;
                labIP1.Enabled = mtbIP1.Enabled = true;
                if (mtbMac2.Visible)
                {
                    labMac2.Enabled = mtbMac2.Enabled = false;
                    labIP2.Enabled = mtbIP2.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Can be called from the worker thread, because SetControl marshals the text change onto
        /// tbMessage's thread.
        /// </summary>
        private void SetMessage(string msg)
        {
            SetControl(this, new SetControlEventArgs(tbMessage, ControlAttributes.Text, msg));
        }

        /// <summary>
        /// Marshals through cbDeviceType, then sets the Enabled state of the inputs and buttons.
        /// The second address boxes are included only when the selected type has more than one
        /// Ethernet port.
        /// </summary>
        private void SetbtMapEnable(bool enable)
        {
            if (cbDeviceType.InvokeRequired)
            {
                cbDeviceType.BeginInvoke(new SetbtMapEnableEventHandler(SetbtMapEnable), new object[] { enable });
                return;
            }

            string deviceName = (string)cbDeviceType.SelectedItem;
            DeviceBase deviceType = m_DeviceManager.GetTypeByName(deviceName);

            SetControl(this, new SetControlEventArgs(btMap, ControlAttributes.Enabled, enable));
            SetControl(this, new SetControlEventArgs(cbDeviceType, ControlAttributes.Enabled, enable));
            SetControl(this, new SetControlEventArgs(mtbIP1, ControlAttributes.Enabled, enable));
            SetControl(this, new SetControlEventArgs(mtbMac1, ControlAttributes.Enabled, enable));
            if (deviceType.EthPortAmount > 1)
            {
                SetControl(this, new SetControlEventArgs(mtbIP2, ControlAttributes.Enabled, enable));
                SetControl(this, new SetControlEventArgs(mtbMac2, ControlAttributes.Enabled, enable));
            }
            SetControl(this, new SetControlEventArgs(cbDevicePort, ControlAttributes.Enabled, enable));
            SetControl(this, new SetControlEventArgs(cbSystemPort, ControlAttributes.Enabled, enable));
            SetControl(this, new SetControlEventArgs(cbAutoReconnect, ControlAttributes.Enabled, enable));
            SetControl(this, new SetControlEventArgs(cbMode, ControlAttributes.Enabled, enable));
            SetControl(this, new SetControlEventArgs(btClose, ControlAttributes.Enabled, enable));
        }

        /// <summary>
        /// Asks the port manager which COM indexes already map this address pair and device port. A
        /// null list or fewer than two entries allows the mapping.
        /// </summary>
        internal static bool CheckCanMap(string addr1, string addr2, int port)
        {
            ArrayList mappedComPortList = LocalSerialPortManager.GetInstance().GetMappedIndex(addr1, addr2, port);
            if (mappedComPortList != null && mappedComPortList.Count >= 2)
            {
                string messageBoxTxt = m_Message10.Replace("%IPAddress%", addr1.ToString());
                messageBoxTxt = messageBoxTxt.Replace("%DevicePort%", port.ToString());
                foreach (uint comIndex in mappedComPortList)
                {
                    messageBoxTxt += "COM" + comIndex + ", ";
                }

                // Removes the trailing ", " left by the loop. For example, indexes 3 and 5 end the
                // text with "COM3, COM5".
                messageBoxTxt = messageBoxTxt.Substring(0, messageBoxTxt.Length - 2);
                MessageBox.Show(messageBoxTxt, m_Message11, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same rule as the string overload, with the first MAC filling %IPAddress% in the message.
        /// </summary>
        internal static bool CheckCanMap(MACAddress mac1, MACAddress mac2, int port)
        {
            ArrayList mappedComPortList = LocalSerialPortManager.GetInstance().GetMappedIndex(mac1, mac2, port);
            if (mappedComPortList != null && mappedComPortList.Count >= 2)
            {
                string messageBoxTxt = m_Message10.Replace("%IPAddress%", mac1.ToString());
                messageBoxTxt = messageBoxTxt.Replace("%DevicePort%", port.ToString());
                foreach (uint comIndex in mappedComPortList)
                {
                    messageBoxTxt += "COM" + comIndex + ", ";
                }

                messageBoxTxt = messageBoxTxt.Substring(0, messageBoxTxt.Length - 2);
                MessageBox.Show(messageBoxTxt, m_Message11, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on its own thread, started by btMap_Click. It uses the fields set there and reports
        /// back only through the marshalling helpers.
        /// </summary>
        private void MapComPortThread()
        {
            Thread.Sleep(100);
            AdvInstallDriver installDriver = null;
            // The same flag is checked again after MapComPort, so Stop is called only when Start
            // was.
            if (m_AutomaticAnswerInstallation == true)
            {
                installDriver = new AdvInstallDriver();
                installDriver.Start();
            }

            string systemComPortName = "COM" + m_SystemPort.ToString();
            // Serial settings and timing for the new port come from the selected type's defaults
            // rather than from the form.
            DeviceBase deviceBase = m_DeviceManager.GetTypeByID(m_DeviceType);

            HostComPortInfo hostComInfo = new HostComPortInfo(systemComPortName, (uint)m_SystemPort);
            hostComInfo.Model = m_DeviceType;
            hostComInfo.TcpRecvTimeout = deviceBase.TcpRecvTimeout;
            hostComInfo.ConnDelay = deviceBase.ConnDelay;
            hostComInfo.ConnTimeout = deviceBase.ConnTimeout;
            hostComInfo.InitDelay = deviceBase.InitDelay;
            hostComInfo.CloseDelay = deviceBase.CloseDelay;
            hostComInfo.BaudRate = deviceBase.DefBaudrate;
            hostComInfo.Parity = deviceBase.DefParity;
            hostComInfo.DataBits = deviceBase.DefDataBits;
            hostComInfo.StopBits = deviceBase.DefStopBits;
            hostComInfo.FlowControl = deviceBase.DefFlowControl;
            hostComInfo.IgnorePurge = 0;
            hostComInfo.Port = (uint)m_DevicePort;
            hostComInfo.Mac1 = m_Mac1;
            hostComInfo.Mac2 = m_Mac2;
            hostComInfo.Addr1 = m_Addr1;
            hostComInfo.Addr2 = m_Addr2;
            // The check boxes become 0 or 1. Mode 1 means MAC (RVCOM) addressing.
            hostComInfo.AutoConnect = (uint)(cbAutoReconnect.Checked ? 1 : 0);
            hostComInfo.Mode = (uint)(cbMode.Checked ? 1 : 0);

            bool rebootRequired = false;
            bool mapped = m_LSPM.MapComPort(hostComInfo, out rebootRequired);

            if (m_AutomaticAnswerInstallation == true)
            {
                installDriver.Stop();
            }

            // If Error,Show Error Message
            if (!mapped)
            {
                // This interim failure text is replaced by the final message at the end of the
                // method.
                SetMessage(m_Message2);
            }

            m_RebootRequired |= rebootRequired;

            // Waits two seconds before Reload, so the port manager's view includes the new mapping
            // before the free COM list is rebuilt.
            Thread.Sleep(2000);
            m_LSPM.Reload();

            SetbtMapEnable(true);
            // Runs asynchronously on the UI thread and may close the form if no free COM port is
            // left.
            OnResetFormData();

            string addMessage = String.Empty;

            if (mapped)
            {
                addMessage = m_Message4.Replace("%SystemPort%", m_SystemPort.ToString());
                addMessage = addMessage.Replace("%DeviceName%",
                                                m_DeviceManager.GetTypeNameByID(m_DeviceType));
                // In MAC address (RVCOM) mode the mapped addresses are the MACs.
                addMessage = addMessage.Replace("%IPAddress1%", cbMode.Checked ? m_Mac1.ToString() : m_Addr1);
                if (cbMode.Checked ? !m_Mac2.IsEmpty : m_Addr2.Length > 0)
                {
                    addMessage += m_Message5.Replace("%IPAddress2%", cbMode.Checked ? m_Mac2.ToString() : m_Addr2);
                }
                addMessage += m_Message6.Replace("%DevicePort%", m_DevicePort.ToString());
            }
            else
            {
                // The failure stays shown, with the restart reminder below when one is due.
                addMessage = m_Message2;
            }

            // Uses the accumulated flag, so a reboot needed by an earlier mapping is still
            // mentioned after this one.
            if (m_RebootRequired)
            {
                addMessage += m_Message7;
            }

            SetMessage(addMessage);
        }
        #endregion

        #region Component Codes 元件工具產生的程式碼
        /// <summary>
        /// Disposes the designer component container before the base form disposes itself and its
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It wires four handlers: cbMode CheckedChanged, btMap Click, btClose
        /// Click and cbDeviceType SelectedIndexChanged. It also sorts the type list, makes btMap
        /// the Accept button and btClose the Cancel button, starts with Auto Reconnect checked, and
        /// leaves both MAC boxes disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.mtbMac2 = new EDGCommon.MaskedTextBox();
            this.labMac2 = new System.Windows.Forms.Label();
            this.mtbMac1 = new EDGCommon.MaskedTextBox();
            this.labMac1 = new System.Windows.Forms.Label();
            this.mtbIP2 = new EDGCommon.MaskedTextBox();
            this.mtbIP1 = new EDGCommon.MaskedTextBox();
            this.labIP2 = new System.Windows.Forms.Label();
            this.cbDevicePort = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.labIP1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbMode = new System.Windows.Forms.CheckBox();
            this.cbAutoReconnect = new System.Windows.Forms.CheckBox();
            this.cbSystemPort = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.btMap = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            this.tbMessage = new System.Windows.Forms.TextBox();
            this.cbDeviceType = new System.Windows.Forms.ComboBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "Device Type";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.mtbMac2);
            this.groupBox1.Controls.Add(this.labMac2);
            this.groupBox1.Controls.Add(this.mtbMac1);
            this.groupBox1.Controls.Add(this.labMac1);
            this.groupBox1.Controls.Add(this.mtbIP2);
            this.groupBox1.Controls.Add(this.mtbIP1);
            this.groupBox1.Controls.Add(this.labIP2);
            this.groupBox1.Controls.Add(this.cbDevicePort);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.labIP1);
            this.groupBox1.Location = new System.Drawing.Point(14, 38);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(300, 164);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Device";
            // 
            // mtbMac2
            // 
            this.mtbMac2.AllowNullValue = true;
            this.mtbMac2.AutoResetDefaultValue = false;
            this.mtbMac2.ClearOnEsc = true;
            this.mtbMac2.DefaultValue = "";
            this.mtbMac2.Enabled = false;
            this.mtbMac2.EventOnEnter = false;
            this.mtbMac2.Location = new System.Drawing.Point(76, 49);
            this.mtbMac2.Masked = EDGCommon.DataMask.MacAddress;
            this.mtbMac2.MaximumValue = int.MaxValue;
            this.mtbMac2.MinimumValue = int.MinValue;
            this.mtbMac2.Name = "mtbMac2";
            this.mtbMac2.Size = new System.Drawing.Size(200, 22);
            this.mtbMac2.TabIndex = 8;
            // 
            // labMac2
            // 
            this.labMac2.AutoSize = true;
            this.labMac2.Location = new System.Drawing.Point(6, 52);
            this.labMac2.Name = "labMac2";
            this.labMac2.Size = new System.Drawing.Size(40, 12);
            this.labMac2.TabIndex = 7;
            this.labMac2.Text = "MAC 2";
            // 
            // mtbMac1
            // 
            this.mtbMac1.AllowNullValue = true;
            this.mtbMac1.AutoResetDefaultValue = false;
            this.mtbMac1.ClearOnEsc = true;
            this.mtbMac1.DefaultValue = "";
            this.mtbMac1.Enabled = false;
            this.mtbMac1.EventOnEnter = false;
            this.mtbMac1.Location = new System.Drawing.Point(76, 21);
            this.mtbMac1.Masked = EDGCommon.DataMask.MacAddress;
            this.mtbMac1.MaximumValue = int.MaxValue;
            this.mtbMac1.MinimumValue = int.MinValue;
            this.mtbMac1.Name = "mtbMac1";
            this.mtbMac1.Size = new System.Drawing.Size(200, 22);
            this.mtbMac1.TabIndex = 6;
            // 
            // labMac1
            // 
            this.labMac1.AutoSize = true;
            this.labMac1.Location = new System.Drawing.Point(6, 24);
            this.labMac1.Name = "labMac1";
            this.labMac1.Size = new System.Drawing.Size(40, 12);
            this.labMac1.TabIndex = 5;
            this.labMac1.Text = "MAC 1";
            // 
            // mtbIP2
            // 
            this.mtbIP2.AllowNullValue = true;
            this.mtbIP2.AutoResetDefaultValue = false;
            this.mtbIP2.ClearOnEsc = true;
            this.mtbIP2.DefaultValue = "";
            this.mtbIP2.EventOnEnter = false;
            this.mtbIP2.Location = new System.Drawing.Point(76, 105);
            this.mtbIP2.Masked = EDGCommon.DataMask.IpAddress;
            this.mtbIP2.MaximumValue = int.MaxValue;
            this.mtbIP2.MinimumValue = int.MinValue;
            this.mtbIP2.Name = "mtbIP2";
            this.mtbIP2.Size = new System.Drawing.Size(200, 22);
            this.mtbIP2.TabIndex = 1;
            // 
            // mtbIP1
            // 
            this.mtbIP1.AllowNullValue = true;
            this.mtbIP1.AutoResetDefaultValue = false;
            this.mtbIP1.ClearOnEsc = true;
            this.mtbIP1.DefaultValue = "";
            this.mtbIP1.EventOnEnter = false;
            this.mtbIP1.Location = new System.Drawing.Point(76, 77);
            this.mtbIP1.Masked = EDGCommon.DataMask.IpAddress;
            this.mtbIP1.MaximumValue = int.MaxValue;
            this.mtbIP1.MinimumValue = int.MinValue;
            this.mtbIP1.Name = "mtbIP1";
            this.mtbIP1.Size = new System.Drawing.Size(200, 22);
            this.mtbIP1.TabIndex = 0;
            // 
            // labIP2
            // 
            this.labIP2.AutoSize = true;
            this.labIP2.Location = new System.Drawing.Point(6, 108);
            this.labIP2.Name = "labIP2";
            this.labIP2.Size = new System.Drawing.Size(51, 12);
            this.labIP2.TabIndex = 4;
            this.labIP2.Text = "Address 2";
            // 
            // cbDevicePort
            // 
            this.cbDevicePort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDevicePort.FormattingEnabled = true;
            this.cbDevicePort.Location = new System.Drawing.Point(76, 135);
            this.cbDevicePort.Name = "cbDevicePort";
            this.cbDevicePort.Size = new System.Drawing.Size(200, 20);
            this.cbDevicePort.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 138);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 2;
            this.label3.Text = "Serial Port";
            // 
            // labIP1
            // 
            this.labIP1.AutoSize = true;
            this.labIP1.Location = new System.Drawing.Point(6, 80);
            this.labIP1.Name = "labIP1";
            this.labIP1.Size = new System.Drawing.Size(51, 12);
            this.labIP1.TabIndex = 0;
            this.labIP1.Text = "Address 1";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbMode);
            this.groupBox2.Controls.Add(this.cbAutoReconnect);
            this.groupBox2.Controls.Add(this.cbSystemPort);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Location = new System.Drawing.Point(14, 208);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(300, 66);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Host";
            // 
            // cbMode
            // 
            this.cbMode.AutoSize = true;
            this.cbMode.Location = new System.Drawing.Point(124, 41);
            this.cbMode.Name = "cbMode";
            this.cbMode.Size = new System.Drawing.Size(96, 16);
            this.cbMode.TabIndex = 3;
            this.cbMode.Text = "RVCOM Mode";
            this.cbMode.UseVisualStyleBackColor = true;
            this.cbMode.CheckedChanged += new System.EventHandler(this.cbMode_CheckedChanged);
            // 
            // cbAutoReconnect
            // 
            this.cbAutoReconnect.AutoSize = true;
            this.cbAutoReconnect.Checked = true;
            this.cbAutoReconnect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAutoReconnect.Location = new System.Drawing.Point(9, 41);
            this.cbAutoReconnect.Name = "cbAutoReconnect";
            this.cbAutoReconnect.Size = new System.Drawing.Size(99, 16);
            this.cbAutoReconnect.TabIndex = 1;
            this.cbAutoReconnect.Text = "Auto Reconnect";
            this.cbAutoReconnect.UseVisualStyleBackColor = true;
            // 
            // cbSystemPort
            // 
            this.cbSystemPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSystemPort.FormattingEnabled = true;
            this.cbSystemPort.Location = new System.Drawing.Point(76, 15);
            this.cbSystemPort.Name = "cbSystemPort";
            this.cbSystemPort.Size = new System.Drawing.Size(205, 20);
            this.cbSystemPort.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 18);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 12);
            this.label4.TabIndex = 2;
            this.label4.Text = "COM Port";
            // 
            // btMap
            // 
            this.btMap.AutoSize = true;
            this.btMap.Location = new System.Drawing.Point(38, 281);
            this.btMap.Name = "btMap";
            this.btMap.Size = new System.Drawing.Size(104, 23);
            this.btMap.TabIndex = 3;
            this.btMap.Text = "Map";
            this.btMap.UseVisualStyleBackColor = true;
            this.btMap.Click += new System.EventHandler(this.btMap_Click);
            // 
            // btClose
            // 
            this.btClose.AutoSize = true;
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btClose.Location = new System.Drawing.Point(174, 281);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(104, 23);
            this.btClose.TabIndex = 4;
            this.btClose.Text = "Close";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // tbMessage
            // 
            this.tbMessage.Location = new System.Drawing.Point(12, 310);
            this.tbMessage.Multiline = true;
            this.tbMessage.Name = "tbMessage";
            this.tbMessage.ReadOnly = true;
            this.tbMessage.Size = new System.Drawing.Size(300, 79);
            this.tbMessage.TabIndex = 6;
            this.tbMessage.TabStop = false;
            // 
            // cbDeviceType
            // 
            this.cbDeviceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDeviceType.FormattingEnabled = true;
            this.cbDeviceType.Location = new System.Drawing.Point(90, 11);
            this.cbDeviceType.Name = "cbDeviceType";
            this.cbDeviceType.Size = new System.Drawing.Size(224, 20);
            this.cbDeviceType.Sorted = true;
            this.cbDeviceType.TabIndex = 0;
            this.cbDeviceType.SelectedIndexChanged += new System.EventHandler(this.cbDeviceType_SelectedIndexChanged);
            // 
            // EDGPortMapDirectManualForm
            // 
            this.AcceptButton = this.btMap;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btClose;
            this.ClientSize = new System.Drawing.Size(327, 398);
            this.ControlBox = false;
            this.Controls.Add(this.cbDeviceType);
            this.Controls.Add(this.tbMessage);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.btMap);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EDGPortMapDirectManualForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Direct Manual Mapping Virtual Com Port";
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
