/*
 * Lists the devices that support multi-AP auto channel, lets the user tick rows and pick a band,
 * and starts or stops a background run through MultiWirelessAPAutoChannelPresenter. The
 * constructor loads localized texts, builds the grid columns in ColumnInfo order and creates the
 * presenter, which fills the grid when SetFormData is called. Presenter callbacks can arrive on
 * worker threads, so each view method that touches controls re-invokes itself on the UI thread
 * with Invoke before doing the work. m_status, written only by SetUIStatus, decides what Start and
 * Cancel do. Closing the form aborts the worker thread.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using EDGDeviceBase;
using System;

namespace SelvoNix
{
    public partial class MultiWirelessAPAutoChannelForm : EDGCommon.AdvFormBase, IMultiWirelessAPAutoChannelView
    {
        /// <summary>
        /// The presenter appends each device to its search list in the same loop that adds its grid
        /// row, so a grid row index is also that device's index in the presenter's list; the Select
        /// and filter code depends on this.
        /// </summary>
        private MultiWirelessAPAutoChannelPresenter m_presenter;
        /// <summary>
        /// Starts as OFFLINE, the enum's first (zero) value, until SetUIStatus is called.
        /// </summary>
        private AutoChannelStatus m_status;
        /// <summary>
        /// Static, so every instance of this form shares the same data nodes through the overridden
        /// properties below.
        /// </summary>
        static private EDGCommon.AdvDataNode m_LanguageDataNode = null;
        static private EDGCommon.AdvDataNode m_LayoutDataNode = null;
        static private EDGCommon.AdvDataNode m_ResourceDataNode = null;
        /// <summary>
        /// Default texts. The constructor replaces them with values from the language node, passing
        /// the current value to GetString; because they are static, a later form instance passes
        /// the already replaced values.
        /// </summary>
        static string m_ColumnHeaderSelect = "Select";
        static string m_ColumnHeaderModel = "Device Type";
        static string m_ColumnHeaderName = "Device Name";
        static string m_ColumnHeaderAddress1 = "IP Address";
        static string m_ColumnHeaderMac1 = "MAC";
        static string m_ColumnHeaderChannel = "Channel";
        static string m_MsgCancel = "Cancel";
        static string m_MsgStop = "Stop";
        /// <summary>
        /// UpdateStatusInfo places this between device name and channel, e.g. "AP1" + this + "6".
        /// </summary>
        static string m_Message1 = " has been deployed with Channel : ";
        static string m_Message2 = "Process is stopping...";
        static string m_Message3 = "Process has been cancelled.";

        /// <summary>
        /// Each value is a grid column index and must match the order of the Columns.Add calls in
        /// the constructor; reordering those calls breaks every cell lookup.
        /// </summary>
        public enum ColumnInfo
        {
            SELECT = 0,
            MODEL = 1,
            DEVICE = 2,
            IPADDR = 3,
            MACADDR = 4,
            CHANNEL = 5,
        };

        public override EDGCommon.AdvDataNode LanguageDataNode
        {
            get { return m_LanguageDataNode; }
            set { m_LanguageDataNode = value; }
        }

        public override EDGCommon.AdvDataNode LayoutDataNode
        {
            get { return m_LayoutDataNode; }
            set { m_LayoutDataNode = value; }
        }

        public override EDGCommon.AdvDataNode ResourceDataNode
        {
            get { return m_ResourceDataNode; }
            set { m_ResourceDataNode = value; }
        }

        /// <summary>
        /// InitializeComponent must run first so dataGridView1 and comboBox_band exist, and
        /// LoadDataNode must run before the language node is read.
        /// </summary>
        public MultiWirelessAPAutoChannelForm()
        {
            InitializeComponent();

            // Load language data
            LoadDataNode("MultiWirelessAPAutoChannelForm");
            m_ColumnHeaderSelect = m_LanguageDataNode["Select"].GetString(m_ColumnHeaderSelect);
            m_ColumnHeaderModel = m_LanguageDataNode["DeviceType"].GetString(m_ColumnHeaderModel);
            m_ColumnHeaderName = m_LanguageDataNode["DeviceName"].GetString(m_ColumnHeaderName);
            m_ColumnHeaderAddress1 = m_LanguageDataNode["IPAddress"].GetString(m_ColumnHeaderAddress1);
            m_ColumnHeaderMac1 = m_LanguageDataNode["MAC"].GetString(m_ColumnHeaderMac1);
            m_ColumnHeaderChannel = m_LanguageDataNode["Channel"].GetString(m_ColumnHeaderChannel);
            m_MsgCancel = m_LanguageDataNode["Cancel"].GetString(m_MsgCancel);
            m_MsgStop = m_LanguageDataNode["Stop"].GetString(m_MsgStop);
            m_Message1 = m_LanguageDataNode["Message1"].GetString(m_Message1);
            m_Message2 = m_LanguageDataNode["Message2"].GetString(m_Message2);
            m_Message3 = m_LanguageDataNode["Message3"].GetString(m_Message3);

            // Init colum header TextBox
            DataGridViewCheckBoxColumn chkSel = new DataGridViewCheckBoxColumn();
            chkSel.Name = "colSelect";
            chkSel.HeaderText = m_ColumnHeaderSelect;
            chkSel.SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns.Add(chkSel);

            DataGridViewTextBoxColumn cmodel = new DataGridViewTextBoxColumn();
            cmodel.Name = "colModel";
            cmodel.HeaderText = m_ColumnHeaderModel;
            cmodel.SortMode = DataGridViewColumnSortMode.NotSortable;
            cmodel.ReadOnly = true;
            dataGridView1.Columns.Add(cmodel);

            DataGridViewTextBoxColumn cname = new DataGridViewTextBoxColumn();

            cname.Name = "colName";
            cname.HeaderText = m_ColumnHeaderName;
            cname.SortMode = DataGridViewColumnSortMode.NotSortable;
            cname.ReadOnly = true;
            dataGridView1.Columns.Add(cname);

            DataGridViewTextBoxColumn cipaddress1 = new DataGridViewTextBoxColumn();
            cipaddress1.Name = "colAddress1";
            cipaddress1.HeaderText = m_ColumnHeaderAddress1;
            cipaddress1.SortMode = DataGridViewColumnSortMode.NotSortable;
            cipaddress1.ReadOnly = true;
            dataGridView1.Columns.Add(cipaddress1);

            DataGridViewTextBoxColumn cmac1 = new DataGridViewTextBoxColumn();
            cmac1.Name = "colMac1";
            cmac1.HeaderText = m_ColumnHeaderMac1;
            cmac1.SortMode = DataGridViewColumnSortMode.NotSortable;
            cmac1.ReadOnly = true;
            dataGridView1.Columns.Add(cmac1);

            DataGridViewTextBoxColumn cchannel = new DataGridViewTextBoxColumn();
            cchannel.Name = "colChannel";
            cchannel.HeaderText = m_ColumnHeaderChannel;
            cchannel.SortMode = DataGridViewColumnSortMode.NotSortable;
            cchannel.ReadOnly = true;
            dataGridView1.Columns.Add(cchannel);

            // Overrides the designer's Fill mode so columns size to their contents.
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            // wi-fi band selection default index.
            comboBox_band.SelectedIndex = 0;

            m_presenter = new MultiWirelessAPAutoChannelPresenter(this);
            // The presenter raises this from its own cancel thread, so OnProcessCancelled runs off
            // the UI thread and relies on the Invoke handling in the methods it calls.
            m_presenter.EvtProcessCancelled += OnProcessCancelled;
        }

        // public method
        public void SetFormData(DeviceManager dm, DeviceFavoriteManager dfm)
        {
            // The presenter clears the grid, which also disables Start, and then adds one row per
            // supported device from the found list followed by the favorite list.
            m_presenter.SetFormData(dm, dfm);
        }

        public void ShowMessage(string msg)
        {
            if (this.InvokeRequired)
            {
                Action action = () =>
                {
                    ShowMessage(msg);
                };

                // Invoke blocks the calling thread until the UI thread has added the message.
                this.listBox_message.Invoke(action);
            }
            else
            {
                msg = DateTime.Now.ToString() + "  " + msg;
                listBox_message.Items.Add(msg);
                listBox_message.TopIndex = this.listBox_message.Items.Count - 1;
                // After the add, a count of 128 drops the oldest entry, so the list never holds
                // more than 127 messages.
                if (128 <= listBox_message.Items.Count)
                {
                    listBox_message.Items.RemoveAt(0);
                }
            }
        }

        public void UpdateProgress(int progress)
        {
            if (this.statusStrip1.InvokeRequired)
            {
                Action action = () =>
                {
                    UpdateProgress(progress);
                };

                this.dataGridView1.Invoke(action);
            }
            else
            {
                // Values above Maximum are clamped; with the default Maximum of 100, a progress of
                // 150 shows 100.
                toolStripProgressBar1.Value = progress > toolStripProgressBar1.Maximum ? toolStripProgressBar1.Maximum : progress;
            }
        }

        public void ClearDataGridView()
        {
            if (this.dataGridView1.InvokeRequired)
            {
                Action action = () =>
                {
                    ClearDataGridView();
                };

                this.dataGridView1.Invoke(action);
            }
            else
            {
                dataGridView1.Rows.Clear();
                // Start stays disabled until SetUIStatus(READY) enables it again.
                this.button_run.Enabled = false;
            }
            
        }

        public void AddItemToDataGridView(DeviceBase device)
        {
            if (this.dataGridView1.InvokeRequired)
            {
                Action action = () =>
                {
                    AddItemToDataGridView(device);
                };

                this.dataGridView1.Invoke(action);
            }
            else
            {
                dataGridView1.Rows.Add();
                int idx = dataGridView1.RowCount - 1;
                // AllowUserToAddRows is false, so there is no placeholder row and the last index
                // is the row just appended.
                if (idx < 0) return;

                dataGridView1.Rows[idx].Cells[(int)ColumnInfo.MODEL].Value = device.DeviceTypeName;
                dataGridView1.Rows[idx].Cells[(int)ColumnInfo.DEVICE].Value = device.DeviceName;
                string ip_addr = device.GetIPAddress(0);
                // Only the first 16 characters of the address are kept, e.g. a 20-character string
                // shows its first 16.
                dataGridView1.Rows[idx].Cells[(int)ColumnInfo.IPADDR].Value = ip_addr.Length > 16 ? ip_addr.Substring(0, 16) : ip_addr;
                dataGridView1.Rows[idx].Cells[(int)ColumnInfo.MACADDR].Value = device.GetMACAddress(0).ToString();
            }
        }

        public void SetItemVisible(int row_idx, bool is_visible)
        {
            if (this.dataGridView1.InvokeRequired)
            {
                Action action = () =>
                {
                    SetItemVisible(row_idx, is_visible);
                };

                this.dataGridView1.Invoke(action);
            }
            else
            {
                // row_idx is a position in the presenter's search list; filtering calls this for
                // every row.
                this.dataGridView1.Rows[row_idx].Visible = is_visible;
            }
        }

        public void FillItemChannelNum(int row_idx, int channel_num)
        {
            if (this.dataGridView1.InvokeRequired)
            {
                Action action = () =>
                {
                    FillItemChannelNum(row_idx, channel_num);
                };

                this.dataGridView1.Invoke(action);
            }
            else
            {
                dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.CHANNEL].Value = channel_num.ToString();
            }
        }

        public void UpdateStatusInfo(string dev_name, int channel_num)
        {
            if (this.InvokeRequired)
            {
                Action action = () =>
                {
                    UpdateStatusInfo(dev_name, channel_num);
                };

                this.Invoke(action);
            }
            else
            {
                // Update the ListBox_message
                this.ShowMessage(dev_name + m_Message1 + channel_num.ToString());

                // Update the Find result content
                foreach (DataGridViewRow dgv_row in this.dataGridView1.Rows)
                {
                    // Only the first row whose device name matches is updated; a later row with
                    // the same name keeps its old channel.
                    if (dgv_row.Cells[(int)ColumnInfo.DEVICE].Value.ToString().Equals(dev_name))
                    {
                        dgv_row.Cells[(int)ColumnInfo.CHANNEL].Value = channel_num.ToString();
                        return;
                    }
                }
            }
        }

        public void SetUIStatus(AutoChannelStatus status)
        {
            if (this.InvokeRequired)
            {
                Action action = () =>
                {
                    SetUIStatus(status);
                };
                this.Invoke(action);
            }
            else
            {
                // Recorded for every status; WAITING matches no branch below, so it changes
                // m_status but leaves every control as it was.
                m_status = status;
                if (AutoChannelStatus.OFFLINE == status)
                {
                    button_run.Enabled = false;
                    button_cancel.Enabled = true;
                    button_cancel.Text = m_MsgCancel;
                    dataGridView1.Enabled = true;
                    this.comboBox_band.Enabled = true;
                }
                else if (AutoChannelStatus.READY == status)
                {
                    button_run.Enabled = true;
                    button_cancel.Enabled = true;
                    button_cancel.Text = m_MsgCancel;
                    dataGridView1.Enabled = true;
                    this.comboBox_band.Enabled = true;
                }
                else if (AutoChannelStatus.RUNNING == status)
                {
                    button_run.Enabled = false;
                    button_cancel.Enabled = true;
                    button_cancel.Text = m_MsgStop;
                    dataGridView1.Enabled = false;
                    this.comboBox_band.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Runs after the presenter has set the cancel flag and the worker has ended or been
        /// aborted after waiting up to 40 seconds. READY also re-enables the Cancel button that
        /// button_cancel_Click disabled.
        /// </summary>
        public void OnProcessCancelled()
        {
            ShowMessage(m_Message3);
            SetUIStatus(AutoChannelStatus.READY);
            UpdateProgress(0);
        }

        private void RunAutoChannelSelect()
        {
            IList<int> selected_device_idx_list = new List<int>();
            
            // Iterates every row, including rows hidden by the device type filter, so a ticked
            // hidden row is still sent.
            foreach(DataGridViewRow dgvrow in dataGridView1.Rows)
            {
                // EditedFormattedValue includes a tick that has not yet been committed to the cell
                // value.
                if((bool)dgvrow.Cells[(int)ColumnInfo.SELECT].EditedFormattedValue)
                {
                    selected_device_idx_list.Add(dgvrow.Index);
                }
            }

            // With no rows ticked nothing starts and the status stays as it was.
            if(selected_device_idx_list.Count > 0)
            {
                // The presenter starts the worker thread and then sets the form to RUNNING.
                m_presenter.RunAutoChannelSelect(selected_device_idx_list, this.comboBox_band.SelectedIndex);
            }
        }

        private void button_run_Click(object sender, EventArgs e)
        {
            // Start only acts in READY, so a click while WAITING does nothing even if the button
            // is still enabled.
            if(AutoChannelStatus.READY == m_status)
            {
                RunAutoChannelSelect();
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // In idle states Cancel closes the form; Close leaves m_status unchanged, so the
            // RUNNING check below does not also fire.
            if ((AutoChannelStatus.OFFLINE == m_status) || (AutoChannelStatus.READY == m_status) || (AutoChannelStatus.WAITING == m_status))
            {
                this.Close();
            }
            if (AutoChannelStatus.RUNNING == m_status)
            {
                // Disabled so a second click cannot queue another cancel; the presenter cancels on
                // a separate thread and OnProcessCancelled restores the button.
                button_cancel.Enabled = false;
                ShowMessage(m_Message2);
                m_presenter.Cancel();
            }
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // CellContentClick fires before a check box change is committed, which is why
            // SelectedChanged reads EditedFormattedValue.
            SelectedChanged(sender, e);
        }

        void SelectedChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataView = sender as DataGridView;

            //
            // Set the status of start deployment button.
            //
            SetUIStatus(AutoChannelStatus.WAITING);
            foreach (DataGridViewRow dgvrow in dataView.Rows)
            {
                if ((bool)dgvrow.Cells[(int)ColumnInfo.SELECT].EditedFormattedValue)
                {
                    SetUIStatus(AutoChannelStatus.READY);
                    break;
                }
            }

            // Header clicks have RowIndex -1 and are ignored here, as are clicks outside the
            // Select column.
            if (e.RowIndex != -1 && e.ColumnIndex == (int)ColumnInfo.SELECT)
            {
                if ((bool)dataView.Rows[e.RowIndex].Cells[(int)ColumnInfo.SELECT].EditedFormattedValue)
                {
                    //
                    // Filter the DataGridView by Device Type
                    //
                    m_presenter.FilterDataGridViewByDeviceType(e.RowIndex);
                }
                else
                {
                    // -1 makes every row visible again, even if other rows are still ticked.
                    m_presenter.FilterDataGridViewByDeviceType(-1);
                }
            }
        }

        private void MultiWirelessAPAutoChannelForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Aborts the worker thread if it is still alive, without setting the cancel flag that
            // Cancel uses.
            m_presenter.Abort();
        }
    }
}
