/*
 * Lists devices in a grid where the user ticks rows, picks a restore mode for each row and, in the
 * mode that specifies LAN settings, chooses DHCP or a static address, mask and gateway, then picks
 * a .cfg file to restore onto the ticked devices. The constructor builds the columns in the order
 * that the ColumnInfo values index, then creates the presenter. The presenter calls back through
 * the public view methods to fill rows, hide rows, lock cells and report per-device and overall
 * status, and each of those methods first moves itself onto the UI thread. The grid's event
 * handlers keep each row's Mode cell Tag equal to the chosen combo index, and that Tag, not the
 * displayed text, decides which cells are editable and what is sent. A restore locks the grid
 * through SetProcessStatus, turns the ticked rows into RestoreInfo objects and passes them to the
 * presenter, returning to the stopped state when nothing can be sent.
 */
using EDGCommon;
using EDGDeviceBase;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Timers;
using System.Net;
using Ipxconfig.Protocol;

namespace SelvoNix.WirelessApGroupRestoreConfiguration
{
    public partial class WirelessApGroupRestoreConfigurationForm : AdvFormBase, IWirelessApGroupRestoreConfigurationView
    {
        /// <summary>
        /// Static backing field, so every instance of this form reads and writes the same language
        /// node; setting it through one form changes it for all of them.
        /// </summary>
        private static AdvDataNode m_LanguageDataNode;
        public override AdvDataNode LanguageDataNode
        {
            get { return m_LanguageDataNode; }
            set { m_LanguageDataNode = value; }
        }
        /// <summary>
        /// Static as well, so the layout node is shared by every instance of the form.
        /// </summary>
        private static AdvDataNode m_LayoutDataNode;
        public override AdvDataNode LayoutDataNode
        {
            get { return m_LayoutDataNode; }
            set { m_LayoutDataNode = value; }
        }
        /// <summary>
        /// Static as well, so the resource node is shared by every instance of the form.
        /// </summary>
        private static AdvDataNode m_ResourceDataNode;
        public override AdvDataNode ResourceDataNode
        {
            get { return m_ResourceDataNode; }
            set { m_ResourceDataNode = value; }
        }

        /// <summary>
        /// Created at the end of the constructor with this form as its view; the restore, filter,
        /// subnet check and release calls all go through it.
        /// </summary>
        private WirelessApGroupRestoreConfigurationPresenter m_presenter;

        /// <summary>
        /// English defaults. The constructor passes each one to GetString for its language key, and
        /// the result replaces the field.
        /// </summary>
        string m_MsgFinish = "Finish";
        string m_MsgFail = "Fail";
        string m_MsgUpdating = "Updating";
        string m_MsgReady = "Ready";
        string m_MsgRestart = "Restarting";
        string m_MsgCancel = "Cancel";
        string m_MsgClose = "Close";

        /// <summary>
        /// Items of the Mode combo; the constructor does not replace them from the language node.
        /// Their order matters: ModeChanged stores the selected index as the row's mode and
        /// compares it with Mode values, so the position of each item is the mode it stands for.
        /// </summary>
        string m_ComboMode1 = "ALL";
        string m_ComboMode2 = "ALL(Expect LAN Settings)";
        string m_ComboMode3 = "ALL(Specify LAN Settings)";

        /// <summary>
        /// Header texts, localized in the constructor in the same way as the messages above.
        /// </summary>
        string m_ColumnHeaderSelect = "Select";
        string m_ColumnHeaderMode = "Mode";
        string m_ColumnHeaderModel = "Device Type";
        string m_ColumnHeaderName = "Device Name";
        string m_ColumnHeaderVersion = "Version";
        string m_ColumnHeaderAddress = "IP Address";
        string m_ColumnHeaderMac = "MAC";
        string m_ColumnHeaderNewDhcp = "DHCP";
        string m_ColumnHeaderNewAddress = "New IP Address";
        string m_ColumnHeaderNewSubnetMask = "New Subnet Mask";
        string m_ColumnHeaderNewGateway = "New Gateway";
        string m_ColumnHeaderStatus = "Update Status";

        public WirelessApGroupRestoreConfigurationForm()
        {
            InitializeComponent();
            LoadDataNode("WirelessApGroupRestoreConfigurationForm");

            m_MsgFinish = m_LanguageDataNode["Finish"].GetString(m_MsgFinish);
            m_MsgFail = m_LanguageDataNode["Fail"].GetString(m_MsgFail);
            m_MsgUpdating = m_LanguageDataNode["Updating"].GetString(m_MsgUpdating);
            m_MsgReady = m_LanguageDataNode["Ready"].GetString(m_MsgReady);
            m_MsgRestart = m_LanguageDataNode["Restarting"].GetString(m_MsgRestart);
            m_MsgCancel = m_LanguageDataNode["Cancel"].GetString(m_MsgCancel);
            m_MsgClose = m_LanguageDataNode["Close"].GetString(m_MsgClose);

            m_ColumnHeaderSelect = m_LanguageDataNode["Select"].GetString(m_ColumnHeaderSelect);
            m_ColumnHeaderMode = m_LanguageDataNode["Mode"].GetString(m_ColumnHeaderMode);
            m_ColumnHeaderModel = m_LanguageDataNode["DeviceType"].GetString(m_ColumnHeaderModel);
            m_ColumnHeaderName = m_LanguageDataNode["DeviceName"].GetString(m_ColumnHeaderName);
            m_ColumnHeaderVersion = m_LanguageDataNode["ColumnHeaderVersion"].GetString(m_ColumnHeaderVersion);
            m_ColumnHeaderAddress = m_LanguageDataNode["IPAddress"].GetString(m_ColumnHeaderAddress);
            m_ColumnHeaderMac = m_LanguageDataNode["MAC"].GetString(m_ColumnHeaderMac);
            m_ColumnHeaderNewDhcp = m_LanguageDataNode["ColumnHeaderNewDhcp"].GetString(m_ColumnHeaderNewDhcp);
            m_ColumnHeaderNewAddress = m_LanguageDataNode["ColumnHeaderNewAddress"].GetString(m_ColumnHeaderNewAddress);
            m_ColumnHeaderNewSubnetMask = m_LanguageDataNode["ColumnHeaderNewSubnetMask"].GetString(m_ColumnHeaderNewSubnetMask);
            m_ColumnHeaderNewGateway = m_LanguageDataNode["ColumnHeaderNewGateway"].GetString(m_ColumnHeaderNewGateway);
            m_ColumnHeaderStatus = m_LanguageDataNode["ColumnHeaderStatus"].GetString(m_ColumnHeaderStatus);


            // Each column is later reached as Cells[(int)ColumnInfo.X], so the position at which a
            // column is added here is the index its ColumnInfo value must hold. Inserting,
            // removing or reordering a column shifts every later index and breaks all of those
            // lookups.
            DataGridViewCheckBoxColumn colSelect = new DataGridViewCheckBoxColumn();
            {
                colSelect.Name = "colSelect";
                colSelect.HeaderText = m_ColumnHeaderSelect;
                colSelect.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            dataGridView1.Columns.Add(colSelect);

            // The Mode column is left editable; each row's selected text and its Tag are set
            // together in AddItemToDataGridView and RefreshDataGridViewItem.
            DataGridViewComboBoxColumn colMode = new DataGridViewComboBoxColumn();
            {
                colMode.Items.Add(m_ComboMode1);
                colMode.Items.Add(m_ComboMode2);
                colMode.Items.Add(m_ComboMode3);
                colMode.Name = "colMode";
                colMode.HeaderText = m_ColumnHeaderMode;
                colMode.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            dataGridView1.Columns.Add(colMode);

            DataGridViewTextBoxColumn colModel = new DataGridViewTextBoxColumn();
            {

                colModel.Name = "colModel";
                colModel.HeaderText = m_ColumnHeaderModel;
                colModel.SortMode = DataGridViewColumnSortMode.NotSortable;
                colModel.ReadOnly = true;
            }
            dataGridView1.Columns.Add(colModel);

            DataGridViewTextBoxColumn colName = new DataGridViewTextBoxColumn();
            {
                colName.Name = "colName";
                colName.HeaderText = m_ColumnHeaderName;
                colName.SortMode = DataGridViewColumnSortMode.NotSortable;
                colName.ReadOnly = true;
            }
            dataGridView1.Columns.Add(colName);

            DataGridViewTextBoxColumn colVersion = new DataGridViewTextBoxColumn();
            {
                colVersion.Name = "colVersion";
                colVersion.HeaderText = m_ColumnHeaderVersion;
                colVersion.SortMode = DataGridViewColumnSortMode.NotSortable;
                colVersion.ReadOnly = true;
            }
            dataGridView1.Columns.Add(colVersion);

            DataGridViewTextBoxColumn colAddress = new DataGridViewTextBoxColumn();
            {
                colAddress.Name = "colAddress";
                colAddress.HeaderText = m_ColumnHeaderAddress;
                colAddress.SortMode = DataGridViewColumnSortMode.NotSortable;
                colAddress.ReadOnly = true;
            }
            dataGridView1.Columns.Add(colAddress);

            DataGridViewTextBoxColumn colMac = new DataGridViewTextBoxColumn();
            {
                colMac.Name = "colMac";
                colMac.HeaderText = m_ColumnHeaderMac;
                colMac.SortMode = DataGridViewColumnSortMode.NotSortable;
                colMac.ReadOnly = true;
            }
            dataGridView1.Columns.Add(colMac);

            DataGridViewCheckBoxColumn colNewDhcp = new DataGridViewCheckBoxColumn();
            {
                colNewDhcp.Name = "colNewDhcp";
                colNewDhcp.HeaderText = m_ColumnHeaderNewDhcp;
                colNewDhcp.SortMode = DataGridViewColumnSortMode.NotSortable;
                // The DHCP and new address cells start read-only (each row's, in
                // AddItemToDataGridView) and grey. ModeChanged unlocks them only for the
                // specified-LAN mode.
                colNewDhcp.DefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
            }
            dataGridView1.Columns.Add(colNewDhcp);

            DataGridViewTextBoxColumn colNewAddress = new DataGridViewTextBoxColumn();
            {
                colNewAddress.Name = "colNewAddress";
                colNewAddress.HeaderText = m_ColumnHeaderNewAddress;
                colNewAddress.SortMode = DataGridViewColumnSortMode.NotSortable;
                colNewAddress.DefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
            }
            dataGridView1.Columns.Add(colNewAddress);

            DataGridViewTextBoxColumn colNewSubnetMask = new DataGridViewTextBoxColumn();
            {
                colNewSubnetMask.Name = "colNewSubnetMask";
                colNewSubnetMask.HeaderText = m_ColumnHeaderNewSubnetMask;
                colNewSubnetMask.SortMode = DataGridViewColumnSortMode.NotSortable;
                colNewSubnetMask.DefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
            }
            dataGridView1.Columns.Add(colNewSubnetMask);

            DataGridViewTextBoxColumn colNewGateway = new DataGridViewTextBoxColumn();
            {
                colNewGateway.Name = "colNewGateway";
                colNewGateway.HeaderText = m_ColumnHeaderNewGateway;
                colNewGateway.SortMode = DataGridViewColumnSortMode.NotSortable;
                colNewGateway.DefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
            }
            dataGridView1.Columns.Add(colNewGateway);
            
            // The status column is read-only and is written only by the two SetDeviceStatus
            // overloads.
            DataGridViewTextBoxColumn colNewStatus = new DataGridViewTextBoxColumn();
            {
               
                colNewStatus.Name = "colNewStatus";
                colNewStatus.HeaderText = m_ColumnHeaderStatus;
                colNewStatus.SortMode = DataGridViewColumnSortMode.NotSortable;
                colNewStatus .ReadOnly = true;
            }
            dataGridView1.Columns.Add(colNewStatus);


            // Replaces the designer's Fill setting, so each column is sized to its content,
            // including the localized header texts just assigned.
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

          
            // The presenter is given this form as its view and is created only after all twelve
            // columns exist.
            m_presenter = new WirelessApGroupRestoreConfigurationPresenter(this);
        }

        /// <summary>
        /// Hands the device and favorite managers straight to the presenter; the form keeps no
        /// reference to them.
        /// </summary>
        public void SetFormData(DeviceManager dm, DeviceFavoriteManager dfm)
        {
           m_presenter.SetFormData(dm, dfm);
        }

        public void ClearDataGridView()
        {
            // Called from another thread, the method runs itself again on the UI thread through
            // Invoke and waits for it; the return stops the body from running a second time on the
            // calling thread.
            if (dataGridView1.InvokeRequired)
            {
                Action action = () => ClearDataGridView();
                dataGridView1.Invoke(action);
                return;
            }
            dataGridView1.Rows.Clear();
        }

        /// <summary>
        /// Appends one row for a device with the default mode and its read-only details. The
        /// select, DHCP, new-address and status cells stay empty until the user or SetDeviceStatus
        /// fills them.
        /// </summary>
        public void AddItemToDataGridView(DeviceBase device)
        {
            if (dataGridView1.InvokeRequired)
            {
                Action action = () => AddItemToDataGridView(device);
                dataGridView1.Invoke(action);
                return;
            }

            // AllowUserToAddRows is false in the designer, so no empty new-row sits at the end and
            // the last row is the one just added.
            dataGridView1.Rows.Add();
            int row_index = dataGridView1.RowCount - 1;
            if (row_index < 0)
                return;


            // Per cell, not per column: a cell of a read-only column can't be unlocked under Mono.
            for (int col = (int)ColumnInfo.NewDhcp; col <= (int)ColumnInfo.NewGateway; col++)
                dataGridView1.Rows[row_index].Cells[col].ReadOnly = true;
            // Text and Tag are set together, because DHCPChanged and GroupRestoreConfiguration
            // read the Tag. A row whose combo is never touched therefore still restores with the
            // value Mode.ExceptVLAN.
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.Mode].Value = m_ComboMode2;
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.Mode].Tag = (int)Mode.ExceptVLAN;
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.Model].Value = device.DeviceTypeName;
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.Name].Value = device.DeviceName;
            // The minor number is padded to two digits: major 2 with minor 5 gives "2.05", minor
            // 12 gives "2.12".
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.Version].Value = String.Format("{0}.{1:d2}", device.MajorVersion, device.MinorVersion);
            // The first IP address string is cut to its first 16 characters when it is longer, and
            // an empty string stays empty.
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.Address].Value = 0 < device.GetIPAddress(0).Length ? ((device.GetIPAddress(0).Length > 16) ? device.GetIPAddress(0).Substring(0, 16) : device.GetIPAddress(0)) : string.Empty;
            // Dashes become colons, so "00-11-22-33-44-55" is shown as "00:11:22:33:44:55";
            // RefreshDataGridViewItem parses this text back to find the row.
            dataGridView1.Rows[row_index].Cells[(int)ColumnInfo.MacAddress].Value = device.GetMACAddress(0).ToString().Replace('-', ':');
       }

        /// <summary>
        /// Finds a device's row by MAC address and rewrites its device columns, putting the mode
        /// text and Tag back to the default as well.
        /// </summary>
        public void RefreshDataGridViewItem(DeviceBase device)
        {
            if (dataGridView1.InvokeRequired)
            {
                Action action = () => RefreshDataGridViewItem(device);
                dataGridView1.Invoke(action);
                return;
            }

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                // The shown MAC text is parsed with MACAddress.Parse and compared with the
                // device's first MAC; CompareTo's result is used directly as the match condition.
                if (MACAddress.Parse(row.Cells[(int)ColumnInfo.MacAddress].Value.ToString()).CompareTo(device.GetMACAddress(0)))
                {
                    row.Cells[(int)ColumnInfo.Mode].Value = m_ComboMode2;
                    row.Cells[(int)ColumnInfo.Mode].Tag = (int)Mode.ExceptVLAN;
                    row.Cells[(int)ColumnInfo.Model].Value = device.DeviceTypeName;
                    row.Cells[(int)ColumnInfo.Name].Value = device.DeviceName;
                    row.Cells[(int)ColumnInfo.Version].Value = String.Format("{0}.{1:d2}",device.MajorVersion, device.MinorVersion);
                    row.Cells[(int)ColumnInfo.Address].Value = 0 < device.GetIPAddress(0).Length ? ((device.GetIPAddress(0).Length > 16) ? device.GetIPAddress(0).Substring(0, 16) : device.GetIPAddress(0)) : string.Empty;
                    row.Cells[(int)ColumnInfo.MacAddress].Value = device.GetMACAddress(0).ToString().Replace('-', ':');
                    // Only the first matching row is updated; a device with no row in the grid
                    // changes nothing.
                    return;
                }
            }
        }

        /// <summary>
        /// CellContentClick fires when the check box itself is clicked, before its value is
        /// committed. Only the Select and DHCP columns are handled; clicks in other columns are
        /// ignored.
        /// </summary>
        void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == (int)ColumnInfo.Select)
            {
                SelectedChanged(sender, e);
            }
            else if (e.ColumnIndex == (int)ColumnInfo.NewDhcp)
            {
                DHCPChanged(sender, e);
            }
            
        }

        /// <summary>
        /// A tick on a row marks it ready and asks the presenter to filter by that row's device
        /// type and then check its subnet; clearing a tick passes -1 to the filter instead of a row
        /// index.
        /// </summary>
        void SelectedChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            foreach (DataGridViewRow row in grid.Rows)
            {
                // EditedFormattedValue reflects the click that is still uncommitted. Only the
                // clicked row, when it is now ticked, becomes ready.
                if (row.Index == e.RowIndex && Convert.ToBoolean(row.Cells[(int)ColumnInfo.Select].EditedFormattedValue) == true)
                {
                    SetDeviceStatus(e.RowIndex, DeviceStatus.READY);
                    break; 
                }
            }

            // A header click has RowIndex -1. The loop above then matches no row, since row
            // indices start at 0, and this test skips the presenter calls as well.
            if (e.RowIndex != -1)
            {
                if (e.ColumnIndex == (int)ColumnInfo.Select)
                {
                    if (Convert.ToBoolean(grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.Select].EditedFormattedValue) == true)
                    {
                        // Filtering runs before the subnet check for the same row.
                        m_presenter.FilterDataGridViewByDeviceType(e.RowIndex);
                        m_presenter.CheckDeviceSubnet(e.RowIndex);
                    }
                    else
                    {
                        // The presenter is told -1 when the clicked box is now unticked, whatever
                        // other rows are still ticked.
                        m_presenter.FilterDataGridViewByDeviceType(-1);
                    }
                }
            }
        }

        /// <summary>
        /// Ticking DHCP locks and greys the row's address, mask and gateway cells; clearing it
        /// unlocks them and turns them white.
        /// </summary>
        void DHCPChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            //DHCP is editable only when LAN settings are specified (a click on the header has row -1)
            if (e.RowIndex == -1 || (int)Mode.ExceptLan != (int)grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.Mode].Tag)
            {
                return;
            }

            // EditedFormattedValue gives the state after this click: a box going from unticked to
            // ticked reads true here, so the three cells lock.
            bool dhcp_enabled = Convert.ToBoolean(grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.NewDhcp].EditedFormattedValue);
            grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.NewAddress].ReadOnly = dhcp_enabled;
            grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.NewSubnetMask].ReadOnly = dhcp_enabled;
            grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.NewGateway].ReadOnly = dhcp_enabled;
            if (dhcp_enabled == true)
            {
                grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.NewAddress].Style.BackColor = System.Drawing.Color.LightGray;
                grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.NewSubnetMask].Style.BackColor = System.Drawing.Color.LightGray;
                grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.NewGateway].Style.BackColor = System.Drawing.Color.LightGray;
            }
            else
            {
                grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.NewAddress].Style.BackColor = System.Drawing.Color.White;
                grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.NewSubnetMask].Style.BackColor = System.Drawing.Color.White;
                grid.Rows[e.RowIndex].Cells[(int)ColumnInfo.NewGateway].Style.BackColor = System.Drawing.Color.White;
            }
        }

        /// <summary>
        /// Runs on each SelectedIndexChanged of the Mode combo's editing control. It keeps the
        /// row's Tag in step with the visible choice and switches the DHCP, address, mask and
        /// gateway cells between editable and white for the specified-LAN mode, and locked and grey
        /// for every other mode.
        /// </summary>
        void ModeChanged(object sender, EventArgs e)
        {
            DataGridViewComboBoxEditingControl box = sender as DataGridViewComboBoxEditingControl;
            // The Tag is written at once, before the combo cell commits, so a Restore click
            // straight after the choice already sends the new mode.
            dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.Mode].Tag = box.SelectedIndex;
            if ((int)Mode.ExceptLan == box.SelectedIndex)
            {
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewDhcp].ReadOnly = false;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewAddress].ReadOnly = false;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewSubnetMask].ReadOnly = false;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewGateway].ReadOnly = false;

                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewDhcp].Style.BackColor = System.Drawing.Color.White;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewAddress].Style.BackColor = System.Drawing.Color.White;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewSubnetMask].Style.BackColor = System.Drawing.Color.White;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewGateway].Style.BackColor = System.Drawing.Color.White;
            }
            else
            {
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewDhcp].ReadOnly = true;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewAddress].ReadOnly = true;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewSubnetMask].ReadOnly = true;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewGateway].ReadOnly = true;

                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewDhcp].Style.BackColor = System.Drawing.Color.LightGray;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewAddress].Style.BackColor = System.Drawing.Color.LightGray;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewSubnetMask].Style.BackColor = System.Drawing.Color.LightGray;
                dataGridView1.Rows[box.EditingControlRowIndex].Cells[(int)ColumnInfo.NewGateway].Style.BackColor = System.Drawing.Color.LightGray;
            }
        }

        /// <summary>
        /// The grid reuses its combo editing control from cell to cell, so the handler is removed
        /// before it is added; without the removal every edit would add another subscription and
        /// ModeChanged would run several times per change. Only the Mode column gets the handler.
        /// </summary>
        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if ((int)ColumnInfo.Mode == dataGridView1.CurrentCell.ColumnIndex)
            {
                if (e.Control is ComboBox)
                {
                    ComboBox cb = e.Control as ComboBox;
                    cb.SelectedIndexChanged -= new EventHandler(ModeChanged);
                    cb.SelectedIndexChanged += new EventHandler(ModeChanged);
                }
            }
        }

        /// <summary>
        /// Shows or hides a row by its index. Hidden rows keep their place in Rows, so indexes
        /// handed out earlier stay valid.
        /// </summary>
        public void SetItemVisible(int row_idx, bool is_visible)
        {
            if (dataGridView1.InvokeRequired)
            {
                Action action = () => SetItemVisible(row_idx, is_visible);
                dataGridView1.Invoke(action);
                return;
            }

            dataGridView1.Rows[row_idx].Visible = is_visible;
        }

        /// <summary>
        /// Sets ReadOnly on one cell picked by row index and ColumnInfo, marshalled to the UI
        /// thread like the other view methods.
        /// </summary>
        public void SetCellReadOnly(int row_idx, ColumnInfo col, bool is_readonly)
        {
            if (dataGridView1.InvokeRequired)
            {
                Action action = () => SetCellReadOnly(row_idx, col, is_readonly);
                dataGridView1.Invoke(action);
                return;
            }

            dataGridView1.Rows[row_idx].Cells[(int)col].ReadOnly = is_readonly;
        }

        /// <summary>
        /// Looks for the first row whose Name cell text equals dev_name with a case-sensitive
        /// string comparison and writes that row's status text and color. A name not in the grid
        /// changes nothing, and when two rows share a name only the first is updated.
        /// </summary>
        public void SetDeviceStatus(string dev_name, DeviceStatus status, string msg = null)
        {
            if (this.InvokeRequired)
            {
                Action action = () => SetDeviceStatus(dev_name, status, msg);
                this.Invoke(action);
                return;
            }

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.Cells[(int)ColumnInfo.Name].Value.ToString().Equals(dev_name))
                {
                    switch (status)
                    {
                        case DeviceStatus.FAILED:
                            row.Cells[(int)ColumnInfo.NewStatus].Value = m_MsgFail;
                            row.Cells[(int)ColumnInfo.NewStatus].Style.BackColor = System.Drawing.Color.Red;
                            break;
                        case DeviceStatus.READY:
                            row.Cells[(int)ColumnInfo.NewStatus].Value = m_MsgReady;
                            row.Cells[(int)ColumnInfo.NewStatus].Style.BackColor = System.Drawing.Color.White;
                            break;
                        // RESTARTING changes only the text, so the cell keeps whatever color the
                        // previous status gave it.
                        case DeviceStatus.RESTARTING:
                            row.Cells[(int)ColumnInfo.NewStatus].Value = m_MsgRestart;
                            break;
                        case DeviceStatus.FINISHED:
                            row.Cells[(int)ColumnInfo.NewStatus].Value = m_MsgFinish;
                            row.Cells[(int)ColumnInfo.NewStatus].Style.BackColor = System.Drawing.Color.LightBlue;
                            break;
                        // OTHERS shows the caller's text; with the default msg of null the cell
                        // shows nothing, still on pink.
                        case DeviceStatus.OTHERS:
                            row.Cells[(int)ColumnInfo.NewStatus].Value = msg;
                            row.Cells[(int)ColumnInfo.NewStatus].Style.BackColor = System.Drawing.Color.LightPink;
                            break;
                        // Any other status clears the text and resets the color to white.
                        default:
                            row.Cells[(int)ColumnInfo.NewStatus].Value = string.Empty;
                            row.Cells[(int)ColumnInfo.NewStatus].Style.BackColor = System.Drawing.Color.White;
                            break;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Same mapping as the by-name overload, but the row is addressed directly; an index
        /// outside the rows throws.
        /// </summary>
        public void SetDeviceStatus(int row_idx, DeviceStatus status, string msg = null)
        {
            if (this.InvokeRequired)
            {
                Action action = () => SetDeviceStatus(row_idx, status, msg);
                this.Invoke(action);
                return;
            }

            switch (status)
            {
                case DeviceStatus.FAILED:
                    dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.NewStatus].Value = m_MsgFail;
                    dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.NewStatus].Style.BackColor = System.Drawing.Color.Red;
                    break;
                case DeviceStatus.READY:
                    dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.NewStatus].Value = m_MsgReady;
                    dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.NewStatus].Style.BackColor = System.Drawing.Color.White;
                    break;
                case DeviceStatus.RESTARTING:
                    dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.NewStatus].Value = m_MsgRestart;
                    break;
                case DeviceStatus.FINISHED:
                    dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.NewStatus].Value = m_MsgFinish;
                    dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.NewStatus].Style.BackColor = System.Drawing.Color.LightBlue;
                    break;
                case DeviceStatus.OTHERS:
                    dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.NewStatus].Value = msg;
                    dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.NewStatus].Style.BackColor = System.Drawing.Color.LightPink;
                    break;
                default:
                    dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.NewStatus].Value = string.Empty;
                    dataGridView1.Rows[row_idx].Cells[(int)ColumnInfo.NewStatus].Style.BackColor = System.Drawing.Color.White;
                    break;
            }
        }

        /// <summary>
        /// Enables or locks the grid and the Restore button. Cancel stays enabled in every state;
        /// after FINISHED its caption changes to the Close text, and an unlisted status changes
        /// nothing.
        /// </summary>
        public void SetProcessStatus(ProcessStatus status)
        {
            // Tests the grid's InvokeRequired but invokes on the form; both were created on the
            // same UI thread in InitializeComponent.
            if (dataGridView1.InvokeRequired)
            {
                Action action = () => SetProcessStatus(status);
                this.Invoke(action);
                return;
            }

            switch (status)
            {
                  case ProcessStatus.STOPPED:
                    dataGridView1.Enabled = true;
                    button_restore.Enabled = true;
                    button_cancel.Text = m_MsgCancel;
                    break;
                case ProcessStatus.RUNNING:
                    dataGridView1.Enabled = false;
                    button_restore.Enabled = false;
                    button_cancel.Text = m_MsgCancel;
                    break;
                case ProcessStatus.FINISHED:
                    dataGridView1.Enabled = false;
                    button_restore.Enabled = false;
                    button_cancel.Text = m_MsgClose;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows a modal OK box on the UI thread; because Invoke is synchronous, a background
        /// caller waits until the box is dismissed.
        /// </summary>
        public void ShowMessage(string msg, string title)
        {
            if (this.InvokeRequired)
            {
                Action action = () => ShowMessage(msg, title);
                this.Invoke(action);
                return;
            }

            MessageBox.Show(msg, title, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Builds one RestoreInfo per ticked row and hands the whole list to the presenter in a
        /// single call. A conversion error in any row sends nothing at all, and an empty list sends
        /// nothing either.
        /// </summary>
        void GroupRestoreConfiguration(string cfg_file_name)
        {          
            IList<RestoreInfo> restore_info_list = new List<RestoreInfo>();
            try
            {
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    // A tick that is still being edited when Restore is clicked counts, since
                    // EditedFormattedValue is read rather than Value.
                    if (Convert.ToBoolean(row.Cells[(int)ColumnInfo.Select].EditedFormattedValue))
                    {
                        RestoreInfo info = new RestoreInfo();
                        info.Index = row.Index;

                        // The Tag holds the combo index as an int, set by AddItemToDataGridView,
                        // RefreshDataGridViewItem or ModeChanged; it is narrowed to a byte for
                        // RestoreInfo.Mode.
                        info.Mode = Convert.ToByte(row.Cells[(int)ColumnInfo.Mode].Tag);
                        // The DHCP flag is read for every ticked row, but addresses are filled in
                        // only for the specified-LAN mode; in other modes Ip, SubnetMask and
                        // Gateway are not set here.
                        info.DhcpEnable = Convert.ToBoolean(row.Cells[(int)ColumnInfo.NewDhcp].EditedFormattedValue);
                        if ((int)Mode.ExceptLan == info.Mode)
                        {
                            if (true == info.DhcpEnable)
                            {
                                // With DHCP the address, mask and gateway are all sent as
                                // IPAddress.Any, which is 0.0.0.0.
                                info.Ip = IPAddress.Any;
                                info.SubnetMask = IPAddress.Any;
                                info.Gateway = IPAddress.Any;
                            }
                            else
                            {
                                // A static setting needs a parseable address and mask: an empty
                                // cell holds a null Value and throws, and text such as "abc" makes
                                // Parse throw a FormatException; both end in the catch below.
                                info.Ip = IPAddress.Parse(row.Cells[(int)ColumnInfo.NewAddress].Value.ToString());
                                info.SubnetMask = IPAddress.Parse(row.Cells[(int)ColumnInfo.NewSubnetMask].Value.ToString());
                                // Only the gateway may be left empty; a null Value is sent as
                                // IPAddress.Any.
                                info.Gateway = row.Cells[(int)ColumnInfo.NewGateway].Value == null ? IPAddress.Any : IPAddress.Parse(row.Cells[(int)ColumnInfo.NewGateway].Value.ToString());
                            }
                        }

                        // Every entry in the list carries the same file name.
                        info.CfgName = cfg_file_name;

                        restore_info_list.Add(info);
                    }
                }

            }
            catch (Exception ex)
            {
                // Nothing is restored when a selected row cannot be converted.
                ShowMessage( ex.Message ,"Error");
                SetProcessStatus(ProcessStatus.STOPPED);
                return;
            }

            // With no ticked rows the list stays empty, so the grid and Restore button, locked by
            // the click handler, are unlocked again.
            if(0 < restore_info_list.Count)
            {
                m_presenter.GroupRestoreConfiguration(restore_info_list);
            }
            else
            {
                SetProcessStatus(ProcessStatus.STOPPED);
            }
        }

        /// <summary>
        /// Asks for a .cfg file first; cancelling the dialog leaves the form exactly as it was.
        /// </summary>
        private void button_restore_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once the restore has been started or the dialog
            // was cancelled.
            using (OpenFileDialog fd = new OpenFileDialog())
            {
                fd.DefaultExt = "cfg";
                fd.Filter = "CFG file (*.cfg)|*.cfg";

                if (DialogResult.OK == fd.ShowDialog())
                {
                    // The grid and restore button are locked before the restore starts. If
                    // building the list fails or no row is selected, the stopped state is restored.
                    SetProcessStatus(ProcessStatus.RUNNING);
                    GroupRestoreConfiguration(fd.FileName);
                }
            }
        }

        /// <summary>
        /// Releases the presenter and then closes the form. If Release throws, its message is shown
        /// and the form still closes.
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
            // Reached whether Release succeeded or failed, so the Cancel or Close button always
            // closes the form.
            Close();

        }
    }
}
