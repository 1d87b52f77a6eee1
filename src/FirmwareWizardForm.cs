/*
 * Lists the devices that report firmware-update support in a grid and flashes one chosen image
 * file onto the ticked devices, one device after another. SetFormData hands in the device sources
 * and fills the grid, and each row's index matches its device's position in deviceSearchList.
 * Ticking a row hides the rows of other device types. Update maps the ticked devices to their row
 * indexes in deviceUpdateList and then asks for the file. A separate thread walks that table,
 * starts each device's update and blocks on m_WaitBatchFwDoneEvent until FirmwareDoneEvent, raised
 * through the device's OnBatchDone, writes the result into the row's status cell. While that
 * thread runs, the button, grid and menu are disabled, and closing the form is refused and only
 * raises CancelFwUpdate.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Collections;

using EDGCommon;
using EDGDeviceBase;
using EDGConfigBase;
using EDGConfigNew;
using ipxconfig;

using EDGToolUtility;

namespace SelvoNix
{
    public partial class FirmwareWizardForm : AdvFormBase
    {
        #region // constructor
        /// <summary>
        /// The parameterless form passes true to the other constructor, which does all the setup.
        /// </summary>
        public FirmwareWizardForm()
            : this(true)
        {
        }

        #region // static enum
        /// <summary>
        /// Column indexes of the grid: each value must equal the position at which the constructor
        /// adds the matching column, because every cell access casts one of these to int, so
        /// reordering either side sends reads and writes to the wrong column.
        /// </summary>
        public enum BatchUpdateInfo
        {
            SELECT = 0,
            MODEL = 1,
            DEVICE = 2,
            VERSION = 3,
            IPADDR1 = 4,
            IPADDR2 = 5,
            MACADDR1 = 6,
            MACADDR2 = 7,
            STATUS = 8,
        }
        #endregion

        // language
        #region // constant string for form controls
        private string m_ColumnHeaderSelect = "Select";
        private string m_ColumnHeaderModel = "Device Type";
        private string m_ColumnHeaderName = "Device Name";
        private string m_ColumnHeaderVersion = "Version";
        private string m_ColumnHeaderAddress1 = "IP Address1";
        private string m_ColumnHeaderAddress2 = "IP Address2";
        private string m_ColumnHeaderMac1 = "MAC1";
        private string m_ColumnHeaderMac2 = "MAC2";
        private string m_ColumnHeaderStatus = "Update Status";
        private string m_MenuSearch = "Search Again";
        private string m_MenuSelectAll = "Select All";
        private string m_MenuError = "Stop on Errors";

        /// <summary>
        /// Static, so these nodes are shared by every instance of the form; the three override
        /// properties below read and write these same fields.
        /// </summary>
        static EDGCommon.AdvDataNode m_LanguageDataNode = null;
        static EDGCommon.AdvDataNode m_LayoutDataNode = null;
        static EDGCommon.AdvDataNode m_ResourceDataNode = null;

        /// <summary>
        /// The status texts are static as well: each constructor overwrites them with what the
        /// language node returns, and the values stay in place for later instances.
        /// </summary>
        static string m_MsgFinish = "Finish";
        static string m_MsgFail = "Fail";
        static string m_MsgUpdating = "Updating";

        // message box string
        protected static string m_Message1 = "Select the binary image file";
        /// <summary>
        /// Title and message used by btnUpdate_Click; unlike the strings above, the constructor
        /// does not look these up in the language node.
        /// </summary>
        protected static string m_Message2 = "File not exist!";

        #endregion

        private bool automaticAnswerInstallation = true;

        // fixed device search list on form initialization
        private ArrayList deviceSearchList = new ArrayList();

        // target update list on btnUpdate event
        private Hashtable deviceUpdateList = new Hashtable();

        // batch updating device object
        protected AutoResetEvent m_WaitBatchFwDoneEvent = new AutoResetEvent(false);

        public FirmwareWizardForm(bool automaticanswerinstallation)
        {
            // InitializeComponent must run first, because the grid and menu items it creates are
            // what the rest of the constructor fills.
            InitializeComponent();

            // The language node is read right after LoadDataNode is called with the form's name.
            // Each lookup passes the field's current text to GetString and stores what comes back,
            // so these texts must be set before the columns and menu items below copy them.
            LoadDataNode("FirmwareWizardForm");
            m_MsgFinish = m_LanguageDataNode["m_MsgFinish"].GetString(m_MsgFinish);
            m_MsgUpdating = m_LanguageDataNode["m_MsgUpdating"].GetString(m_MsgUpdating);
            m_MsgFail = m_LanguageDataNode["m_MsgFail"].GetString(m_MsgFail);

            m_MenuSearch = m_LanguageDataNode["m_MenuSearch"].GetString(m_MenuSearch);
            m_MenuSelectAll = m_LanguageDataNode["m_MenuSelectAll"].GetString(m_MenuSelectAll);
            m_MenuError = m_LanguageDataNode["m_MenuError"].GetString(m_MenuError);

            // initialize columns
            m_ColumnHeaderSelect = m_LanguageDataNode["ColumnHeaderSelect"].GetString(m_ColumnHeaderSelect);
            m_ColumnHeaderName = m_LanguageDataNode["ColumnHeaderName"].GetString(m_ColumnHeaderName);
            m_ColumnHeaderModel = m_LanguageDataNode["ColumnHeaderModel"].GetString(m_ColumnHeaderModel);
            m_ColumnHeaderVersion = m_LanguageDataNode["ColumnHeaderVersion"].GetString(m_ColumnHeaderVersion);
            m_ColumnHeaderAddress1 = m_LanguageDataNode["ColumnHeaderAddress1"].GetString(m_ColumnHeaderAddress1);
            m_ColumnHeaderAddress2 = m_LanguageDataNode["ColumnHeaderAddress2"].GetString(m_ColumnHeaderAddress2);
            m_ColumnHeaderMac1 = m_LanguageDataNode["ColumnHeaderMac1"].GetString(m_ColumnHeaderMac1);
            m_ColumnHeaderMac2 = m_LanguageDataNode["ColumnHeaderMac2"].GetString(m_ColumnHeaderMac2);
            m_ColumnHeaderStatus = m_LanguageDataNode["ColumnHeaderStatus"].GetString(m_ColumnHeaderStatus);

            // 1. select check column
            DataGridViewCheckBoxColumn checkColumn = new DataGridViewCheckBoxColumn();
            checkColumn.Name = "colSelect";
            checkColumn.HeaderText = m_ColumnHeaderSelect;
            checkColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns.Add(checkColumn);
            // 2. model column
            DataGridViewTextBoxColumn modelColumn = new DataGridViewTextBoxColumn();
            modelColumn.Name = "colModel";
            modelColumn.HeaderText = m_ColumnHeaderModel;
            modelColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            modelColumn.ReadOnly = true;
            dataGridView1.Columns.Add(modelColumn);
            // 3. device name column
            DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
            nameColumn.Name = "colName";
            nameColumn.HeaderText = m_ColumnHeaderName;
            nameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            nameColumn.ReadOnly = true;
            dataGridView1.Columns.Add(nameColumn);
            // 4. firmware version column
            DataGridViewTextBoxColumn versionColumn = new DataGridViewTextBoxColumn();
            versionColumn.Name = "colVersion";
            versionColumn.HeaderText = m_ColumnHeaderVersion;
            versionColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            versionColumn.ReadOnly = true;
            dataGridView1.Columns.Add(versionColumn);
            // 5. ipaddress column1
            DataGridViewTextBoxColumn ipaddressColumn1 = new DataGridViewTextBoxColumn();
            ipaddressColumn1.Name = "colAddress1";
            ipaddressColumn1.HeaderText = m_ColumnHeaderAddress1;
            ipaddressColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            ipaddressColumn1.ReadOnly = true;
            dataGridView1.Columns.Add(ipaddressColumn1);
            // 6. ipaddress column2
            DataGridViewTextBoxColumn ipaddressColumn2 = new DataGridViewTextBoxColumn();
            ipaddressColumn2.Name = "colAddress2";
            ipaddressColumn2.HeaderText = m_ColumnHeaderAddress2;
            ipaddressColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            ipaddressColumn2.ReadOnly = true;
            dataGridView1.Columns.Add(ipaddressColumn2);
            // 7. macaddress column1
            DataGridViewTextBoxColumn macaddressColumn1 = new DataGridViewTextBoxColumn();
            macaddressColumn1.Name = "colMac1";
            macaddressColumn1.HeaderText = m_ColumnHeaderMac1;
            macaddressColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            macaddressColumn1.ReadOnly = true;
            dataGridView1.Columns.Add(macaddressColumn1);
            // 8. macaddress column2
            DataGridViewTextBoxColumn macaddressColumn2 = new DataGridViewTextBoxColumn();
            macaddressColumn2.Name = "colMac2";
            macaddressColumn2.HeaderText = m_ColumnHeaderMac2;
            macaddressColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            macaddressColumn2.ReadOnly = true;
            dataGridView1.Columns.Add(macaddressColumn2);
            // 9. update status column
            DataGridViewTextBoxColumn statusColumn = new DataGridViewTextBoxColumn();
            statusColumn.Name = "colStatus";
            statusColumn.HeaderText = m_ColumnHeaderStatus;
            statusColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            statusColumn.ReadOnly = true;
            dataGridView1.Columns.Add(statusColumn);

            // set grid view
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            // context menu
            this.mtSearch.Name = "mtSearch";
            this.mtSearch.Size = new System.Drawing.Size(174, 22);
            mtSearch.Text = m_MenuSearch;
            this.mtSearch.Click += new System.EventHandler(this.mtSearch_Click);
            this.contextMenuStrip1.Items.Add(this.mtSearch);

            this.mtSelectAll.Name = "mtSelectAll";
            this.mtSelectAll.Size = new System.Drawing.Size(174, 22);
            mtSelectAll.Text = m_MenuSelectAll;
            this.mtSelectAll.Click += new System.EventHandler(this.mtSelectAll_Click);
            this.contextMenuStrip1.Items.Add(this.mtSelectAll);

            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(171, 6);
            this.contextMenuStrip1.Items.Add(this.toolStripSeparator1);

            // CheckOnClick lets the item toggle its own tick without a handler; ThreadBatchUpdate
            // reads Checked for each device to pick the update mode.
            this.mtErrors.CheckOnClick = true;
            this.mtErrors.Name = "mtErrors";
            this.mtErrors.Size = new System.Drawing.Size(174, 22);
            this.mtErrors.Text = m_MenuError;
            this.contextMenuStrip1.Items.Add(this.mtErrors);
        }
        #endregion

        #region //properties
        /// <summary>
        /// Each of these properties is backed by a static field, so setting it through one instance
        /// changes it for all of them.
        /// </summary>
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
        #endregion

        /// <summary>
        /// Sources of the grid rows; both stay null until SetFormData is called.
        /// </summary>
        private DeviceManager deviceManager;
        private DeviceFavoriteManager deviceFavoriteManager;

        /// <summary>
        /// Must be called before the form is used. SearchAndRefresh reads dm.FoundDevices directly,
        /// so dm must not be null; dfm may be null and is then skipped.
        /// </summary>
        public void SetFormData(DeviceManager dm, DeviceFavoriteManager dfm)
        {
            deviceManager = dm;
            deviceFavoriteManager = dfm;

            SearchAndRefresh();
        }

        /// <summary>
        /// Rebuilds the grid from scratch, resetting rows, both device lists and the update button.
        /// Found devices are appended first, then favorites, so a device present in both sources
        /// gets two rows.
        /// </summary>
        private void SearchAndRefresh()
        {
            // disable select all
            mtSelectAll.Enabled = false;

            // clear datagridview
            this.dataGridView1.Rows.Clear();
            // deviceSearchList must be cleared together with the rows: grid row i and list element
            // i describe the same device, and clicks and btnUpdate_Click look devices up by row
            // index.
            this.deviceSearchList.Clear();
            this.deviceUpdateList.Clear();

            // clear control
            this.btnUpdate.Enabled = false;

            foreach (EDGDeviceBase.DeviceBase device in deviceManager.FoundDevices)
            {
                AddDeviceToListView(device, EventArgs.Empty);
            }

            if (deviceFavoriteManager != null)
            {
                foreach (EDGDeviceBase.DeviceBase device in deviceFavoriteManager.DeviceList)
                {
                    AddDeviceToListView(device, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// descrption : add device object to device listview
        /// </summary>
        /// <param name="sender">DeviceBase object</param>
        /// <param name="e"></param>
        private void AddDeviceToListView(object sender, EventArgs e)
        {
            int rowindex = 0;
            // The status -1 goes to UpdateStatusChanged for the new row; a value not named in its
            // cases takes the default branch and leaves an empty white cell.
            int status = -1;

            // The EventHandler signature lets this method post itself to the UI thread with
            // BeginInvoke when it is called from another thread; the posted call runs later, and
            // this call returns at once.
            if (dataGridView1.InvokeRequired)
            {
                dataGridView1.BeginInvoke(new EventHandler(AddDeviceToListView), new object[] { sender, e });
                return;
            }

            DeviceBase device = sender as DeviceBase;
            // Devices without firmware update support get neither a row nor a list entry, which
            // keeps the rows and deviceSearchList in step.
            if (!device.SupportFirmwareUpdate)
            {
                return;
            }
            dataGridView1.Rows.Add();
            // The new row is the last one: with three rows present, RowCount becomes 4 and
            // rowindex 3. Its version cell shows major, dot, two-digit minor (2 and 5 give
            // "2.05"), and each IP text is cut to its first 16 characters.
            rowindex = dataGridView1.RowCount - 1;

            if (rowindex < 0)
            {
                return;
            }

            // 1. modelname column
            dataGridView1.Rows[rowindex].Cells[(int)BatchUpdateInfo.MODEL].Value = device.DeviceTypeName;
            // 2. device name column
            dataGridView1.Rows[rowindex].Cells[(int)BatchUpdateInfo.DEVICE].Value = device.DeviceName;
            // 3. firmware version column  
            dataGridView1.Rows[rowindex].Cells[(int)BatchUpdateInfo.VERSION].Value = String.Format("{0}.{1:d2}", device.MajorVersion, device.MinorVersion);
            // 4. ipaddress column1
            dataGridView1.Rows[rowindex].Cells[(int)BatchUpdateInfo.IPADDR1].Value = (device.GetIPAddress(0).Length > 16) ? device.GetIPAddress(0).Substring(0, 16) : device.GetIPAddress(0);
            // 5. macaddress column1
            dataGridView1.Rows[rowindex].Cells[(int)BatchUpdateInfo.MACADDR1].Value = device.GetMACAddress(0).ToString();

            // The second address and MAC are written only when the device has more than one
            // Ethernet port; for single-port devices those cells stay empty.
            if (device.EthPortAmount > 1)
            {
                // 6. ipaddress column2
                dataGridView1.Rows[rowindex].Cells[(int)BatchUpdateInfo.IPADDR2].Value = (device.GetIPAddress(1).Length > 16) ? device.GetIPAddress(1).Substring(0, 16) : device.GetIPAddress(1);
                // 7. macaddress column2
                dataGridView1.Rows[rowindex].Cells[(int)BatchUpdateInfo.MACADDR2].Value = device.GetMACAddress(1).ToString();
            }

            // 8. update status
            UpdateStatusChanged(dataGridView1.Rows[rowindex].Cells[(int)BatchUpdateInfo.STATUS], (FirmwareUpdateResult)status);
            // The device is appended only after its row exists, so it lands at the same index as
            // that row.
            deviceSearchList.Add(device);
        }

        /// <summary>
        /// Called on every content click before the type filter runs. It disables Update and Select
        /// All, then enables both at the first ticked row. EditedFormattedValue is read because the
        /// click's new tick is still an uncommitted edit at this point. Only when no row is ticked
        /// are all hidden rows shown again.
        /// </summary>
        private void SelectedChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView grid = sender as DataGridView;

            btnUpdate.Enabled = mtSelectAll.Enabled = false;
            foreach (DataGridViewRow row in grid.Rows)
            {
                if ((bool)row.Cells[(int)BatchUpdateInfo.SELECT].EditedFormattedValue)
                {
                    btnUpdate.Enabled = mtSelectAll.Enabled = true;
                    return;
                }
            }

            foreach (DataGridViewRow row in grid.Rows)
            {
                row.Visible = true;
            }
        }

        /// <summary>
        /// description : update batch update status in device list according to FirmwareUpdateResult enum result
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="status"></param>
        public delegate void UpdateStatusHandler(DataGridViewCell cell, FirmwareUpdateResult status);
        /// <summary>
        /// Maps a result to the status cell's text and colour: the seven failure results, user
        /// break included, give a red "Fail"; UB_FLASH_OK gives a lime "Finish"; UB_FLASH_PROC_INIT
        /// gives a light blue "Updating". From a non-UI thread it only posts itself and returns
        /// before the cell changes.
        /// </summary>
        private void UpdateStatusChanged(DataGridViewCell cell, FirmwareUpdateResult status)
        {
            if (dataGridView1.InvokeRequired)
            {
                dataGridView1.BeginInvoke(new UpdateStatusHandler(UpdateStatusChanged), new object[] { cell, status });
                return;
            }

            // A null cell is ignored.
            if (cell != null)
            {
                switch (status)
                {
                    case FirmwareUpdateResult.UB_URLOAD_FILE_FAIL:
                    case FirmwareUpdateResult.UB_FLASH_UPLOAD_FAIL:
                    case FirmwareUpdateResult.UB_FLASH_HEADER_FAIL:
                    case FirmwareUpdateResult.UB_FLASH_PROC_OVERTIME:
                    case FirmwareUpdateResult.UB_FLASH_REBOOT_FAIL:
                    case FirmwareUpdateResult.UB_FLASH_USERBREAK:
                    case FirmwareUpdateResult.UB_FLASH_UNKNOWN_FAIL:
                        cell.Value = m_MsgFail;
                        cell.Style.BackColor = Color.Red;
                        break;

                    case FirmwareUpdateResult.UB_FLASH_OK:
                        cell.Value = m_MsgFinish;
                        cell.Style.BackColor = Color.Lime;
                        break;

                    case FirmwareUpdateResult.UB_FLASH_PROC_INIT:
                        cell.Value = m_MsgUpdating;
                        cell.Style.BackColor = Color.LightBlue;
                        break;

                    default:
                        cell.Value = String.Empty;
                        cell.Style.BackColor = Color.White;
                        break;
                }
            }
        }

        public delegate void ControlButtonHandler(bool enable);
        /// <summary>
        /// ControlUpdateButton, ControlSelect and ControlMenu share ControlButtonHandler, so the
        /// batch thread can switch the button, the whole grid and the menu through BeginInvoke.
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

            // Disabling the whole grid keeps the ticks from changing while a batch runs.
            dataGridView1.Enabled = enable;
        }

        private void ControlMenu(bool enable)
        {
            if (contextMenuStrip1.InvokeRequired)
            {
                contextMenuStrip1.BeginInvoke(new ControlButtonHandler(ControlMenu), new object[] { enable });
                return;
            }

            // With the menu disabled, Search Again cannot clear the rows and deviceUpdateList
            // while the batch thread is walking them.
            contextMenuStrip1.Enabled = enable;
        }

        // listener of batch done event
        /// <summary>
        /// the event handler of batch update done event, 
        /// execut when device object complete the complete the batch update.
        /// </summary>
        /// <param name="sender"> DeviceBase object</param>
        /// <param name="e"> result </param>
        public void FirmwareDoneEvent(object sender, int result)
        {
            // The device's row index comes from deviceUpdateList. The wake-up at the end fires
            // even when sender is not a DeviceBase.
            DeviceBase device = sender as DeviceBase;
            if (device != null)
            {
                // Runs on the device's thread; UpdateStatusChanged marshals to the UI. The device
                // is a key of deviceUpdateList while the batch listens to it.
                UpdateStatusChanged(dataGridView1.Rows[(int)deviceUpdateList[device]].Cells[(int)BatchUpdateInfo.STATUS], (FirmwareUpdateResult)result);
            }

            // Set releases the batch thread blocked in WaitOne, and the AutoResetEvent turns
            // unsignalled again once that waiter is released.
            m_WaitBatchFwDoneEvent.Set();
        }

        // handling story to batch update all selected target
        private bool RunFwUpdate = false;
        /// <summary>
        /// RunFwUpdate is true from the start of ThreadBatchUpdate until the controls are
        /// re-enabled. CancelFwUpdate is raised by FormClosing and read once per device. Both are
        /// shared by the UI thread and the batch thread.
        /// </summary>
        private bool CancelFwUpdate = false;

        /// <summary>
        /// descrption: do batch update of all selected target in the device list
        /// </summary>
        /// <param name="filename"></param>
        private void HandleBatchUpdate(String filename)
        {
            // The update runs on its own thread so the UI thread stays free to run the posted
            // control and status changes; HandleBatchUpdate returns as soon as the thread starts.
            Thread batchupdatethread = new Thread(new ParameterizedThreadStart(ThreadBatchUpdate));
            batchupdatethread.Name = "UbootUpdateThread";
            batchupdatethread.Start(filename);
        }

        private void ThreadBatchUpdate(Object obj)
        {
            String filename = obj as string;
            // Starts as UNKNOWN_FAIL and is overwritten for each device before it is shown.
            FirmwareUpdateResult result = FirmwareUpdateResult.UB_FLASH_UNKNOWN_FAIL;

            // disable update button to avoid rerun next update  
            this.RunFwUpdate = true;
            // The controls are disabled before any device is touched, so no new click can clear
            // deviceUpdateList or start a second batch. The calls are posted and take effect when
            // the UI thread reaches them.
            ControlUpdateButton(false);
            ControlSelect(false);
            ControlMenu(false);

            // clear cancel flag
            this.CancelFwUpdate = false;
            // The batch only runs when the chosen path contains ".bin" (in any case) anywhere in
            // it; otherwise the loop is skipped and the controls are re-enabled with every row
            // status untouched.
            if (filename != null && filename.ToLowerInvariant().Contains(".bin"))
            {
                // Hashtable keys come out in hash order, not row order, so devices are not
                // necessarily updated top to bottom.
                foreach (DeviceBase device in deviceUpdateList.Keys)
                {
                    // A two-second pause comes before every device, the first included; with three
                    // devices the pauses alone take six seconds.
                    Thread.Sleep(2000);

                    // After a cancel request, each remaining device is only marked as a user
                    // break, still after its pause. The device that was updating when the request
                    // came is not interrupted.
                    if (CancelFwUpdate)
                    {
                        UpdateStatusChanged(dataGridView1.Rows[(int)deviceUpdateList[device]].Cells[(int)BatchUpdateInfo.STATUS], FirmwareUpdateResult.UB_FLASH_USERBREAK);
                    }
                    else
                    {
                        // reset update done wait event
                        m_WaitBatchFwDoneEvent.Reset();

                        // The event was reset just above so that a leftover signal cannot end this
                        // device's wait early. Mode 2 is sent when Stop on Errors is ticked, and 1
                        // otherwise.
                        device.UpdateFirmwareMode = this.mtErrors.Checked ? 2 : 1;
                        // Removing the handler before adding it keeps exactly one subscription,
                        // so FirmwareDoneEvent fires once per device; it is removed again below.
                        device.OnBatchDone -= new DeviceBase.BatchUpdateFirmwareHandler(FirmwareDoneEvent);
                        device.OnBatchDone += new DeviceBase.BatchUpdateFirmwareHandler(FirmwareDoneEvent);

                        // The row shows Updating before the file is checked, so a rejected file
                        // turns it straight from Updating to Fail.
                        UpdateStatusChanged(dataGridView1.Rows[(int)deviceUpdateList[device]].Cells[(int)BatchUpdateInfo.STATUS], FirmwareUpdateResult.UB_FLASH_PROC_INIT);
                        // BatchUpdateFirmwareFile decides whether this image goes to the device;
                        // only when it returns true is BatchUpdateFirmware started.
                        if (device.BatchUpdateFirmwareFile(filename))
                        {
                            result = device.BatchUpdateFirmware(this, null);

                            // Here UB_FLASH_OK means the start succeeded; the row's final status
                            // is then written only by FirmwareDoneEvent.
                            if (result == FirmwareUpdateResult.UB_FLASH_OK)
                            {
                                // Waits for FirmwareDoneEvent for up to ten minutes (600000 ms);
                                // on timeout the loop goes on to the next device and the row keeps
                                // showing "Updating", and the device's late result is not heard.
                                m_WaitBatchFwDoneEvent.WaitOne(600000);
                            }
                            else
                            {
                                // Any other start result is shown at once with no wait, and the
                                // loop moves on after the next pause.
                                UpdateStatusChanged(dataGridView1.Rows[(int)deviceUpdateList[device]].Cells[(int)BatchUpdateInfo.STATUS], result);
                            }
                        }
                        else
                        {
                            // The file is no image for this device's model (or cannot be read):
                            // a failure of its own, not the result left by the previous device.
                            result = FirmwareUpdateResult.UB_FLASH_HEADER_FAIL;
                            UpdateStatusChanged(dataGridView1.Rows[(int)deviceUpdateList[device]].Cells[(int)BatchUpdateInfo.STATUS], result);
                        }
                        // A done event after the wait would end the next device's wait early, or
                        // hit a list that a refresh has cleared, and keep the closed form alive.
                        device.OnBatchDone -= new DeviceBase.BatchUpdateFirmwareHandler(FirmwareDoneEvent);
                    }
                }
            }

            // enable update button
            ControlUpdateButton(true);

            // Update comes back enabled whatever is ticked now; grid and menu follow, and only
            // then is RunFwUpdate cleared, so the form may close.
            ControlSelect(true);
            ControlMenu(true);
            this.RunFwUpdate = false;
        }

        // form controls event
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Runs for a click on any cell's content; SelectedChanged first refreshes the buttons
            // and may unhide all rows.
            DataGridView grid = sender as DataGridView;
            DeviceBase device = null;
            int index = 0;

            SelectedChanged(sender, e);

            // RowIndex -1 is the header row.
            if (e.RowIndex != -1)
            {
                if (e.ColumnIndex == (int)BatchUpdateInfo.SELECT)
                {
                    bool selected = (bool)grid.Rows[e.RowIndex].Cells[(int)BatchUpdateInfo.SELECT].EditedFormattedValue;
                    device = deviceSearchList[e.RowIndex] as DeviceBase;
                    // A click that ticks a row hides every row whose device type differs from the
                    // clicked device's, so ticks stay within one type. Unticking hides nothing,
                    // and the rows return only once SelectedChanged finds no tick left.
                    if (selected)
                    {
                        foreach (DeviceBase item in deviceSearchList)
                        {
                            // index walks the rows in step with deviceSearchList: types A, B, A
                            // with the first row ticked leave rows 0 and 2 visible.
                            grid.Rows[index++].Visible = (item.DeviceType == device.DeviceType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// deviceUpdateList is rebuilt from the ticked rows before the dialog opens, so cancelling
        /// the dialog leaves the new list in place but starts no batch.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // get target update list
            deviceUpdateList.Clear();

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if ((bool)row.Cells[(int)BatchUpdateInfo.SELECT].EditedFormattedValue)
                {
                    // Maps each ticked device to its row index; a device on two ticked rows is
                    // updated once and reported on the later row.
                    deviceUpdateList[deviceSearchList[row.Index]] = row.Index;
                }
            }

            // load firmware image file
            OpenFileDialog openFileDlg = new OpenFileDialog();
            // FilterIndex is 1-based, so 1 preselects the Bin files filter.
            openFileDlg.Filter = "Bin files (*.bin)|*.bin|All files (*.*)|*.*";
            openFileDlg.FilterIndex = 1;
            openFileDlg.RestoreDirectory = true;
            openFileDlg.Multiselect = false;
            openFileDlg.Title = m_Message1;


            // Nothing starts unless the dialog returns OK. HandleBatchUpdate returns once its
            // thread is running, so this handler ends while devices are still updating.
            if (openFileDlg.ShowDialog() == DialogResult.OK)
            {
                if (!openFileDlg.CheckFileExists)
                {
                    MessageBox.Show(m_Message2, "Confirmation", MessageBoxButtons.OK);
                    return;
                }

                HandleBatchUpdate(openFileDlg.FileName);
            }
        }

        /// <summary>
        /// Left empty because the designer gives this button DialogResult Cancel and makes it the
        /// form's CancelButton. A click or Esc therefore closes a form shown with ShowDialog, and
        /// FormClosing decides whether the close may go ahead.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Search Again rebuilds the grid, dropping all ticks and the update list.
        /// </summary>
        private void mtSearch_Click(object sender, EventArgs e)
        {
            SearchAndRefresh();
        }

        /// <summary>
        /// Ticks every visible row and unticks every hidden one, so after a type filter only rows
        /// of that type stay selected. It writes Value directly and does not call SelectedChanged;
        /// the item is enabled only while some row is already ticked.
        /// </summary>
        private void mtSelectAll_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                row.Cells[(int)BatchUpdateInfo.SELECT].Value = row.Visible;
            }
        }

        private void FirmwareWizardForm_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// While the batch thread runs, every close attempt is refused and only raises
        /// CancelFwUpdate. The form can close after the remaining devices are marked and the thread
        /// clears RunFwUpdate.
        /// </summary>
        private void FirmwareWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // prevent user close windows when UbootUpdate thread is running
            if (this.RunFwUpdate == true)
            {
                this.CancelFwUpdate = true;
                e.Cancel = true;
                return;
            }
        }
    }
}
