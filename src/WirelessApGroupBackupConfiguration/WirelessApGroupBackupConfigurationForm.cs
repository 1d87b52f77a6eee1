/*
 * Shows the devices that support group configuration backup in a grid and runs a backup of the
 * checked ones on a worker thread. The form holds only the grid, and its methods can be called
 * from any thread because each one passes itself to the UI thread through Invoke. The presenter
 * keeps a device list whose positions match the grid's row indexes, so a row index from the form
 * picks the same device in the list. Picking a row hides the devices of other types and checks the
 * subnet. The backup object reports per-device status back through four events that end in the
 * form's status methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix.WirelessApGroupBackupConfiguration
{
    public partial class WirelessApGroupBackupConfigurationForm : AdvFormBase, IWirelessApGroupBackupConfigurationView
    {
        /// <summary>
        /// Static, so every instance of this form shares the same language, layout and resource
        /// nodes; the overriding properties below read and write these shared fields.
        /// </summary>
        private static AdvDataNode m_LanguageDataNode;
        private static AdvDataNode m_LayoutDataNode;
        private static AdvDataNode m_ResourceDataNode;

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
        /// Empties the grid; SetFormData calls it first so the grid and the presenter's device list
        /// start empty together and their indexes stay aligned.
        /// </summary>
        public void ClearDataGridView()
        {
            if (dataGridView1.InvokeRequired == true)
            {
                Action action = () => { this.ClearDataGridView(); };
                dataGridView1.Invoke(action);
                return;
            }
            dataGridView1.Rows.Clear();
        }

        /// <summary>
        /// Adds one row and fills it from the device. The new row is always last, so RowCount - 1
        /// is its index.
        /// </summary>
        public void AddItemToDataGridView(DeviceBase device)
        {
            if (dataGridView1.InvokeRequired)
            {
                Action action = () => { this.AddItemToDataGridView(device); };
                dataGridView1.Invoke(action);
                return;
            }
            dataGridView1.Rows.Add();
            int row_index = dataGridView1.RowCount - 1;
            if (row_index < 0)
                return;
            // The ColumnInfo casts index cells by position, so they depend on the order the
            // constructor adds the columns: Select, type, name, version, IP, MAC, status.
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.MODEL].Value = device.DeviceTypeName;
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.DEVICE].Value = device.DeviceName;
            // Minor version is padded to two digits, e.g. major 1 and minor 5 give "1.05".
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.VERSION].Value = string.Format("{0}.{1:d2}",
                device.MajorVersion,
                device.MinorVersion);
            // IP text longer than 16 characters is cut to its first 16; shorter text is shown as
            // is.
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.IPADDR].Value = ((device.GetIPAddress(0).Length > 16) ? device.GetIPAddress(0).Substring(0, 16) : device.GetIPAddress(0));
            // Dashes in the MAC text become colons, e.g. "00-11-22-33-44-55" shows as
            // "00:11:22:33:44:55"; the model and MAC overload of SetDeviceStatus relies on this
            // form.
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.MACADDR].Value = device.GetMACAddress(0).ToString().Replace('-', ':');
        }

        /// <summary>
        /// row_idx is a grid row index, which is also the position of the device in the presenter's
        /// search list.
        /// </summary>
        public void SetItemVisible(int row_idx, bool is_visible)
        {
            if (dataGridView1.InvokeRequired)
            {
                Action action = () => { this.SetItemVisible(row_idx, is_visible); };
                dataGridView1.Invoke(action);
                return;
            }
            dataGridView1.Rows[row_idx].Visible = is_visible;
        }
        
        /// <summary>
        /// Finds the row by the exact text in its device name column and sets the status text and
        /// colour; only the first matching row is changed, and a name with no row changes nothing.
        /// </summary>
        public void SetDeviceStatus(string dev_name, DeviceStatus dev_status, string msg = null)
        {
            if (InvokeRequired)
            {
                Action action = () => { this.SetDeviceStatus(dev_name, dev_status, msg); };
                this.Invoke(action);
                return;
            }
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.Cells[(int)ColumnInfo.DEVICE].Value.ToString().Equals(dev_name))
                {
                    switch (dev_status)
                    {
                        case DeviceStatus.FAILED:
                            row.Cells[(int)ColumnInfo.STATUS].Value = m_MsgFail;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.Red;
                            break;
                        case DeviceStatus.READY:
                            row.Cells[(int)ColumnInfo.STATUS].Value = m_MsgReady;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.White;
                            break;
                        case DeviceStatus.FINISHED:
                            row.Cells[(int)ColumnInfo.STATUS].Value = m_MsgFinish;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.Lime;
                            break;
                        case DeviceStatus.BACKUPING:
                            row.Cells[(int)ColumnInfo.STATUS].Value = m_MsgBackuping;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.LightBlue;
                            break;
                        case DeviceStatus.OTHERS:
                            // OTHERS is the only case that shows the caller's msg, e.g. "IP Error"
                            // or "FTP Error" from CheckDeviceSubnet.
                            row.Cells[(int)ColumnInfo.STATUS].Value = msg;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.LightPink;
                            break;
                        default:
                            row.Cells[(int)ColumnInfo.STATUS].Value = string.Empty;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.White;
                            break;
                    }
                    // Leaves the loop so a second row with the same name keeps its status.
                    break;
                }
            }
        }

        /// <summary>
        /// Matches a row on both device type and MAC. The grid MAC has its colons removed and is
        /// then searched for mac as a substring, so "00:11:22:33:44:55" becomes "001122334455" and
        /// matches a partial "334455".
        /// </summary>
        public void SetDeviceStatus(string model_name, string mac, DeviceStatus dev_status, string msg = null)
        {
            if (InvokeRequired)
            {
                Action action = () => { this.SetDeviceStatus(model_name, mac, dev_status, msg); };
                this.Invoke(action);
                return;
            }
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.Cells[(int)ColumnInfo.MODEL].Value.ToString().Equals(model_name) &&
                    row.Cells[(int)ColumnInfo.MACADDR].Value.ToString().Replace(":", "").Contains(mac))
                {
                    switch (dev_status)
                    {
                        case DeviceStatus.FAILED:
                            row.Cells[(int)ColumnInfo.STATUS].Value = m_MsgFail;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.Red;
                            break;
                        case DeviceStatus.READY:
                            row.Cells[(int)ColumnInfo.STATUS].Value = m_MsgReady;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.White;
                            break;
                        case DeviceStatus.FINISHED:
                            row.Cells[(int)ColumnInfo.STATUS].Value = m_MsgFinish;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.Lime;
                            break;
                        case DeviceStatus.BACKUPING:
                            row.Cells[(int)ColumnInfo.STATUS].Value = m_MsgBackuping;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.LightBlue;
                            break;
                        case DeviceStatus.OTHERS:
                            row.Cells[(int)ColumnInfo.STATUS].Value = msg;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.LightPink;
                            break;
                        default:
                            row.Cells[(int)ColumnInfo.STATUS].Value = string.Empty;
                            row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.White;
                            break;
                    }
                    break;
                }
            }
        }
        
        /// <summary>
        /// RUNNING locks the grid and the Backup button; STOPPED and FINISHED both unlock them, and
        /// any other value leaves them as they are.
        /// </summary>
        public void SetProcessStatus(ProcessStatus status)
        {
            // Tests the grid's thread but invokes on the form; both belong to the same UI thread,
            // so the test gives the same answer.
            if (dataGridView1.InvokeRequired)
            {
                Action action = () => { this.SetProcessStatus(status); };
                this.Invoke(action);
                return;
            }
            switch (status)
            {
                case ProcessStatus.STOPPED:
                    dataGridView1.Enabled = true;
                    button_Backup.Enabled = true;
                    break;
                case ProcessStatus.RUNNING:
                    dataGridView1.Enabled = false;
                    button_Backup.Enabled = false;
                    break;
                case ProcessStatus.FINISHED:
                    dataGridView1.Enabled = true;
                    button_Backup.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Shows a modal box with an OK button. When called from the worker, Invoke waits until the
        /// user closes it.
        /// </summary>
        public void ShowMessage(string msg, string title)
        {
            if (InvokeRequired)
            {
                Action action = () => { this.ShowMessage(msg, title); };
                this.Invoke(action);
                return;
            }
            MessageBox.Show(msg, title, MessageBoxButtons.OK);
        }

        #region reference_text
        /// <summary>
        /// English texts used as defaults; the constructor passes each one to its language lookup
        /// and stores what comes back.
        /// </summary>
        private string m_MsgFinish = "Finish";
        private string m_MsgFail = "Fail";
        private string m_MsgBackuping = "Backuping";
        private string m_MsgReady = "Ready";
        private string m_ColumnHeaderSelect = "Select";
        private string m_ColumnHeaderModel = "Device Type";
        private string m_ColumnHeaderName = "Device Name";
        private string m_ColumnHeaderVersion = "Version";
        private string m_ColumnHeaderAddress = "IP Address";
        private string m_ColumnHeaderMac = "MAC";
        private string m_ColumnHeaderStatus = "Status";
        #endregion

        /// <summary>
        /// Created at the end of the constructor; SetFormData and every grid event call into it.
        /// </summary>
        private WirelessApGroupBackupConfigurationPresenter m_presenter = null;

        /// <summary>
        /// The designer controls have to exist before the columns are added, and the language
        /// lookups below read m_LanguageDataNode, so it has to be set by then.
        /// </summary>
        public WirelessApGroupBackupConfigurationForm()
        {
            this.InitializeComponent();
            LoadDataNode(this.GetType().Name);

            m_MsgFinish = m_LanguageDataNode["Finish"].GetString(m_MsgFinish);
            m_MsgFail = m_LanguageDataNode["Fail"].GetString(m_MsgFail);
            m_MsgBackuping = m_LanguageDataNode["Backuping"].GetString(m_MsgBackuping);
            m_MsgReady = m_LanguageDataNode["Ready"].GetString(m_MsgReady);
            m_ColumnHeaderSelect = m_LanguageDataNode["Select"].GetString(m_ColumnHeaderSelect);
            m_ColumnHeaderModel = m_LanguageDataNode["DeviceType"].GetString(m_ColumnHeaderModel);
            m_ColumnHeaderName = m_LanguageDataNode["DeviceName"].GetString(m_ColumnHeaderName);
            m_ColumnHeaderVersion = m_LanguageDataNode["ColumnHeaderVersion"].GetString(m_ColumnHeaderVersion);
            m_ColumnHeaderAddress = m_LanguageDataNode["IPAddress"].GetString(m_ColumnHeaderAddress);
            m_ColumnHeaderMac = m_LanguageDataNode["MAC"].GetString(m_ColumnHeaderMac);
            m_ColumnHeaderStatus = m_LanguageDataNode["ColumnHeaderStatus"].GetString(m_ColumnHeaderStatus);

            // Columns are added here rather than in the designer so their header texts come from
            // the language node. Their order is the order the ColumnInfo indexes rely on.
            DataGridViewCheckBoxColumn SelectedCol = new DataGridViewCheckBoxColumn();
            SelectedCol.Name = "colSelect";
            SelectedCol.HeaderText = m_ColumnHeaderSelect;
            SelectedCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns.Add(SelectedCol);
            DataGridViewTextBoxColumn ModelNameCol = new DataGridViewTextBoxColumn();
            ModelNameCol.Name = "colModel";
            ModelNameCol.HeaderText = m_ColumnHeaderModel;
            ModelNameCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            ModelNameCol.ReadOnly = true;
            dataGridView1.Columns.Add(ModelNameCol);
            DataGridViewTextBoxColumn DeviceNameCol = new DataGridViewTextBoxColumn();
            DeviceNameCol.Name = "colName";
            DeviceNameCol.HeaderText = m_ColumnHeaderName;
            DeviceNameCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            DeviceNameCol.ReadOnly = true;
            dataGridView1.Columns.Add(DeviceNameCol);
            DataGridViewTextBoxColumn VersionCol = new DataGridViewTextBoxColumn();
            VersionCol.Name = "colVersion";
            VersionCol.HeaderText = m_ColumnHeaderVersion;
            VersionCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            VersionCol.ReadOnly = true;
            dataGridView1.Columns.Add(VersionCol);
            DataGridViewTextBoxColumn AddressCol = new DataGridViewTextBoxColumn();
            AddressCol.Name = "colAddress";
            AddressCol.HeaderText = m_ColumnHeaderAddress;
            AddressCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            AddressCol.ReadOnly = true;
            dataGridView1.Columns.Add(AddressCol);
            DataGridViewTextBoxColumn MACCol = new DataGridViewTextBoxColumn();
            MACCol.Name = "colMac";
            MACCol.HeaderText = m_ColumnHeaderMac;
            MACCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            MACCol.ReadOnly = true;
            dataGridView1.Columns.Add(MACCol);
            DataGridViewTextBoxColumn StatusCol = new DataGridViewTextBoxColumn();
            StatusCol.Name = "colNewStatus";
            StatusCol.HeaderText = m_ColumnHeaderStatus;
            StatusCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            StatusCol.ReadOnly = true;
            dataGridView1.Columns.Add(StatusCol);

            // Replaces the designer's Fill mode so each column is as wide as its widest cell.
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            // init
            m_presenter = new WirelessApGroupBackupConfigurationPresenter(this);
        }

        /// <summary>
        /// Has to be called after construction to fill the grid; until then the presenter has no
        /// device managers and the grid stays empty.
        /// </summary>
        public void SetFormData(DeviceManager dm, DeviceFavoriteManager dfm)
        {
            m_presenter.SetFormData(dm, dfm);
        }

        /// <summary>
        /// Only clicks in the checkbox column are handled; clicks in the other, read-only columns
        /// are ignored.
        /// </summary>
        private void dataGridView1_CellContentClick(object sender,
            DataGridViewCellEventArgs e)
        {
            switch (e.ColumnIndex)
            {
                case (int)ColumnInfo.SELECT:
                    {
                        SelectedChanged(sender, e);
                        break;
                    }
            }
        }

        /// <summary>
        /// RowIndex -1 is the header row, which has no checkbox, so it is skipped.
        /// </summary>
        private void SelectedChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dgv = sender as DataGridView;
            if (e.RowIndex != -1 && e.ColumnIndex == (int)ColumnInfo.SELECT)
            {
                // EditedFormattedValue is read because the cell's Value is not yet committed while
                // the content click is still being handled; it already holds the new checked
                // state.
                bool is_selected = (bool)dgv.Rows[e.RowIndex].Cells[(int)ColumnInfo.SELECT].EditedFormattedValue;
                if (is_selected == true)
                {
                    // 將不是這種 AP 的選項隱藏
                    m_presenter.FilterDataGridViewByDeviceType(e.RowIndex);
                    // 確認該 AP 與電腦是否在同一個網段
                    m_presenter.CheckDeviceSubnet(e.RowIndex);
                }
                else
                {
                    // Unchecking any row shows every row again, even if other rows are still
                    // checked.
                    m_presenter.FilterDataGridViewByDeviceType(-1);
                }
            }
        }

        /// <summary>
        /// Resets every status cell to empty on white so results from an earlier run are not mixed
        /// with the new one.
        /// </summary>
        private void ClearStatus()
        {
            
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                row.Cells[(int)ColumnInfo.STATUS].Value = string.Empty;
                row.Cells[(int)ColumnInfo.STATUS].Style.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Nothing happens unless a folder is picked with OK; the chosen path becomes the backup
        /// save location.
        /// </summary>
        private void button_Backup_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folder_dialog = new FolderBrowserDialog();
            if (DialogResult.OK == folder_dialog.ShowDialog())
            {
                ClearStatus();
                GroupBackupConfiguration(folder_dialog.SelectedPath);
            }
        }

        /// <summary>
        /// Collects the index of every checked row, including rows hidden by the type filter, and
        /// starts the backup only if at least one row is checked.
        /// </summary>
        private void GroupBackupConfiguration(string save_path)
        {
            IList<int> selected_idx_list = new List<int>();
            foreach( DataGridViewRow row in dataGridView1.Rows )
            {
                bool is_selected = (bool)row.Cells[(int)ColumnInfo.SELECT].EditedFormattedValue;
                if( is_selected == true )
                {
                    selected_idx_list.Add( row.Index );
                }
            }
            if (selected_idx_list.Count > 0)
            {
                m_presenter.GroupBackupConfiguration(save_path, selected_idx_list);
            }
        }

        /// <summary>
        /// An error from Release is shown in a message box, but the form closes either way.
        /// </summary>
        private void button_cancel_Click(object sender, EventArgs e)
        {
            try
            {
                m_presenter.Release();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            this.Close();
        }
    }

    /// <summary>
    /// Connects the view to the backup object. It builds the device list and filters it by type,
    /// checks the subnet of the picked device and runs the backup on a thread. It passes the backup
    /// object's event callbacks on to the view.
    /// </summary>
    internal class WirelessApGroupBackupConfigurationPresenter
    {
        private IWirelessApGroupBackupConfigurationView m_form_handle = null;
        private WirelessApBackupConfiguration m_backup_cfg = null;

        private System.Threading.Thread m_thread = null;

        /// <summary>
        /// Holds the listed devices in the same order as the grid rows, so list position and row
        /// index are interchangeable.
        /// </summary>
        private ArrayList m_device_search_list = new ArrayList();
        /// <summary>
        /// Maps each selected device to its row index; Hashtable.Add throws if the same device
        /// object is added twice.
        /// </summary>
        private Hashtable m_device_selected_list = new Hashtable();

        private DeviceManager m_device_manager = null;
        private DeviceFavoriteManager m_device_favorite_manager = null;

        /// <summary>
        /// Static, so each new presenter reloads these texts from its language node and all
        /// instances share the result.
        /// </summary>
        private static string m_Message1 = "Backup finished.";
        private static string m_Message2 = "Fail to create FTP service.";
        private static string m_Message3 = "Device IP is not in the same subnet.";
        
        /// <summary>
        /// These four handlers are raised by the backup object; the view methods they call pass
        /// themselves to the UI thread, so they can run on the worker thread.
        /// </summary>
        public void OnShowMessage( string msg, string title )
        {
            m_form_handle.ShowMessage(msg, title);
        }

        public void OnSetStatusByName( string dev_name, DeviceStatus status, string msg = null )
        {
            m_form_handle.SetDeviceStatus(dev_name, status, msg);
        }
        
        public void OnSetStatusByModMac( string model_name, string part_mac, DeviceStatus status, string msg = null )
        {
            m_form_handle.SetDeviceStatus(model_name, part_mac, status, msg);
        }

        /// <summary>
        /// Marks the run finished and shows the notice. After StartBackupConfiguration returns, the
        /// worker thread also sets STOPPED, which enables the same controls.
        /// </summary>
        public void OnAllDone()
        {
            m_form_handle.SetProcessStatus(ProcessStatus.FINISHED);
            m_form_handle.ShowMessage(m_Message1, "NOTICE");
        }

        /// <summary>
        /// Loads its texts from a language node looked up by this class's name, then makes its own
        /// backup object and hooks its four events; Release unhooks them.
        /// </summary>
        public WirelessApGroupBackupConfigurationPresenter(IWirelessApGroupBackupConfigurationView handle)
        {
            AdvDataNode LanguageDataNode = AdvLanguage.GetDataNode(this.GetType().Name);
            m_Message1 = LanguageDataNode["Message1"].GetString(m_Message1);
            m_Message2 = LanguageDataNode["Message2"].GetString(m_Message2);
            m_Message3 = LanguageDataNode["Message3"].GetString(m_Message3);

            m_form_handle = handle;
            m_backup_cfg = new WirelessApBackupConfiguration();
            m_backup_cfg.EvtShowMessage += OnShowMessage;
            m_backup_cfg.EvtSetStatusByName += OnSetStatusByName;
            m_backup_cfg.EvtSetStatusByModMac += OnSetStatusByModMac;
            m_backup_cfg.EvtAllDone += OnAllDone;
        }

        /// <summary>
        /// Stores both managers and empties the grid before refilling it, keeping grid rows and
        /// m_device_search_list in step.
        /// </summary>
        public void SetFormData(DeviceManager dm, DeviceFavoriteManager dfm)
        {
            m_device_manager = dm;
            m_device_favorite_manager = dfm;
            m_form_handle.ClearDataGridView();
            SearchAndRefresh();
        }
        /// <summary>
        /// Found devices are added before favourite devices, and only those that support group
        /// backup and restore. Every row is added to the grid and the list together so indexes
        /// match. A device in both sources gets two rows.
        /// </summary>
        private void SearchAndRefresh()
        {
            m_device_search_list.Clear();
            m_device_selected_list.Clear();
            foreach (DeviceBase device in m_device_manager.FoundDevices)
            {
                if (device.SupportGroupBackupRestoreConfiguration == true)
                {
                    m_form_handle.AddItemToDataGridView(device);
                    m_device_search_list.Add(device);
                }
            }
            foreach (DeviceBase device in m_device_favorite_manager.DeviceList)
            {
                if (device.SupportGroupBackupRestoreConfiguration == true)
                {
                    m_form_handle.AddItemToDataGridView(device);
                    m_device_search_list.Add(device);
                }
            }
        }

        /// <summary>
        /// An index of -1 shows every row. Any other index keeps visible only the devices whose
        /// type matches the picked one after masking with 0xFFF0, e.g. types 0x1234 and 0x1237 both
        /// give 0x1230 and stay shown, while 0x1244 is hidden. The picked row always stays visible.
        /// </summary>
        public void FilterDataGridViewByDeviceType(int selected_index)
        {
            int index = 0;
            foreach (DeviceBase device in m_device_search_list)
            {
                if (selected_index == -1)
                {
                    m_form_handle.SetItemVisible(index++, true);
                    continue;
                }
                bool is_visible = ((device.DeviceType & 0xFFF0) == (((DeviceBase)m_device_search_list[selected_index]).DeviceType & 0xFFF0));
                m_form_handle.SetItemVisible(index++, is_visible);
            }
        }

        /// <summary>
        /// The picked device is cast to WirelessAPClientBase, and its first subnet mask and first
        /// IP are compared with the local IP it reports.
        /// </summary>
        public void CheckDeviceSubnet(int selected_index)
        {
            WirelessAPClientBase device = m_device_search_list[selected_index] as WirelessAPClientBase;
            System.Net.IPAddress subnet_mask = device.GetSubnetMask(0);
            System.Net.IPAddress dev_addr = System.Net.IPAddress.Parse(device.GetIPAddress(0));
            // Each IPv4 address is turned into a 32-bit number so the masks can be applied with
            // one AND.
            uint mask_u32 = BitConverter.ToUInt32(subnet_mask.GetAddressBytes().Reverse().ToArray(), 0);
            uint local_u32 = BitConverter.ToUInt32(device.LocalIP.GetAddressBytes().Reverse().ToArray(), 0);
            uint addr_u32 = BitConverter.ToUInt32(dev_addr.GetAddressBytes().Reverse().ToArray(), 0);
            if( (addr_u32 & mask_u32) == (local_u32 & mask_u32))
            {
                // An FTP server is created on the local IP only after the subnet check passes. If
                // it is created the row shows Ready; otherwise the row shows "FTP Error" and an
                // error box is shown.
                if (m_backup_cfg.CreateFTPServer(device.LocalIP) == true)
                {
                    m_form_handle.SetDeviceStatus(device.DeviceName, DeviceStatus.READY);
                    return;// success
                }
                else
                {
                    m_form_handle.SetDeviceStatus(device.DeviceName, DeviceStatus.OTHERS, "FTP Error");
                    m_form_handle.ShowMessage(m_Message2, "ERROR");
                }
            }
            else
            {
                m_form_handle.SetDeviceStatus(device.DeviceName, DeviceStatus.OTHERS, "IP Error");
                m_form_handle.ShowMessage(m_Message3, "ERROR");
            }
        }

        /// <summary>
        /// Builds the selected device list in the order the row indexes come in, then runs the
        /// backup on a new thread. Any exception while setting up is shown to the user and gives
        /// false.
        /// </summary>
        public bool GroupBackupConfiguration(string save_path, IList<int> selected_idx_list)
        {
            IList<DeviceBase> selected_ap_list = null;
            try
            {
                selected_ap_list = new List<DeviceBase>();
                m_device_selected_list.Clear();
                foreach( int row_idx in selected_idx_list )
                {
                    // A device that is already in the table, such as one listed twice and selected
                    // twice, throws here and goes to the catch.
                    m_device_selected_list.Add(m_device_search_list[row_idx], row_idx);
                    selected_ap_list.Add((DeviceBase)m_device_search_list[row_idx]);
                }
                // A worker still running from an earlier call is aborted before a new one starts,
                // so only one backup thread is running.
                if (m_thread != null && m_thread.IsAlive)
                {
                    m_thread.Abort();
                }
                m_thread = new System.Threading.Thread(
                    () =>
                    {
                        m_backup_cfg.StartBackupConfiguration(save_path, selected_ap_list);
                        // However the run ended, the grid and the Backup button are unlocked again.
                        m_form_handle.SetProcessStatus(ProcessStatus.STOPPED);
                    });
                m_thread.Name = "GroupBackupConfigurationThread";
                m_thread.Start();
                // The grid and the Backup button stay locked while the backup runs.
                m_form_handle.SetProcessStatus(ProcessStatus.RUNNING);
            }
            catch(Exception ex)
            {
                m_form_handle.ShowMessage(ex.Message, "Error");
                return false;
            }
            return true;// success
        }

        /// <summary>
        /// Stops a running backup, as its status calls wait for the UI thread this runs on, then
        /// releases the backup object and unhooks its events.
        /// </summary>
        public bool Release()
        {
            if (m_thread != null && m_thread.IsAlive)
            {
                m_thread.Abort();
                // Waits at most 10000 ms, ten seconds, for the aborted thread to end, so closing
                // cannot block for longer than that here.
                m_thread.Join(10000);
            }
            // The backup object is released before its events are unhooked.
            m_backup_cfg.Release();
            m_backup_cfg.EvtShowMessage -= OnShowMessage;
            m_backup_cfg.EvtSetStatusByName -= OnSetStatusByName;
            m_backup_cfg.EvtSetStatusByModMac -= OnSetStatusByModMac;
            m_backup_cfg.EvtAllDone -= OnAllDone;
            return true;
        }
    }
}
