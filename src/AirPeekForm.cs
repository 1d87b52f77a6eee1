/*
 * Windows Forms view of a Wi-Fi packet capture tool. The user picks a band and channel, frame-type
 * and MAC filters, and an output folder, and the form packs these into a ConfigInfo that it passes
 * to AirPeekPresenter to start or stop capturing. The presenter reports back through the
 * IAirPeekView members ShowMessage and SetStatus, which move the call onto the UI thread first. In
 * this file, the start/stop button's Tag is written only by SetStatus and holds 0 (next click
 * starts) or 1 (next click stops). SetFormData must follow construction to hook device detach and
 * hand the device to the presenter, and the closing handler unhooks it.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using EDGCommon;
using EDGDeviceBase;
using EDGToolUtility;
using SelvoNix.AirPeekViewDataModel;

namespace SelvoNix
{
    public partial class AirPeekForm : AdvFormBase,IAirPeekView
    {
        /// <summary>
        /// These English defaults are static and are replaced in the constructor from the language
        /// data, so every later instance sees the localized text and uses it as its fallback.
        /// </summary>
        private static string m_Message1 = "-- 2.4G Channel --";
        private static string m_Message2 = "-- 5G Channel --";
        private static string m_Message3 = "Initinal monitoring...";
        private static string m_Message4 = "Stop";
        private static string m_Message5 = "Start";
        private static string m_Message6 = "Monitoring...";
        private static string m_Message7 = "Stopping...";
        private static string m_Message8 = "Stopped";
        private static string m_Message9 = "Error";
        private static string m_Message10 = "IP Error";
        private static string m_Message11 = "Invalid MAC";
        private static string m_Message12 = "Please select channel number.";
        private static string m_Message13 = "Close Air Peek Tool will stop peeking packet, press \"OK\" to continue or \"Cancel\" to cancel.";

        /// <summary>
        /// language xml
        /// </summary>
        private static AdvDataNode m_LanguageDataNode = null;

        /// <summary>
        /// layout xml
        /// </summary>
        private static AdvDataNode m_LayoutDataNode = null;

        /// <summary>
        /// resource xml
        /// </summary>
        private static AdvDataNode m_ResourceDataNode = null;

        /// <summary>
        /// The presenter is created at the end of the constructor; m_device and deviceManager stay
        /// null until SetFormData runs.
        /// </summary>
        private AirPeekPresenter m_presenter;
        private DeviceBase m_device;
        private DeviceManager deviceManager;

        /// <summary>
        /// m_LanguageDataNode
        /// </summary>
        public override AdvDataNode LanguageDataNode
        {
            // Backed by a static field, so every instance of the form shares one language node.
            get { return m_LanguageDataNode; }
            set { m_LanguageDataNode = value; }
        }

        /// <summary>
        /// m_LayoutDataNode
        /// </summary>
        public override AdvDataNode LayoutDataNode
        {
            get { return m_LayoutDataNode; }
            set { m_LayoutDataNode = value; }
        }

        /// <summary>
        /// m_ResourceDataNode
        /// </summary>
        public override AdvDataNode ResourceDataNode
        {
            get { return m_ResourceDataNode; }
            set { m_ResourceDataNode = value; }
        }

        /// <summary>
        /// Rebuilds the channel list with a header string at index 0, followed by the enum values
        /// for the checked band in Enum.GetValues order. CollectParam sends SelectedIndex as the
        /// channel number, so the first real channel is index 1, the second index 2, and so on;
        /// reordering the list changes the meaning of the number.
        /// </summary>
        private void ChangeChannelListByBand()
        {
            comboBox_channel.SuspendLayout();
            comboBox_channel.Items.Clear();

            if (radioButton_2g.Checked)
            {
                comboBox_channel.Items.Add(m_Message1);
                foreach (var entry in Enum.GetValues(typeof(Channel_2G)))
                {
                    comboBox_channel.Items.Add(GetEnumStringValue.GetStringValue((Channel_2G)entry));
                }
            }
            if (radioButton_5g.Checked)
            {
                comboBox_channel.Items.Add(m_Message2);
                foreach (var entry in Enum.GetValues(typeof(Channel_5G)))
                {
                    comboBox_channel.Items.Add(GetEnumStringValue.GetStringValue((Channel_5G)entry));
                }
            }
            // Selecting the header forces the user to choose a channel, because the start click
            // rejects index 0.
            comboBox_channel.SelectedIndex = 0;
            comboBox_channel.ResumeLayout();
        }

        private void FormClose()
        {
            // Device detach may be raised off the UI thread; Invoke re-enters this method on the
            // UI thread and blocks the caller until Close returns.
            if (InvokeRequired)
            {
                Action safeWrite = delegate { FormClose(); };
                this.Invoke(safeWrite);
                return;
            }
            Close();
        }

        /// <summary>
        /// Closing here still goes through AirPeekForm_FormClosing, so a running capture prompts
        /// the user first.
        /// </summary>
        private void HandleDeviceManagerDeviceDetached(object sender, EventArgs e)
        {
            FormClose();
        }

        /// <summary>
        /// Called by the presenter; it is marshalled the same way as FormClose.
        /// </summary>
        public void ShowMessage(string msg)
        {
            if (InvokeRequired)
            {
                Action safeWrite = delegate { ShowMessage(msg); };
                this.Invoke(safeWrite);
                return;
            }
            toolStripStatusLabel.Text = msg;
        }

        /// <summary>
        /// Sets controls from the status. INIT and STOPPING disable everything, including Exit,
        /// while the presenter changes state. RUNNING sets Tag to 1, so the next click stops. STOP
        /// and ERROR set Tag to 0 and re-enable the inputs. IP_ERROR does the same but leaves Start
        /// disabled. Tag becomes an int here but starts as the string "0", and the click handler
        /// parses ToString(), so both forms work.
        /// </summary>
        public void SetStatus(AirPeekStatus status)
        {
            if (InvokeRequired)
            {
                Action safeWrite = delegate { SetStatus(status); };
                this.Invoke(safeWrite);
                return;
            }

            if (AirPeekStatus.INIT == status)
            {
                button_start_stop.Enabled = false;
                button_exit.Enabled = false;
                button_browse.Enabled = false;
                groupBox_wifi.Enabled = false;
                groupBox_filter.Enabled = false;
                toolStripStatusLabel.Text = m_Message3;
            }
            else if (AirPeekStatus.RUNNING == status)
            {
                button_start_stop.Text = m_Message4;
                button_start_stop.Tag = 1;
                button_start_stop.Enabled = true;
                button_exit.Enabled = true;
                button_browse.Enabled = false;
                groupBox_wifi.Enabled = false;
                groupBox_filter.Enabled = false;
                toolStripStatusLabel.Text = m_Message6;
            }
            else if (AirPeekStatus.STOPPING == status)
            {
                button_start_stop.Enabled = false;
                button_exit.Enabled = false;
                button_browse.Enabled = false;
                groupBox_wifi.Enabled = false;
                groupBox_filter.Enabled = false;
                toolStripStatusLabel.Text = m_Message7;
            }
            else if (AirPeekStatus.STOP == status)
            {
                button_start_stop.Text = m_Message5;
                button_start_stop.Tag = 0;
                button_start_stop.Enabled = true;
                button_exit.Enabled = true;
                button_browse.Enabled = true;
                groupBox_wifi.Enabled = true;
                groupBox_filter.Enabled = true;
                toolStripStatusLabel.Text = m_Message8;
            }
            else if (AirPeekStatus.ERROR == status)
            {
                button_start_stop.Text = m_Message5;
                button_start_stop.Tag = 0;
                button_start_stop.Enabled = true;
                button_exit.Enabled = true;
                button_browse.Enabled = true;
                groupBox_wifi.Enabled = true;
                groupBox_filter.Enabled = true;
                toolStripStatusLabel.Text = m_Message9;
            }
            else if (AirPeekStatus.IP_ERROR == status)
            {
                button_start_stop.Text = m_Message5;
                button_start_stop.Tag = 0;
                button_start_stop.Enabled = false;
                button_exit.Enabled = true;
                button_browse.Enabled = true;
                groupBox_wifi.Enabled = true;
                groupBox_filter.Enabled = true;
                toolStripStatusLabel.Text = m_Message10;
            }

        }

        /// <summary>
        /// Writes msg after the status text so the caller's message replaces it. This overload is
        /// not marshalled and is called only from the click handler on the UI thread.
        /// </summary>
        private void SetStatus(AirPeekStatus status,string msg)
        {
            SetStatus(status);
            toolStripStatusLabel.Text = msg;
        }

        public AirPeekForm()
        {
            InitializeComponent();
            // Mono's TreeNode deserialization drops the node names of the resources; the filter code
            // looks the nodes up by these names.
            treeView_filter.Nodes[0].Nodes[0].Name = "Node_management";
            treeView_filter.Nodes[0].Nodes[1].Name = "Node_control";
            treeView_filter.Nodes[0].Nodes[2].Name = "Node_data";
            treeView_filter.Nodes[1].Name = "Node_MAC";
            // Loads the static data nodes; this must happen before the m_LanguageDataNode lookups
            // below.
            LoadDataNode("AirPeekForm");
            // Each lookup passes the current text as the fallback, so a missing key leaves the
            // existing string in place.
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

            // The default output folder is AirPeek under the working directory. It is created if
            // missing, and the folder dialog opens there.
            label_folder.Text = Directory.GetCurrentDirectory() + "\\AirPeek";
            if (!Directory.Exists(label_folder.Text))
            {
                Directory.CreateDirectory(label_folder.Text);
            }
            folderBrowserDialog.SelectedPath = label_folder.Text;
            ChangeChannelListByBand();
            comboBox_channel.SelectedIndex = 0;
            treeView_filter.ExpandAll();
            // Sets Tag to 0 and enables the inputs before the presenter exists.
            SetStatus(AirPeekStatus.STOP);
            m_presenter = new AirPeekPresenter(this);
        }

        /// <summary>
        /// Call once after construction and before starting. The detach subscription made here is
        /// removed by AirPeekForm_FormClosing.
        /// </summary>
        public void SetFormData(DeviceManager dm,DeviceBase device)
        {
            m_device = device;
            deviceManager = dm;
            deviceManager.DeviceDetached += HandleDeviceManagerDeviceDetached;
            m_presenter.SetActiveDevice(device);
        }

        /// <summary>
        /// Reads the controls into a ConfigInfo. Frame-type flags are set only when the first root
        /// node is checked, and then each checked child ORs in its ALL mask. Nodes are matched by
        /// the names assigned in the constructor.
        /// </summary>
        private ConfigInfo CollectParam()
        {
            ConfigInfo data=new ConfigInfo();
            data.WifiBand = radioButton_2g.Checked ? Band.Band_2G : Band.Band_5G;
            data.ChannelNum = (UInt16)comboBox_channel.SelectedIndex;
            data.UploadFolder = label_folder.Text;
            TreeNode parentNode = treeView_filter.Nodes[0];
            if(parentNode.Checked)
            {
                foreach (TreeNode node in parentNode.Nodes)
                {
                    if (node.Name.Equals("Node_management") && node.Checked)
                    {
                        data.Management |= (UInt16)MANAGEMENT.ALL;
                    }
                    else if (node.Name.Equals("Node_control") && node.Checked)
                    {
                        data.Control |= (UInt16)CONTROL.ALL;
                    }
                    else if (node.Name.Equals("Node_data") && node.Checked)
                    {
                        data.Data |= (UInt16)DATA.ALL;
                    }
                }
            }

            MACAddress emptyMac = new MACAddress();
            if (treeView_filter.Nodes[1].Checked)
            {
                MACAddress macValue;
                // Throws the Invalid MAC message when the text fails to parse or
                // emptyMac.CompareTo returns true for it. The click handler catches this and shows
                // it through SetStatus(ERROR, msg).
                if (!MACAddress.TryParse(textBox_mac.Text, out macValue) || emptyMac.CompareTo(macValue))
                {
                    throw new Exception(m_Message11);
                }
                data.MAC = macValue;
            }
            else
            {
                // When the MAC filter is unchecked, the default MACAddress is sent, which is the
                // same value rejected when typed.
                data.MAC = emptyMac;
            }

            return data;
        }

        /// <summary>
        /// Index 0 (the header) or -1 (no selection) is rejected before any state change. With Tag
        /// 0, INIT disables the controls, then parameters are collected and passed to Start. With
        /// Tag 1, STOPPING is set and Stop is called. Any exception, including an invalid MAC
        /// thrown after INIT, goes to ERROR, which re-enables the controls and resets Tag to 0.
        /// </summary>
        private void button_start_stop_Click(object sender, EventArgs e)
        {
            if (comboBox_channel.SelectedIndex <= 0)
            {
                MessageBox.Show(this, m_Message12, "Error");
                return;
            }
            try
            {
                if (int.Parse(button_start_stop.Tag.ToString()) == 0)
                {
                    SetStatus(AirPeekStatus.INIT);
                    ConfigInfo data = CollectParam();
                    m_presenter.Start(data);
                }
                else if (1 == int.Parse(button_start_stop.Tag.ToString()))
                {
                    SetStatus(AirPeekStatus.STOPPING);
                    m_presenter.Stop();
                }
            }
            catch (Exception ex)
            {
                SetStatus(AirPeekStatus.ERROR,ex.Message);
            }

        }

        /// <summary>
        /// If a capture is running, Cancel aborts the exit and OK stops it first. Close then raises
        /// FormClosing, which checks IsPeekingRunning again.
        /// </summary>
        private void button_exit_Click(object sender, EventArgs e)
        {
            if(m_presenter.IsPeekingRunning())
            {
                DialogResult selectedValue = MessageBox.Show(m_Message13, "Noticing", MessageBoxButtons.OKCancel);
                if (DialogResult.Cancel == selectedValue)
                {
                    return;
                }
                m_presenter.Stop();
            }
            Close();
        }

        private void radioButton_2g_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_2g.Checked)
            {
                ChangeChannelListByBand();
            }
        }

        private void radioButton_5g_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_5g.Checked)
            {
                ChangeChannelListByBand();
            }
        }

        /// <summary>
        /// Handles every close path: the title bar, Exit, and FormClose after a device detach. The
        /// detach handler is removed only when the close goes ahead, so a cancelled close still
        /// reacts to a later detach.
        /// </summary>
        private void AirPeekForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_presenter.IsPeekingRunning())
            {
                DialogResult selectedValue = MessageBox.Show(m_Message13, "Noticing", MessageBoxButtons.OKCancel);
                if (DialogResult.OK == selectedValue)
                {
                    m_presenter.Stop();
                }
                else
                {
                    e.Cancel = true;
                }
            }
            if (!e.Cancel && deviceManager != null)
            {
                deviceManager.DeviceDetached -= HandleDeviceManagerDeviceDetached;
            }
        }

        /// <summary>
        /// Copies the node's check state to all descendants, depth first.
        /// </summary>
        private void CheckChildNode(TreeNode node)
        {
            foreach (TreeNode tn in node.Nodes)
            {
                tn.Checked = node.Checked;
                CheckChildNode(tn);
            }
        }

        /// <summary>
        /// Walks up to the root and checks each parent if any of its children is checked,
        /// unchecking it only when none are. For example, unchecking the last checked child under
        /// the first root unchecks that root, while checking any one child checks it again. The
        /// loop stops at the first checked sibling.
        /// </summary>
        private void CheckParentNode(TreeNode node)
        {
            if (node.Parent == null)
            {
                return;
            }
            bool Checked = false;
            foreach (TreeNode tn in node.Parent.Nodes)
            {
                Checked |= tn.Checked;
                if (Checked)
                {
                    break;
                }
            }
            node.Parent.Checked = Checked;
            CheckParentNode(node.Parent);
        }

        /// <summary>
        /// Pushes the clicked node's state down to its children and then up to its parents. The MAC
        /// text box is enabled only while the MAC node is checked.
        /// </summary>
        private void treeView_filter_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            CheckChildNode(e.Node);
            CheckParentNode(e.Node);
            if (e.Node.Name.Equals("Node_MAC"))
            {
                textBox_mac.Enabled = e.Node.Checked;
            }
        }

        /// <summary>
        /// Only OK changes the folder. Cancel keeps the previous path, and SelectedPath is left as
        /// it was, so the dialog reopens at the last choice.
        /// </summary>
        private void button_browse_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == folderBrowserDialog.ShowDialog())
            {
                label_folder.Text = folderBrowserDialog.SelectedPath;
            }
        }
    }
}
