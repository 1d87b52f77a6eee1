/*
 * Copies the configuration of one source device onto other devices of its type. SetFormData stores
 * the source device and its managers, then fills the grid with found and favourite devices that
 * are in group 4, share the source's type, are not the source and support config sync.
 * deviceSearchList holds those devices in row order, so a row index is also a list index. Update
 * records each ticked row's device and mode and starts a worker thread. That thread builds the
 * sync command on the source, restores it on each target and posts per-row status back to the UI
 * thread.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using EDGCommon;

using EDGDeviceBase;

namespace SelvoNix
{
    /// <summary>
    /// Pairs the grid row index (id) of a target device with the mode byte that is passed to its
    /// RestoreConfSyncCommand.
    /// </summary>
    public class TargetDevInfo
    {
        public int id;
        public byte mode;

        public TargetDevInfo()
        {
        }

        public TargetDevInfo(int id, byte mode)
        {
            this.id = id;
            this.mode = mode;
        }

    }

    public class ConfigurationSynchronizationForm : AdvFormBase
    {
        #region Fields

        /// <summary>
        /// Holds the devices in the same order as the grid rows. SearchAndRefresh clears both
        /// together, and the click and Update handlers index this list by row index, so rows must
        /// never be added or removed without this list.
        /// </summary>
        private ArrayList deviceSearchList = new ArrayList();
        /// <summary>
        /// Maps each target DeviceBase to its TargetDevInfo. It is rebuilt on every Update click
        /// and read by the sync thread.
        /// </summary>
        private Hashtable deviceUpdateList = new Hashtable();

        /// <summary>
        /// Static nodes, shared by every instance of this form and exposed to the base class
        /// through the overridden properties below.
        /// </summary>
        private static AdvDataNode m_LanguageDataNode = null;
        private static AdvDataNode m_LayoutDataNode = null;
        private static AdvDataNode m_ResourceDataNode = null;
        /// <summary>
        /// Static texts that each constructor overwrites from the language node, passing the
        /// current text as the default.
        /// </summary>
        private static String m_MsgFinish = "Finish";
        private static String m_MsgFail = "Fail";
        private static String m_MsgUpdating = "Updating";
        private DeviceBase m_device = null;
        private DeviceManager m_deviceManager = null;
        private DeviceFavoriteManager m_deviceFavoriteManager = null;
        private String m_ColumnHeaderSelect = "Select Target Devices";
        private String m_ColumnHeaderMode = "Mode";
        private String m_ColumnHeaderModel = "Device Type";
        private String m_ColumnHeaderName = "Device Name";
        private String m_ColumnHeaderVersion = "Version";
        private String m_ColumnHeaderAddress1 = "IP Address1";
        private String m_ColumnHeaderMac1 = "MAC1";
        private String m_ColumnHeaderStatus = "Update Status";
        private String m_MenuSearch = "Search Again";
        private String m_MenuSelectAll = "Select All";
        private String m_ComboMode1 = "ALL";
        private String m_ComboMode2 = "ALL(Expect LAN Settings)";
        private String m_ComboMode3 = "ALL(Specify LAN Settings)";
        private String m_ColumnHeaderBSSID = "BSSID";
        private String m_ColumnHeaderChannel = "Channel";
        private String m_ColumnHeaderSignal = "Signal Level";
        private String m_ColumnHeaderSSID = "SSID";
        private bool automaticAnswerInstallation = true;
        /// <summary>
        /// True from just before the sync thread starts until its last step. FormClosing reads it
        /// on the UI thread and cancels the close while it is set.
        /// </summary>
        private bool RunConfigSync;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mtSearch;
        private System.Windows.Forms.ToolStripMenuItem mtErrors;
        private System.Windows.Forms.ToolStripMenuItem mtSelectAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        #endregion

        /// <summary>
        /// Delegate types used to post UpdateStatusChanged and the control toggles back to the UI
        /// thread through BeginInvoke.
        /// </summary>
        public delegate void UpdateStatusHandler(DataGridViewCell cell, FirmwareUpdateResult status);
        public delegate void ControlButtonHandler(bool enable);

        public ConfigurationSynchronizationForm()
            : this(true)
        {
        }

        /// <summary>
        /// Controls must exist and the data nodes must be loaded before the texts are read and the
        /// columns built. The bool argument is not used in the shown code.
        /// </summary>
        public ConfigurationSynchronizationForm(bool automaticanswerinstallation)
        {
            InitializeComponent();
            LoadDataNode("ConfigurationSynchronizationForm");

            m_MsgFinish = m_LanguageDataNode["m_MsgFinish"].GetString(m_MsgFinish);
            m_MsgUpdating = m_LanguageDataNode["m_MsgUpdating"].GetString(m_MsgUpdating);
            m_MsgFail = m_LanguageDataNode["m_MsgFail"].GetString(m_MsgFail);
            m_MenuSearch = m_LanguageDataNode["m_MenuSearch"].GetString(m_MenuSearch);
            m_MenuSelectAll = m_LanguageDataNode["m_MenuSelectAll"].GetString(m_MenuSelectAll);
            m_ColumnHeaderSelect = m_LanguageDataNode["ColumnHeaderSelect"].GetString(m_ColumnHeaderSelect);
            m_ColumnHeaderMode = m_LanguageDataNode["ColumnHeaderMode"].GetString(m_ColumnHeaderMode);
            m_ColumnHeaderName = m_LanguageDataNode["ColumnHeaderName"].GetString(m_ColumnHeaderName);
            m_ColumnHeaderModel = m_LanguageDataNode["ColumnHeaderModel"].GetString(m_ColumnHeaderModel);
            m_ColumnHeaderVersion = m_LanguageDataNode["ColumnHeaderVersion"].GetString(m_ColumnHeaderVersion);
            m_ColumnHeaderAddress1 = m_LanguageDataNode["ColumnHeaderAddress1"].GetString(m_ColumnHeaderAddress1);
            m_ColumnHeaderMac1 = m_LanguageDataNode["ColumnHeaderMac1"].GetString(m_ColumnHeaderMac1);
            m_ColumnHeaderStatus = m_LanguageDataNode["ColumnHeaderStatus"].GetString(m_ColumnHeaderStatus);
            m_ComboMode1 = m_LanguageDataNode["ComboMode1"].GetString(m_ComboMode1);
            m_ComboMode2 = m_LanguageDataNode["ComboMode2"].GetString(m_ComboMode2);
            m_ColumnHeaderBSSID = m_LanguageDataNode["BSSID"].GetString(m_ColumnHeaderBSSID);
            m_ColumnHeaderChannel = m_LanguageDataNode["Channel"].GetString(m_ColumnHeaderChannel);
            m_ColumnHeaderSignal = m_LanguageDataNode["Signal Level"].GetString(m_ColumnHeaderSignal);
            m_ColumnHeaderSSID = m_LanguageDataNode["SSID"].GetString(m_ColumnHeaderSSID);

            // Columns are added in the same order as the ConfigSyncInfo members (SELECT 0 through
            // STATUS 7). This is what makes the (int)ConfigSyncInfo casts valid cell indices.
            DataGridViewCheckBoxColumn cboxColumn = new DataGridViewCheckBoxColumn();
            cboxColumn.Name = "colSelect";
            cboxColumn.HeaderText = m_ColumnHeaderSelect;
            cboxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns.Add(cboxColumn);

            // The mode column offers only two choices. New rows default to ComboMode2, which
            // btnUpdate_Click turns into mode byte 1.
            DataGridViewComboBoxColumn comboxColumn = new DataGridViewComboBoxColumn();
            comboxColumn.Items.Add(m_ComboMode1);
            comboxColumn.Items.Add(m_ComboMode2);
            comboxColumn.Name = "colMode";
            comboxColumn.HeaderText = m_ColumnHeaderMode;
            comboxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns.Add(comboxColumn);

            DataGridViewTextBoxColumn txtColumn;

            txtColumn = new DataGridViewTextBoxColumn();
            txtColumn.Name = "colModel";
            txtColumn.HeaderText = m_ColumnHeaderModel;
            txtColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            txtColumn.ReadOnly = true;
            dataGridView1.Columns.Add(txtColumn);

            txtColumn = new DataGridViewTextBoxColumn();
            txtColumn.Name = "colName";
            txtColumn.HeaderText = m_ColumnHeaderName;
            txtColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            txtColumn.ReadOnly = true;
            dataGridView1.Columns.Add(txtColumn);

            txtColumn = new DataGridViewTextBoxColumn();
            txtColumn.Name = "colVersion";
            txtColumn.HeaderText = m_ColumnHeaderVersion;
            txtColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            txtColumn.ReadOnly = true;
            dataGridView1.Columns.Add(txtColumn);

            txtColumn = new DataGridViewTextBoxColumn();
            txtColumn.Name = "colAddress1";
            txtColumn.HeaderText = m_ColumnHeaderAddress1;
            txtColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            txtColumn.ReadOnly = true;
            dataGridView1.Columns.Add(txtColumn);

            txtColumn = new DataGridViewTextBoxColumn();
            txtColumn.Name = "colMac1";
            txtColumn.HeaderText = m_ColumnHeaderMac1;
            txtColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            txtColumn.ReadOnly = true;
            dataGridView1.Columns.Add(txtColumn);

            txtColumn = new DataGridViewTextBoxColumn();
            txtColumn.Name = "colStatus";
            txtColumn.HeaderText = m_ColumnHeaderStatus;
            txtColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            txtColumn.ReadOnly = true;
            dataGridView1.Columns.Add(txtColumn);

            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            // Menu items are set up here, after InitializeComponent, because they need the
            // localized texts. Search Again rebuilds the grid and Select All ticks the visible
            // rows.
            mtSearch.Name = "mtSearch";
            mtSearch.Size = new System.Drawing.Size(174, 22);
            mtSearch.Text = m_MenuSearch;
            mtSearch.Click += new System.EventHandler(this.mtSearch_Click);
            contextMenuStrip1.Items.Add(mtSearch);

            mtSelectAll.Name = "mtSelectAll";
            mtSelectAll.Size = new System.Drawing.Size(174, 22);
            mtSelectAll.Text = m_MenuSelectAll;
            mtSelectAll.Click += new System.EventHandler(this.mtSelectAll_Click);
            contextMenuStrip1.Items.Add(mtSelectAll);

            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(171, 6);
            contextMenuStrip1.Items.Add(toolStripSeparator1);
        }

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

        /// <summary>
        /// Must be called before the form is used, since SearchAndRefresh and the sync thread
        /// dereference m_device and the managers.
        /// </summary>
        public void SetFormData(DeviceBase dev, DeviceManager dm, DeviceFavoriteManager dfm)
        {
            m_device = dev;
            m_deviceManager = dm;
            m_deviceFavoriteManager = dfm;
            SearchAndRefresh();
        }

        /// <summary>
        /// Clears the rows and both lists and disables Update, then scans the found devices and
        /// then the favourites. A device object held in both collections gets two rows.
        /// </summary>
        private void SearchAndRefresh()
        {
            dataGridView1.Rows.Clear();
            deviceSearchList.Clear();
            deviceUpdateList.Clear();
            btnUpdate.Enabled = false;

            foreach (DeviceBase dev in m_deviceManager.FoundDevices)
            {
                if (dev.DeviceGroup == 4 && dev.DeviceType == m_device.DeviceType && dev != m_device)
                {
                    AddDeviceToListView(dev, EventArgs.Empty);
                }
            }

            foreach (DeviceBase dev in m_deviceFavoriteManager.DeviceList)
            {
                if (dev.DeviceGroup == 4 && dev.DeviceType == m_device.DeviceType && dev != m_device)
                {
                    AddDeviceToListView(dev, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Has the EventHandler signature so it can re-post itself through BeginInvoke. When called
        /// off the UI thread, the row is added later and asynchronously. Devices without config
        /// sync get neither a row nor a list entry, which keeps rows and list aligned.
        /// </summary>
        private void AddDeviceToListView(Object sender, EventArgs e)
        {
            int id = 0, status = -1;

            if (this.dataGridView1.InvokeRequired)
            {
                dataGridView1.BeginInvoke(new EventHandler(AddDeviceToListView), new object[] { sender, e });
                return;
            }

            DeviceBase dev = sender as DeviceBase;
            if (!dev.SupportConfigSync)
            {
                return;
            }

            dataGridView1.Rows.Add();
            // AllowUserToAddRows is false, so there is no placeholder row and the last index is
            // the row just added.
            id = dataGridView1.RowCount - 1;
            if (id < 0)
            {
                return;
            }

            dataGridView1.Rows[id].Cells[(int)ConfigSyncInfo.MODEL].Value = dev.DeviceTypeName;
            dataGridView1.Rows[id].Cells[(int)ConfigSyncInfo.MODE].Value = m_ComboMode2;
            dataGridView1.Rows[id].Cells[(int)ConfigSyncInfo.DEVICE].Value = dev.DeviceName;
            // Minor version is padded to two digits: major 1, minor 5 gives "1.05".
            dataGridView1.Rows[id].Cells[(int)ConfigSyncInfo.VERSION].Value = String.Format("{0}.{1:d2}", dev.MajorVersion, dev.MinorVersion);
            // Addresses longer than 16 characters are cut to their first 16.
            dataGridView1.Rows[id].Cells[(int)ConfigSyncInfo.IPADDR1].Value = dev.GetIPAddress(0).Length > 16 ? dev.GetIPAddress(0).Substring(0, 16) : dev.GetIPAddress(0);
            dataGridView1.Rows[id].Cells[(int)ConfigSyncInfo.MACADDR1].Value = dev.GetMACAddress(0).ToString();
            // Status -1 is passed to set the initial text and colour through UpdateStatusChanged's
            // range check.
            UpdateStatusChanged(dataGridView1.Rows[id].Cells[(int)ConfigSyncInfo.STATUS], (FirmwareUpdateResult)status);
            // Added only after the row, so the list index equals the row id.
            deviceSearchList.Add(dev);
        }

        /// <summary>
        /// Enables Update when at least one row is ticked. It reads EditedFormattedValue, so a
        /// checkbox edit that is not yet committed counts. The event argument is not read, which is
        /// why Select All can pass null.
        /// </summary>
        private void SelectedChanged(Object sender, DataGridViewCellEventArgs e)
        {
            DataGridView gridView = sender as DataGridView;
            btnUpdate.Enabled = false;
            foreach (DataGridViewRow row in gridView.Rows)
            {
                if (Convert.ToBoolean(row.Cells[(int)ConfigSyncInfo.SELECT].EditedFormattedValue) == true)
                {
                    btnUpdate.Enabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread and ignores a null cell. Values strictly between Success and
        /// Updating show Fail in red, and any other value gives an empty white cell, so this
        /// depends on FirmwareUpdateResult's numeric order.
        /// </summary>
        private void UpdateStatusChanged(DataGridViewCell cell, FirmwareUpdateResult status)
        {
            if (this.dataGridView1.InvokeRequired)
            {
                dataGridView1.BeginInvoke(new UpdateStatusHandler(UpdateStatusChanged), new object[] { cell, status });
                return;
            }

            if (cell == null)
            {
                return;
            }

            switch (status)
            {
                case FirmwareUpdateResult.Success:
                    cell.Value = m_MsgFinish;
                    cell.Style.BackColor = System.Drawing.Color.Lime;
                    break;
                case FirmwareUpdateResult.Updating:
                    cell.Value = m_MsgUpdating;
                    cell.Style.BackColor = System.Drawing.Color.LightBlue;
                    break;
                default:
                    if (status > FirmwareUpdateResult.Success && status < FirmwareUpdateResult.Updating)
                    {
                        cell.Value = m_MsgFail;
                        cell.Style.BackColor = System.Drawing.Color.Red;
                    }
                    else
                    {
                        cell.Value = String.Empty;
                        cell.Style.BackColor = System.Drawing.Color.White;
                    }
                    break;
            }
        }

        private void HandleConfigSync()
        {
            Thread thread = new Thread(ThreadConfigSync);
            thread.Name = "ConfigSyncThread";
            // The form stays open until the sync thread has finished with its controls.
            RunConfigSync = true;
            thread.Start();
        }

        /// <summary>
        /// If CreateConfSyncCommand returns false, no row changes. Otherwise each target is marked
        /// Updating, restored with its mode byte, then marked Success or Failed. Hashtable key
        /// order decides the order of the targets. Update is re-enabled at the end whatever the
        /// selection.
        /// </summary>
        private void ThreadConfigSync(Object obj)
        {
            bool result;
            ControlUpdateButton(false);
            ControlSelect(false);
            ControlMenu(false);

            result = m_device.CreateConfSyncCommand();

            if (result == true)
            {
                Thread.Sleep(1000);
                foreach (DeviceBase dev in deviceUpdateList.Keys)
                {
                    TargetDevInfo tdi = (TargetDevInfo)deviceUpdateList[dev];
                    if (tdi != null)
                    {
                        // The row index was captured at click time. The grid and the menu are
                        // disabled for the run, so Search Again is not available to clear rows
                        // during it.
                        DataGridViewCell cell = dataGridView1.Rows[tdi.id].Cells[(int)ConfigSyncInfo.STATUS];

                        UpdateStatusChanged(cell, FirmwareUpdateResult.Updating);
                        result = dev.RestoreConfSyncCommand(tdi.mode);
                        UpdateStatusChanged(cell, result ? FirmwareUpdateResult.Success : FirmwareUpdateResult.Failed);
                    }
                }
            }
            Thread.Sleep(1000);
            ControlUpdateButton(true);
            ControlSelect(true);
            ControlMenu(true);
            RunConfigSync = false;
        }

        /// <summary>
        /// This and the two toggles below are posted with BeginInvoke when called off the UI
        /// thread, so the change takes effect when the UI thread handles it.
        /// </summary>
        private void ControlUpdateButton(bool enable)
        {
            if (btnUpdate.InvokeRequired)
            {
                btnUpdate.BeginInvoke(new ControlButtonHandler(ControlUpdateButton), new object[] { enable });
                return;
            }
            btnUpdate.Enabled = enable;
        }

        private void ControlSelect(bool enable)
        {
            if (dataGridView1.InvokeRequired)
            {
                dataGridView1.BeginInvoke(new ControlButtonHandler(ControlSelect), new object[] { enable });
                return;
            }
            dataGridView1.Enabled = enable;
        }

        private void ControlMenu(bool enable)
        {
            if (contextMenuStrip1.InvokeRequired)
            {
                contextMenuStrip1.BeginInvoke(new ControlButtonHandler(ControlMenu), new object[] { enable });
                return;
            }
            contextMenuStrip1.Enabled = enable;
        }

        /// <summary>
        /// Always refreshes the Update state. Ticking a Select box shows only the rows whose device
        /// type matches the ticked row, walking deviceSearchList in step with the rows. Unticking
        /// leaves visibility as it is, and header clicks (RowIndex -1) only refresh the Update
        /// state.
        /// </summary>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView gridView = sender as DataGridView;
            DeviceBase dev = null;
            int position = 0;
            SelectedChanged(sender, e);
            if (e.RowIndex != -1 && e.ColumnIndex == (int)ConfigSyncInfo.SELECT)
            {
                bool selected = Convert.ToBoolean(gridView.Rows[e.RowIndex].Cells[(int)ConfigSyncInfo.SELECT].EditedFormattedValue);
                dev = deviceSearchList[e.RowIndex] as DeviceBase;
                if (selected == true)
                {
                    foreach (DeviceBase dv in deviceSearchList)
                    {
                        if (dv.DeviceType != dev.DeviceType)
                        {
                            gridView.Rows[position++].Visible = false;
                        }
                        else
                        {
                            gridView.Rows[position++].Visible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rows are read whether visible or not, so a ticked hidden row is still synchronised.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            deviceUpdateList.Clear();
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (Convert.ToBoolean(row.Cells[(int)ConfigSyncInfo.SELECT].EditedFormattedValue) == true)
                {
                    // Mode byte is 0 only for the ComboMode1 ("ALL") choice and 1 for every other
                    // choice. A device ticked in two rows is synchronised once, by its later row.
                    deviceUpdateList[deviceSearchList[row.Index]] = new TargetDevInfo(row.Index,
                        !row.Cells[(int)ConfigSyncInfo.MODE].EditedFormattedValue.ToString().Equals(m_ComboMode1) ?
                        (byte)1 : (byte)0);
                }
            }
            HandleConfigSync();
        }

        private void mtSearch_Click(object sender, EventArgs e)
        {
            SearchAndRefresh();
        }

        /// <summary>
        /// Sets each checkbox to the row's visibility, so visible rows are ticked and hidden rows
        /// are unticked.
        /// </summary>
        private void mtSelectAll_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                row.Cells[(int)ConfigSyncInfo.SELECT].Value = row.Visible;
            }
            SelectedChanged(dataGridView1, null);
        }

        /// <summary>
        /// Blocks every close, including the Cancel button and Escape, while the sync thread runs.
        /// </summary>
        private void ConfigSyncForm_FormClosing(Object sender, FormClosingEventArgs e)
        {
            if (RunConfigSync == true)
            {
                e.Cancel = true;
                return;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the form. The Cancel button's DialogResult and CancelButton let Escape close
        /// it, and the constructor overwrites the menu item sizes set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mtSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.mtSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mtErrors = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdate.AutoSize = true;
            this.btnUpdate.Enabled = false;
            this.btnUpdate.Location = new System.Drawing.Point(635, 409);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(75, 23);
            this.btnUpdate.TabIndex = 0;
            this.btnUpdate.Text = "Update";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.AutoSize = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(716, 409);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.dataGridView1);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(779, 380);
            this.panel1.TabIndex = 3;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.Size = new System.Drawing.Size(779, 380);
            this.dataGridView1.TabIndex = 2;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // mtSearch
            // 
            this.mtSearch.Name = "mtSearch";
            this.mtSearch.Size = new System.Drawing.Size(32, 19);
            // 
            // mtSelectAll
            // 
            this.mtSelectAll.Name = "mtSelectAll";
            this.mtSelectAll.Size = new System.Drawing.Size(32, 19);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 6);
            // 
            // mtErrors
            // 
            this.mtErrors.Name = "mtErrors";
            this.mtErrors.Size = new System.Drawing.Size(32, 19);
            // 
            // ConfigurationSynchronizationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(803, 444);
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnUpdate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigurationSynchronizationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Config Synchronization";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConfigSyncForm_FormClosing);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Member values serve as column indices, so their order must match the order in which the
        /// constructor adds columns.
        /// </summary>
        public enum ConfigSyncInfo { SELECT, MODE, MODEL, DEVICE, VERSION, IPADDR1, MACADDR1, STATUS };
    }
}
