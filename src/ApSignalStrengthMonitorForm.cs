/*
 * Shows and drives access point signal-strength monitoring in a Windows Form. It lists scanned
 * access points, keeps a panel of monitored ones, plots their RSSI samples over time on a chart,
 * and keeps user-marked RSSI points with annotations. User actions go to an
 * ApSignalStrengthMonitorPresenter created in the constructor, and the presenter updates the form
 * through the IApSignalStrengthMonitorView methods; each of those re-invokes itself on the UI
 * thread when called from another thread. SetUIStatus sets the enabled state of most controls for
 * each monitor state, and writes the start/stop button Tag that the button's click handler reads.
 * Chart x values are sample positions in 1.5-second steps, and the chart, the monitor panel and
 * both grids are matched to one another by BSSID text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using EDGCommon;
using EDGDeviceBase;
using SelvoNix.SignalStrengthMonitor;

namespace SelvoNix
{
    /// <summary>
    /// Description of ApSignalStrengthMonitorForm.
    /// </summary>
    public class ApSignalStrengthMonitorForm : AdvFormBase, IApSignalStrengthMonitorView
	{
        /// <summary>
        /// Default UI texts. The constructor replaces each one with the localized string from the
        /// language data node and passes the current text as the fallback argument. Because these
        /// fields are static, text localized by one instance stays in place for every later
        /// instance.
        /// </summary>
        private static String m_Message1 = "Import RSSI";
        private static String m_Message2 = "Export RSSI";
        private static String m_Message3 = "Check Monitor Status";
        private static String m_Message4 = "Zoom Reset";
        private static String m_Message5 = "Start";
        private static String m_Message6 = "Stop";
        private static String m_Message7 = "Add";
        private static String m_Message8 = "Modify";
        private static String m_Message9 = "No Channel and Signal Level data, Please scan again.";
        private static String m_Message10 = "Export RSSI data successfully.";
        private static String m_Message11 = "Import RSSI data successfully.";
        private static String m_Message12 = "Checking Device status...";
        private static String m_Message13 = "Signal Analysis";
        /// <summary>
        /// Data nodes shared by all instances. The overridden LanguageDataNode, LayoutDataNode and
        /// ResourceDataNode properties read and write these static fields, not per-instance
        /// storage.
        /// </summary>
        private static AdvDataNode m_LanguageDataNode = null;
        private static AdvDataNode m_LayoutDataNode = null;
        private static AdvDataNode m_ResourceDataNode = null;

        /// <summary>
        /// Receives the user actions and calls back into this form through the view interface. It
        /// is created in the constructor before the band initialization, which calls into it.
        /// </summary>
        private ApSignalStrengthMonitorPresenter m_presenter;
        /// <summary>
        /// Device passed in by SetFormData and handed to the presenter along with it.
        /// </summary>
        private DeviceBase m_device;
        /// <summary>
        /// Device manager from SetFormData, whose DeviceDetached event closes the form. FormClosing
        /// unsubscribes only when this is non-null, so a form closed before SetFormData skips that
        /// step.
        /// </summary>
        private DeviceManager deviceManager;
        /// <summary>
        /// Last state applied by SetUIStatus, recorded on the UI thread after any marshalling.
        /// </summary>
        private SignalMonitorViewDataModel.SignalMonitorStatus m_status;
        /// <summary>
        /// Last mouse position seen by chart_MouseMove. chart_Click hit-tests at this point because
        /// a Click event carries no coordinates.
        /// </summary>
        private Point m_mouse_pos;
        /// <summary>
        /// Position of the previous MouseMove, used to skip repeated events at the same pixel.
        /// While it is empty, as at start or at pixel (0,0), the repeat check is bypassed.
        /// </summary>
        private Point m_pre_pos;
        private StripLine m_vertical_line;

        /// <summary>
        /// Designer component container, disposed in Dispose when non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer_Main;
        private System.Windows.Forms.GroupBox groupBox_MonitorList;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_MonitorList;
        private System.Windows.Forms.GroupBox groupBox_SignalChart;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart;
        private System.Windows.Forms.TabControl tabControl_bottom_left;
        private System.Windows.Forms.TabPage tabPage_Message;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.GroupBox groupBox_Edit;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_Edit;
        private System.Windows.Forms.Label label_BSSID;
        private System.Windows.Forms.Label label_Channel;
        private System.Windows.Forms.TextBox textBox_bssid;
        private System.Windows.Forms.ComboBox comboBox_channel;
        private System.Windows.Forms.ListBox listBox_message;
        private System.Windows.Forms.GroupBox groupBox_scan;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_band;
        private System.Windows.Forms.RadioButton radioButton_2G;
        private System.Windows.Forms.RadioButton radioButton_5G;
        private System.Windows.Forms.Button button_start_stop;
        private System.Windows.Forms.Button button_add;
        private System.Windows.Forms.TabPage tabPage_Scaned_ap_list;
        private System.Windows.Forms.DataGridView dataGridView_ap_list;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton_import;
        private System.Windows.Forms.ToolStripButton toolStripButton_export;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.Button button_scan;
        private System.Windows.Forms.ToolStripButton toolStripButton_check_monitor_status;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripButton_zoom_reset;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_right;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_right_up;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_remaining_time;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_button;
        private System.Windows.Forms.Button button_exit;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_main;
        private System.Windows.Forms.TabPage tabPage_rssi_keep_list;
        private System.Windows.Forms.DataGridView dataGridView_keep_list;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButton_signal_analysis;

        /// <summary>
        /// Backed by the shared static field. The constructor's localized-string lookups read
        /// m_LanguageDataNode after LoadDataNode has run.
        /// </summary>
        public override AdvDataNode LanguageDataNode
        {
          get { return m_LanguageDataNode; }
          set { m_LanguageDataNode = value; } 
        }

        /// <summary>
        /// Backed by the shared static field, like LanguageDataNode.
        /// </summary>
        public override AdvDataNode LayoutDataNode
        {
          get { return m_LayoutDataNode; }
          set { m_LayoutDataNode = value; }
        }

        /// <summary>
        /// Backed by the shared static field, like LanguageDataNode.
        /// </summary>
        public override AdvDataNode ResourceDataNode
        {
          get { return m_ResourceDataNode; }
          set { m_ResourceDataNode = value; }
        }

        /** implement IApSignalStrengthMonitorView start **/
        /// <summary>
        /// Set UI status.
        /// </summary>
        /// <param name="status">Monitor System Status.</param>
        public void SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus status)
        {
            // A call from a worker thread is sent to the UI thread with the synchronous Invoke, so
            // the caller waits until the controls are updated. The same re-entry pattern opens
            // each view method below.
            if (InvokeRequired)
            {
                Action method = () =>
                {
                    SetUIStatus(status);
                };
                Invoke(method);

                return;
            }

            m_status = status;

            // Each state sets its whole group of controls outright rather than changing them
            // relative to the previous state. Only MONITORING, STOP and DISCONNECT write the Tag
            // (1 or 0) that button_start_stop_Click parses to choose between start and stop; the
            // other states leave the Tag as it was.
            switch(status)
            {
                // WAITING: nothing is monitored yet, so scanning and editing are open but Start
                // stays disabled. RemoveMonitorListItem and ClearMonitorList return here when the
                // monitor panel becomes empty.
                case SignalMonitorViewDataModel.SignalMonitorStatus.WAITING:
                    button_start_stop.Text = m_Message5;
                    button_start_stop.Enabled = false;

                    button_scan.Enabled = true;

                    groupBox_Edit.Enabled = true;
                    groupBox_scan.Enabled = true;
                    dataGridView_ap_list.Enabled = true;

                    toolStripButton_import.Enabled = toolStripButton_export.Enabled = toolStripButton_check_monitor_status.Enabled = true;

                    // Each child of the monitor panel is cast to ApSelectedControlForm. In the
                    // code shown, the panel is filled only through AddMonitorListItem, and the
                    // constructor empties it after building the form.
                    foreach (var apsel in flowLayoutPanel_MonitorList.Controls)
                    {
                        (apsel as ApSelectedControlForm).Enabled = true;
                    }

                    break;
                // SCANNING: locks all inputs, including Start and Scan, while a scan runs. The
                // button's text and Tag are left unchanged.
                case SignalMonitorViewDataModel.SignalMonitorStatus.SCANNING:
                    button_start_stop.Enabled = false;

                    button_scan.Enabled = false;

                    groupBox_Edit.Enabled = false;
                    groupBox_scan.Enabled = false;
                    dataGridView_ap_list.Enabled = false;

                    toolStripButton_import.Enabled = toolStripButton_export.Enabled = toolStripButton_check_monitor_status.Enabled = false;

                    foreach (var apsel in flowLayoutPanel_MonitorList.Controls)
                    {
                        (apsel as ApSelectedControlForm).Enabled = false;
                    }
                    break;
                // READY: at least one AP is monitored, so Start becomes available.
                // AddMonitorListItem selects this state after adding a control.
                case SignalMonitorViewDataModel.SignalMonitorStatus.READY:
                    button_start_stop.Text = m_Message5;
                    button_start_stop.Enabled = true;

                    button_scan.Enabled = true;

                    groupBox_Edit.Enabled = true;
                    groupBox_scan.Enabled = true;
                    dataGridView_ap_list.Enabled = true;

                    toolStripButton_import.Enabled = toolStripButton_export.Enabled = toolStripButton_check_monitor_status.Enabled = true;

                    foreach (var apsel in flowLayoutPanel_MonitorList.Controls)
                    {
                        (apsel as ApSelectedControlForm).Enabled = true;
                    }
                    break;
                // MONITORING: the button becomes Stop with Tag 1. Inputs that would change the
                // monitored set are locked, and the message tab is brought to front.
                case SignalMonitorViewDataModel.SignalMonitorStatus.MONITORING:
                    button_start_stop.Text = m_Message6;
                    button_start_stop.Enabled = true;
                    button_start_stop.Tag = 1;

                    button_scan.Enabled = false;

                    groupBox_Edit.Enabled = false;
                    groupBox_scan.Enabled = false;
                    dataGridView_ap_list.Enabled = false;

                    tabControl_bottom_left.SelectedIndex = (int)SignalMonitorViewDataModel.TabControlIndex.MESSAGE;

                    toolStripButton_import.Enabled = toolStripButton_export.Enabled = toolStripButton_check_monitor_status.Enabled = false;

                    foreach (var apsel in flowLayoutPanel_MonitorList.Controls)
                    {
                        (apsel as ApSelectedControlForm).Enabled = false;
                    }
                    break;
                // STOP: the button goes back to Start with Tag 0, inputs reopen, and the AP list
                // tab is brought to front.
                case SignalMonitorViewDataModel.SignalMonitorStatus.STOP:
                    button_start_stop.Text = m_Message5;
                    button_start_stop.Enabled = true;
                    button_start_stop.Tag = 0;

                    button_scan.Enabled = true;

                    groupBox_Edit.Enabled = true;
                    groupBox_scan.Enabled = true;
                    dataGridView_ap_list.Enabled = true;

                    tabControl_bottom_left.SelectedIndex = (int)SignalMonitorViewDataModel.TabControlIndex.AP_LIST;

                    toolStripButton_import.Enabled = toolStripButton_export.Enabled = toolStripButton_check_monitor_status.Enabled = true;

                    foreach (var apsel in flowLayoutPanel_MonitorList.Controls)
                    {
                        (apsel as ApSelectedControlForm).Enabled = true;
                    }
                    break;
                // DISCONNECT: Start, Scan, the edit and scan boxes, the AP grid and the three tool
                // buttons are disabled. Unlike the other cases, the monitor panel's controls are
                // not touched, so they keep their previous Enabled state.
                case SignalMonitorViewDataModel.SignalMonitorStatus.DISCONNECT:
                    button_start_stop.Text = m_Message5;
                    button_start_stop.Enabled = false;
                    button_start_stop.Tag = 0;

                    button_scan.Enabled = false;

                    groupBox_Edit.Enabled = false;
                    groupBox_scan.Enabled = false;
                    dataGridView_ap_list.Enabled = false;

                    tabControl_bottom_left.SelectedIndex = (int)SignalMonitorViewDataModel.TabControlIndex.AP_LIST;

                    toolStripButton_import.Enabled = toolStripButton_export.Enabled = toolStripButton_check_monitor_status.Enabled = false;

                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Clear ap list data grid view.
        /// </summary>
        public void ClearApListDataGridView()
        {
            if (dataGridView_ap_list.InvokeRequired)
            {
                Action method = () =>
                {
                    ClearApListDataGridView();
                };
                dataGridView_ap_list.Invoke(method);

                return;
            }

            // Only rows are removed; the columns added in the constructor remain.
            dataGridView_ap_list.Rows.Clear();
        }

        /// <summary>
        /// Clear monitor list.
        /// </summary>
        public void ClearMonitorList()
        {
            if (flowLayoutPanel_MonitorList.InvokeRequired)
            {
                Action method = () =>
                {
                    ClearMonitorList();
                };
                flowLayoutPanel_MonitorList.Invoke(method);

                return;
            }

            // The controls are copied to a list first, because disposing a WinForms control
            // removes it from its parent's Controls collection. That would otherwise change the
            // collection while it is being enumerated.
            flowLayoutPanel_MonitorList.SuspendLayout();
            foreach (Control ctrl in flowLayoutPanel_MonitorList.Controls.Cast<Control>().ToList())
            {
                ctrl.Dispose();
            }
            flowLayoutPanel_MonitorList.Controls.Clear();
            flowLayoutPanel_MonitorList.ResumeLayout();

            // Emptying the panel also drops every chart series and roaming mark, and returns the
            // UI to WAITING because no AP is left to monitor.
            ClearChart();
            SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus.WAITING);
        }

        /// <summary>
        /// Add item to ap list data grid view.
        /// </summary>
        /// <param name="item">new item.</param>
        /// <param name="is_bold">Is new item or not.</param>
        public void AddItemToAPListGridView(SignalMonitorViewDataModel.APListRowItem item, bool is_bold = false)
        {
            if (dataGridView_ap_list.InvokeRequired)
            {
                Action method = () =>
                {
                    AddItemToAPListGridView(item, is_bold);
                };
                dataGridView_ap_list.Invoke(method);

                return;
            }

            // A row with the same BSSID, compared ignoring case, is updated in place. Only the
            // channel and signal level change; SSID, font and background keep their values. New
            // rows are stored upper-case, so a lower-case BSSID from a later scan still finds its
            // row.
            foreach (DataGridViewRow row in dataGridView_ap_list.Rows)
            {
                if (row.Cells[(int)ApListCol.Index_BSSID].Value.ToString().Equals(item.BSSID, StringComparison.OrdinalIgnoreCase))
                {
                    row.Cells[(int)ApListCol.Index_CHANNEL].Value = item.Channel;
                    row.Cells[(int)ApListCol.Index_SIGNAL_LV].Value = item.SignalLv;

                    return;
                }
            }

            // A new row brings the AP list tab to front and is appended. It is then filled through
            // index RowCount - 1, because the grid allows no user-added rows, so the last row is
            // the one just added.
            tabControl_bottom_left.SelectedIndex = (int)SignalMonitorViewDataModel.TabControlIndex.AP_LIST;
            dataGridView_ap_list.Rows.Add();
            int rowIndex = dataGridView_ap_list.RowCount - 1;

            // is_bold gives the row a bold copy of the grid font. The style is set only when the
            // row is created, so a later update of the same BSSID leaves it as it was.
            dataGridView_ap_list.Rows[rowIndex].DefaultCellStyle.Font = new Font(this.dataGridView_ap_list.Font, (is_bold) ? FontStyle.Bold : FontStyle.Regular);
            dataGridView_ap_list.Rows[rowIndex].Cells[(int)ApListCol.Index_BSSID].Value = item.BSSID.ToUpper();
            dataGridView_ap_list.Rows[rowIndex].Cells[(int)ApListCol.Index_CHANNEL].Value = item.Channel;
            dataGridView_ap_list.Rows[rowIndex].Cells[(int)ApListCol.Index_SIGNAL_LV].Value = item.SignalLv;
            dataGridView_ap_list.Rows[rowIndex].Cells[(int)ApListCol.Index_SSID].Value = item.SSID;
        }

        /// <summary>
        /// Add new ap control to monitor list.
        /// </summary>
        /// <param name="item">New item.</param>
        public void AddMonitorListItem(SignalMonitorViewDataModel.MonitorItem item)
        {
            if (flowLayoutPanel_MonitorList.InvokeRequired)
            {
                Action method = () =>
                {
                    AddMonitorListItem(item);
                };
                flowLayoutPanel_MonitorList.Invoke(method);

                return;
            }

            // Builds the panel control from the item and wires its remove, click, check and color
            // events to the handlers below. Those handlers forward to the presenter or update the
            // chart series with the same BSSID.
            var apsel = new ApSelectedControlForm();
            apsel.BSSID = item.BSSID;
            apsel.SSID = item.SSID;
            apsel.Channel = item.Channel;
            apsel.IsDisplay = item.IsDisplay;
            apsel.DisplayColor = item.DisplayColor;
            apsel.EvtRemove += OnApRemove;
            apsel.EvtClick += OnApClick;
            apsel.EvtCheckChanged += OnApChecked;
            apsel.EvtColorChanged += OnApColorChanged;

            flowLayoutPanel_MonitorList.SuspendLayout();
            flowLayoutPanel_MonitorList.Controls.Add(apsel);
            flowLayoutPanel_MonitorList.ResumeLayout();

            // The AP list row with the same BSSID is grayed, including its selection color, to
            // show it is already monitored. RemoveMonitorListItem sets it back to white.
            foreach (var row in dataGridView_ap_list.Rows)
            {
                if ((row as DataGridViewRow).Cells[(int)ApListCol.Index_BSSID].Value.ToString().Equals(item.BSSID, StringComparison.OrdinalIgnoreCase))
                {
                    (row as DataGridViewRow).DefaultCellStyle.BackColor = Color.LightGray;
                    (row as DataGridViewRow).DefaultCellStyle.SelectionBackColor = Color.LightGray;
                    break;
                }
            }

            // A control was just added, so the count is at least one and the UI moves to READY,
            // which enables Start.
            if (1 <= flowLayoutPanel_MonitorList.Controls.Count)
            {
                SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus.READY);
            }
        }

        /// <summary>
        /// Remove an ap control from monitor list.
        /// </summary>
        /// <param name="bssid">AP bssid.</param>
        public void RemoveMonitorListItem(String bssid)
        {
            if (flowLayoutPanel_MonitorList.InvokeRequired)
            {
                Action method = () =>
                {
                    RemoveMonitorListItem(bssid);
                };
                flowLayoutPanel_MonitorList.Invoke(method);

                return;
            }

            // target_ctrl stays null when no control matches the BSSID; the disposal step below
            // checks for that.
            ApSelectedControlForm target_ctrl = null;

            foreach (ApSelectedControlForm ctrl in flowLayoutPanel_MonitorList.Controls)
            {
                if (ctrl.BSSID.Equals(bssid, StringComparison.OrdinalIgnoreCase))
                {
                    target_ctrl = ctrl;
                    break;
                }
            }

            flowLayoutPanel_MonitorList.SuspendLayout();
            flowLayoutPanel_MonitorList.Controls.Remove(target_ctrl);
            flowLayoutPanel_MonitorList.ResumeLayout();
            // BeginInvoke queues Dispose on the UI message loop instead of calling it here,
            // because this method can be reached from inside that control's own remove event.
            if (target_ctrl != null)
            {
                // Disposed once its own remove click has returned.
                BeginInvoke(new Action(target_ctrl.Dispose));
            }

            // The loop has no break, so if several series match the BSSID ignoring case, the last
            // one found is the one removed.
            Series series = null;
            foreach (Series line in chart.Series)
            {
                if (line.Name.Equals(bssid, StringComparison.OrdinalIgnoreCase))
                {
                    series = line;
                }
            }

            chart.Series.Remove(series);

            // remove mark of signal 
            foreach (var row in dataGridView_ap_list.Rows)
            {
                // Undoes the gray marking that AddMonitorListItem applied to this BSSID's row.
                if ((row as DataGridViewRow).Cells[(int)ApListCol.Index_BSSID].Value.ToString().Equals(bssid, StringComparison.OrdinalIgnoreCase))
                {
                    (row as DataGridViewRow).DefaultCellStyle.BackColor = Color.White;
                    (row as DataGridViewRow).DefaultCellStyle.SelectionBackColor = Color.White;
                    break;
                }
            }

            // When the last control is gone, the UI falls back to WAITING so Start is disabled
            // again.
            if (0 >= flowLayoutPanel_MonitorList.Controls.Count)
            {
                SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus.WAITING);
            }
        }

        /// <summary>
        /// Shows the remaining monitor time in the status bar by putting value in place of the
        /// %REMAIN_TIME% token of the localized template. With the default text, a value of "10"
        /// gives "Remaining Monitor Time : 10".
        /// </summary>
        public void ShowTimeRemain(String value)
        {
            if (statusStrip1.InvokeRequired)
            {
                Action method = () =>
                {
                    ShowTimeRemain(value);
                };
                statusStrip1.Invoke(method);

                return;
            }

            toolStripStatusLabel_remaining_time.Text = m_remain_time.Replace("%REMAIN_TIME%", value);
        }

        /// <summary>
        /// Show text message on message block.
        /// </summary>
        /// <param name="msg">message string</param>
        /// <param name="is_error">is it an error message</param>
        public void ShowMessage(String msg, Boolean is_error = false)
        {
            // The thread check is made on the form and the call is sent through the list box; both
            // belong to the same UI thread.
            if (InvokeRequired)
            {
                Action method = () =>
                {
                    ShowMessage(msg, is_error);
                };
                listBox_message.Invoke(method);

                return;
            }

            // Each entry is prefixed with the local time in the current culture's default format.
            msg = DateTime.Now.ToString() + "  " + msg;
            
            listBox_message.Items.Add(msg);
            // Scrolls so the newest entry is visible.
            listBox_message.TopIndex = listBox_message.Items.Count - 1;

            // The list is capped: once an add brings it to 128 entries, the oldest is dropped, so
            // at most 127 remain after each call.
            if (128 <= listBox_message.Items.Count)
            {
                listBox_message.Items.RemoveAt(0);
            }

            // is_error only switches tabs; the entry itself looks like any other message.
            if (is_error == true)
            {
                // show message tab:
                tabControl_bottom_left.SelectedIndex = (int)SignalMonitorViewDataModel.TabControlIndex.MESSAGE;
            }
        }
        
        /// <summary>
        /// Show information message box.
        /// </summary>
        /// <param name="msg">message string.</param>
        public void ShowMessageBox(String msg)
        {
            if (InvokeRequired)
            {
                var method = new Action(() =>
                {
                    ShowMessageBox(msg);
                });
                this.Invoke(method);

                return;
            }

            // Modal and owned by this form. The caller, including a worker thread waiting in
            // Invoke, blocks until the user closes it.
            MessageBox.Show(this, msg, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Clear chart
        /// </summary>
        public void ClearChart()
        {
            if (chart.InvokeRequired)
            {
                Action method = () =>
                {
                    ClearChart();
                };
                chart.Invoke(method);

                return;
            }

            // Roaming axes are reset first so their labels and strip lines do not outlive the
            // series. Series.Clear removes every series, including the designer's placeholder
            // Series1.
            ResetRoamingInfo();
            chart.Series.Clear();
        }

        /// <summary>
        /// Draw chart by monitor item data.
        /// </summary>
        /// <param name="start_time">Monitor start time.</param>
        /// <param name="item">MonitorItem data.</param>
        public void DrawChart(int series, String start_time, SignalMonitorViewDataModel.MonitorItem item)
        {
            if (chart.InvokeRequired)
            {
                Action method = () =>
                {
                    DrawChart(series, start_time, item);
                };
                chart.Invoke(method);

                return;
            }

            // The lookup is by BSSID, ignoring case. If a series for this BSSID already exists,
            // nothing is drawn, so this method builds each BSSID's line once from its full sample
            // list.
            chart.SuspendLayout();
            Series line = null;
            foreach (Series s in chart.Series)
            {
                if (s.Name.Equals(item.BSSID, StringComparison.OrdinalIgnoreCase))
                {
                    line = s;
                    break;
                }
            }

            if (null == line)
            {
                line = new Series();
                line.Name = item.BSSID;
                line.ChartType = SeriesChartType.Line;
                line.Color = item.DisplayColor;
                line.IsVisibleInLegend = false;

                chart.Series.Add(line);
                // The x-axis title carries the monitor start time, and each newly created series
                // overwrites it.
                this.chart.ChartAreas[0].AxisX.Title = "Time (sec.)\nStart at " + start_time;

                line.MarkerStyle = MarkerStyle.None;
                line.BorderWidth = 1;

                // Samples are 1.5 seconds apart, and the first sits at x = 1.5, the same as
                // IndexToTime(0). A zero RSSI counts as no sample: no point is added but x still
                // advances, so the line skips that slot. For RSSIs [-60, 0, -65] the points are
                // (1.5, -60) and (4.5, -65).
                float index = 1.5f;
                foreach (sbyte rssi in item.RSSIs)
                {
                    if (rssi != 0)
                    {
                        var data_point = new DataPoint(index, rssi);
                        // KeepList is keyed by the same float x value. A kept sample therefore
                        // gets a circle marker and a row in the keep grid when the series is
                        // built.
                        if (item.KeepList.ContainsKey(index))
                        {
                            data_point.MarkerStyle = MarkerStyle.Circle;
                            AddRssiToKeepList (item.BSSID, item.SSID, item.KeepList[index]);
                        }
                        line.Points.Add(data_point);
                    }
                    
                    index += 1.5f;
                }
            }
            chart.ResumeLayout();
        }

        /// <summary>
        /// New signal strength added to monitor item.
        /// Only draw new data.
        /// </summary>
        /// <param name="start_time">Monitor start time.</param>
        /// <param name="rssi_idx">signal stength data index.</param>
        /// <param name="item">MonitorItem data.</param>
        public void AddChartPoint(int series, String start_time, int rssi_idx, SignalMonitorViewDataModel.MonitorItem item)
        {
            if (chart.InvokeRequired)
            {
                Action method = () =>
                {
                    AddChartPoint(series, start_time, rssi_idx, item);
                };
                chart.Invoke(method);

                return;
            }

            // The name lookup only decides whether a series must be created for this BSSID.
            Series line = null;
            foreach (Series s in chart.Series)
            {
                if (s.Name.Equals(item.BSSID, StringComparison.OrdinalIgnoreCase))
                {
                    line = s;
                    break;
                }
            }

            if (null == line)
            {
                line = new Series();
                line.Name = item.BSSID;
                line.ChartType = SeriesChartType.Line;
                line.Color = item.DisplayColor;
                line.IsVisibleInLegend = false;

                chart.Series.Add(line);
                chart.ChartAreas[0].AxisX.Title = "Time (sec.)\nStart at " + start_time;
            }

            // Points are then appended to the series at position series in chart.Series, not to
            // the one found by name, so the caller's index must match the series order. ElementAt
            // throws when the index is out of range.
            line = chart.Series.ElementAt(series);
            // x starts at rssi_idx × 1.5 and advances 1.5 per sample, and zero RSSIs leave a gap.
            // With rssi_idx 4 and RSSIs [-70, 0, -72], the points land at (6, -70) and (9, -72).
            double time_index = rssi_idx * INDEX_TO_TIME;

            foreach (sbyte rssi in item.RSSIs)
            {
                if (rssi != 0)
                {
                    line.Points.AddXY(time_index, rssi);
                }
                time_index += INDEX_TO_TIME;
            }
        }

        /// <summary>
        ///  Add new kept rssi to list.
        /// </summary>
        /// <param name="ssid">keep point ssid.</param>
        /// <param name="bssid">keep point bssid.</param>
        /// <param name="keep">keep point data.</param>
        public void AddRssiToKeepList(String bssid, String ssid, SignalMonitorViewDataModel.RSSIKeep keep)
        {
            if (dataGridView_keep_list.InvokeRequired)
            {
                Action method = () =>
                {
                    AddRssiToKeepList(bssid, ssid, keep);
                };
                dataGridView_keep_list.Invoke(method);

                return;
            }

            dataGridView_keep_list.Rows.Add();
            int rowIndex = dataGridView_keep_list.RowCount - 1;

            dataGridView_keep_list.Rows[rowIndex].Cells[(int)RssiKeepCol.Index_KEEP_RSSI].Value = keep.RSSI.ToString();
            dataGridView_keep_list.Rows[rowIndex].Cells[(int)RssiKeepCol.Index_KEEP_TIME].Value = keep.Second.ToString();
            dataGridView_keep_list.Rows[rowIndex].Cells[(int)RssiKeepCol.Index_KEEP_BSSID].Value = bssid;
            dataGridView_keep_list.Rows[rowIndex].Cells[(int)RssiKeepCol.Index_KEEP_SSID].Value = ssid;
            dataGridView_keep_list.Rows[rowIndex].Cells[(int)RssiKeepCol.Index_KEEP_ANNOTATION].Value = keep.Annotation;

            HighlightDataGridViewRow(dataGridView_keep_list, rowIndex);
        }

        /// <summary>
        /// Remove rssi from kepp list.
        /// </summary>
        /// <param name="row_idx">row index.</param>
        public void RemoveRssiFromKeepList(int row_idx)
        {
            if (dataGridView_keep_list.InvokeRequired)
            {
                Action method = () =>
                {
                    RemoveRssiFromKeepList(row_idx);
                };
                dataGridView_keep_list.Invoke(method);

                return;
            }

            // RemoveAt throws when row_idx is out of range. The chart marker and the presenter's
            // data are not touched here.
            dataGridView_keep_list.Rows.RemoveAt(row_idx);
        }
        
        /// <summary>
        /// Draws roaming analysis on the secondary axes: a marker along X2 for each region of
        /// sample indices, and a labeled dashed line at up_bound on Y2. Earlier roaming marks are
        /// removed first, and X2 takes the primary x range so the markers line up with the samples.
        /// </summary>
        public void DrawRoamingAnalysis(sbyte up_bound, sbyte low_bound, IList<SignalMonitorViewDataModel.ValuePair<Int32>> regions = null)
        {
            if (chart.InvokeRequired)
            {
                Action method = () =>
                {
                    DrawRoamingAnalysis(up_bound, low_bound, regions);
                };

                chart.Invoke(method);
                return;
            }

            ResetRoamingInfo();

            this.chart.ChartAreas[0].AxisX2.Maximum = this.chart.ChartAreas[0].AxisX.Maximum;
            this.chart.ChartAreas[0].AxisX2.Minimum = this.chart.ChartAreas[0].AxisX.Minimum;

            // axis x2
            this.chart.ChartAreas[0].AxisX2.LabelStyle.Angle = 0;
            this.chart.ChartAreas[0].AxisX2.MajorGrid.Enabled = false;
            this.chart.ChartAreas[0].AxisX2.MajorTickMark.Enabled = false;
            this.chart.ChartAreas[0].AxisX2.Title = "Low Signal Mark (-70 dBm)";
            this.chart.ChartAreas[0].AxisX2.Enabled = AxisEnabled.True;
            this.chart.ChartAreas[0].AxisX2.CustomLabels.Clear();

            // Each region spans from one sample before Value1 to one after Value2, in seconds. For
            // region (3, 5), From = IndexToTime(2) = 4.5 and To = IndexToTime(6) = 10.5, so the ▼
            // label centres on 7.5. The region is stored in Tag so hovering can show its times.
            foreach (var region in regions)
            {
                var label = new CustomLabel();
                label.FromPosition = IndexToTime(region.Value1 - 1);
                label.ToPosition = IndexToTime(region.Value2 + 1);
                label.Tag = region;

                // If both ends come out equal, the label is widened by one 1.5-second step on each
                // side so it still has width.
                if (label.FromPosition == label.ToPosition)
                {
                    label.FromPosition -= INDEX_TO_TIME;
                    label.ToPosition += INDEX_TO_TIME;
                }

                label.Text = "▼";
                label.ForeColor = Color.FromArgb(128, 255, 0, 0);
                label.GridTicks = GridTickTypes.None;
                this.chart.ChartAreas[0].AxisX2.CustomLabels.Add(label);
            }

            // axis Y2
            this.chart.ChartAreas[0].AxisY2.Maximum = this.chart.ChartAreas[0].AxisY.Maximum;
            this.chart.ChartAreas[0].AxisY2.Minimum = this.chart.ChartAreas[0].AxisY.Minimum;
            this.chart.ChartAreas[0].AxisY2.MajorGrid.Enabled = false;
            this.chart.ChartAreas[0].AxisY2.MajorTickMark.Enabled = false;
            this.chart.ChartAreas[0].AxisY2.Enabled = AxisEnabled.True;

            this.chart.ChartAreas[0].AxisY2.CustomLabels.Clear();
            this.chart.ChartAreas[0].AxisY2.CustomLabels.Clear();

            // low signal trigger line
            var bound_label = new CustomLabel();
            // The label spans 10 dBm around up_bound: for -65 it covers -70 to -60 and reads
            // "-65".
            bound_label.FromPosition = up_bound - 5;
            bound_label.ToPosition = up_bound + 5;
            bound_label.Text = up_bound.ToString();
            bound_label.ForeColor = Color.FromArgb(128, 255, 0, 0);
            bound_label.GridTicks = GridTickTypes.None;
            bound_label.RowIndex = 0;
            this.chart.ChartAreas[0].AxisY2.CustomLabels.Add(bound_label);

            // A strip line with Interval 0 is drawn once at IntervalOffset, which gives one
            // horizontal dashed line at up_bound. It is green when up_bound is above -70 dBm and
            // red at -70 or below.
            var line = new StripLine();
            line.BorderDashStyle = ChartDashStyle.Dash;
            line.BorderColor = (up_bound > -70) ? Color.FromArgb(128, 0, 255, 0) : Color.FromArgb(128, 255, 0, 0);
            line.IntervalOffset = up_bound;
            line.Interval = 0;

            chart.ChartAreas[0].AxisY2.StripLines.Add(line);
        }

        public void UpdateUnknownChannel(String bssid, byte channel)
        {
            if (flowLayoutPanel_MonitorList.InvokeRequired)
            {
                Action method = () =>
                {
                    UpdateUnknownChannel(bssid, channel);
                };
                flowLayoutPanel_MonitorList.Invoke(method);

                return;
            }

            // Only a channel recorded as "0" is replaced; that is the value given to an unknown
            // channel when an AP is added from the list. A known channel is never overwritten, and
            // every control with this BSSID is updated.
            foreach (ApSelectedControlForm ctrl in flowLayoutPanel_MonitorList.Controls)
            {
                if (ctrl.BSSID.Equals(bssid, StringComparison.OrdinalIgnoreCase))
                {
                    if (ctrl.Channel.Equals("0"))
                    {
                        ctrl.Channel = channel.ToString();
                    }
                }
            }
        }

        public void HighlightMonitorAP(String bssid, Boolean is_highlight)
        {
            if (flowLayoutPanel_MonitorList.InvokeRequired)
            {
                Action method = () =>
                {
                    HighlightMonitorAP(bssid, is_highlight);
                };
                flowLayoutPanel_MonitorList.Invoke(method);

                return;
            }

            // Every control whose BSSID matches, ignoring case, gets the same highlight state.
            foreach (ApSelectedControlForm ctrl in flowLayoutPanel_MonitorList.Controls)
            {
                if (ctrl.BSSID.Equals(bssid, StringComparison.OrdinalIgnoreCase))
                {
                    ctrl.Highlight(is_highlight);
                }
            }
        }

        /// <summary>
        /// Set wifi band option.
        /// </summary>
        /// <param name="band">Wifi band.</param>
        public void SetBand(SignalMonitorViewDataModel.Band band)
        {
            if (groupBox_scan.InvokeRequired)
            {
                Action method = () =>
                {
                    SetBand(band);
                };
                groupBox_scan.Invoke(method);

                return;
            }

            // Setting Checked raises that radio button's CheckedChanged handler, which reloads the
            // channel list and clears the edit box, the AP list and the monitor list. If that band
            // is already selected, no change event fires and nothing is cleared. Other Band values
            // are ignored.
            switch (band)
            {
                case SignalMonitorViewDataModel.Band.Band_2G:
                    radioButton_2G.Checked = true;
                    break;
                case SignalMonitorViewDataModel.Band.Band_5G:
                    radioButton_5G.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Hides both secondary axes and removes their custom labels and strip lines. This also
        /// removes the Shift-click marker lines that chart_Click places there.
        /// </summary>
        public void ResetRoamingInfo()
        {
            if (chart.InvokeRequired)
            {
                Action method = () =>
                {
                    ResetRoamingInfo();
                };
                chart.Invoke(method);

                return;
            }

            chart.ChartAreas[0].AxisX2.StripLines.Clear();
            chart.ChartAreas[0].AxisX2.CustomLabels.Clear();
            chart.ChartAreas[0].AxisX2.Enabled = AxisEnabled.False;

            chart.ChartAreas[0].AxisY2.StripLines.Clear();
            chart.ChartAreas[0].AxisY2.CustomLabels.Clear();
            chart.ChartAreas[0].AxisY2.Enabled = AxisEnabled.False;
        }
        
        /// <summary>
        /// Highlight Data Grid View Row
        /// e.g. When trun off data grid view's readonly property,
        ///      click at the edit mode row does not cause selection color to change
        /// </summary>
        /// <param name="gridview">gridview contral</param>
        /// <param name="row_idx">row index</param>
        public void HighlightDataGridViewRow(DataGridView gridview, int row_idx)
        {
            if (gridview.InvokeRequired)
            {
                Action method = () =>
                {
                    HighlightDataGridViewRow(gridview, row_idx);
                };
                gridview.Invoke(method);

                return;
            }

            // Selects the row and makes it the first displayed row. row_idx must be a valid index
            // or the Rows indexer throws.
            gridview.Rows[row_idx].Selected = true;
            gridview.FirstDisplayedScrollingRowIndex = row_idx;
        }

        /// <summary>
        /// Set chart line visibility.
        /// </summary>
        /// <param name="line_name">chart legend name.</param>
        /// <param name="is_visible">is visible or not.</param>
        public void SetChartLineVisible(String line_name, Boolean is_visible)
        {
            if (chart.InvokeRequired)
            {
                Action method = () =>
                {
                    SetChartLineVisible(line_name, is_visible);
                };
                chart.Invoke(method);

                return;
            }

            // Names are compared case-sensitively here, unlike the ignore-case lookups elsewhere,
            // so line_name must match the series name exactly as it was created from item.BSSID.
            // Disabling a series hides it without losing its points.
            foreach (Series series in chart.Series)
            {
                if (series.Name.Equals(line_name))
                {
                    series.Enabled = is_visible;
                    break;
                }
            }
        }

        /// <summary>
        /// Set chart line color.
        /// </summary>
        /// <param name="line_name">chart legend name.</param>
        /// <param name="color">color</param>
        public void SetChartLineColor(String line_name, Color color)
        {
            if (chart.InvokeRequired)
            {
                Action method = () =>
                {
                    SetChartLineColor(line_name, color);
                };
                chart.Invoke(method);

                return;
            }

            // Uses the same exact-case match as SetChartLineVisible; only the first matching
            // series changes.
            foreach (Series series in chart.Series)
            {
                if (series.Name.Equals(line_name))
                {
                    series.Color = color;
                    break;
                }
            }
        }
        /** implement IApSignalStrengthMonitorView end **/

        private void FormClose()
        {
            // Sent to the UI thread because this is also reached from the DeviceDetached handler.
            // The presenter is released before Close, and Close then raises FormClosing.
            if (InvokeRequired)
            {
                var method = new Action(() =>
                {
                    FormClose();
                });
                this.Invoke(method);

                return;
            }

            m_presenter.Release();
            this.Close();
        }

        /// <summary>
        /// Converts a 0-based sample index to seconds on the x axis: index 0 gives 1.5 and index 9
        /// gives 15, the same positions DrawChart uses.
        /// </summary>
        private double IndexToTime(int index)
        {
            return (1 + index) * INDEX_TO_TIME;
        }

        /// <summary>
        /// Column positions in the AP list grid. They must follow the order in which the
        /// constructor adds the columns: BSSID, channel, signal level, SSID, add image.
        /// </summary>
        private enum ApListCol
        {
            Index_BSSID = 0,
            Index_CHANNEL,
            Index_SIGNAL_LV,
            Index_SSID,
            Index_ADD_BTN
        }

        /// <summary>
        /// Column positions in the keep grid, in the constructor's add order. Index_KEEP_DELETE (5)
        /// is the image column whose click deletes a kept point.
        /// </summary>
        private enum RssiKeepCol
        {
            Index_KEEP_RSSI = 0,
            Index_KEEP_TIME,
            Index_KEEP_BSSID,
            Index_KEEP_SSID,
            Index_KEEP_ANNOTATION,
            Index_KEEP_DELETE
        }

        /// <summary>
        /// default cell values
        /// </summary>
        private String m_ColumnHeaderBSSID = "BSSID";
        private String m_ColumnHeaderChannel = "Channel";
        private String m_ColumnHeaderSignalLv = "Signal Level (dBm)";
        private String m_ColumnHeaderSSID = "SSID";
        private String m_ColumnHeaderAdd = "Add";
        private String m_ColumnHeaderDel = "Delete";
        private String m_ColumnHeaderTime = "Time";
        private String m_ColumnHeaderRSSI = "RSSI";
        private String m_ColumnHeaderAnnotation = "Annotation";
        /// <summary>
        /// Template for the status bar text. A localized version must keep the %REMAIN_TIME% token,
        /// because ShowTimeRemain replaces it.
        /// </summary>
        private String m_remain_time = "Remaining Monitor Time : %REMAIN_TIME%";

        /// <summary>
        /// One tooltip reused for data points and region markers; chart_MouseMove shows or clears
        /// it.
        /// </summary>
        private ToolTip m_chart_line_tip = new ToolTip();

        /// <summary>
        /// Seconds between consecutive samples, used by AddChartPoint, DrawRoamingAnalysis and
        /// IndexToTime. DrawChart uses the same value as a literal 1.5f.
        /// </summary>
        private double INDEX_TO_TIME = 1.5;

        public ApSignalStrengthMonitorForm()
		{
            // The InitializeComponent() call is required for Windows Forms designer support.
			InitializeComponent();

            // Gives the inner panels of the tool strip container and the split container explicit
            // names before LoadDataNode runs.
            this.toolStripContainer1.ContentPanel.Name = "toolStripContainer_Content";
            this.toolStripContainer1.TopToolStripPanel.Name = "toolStripContainer_Top";
            this.toolStripContainer1.BottomToolStripPanel.Name = "toolStripContainer_Bottom";
            this.toolStripContainer1.RightToolStripPanel.Name = "toolStripContainer_Right";
            this.toolStripContainer1.LeftToolStripPanel.Name = "toolStripContainer_Left";

            this.splitContainer_Main.Panel1.Name = "splitConatinerPanel1";
            this.splitContainer_Main.Panel2.Name = "splitConatinerPanel2";

            // Loads the form's data nodes under this key. The language lookups below index
            // m_LanguageDataNode, so they must follow this call.
            this.LoadDataNode("ApSignalStrengthMonitorForm");

            #region Language
            // Each GetString call receives the built-in text as its fallback argument.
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

            m_ColumnHeaderBSSID = m_LanguageDataNode["ColumnHeaderBSSID"].GetString(m_ColumnHeaderBSSID);
            m_ColumnHeaderChannel = m_LanguageDataNode["ColumnHeaderChannel"].GetString(m_ColumnHeaderChannel);
            m_ColumnHeaderSignalLv = m_LanguageDataNode["ColumnHeaderSignalLv"].GetString(m_ColumnHeaderSignalLv);
            m_ColumnHeaderSSID = m_LanguageDataNode["ColumnHeaderSSID"].GetString(m_ColumnHeaderSSID);
            m_ColumnHeaderAdd = m_LanguageDataNode["ColumnHeaderAdd"].GetString(m_ColumnHeaderAdd);
            m_ColumnHeaderDel = m_LanguageDataNode["ColumnHeaderDel"].GetString(m_ColumnHeaderDel);
            m_ColumnHeaderTime = m_LanguageDataNode["ColumnHeaderTime"].GetString(m_ColumnHeaderTime);
            m_ColumnHeaderRSSI = m_LanguageDataNode["ColumnHeaderRSSI"].GetString(m_ColumnHeaderRSSI);
            m_ColumnHeaderAnnotation = m_LanguageDataNode["ColumnHeaderAnnotation"].GetString(m_ColumnHeaderAnnotation);
            m_remain_time = m_LanguageDataNode["RemainTime"].GetString(m_remain_time);

            // Tooltips take the localized texts, replacing those set in InitializeComponent.
            this.toolStripButton_import.ToolTipText = m_Message1;
            this.toolStripButton_export.ToolTipText = m_Message2;
            this.toolStripButton_check_monitor_status.ToolTipText = m_Message3;
            this.toolStripButton_zoom_reset.ToolTipText = m_Message4;
            this.toolStripButton_signal_analysis.ToolTipText = m_Message13;
            #endregion

            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ApSignalStrengthMonitorForm));

            // Columns are created in code in the order fixed by ApListCol, so inserting or
            // reordering a column shifts every index the handlers use. Text columns are read-only
            // and sortable.
            var col_bssid = new DataGridViewTextBoxColumn();
            col_bssid.Name = "col_bssid";
            col_bssid.HeaderText = m_ColumnHeaderBSSID;
            col_bssid.SortMode = DataGridViewColumnSortMode.Automatic;
            col_bssid.ReadOnly = true;
            col_bssid.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView_ap_list.Columns.Add(col_bssid);

            var col_channel = new DataGridViewTextBoxColumn();
            col_channel.Name = "col_channel";
            col_channel.HeaderText = m_ColumnHeaderChannel;
            col_channel.SortMode = DataGridViewColumnSortMode.Automatic;
            col_channel.ReadOnly = true;
            col_channel.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView_ap_list.Columns.Add(col_channel);

            var col_signal = new DataGridViewTextBoxColumn();
            col_signal.Name = "col_signal_lv";
            col_signal.HeaderText = m_ColumnHeaderSignalLv;
            col_signal.SortMode = DataGridViewColumnSortMode.Automatic;
            col_signal.ReadOnly = true;
            col_signal.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView_ap_list.Columns.Add(col_signal);

            var col_ssid = new DataGridViewTextBoxColumn();
            col_ssid.Name = "col_ssid";
            col_ssid.HeaderText = m_ColumnHeaderSSID;
            col_ssid.SortMode = DataGridViewColumnSortMode.Automatic;
            col_ssid.ReadOnly = true;
            dataGridView_ap_list.Columns.Add(col_ssid);

            // The add column shows a plus image loaded as an embedded resource relative to the
            // DeviceManager type. dataGridView_ap_list_CellContentClick recognizes clicks on it
            // through Index_ADD_BTN.
            DataGridViewImageColumn col_add = new DataGridViewImageColumn();
            col_add.Name = "col_add_to_monitor";
            col_add.HeaderText = m_ColumnHeaderAdd;
            col_add.SortMode = DataGridViewColumnSortMode.NotSortable;
            col_add.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            col_add.Image = new Bitmap(typeof(DeviceManager), "images.plus.png");
            col_add.ImageLayout = DataGridViewImageCellLayout.Normal;
            dataGridView_ap_list.Columns.Add(col_add);

            // Keep grid columns follow the RssiKeepCol order.
            var col_keep_rssi = new DataGridViewTextBoxColumn();
            col_keep_rssi.Name = "col_keep_rssi";
            col_keep_rssi.HeaderText = m_ColumnHeaderRSSI;
            col_keep_rssi.SortMode = DataGridViewColumnSortMode.Automatic;
            col_keep_rssi.ReadOnly = true;
            col_keep_rssi.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView_keep_list.Columns.Add(col_keep_rssi);

            var col_keep_time = new DataGridViewTextBoxColumn();
            col_keep_time.Name = "col_keep_time";
            col_keep_time.HeaderText = m_ColumnHeaderTime;
            col_keep_time.SortMode = DataGridViewColumnSortMode.Automatic;
            col_keep_time.ReadOnly = true;
            col_keep_time.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView_keep_list.Columns.Add(col_keep_time);

            var col_keep_bssid = new DataGridViewTextBoxColumn();
            col_keep_bssid.Name = "col_keep_bssid";
            col_keep_bssid.HeaderText = m_ColumnHeaderBSSID;
            col_keep_bssid.SortMode = DataGridViewColumnSortMode.Automatic;
            col_keep_bssid.ReadOnly = true;
            col_keep_bssid.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView_keep_list.Columns.Add(col_keep_bssid);

            var col_keep_ssid = new DataGridViewTextBoxColumn();
            col_keep_ssid.Name = "col_keep_ssid";
            col_keep_ssid.HeaderText = m_ColumnHeaderSSID;
            col_keep_ssid.SortMode = DataGridViewColumnSortMode.Automatic;
            col_keep_ssid.ReadOnly = true;
            dataGridView_keep_list.Columns.Add(col_keep_ssid);

            var col_keep_annotation = new DataGridViewTextBoxColumn();
            col_keep_annotation.Name = "col_keep_annotation";
            col_keep_annotation.HeaderText = m_ColumnHeaderAnnotation;
            col_keep_annotation.SortMode = DataGridViewColumnSortMode.Automatic;
            // Annotation is the only editable column. The grid's EditOnEnter mode starts editing
            // when the cell is entered, and CellEndEdit passes the text to the presenter.
            col_keep_annotation.ReadOnly = false;
            dataGridView_keep_list.Columns.Add(col_keep_annotation);

            // Clicking this image column deletes the kept point through
            // dataGridView_keep_list_CellContentClick.
            DataGridViewImageColumn col_keep_delete = new DataGridViewImageColumn();
            col_keep_delete.Name = "col_keep_delete";
            col_keep_delete.HeaderText = m_ColumnHeaderDel;
            col_keep_delete.SortMode = DataGridViewColumnSortMode.NotSortable;
            col_keep_delete.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            col_keep_delete.Image = new Bitmap(typeof(DeviceManager), "images.remove.png");
            col_keep_delete.ImageLayout = DataGridViewImageCellLayout.Normal;
            dataGridView_keep_list.Columns.Add(col_keep_delete);

            // Chart
            chart.ChartAreas[0].AxisX.Minimum = 0;
            // Fixes the RSSI scale to -100..0 dBm in 5 dBm steps, with x starting at 0.
            // DrawRoamingAnalysis copies these ranges to the secondary axes.
            chart.ChartAreas[0].AxisY.Title = "dBm";
            chart.ChartAreas[0].AxisY.Maximum = 0;
            chart.ChartAreas[0].AxisY.Minimum = -100;
            chart.ChartAreas[0].AxisY.Interval = 5;

            // Presenter
            m_presenter = new ApSignalStrengthMonitorPresenter(this);

            // Starts in WAITING. The designer checks the 2.4 GHz button before attaching its
            // CheckedChanged handler, so the handler is called by hand next to fill the channel
            // list. It calls m_presenter, which is why it follows presenter creation.
            SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus.WAITING);

            // update ap list combobox
            radioButton_2G_CheckedChanged(this.radioButton_2G, EventArgs.Empty);

            // remove designer object.
            flowLayoutPanel_MonitorList.Controls.Clear();
        }
        
        /// <summary>
        /// Set form data.
        /// </summary>
        /// <param name="device">Device object.</param>
        /// <param name="dm">Device manager.</param>
        /// <param name="dfm">Favorite device manager.</param>
        public void SetFormData(DeviceBase device, DeviceManager dm, DeviceFavoriteManager dfm)
		{
			// Keeps the device and manager, subscribes to DeviceDetached so a detached device
			// closes the form, and gives all three objects to the presenter. FormClosing removes
			// the subscription.
			m_device = device;
			deviceManager = dm;

            deviceManager.DeviceDetached += new EventHandler (HandleDeviceManagerDeviceDetached);
            m_presenter.SetFormData(device, dm, dfm);
        }

        /// <summary>
        /// Monitor list ap 'remove' button click handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        public void OnApRemove(Object sender, EventArgs e)
        {
            // Passes only the BSSID; removing the chart line and the panel control is left to the
            // presenter.
            ApSelectedControlForm ctrl = sender as ApSelectedControlForm;
            m_presenter.RemoveApFromMonitor(ctrl.BSSID);
        }

        /// <summary>
        /// Monitor list ap control click handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        public void OnApClick(Object sender, EventArgs e)
        {
            // Copies the clicked AP into the edit box. Setting the text raises
            // textBox_bssid_TextChanged, which labels the Add button Modify if the BSSID is
            // already monitored. The channel string is parsed as an integer and cast to the
            // current band's channel enum, so SelectedItem matches the enum items loaded by the
            // radio handlers.
            ApSelectedControlForm ctrl = sender as ApSelectedControlForm;
            textBox_bssid.Text = ctrl.BSSID;

            if (this.radioButton_2G.Checked)
            {
                this.comboBox_channel.SelectedItem = (SignalMonitorViewDataModel.Channel_2G)Convert.ToInt32(ctrl.Channel);
            }
            else if (radioButton_5G.Checked)
            {
                this.comboBox_channel.SelectedItem = (SignalMonitorViewDataModel.Channel_5G)Convert.ToInt32(ctrl.Channel);
            }
        }

        /// <summary>
        /// Monitor list ap "check" button change handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        public void OnApChecked(Object sender, EventArgs e)
        {
            // Shows or hides the AP's chart line to match its check box; the presenter is not
            // informed.
            ApSelectedControlForm ctrl = sender as ApSelectedControlForm;
            SetChartLineVisible(ctrl.BSSID, ctrl.IsDisplay);
        }

        /// <summary>
        /// Monitor list ap's line color change handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        public void OnApColorChanged(Object sender, EventArgs e)
        {
            // Stores the new color in the presenter first, then recolors the existing chart line.
            ApSelectedControlForm ctrl = sender as ApSelectedControlForm;
            m_presenter.ModifyApDisplayColor(ctrl.BSSID, ctrl.DisplayColor);
            SetChartLineColor(ctrl.BSSID, ctrl.DisplayColor);            
        }

        /// <summary>
        /// Clear BSSID and Channel on the edit page.
        /// </summary>
        public void ClearEdit()
        {
            // SelectedIndex -1 clears the selection. Text is cleared too, because the combo box
            // also accepts typed text.
            this.textBox_bssid.Text = String.Empty;
            this.comboBox_channel.SelectedIndex = -1;
            this.comboBox_channel.Text = String.Empty;
        }

        /// <summary>
        /// Clear highlight of all monitor items.
        /// </summary>
        private void ClearMonitorListHighlight()
        {
            // Not sent to the UI thread; it is called from the start button click, which already
            // runs there.
            foreach (var item in flowLayoutPanel_MonitorList.Controls)
            {
                (item as ApSelectedControlForm).Highlight(false);
            }
        }

        /// <summary>
        /// Radio button 2.4 GHz value change handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        private void radioButton_2G_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both for the button being checked and for the one being
            // unchecked; the Checked guard lets only the newly selected band act. Switching bands
            // reloads the channel choices and discards the edit box, the scanned list and, through
            // the presenter, the monitor list.
            if (this.radioButton_2G.Checked)
            {
                this.comboBox_channel.SuspendLayout();
                this.comboBox_channel.Items.Clear();
                foreach (SignalMonitorViewDataModel.Channel_2G channel in Enum.GetValues(typeof(SignalMonitorViewDataModel.Channel_2G)))
                {
                    this.comboBox_channel.Items.Add(channel);
                }
                this.comboBox_channel.ResumeLayout();

                ClearEdit();
                ClearApListDataGridView();
                m_presenter.ClearMonitorList();
            }
        }

        /// <summary>
        /// Radio button 5 GHz value change handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        private void radioButton_5G_CheckedChanged(object sender, EventArgs e)
        {
            // Same as the 2.4 GHz handler, with the 5 GHz channel enum.
            if (this.radioButton_5G.Checked)
            {
                this.comboBox_channel.SuspendLayout();
                this.comboBox_channel.Items.Clear();
                foreach (SignalMonitorViewDataModel.Channel_5G channel in Enum.GetValues(typeof(SignalMonitorViewDataModel.Channel_5G)))
                {
                    this.comboBox_channel.Items.Add(channel);
                }
                this.comboBox_channel.ResumeLayout();

                ClearEdit();
                ClearApListDataGridView();
                m_presenter.ClearMonitorList();
            }
        }

        /// <summary>
        /// 'Add' button click handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        private void button_add_Click(object sender, EventArgs e)
        {
             // Builds an entry from the manual edit box. Enum.Parse accepts a member name or a
             // numeric string, and the channel is stored as the member's integer value in text
             // form. Empty or unknown channel text makes it throw; the message goes to the message
             // list and nothing is added. SSID and signal level stay unset.
             try
            {
                var data = new SignalMonitorViewDataModel.APListRowItem
                {
                    BSSID = this.textBox_bssid.Text,
                };

                if (radioButton_2G.Checked)
                {
                    var ch = (SignalMonitorViewDataModel.Channel_2G)Enum.Parse(typeof(SignalMonitorViewDataModel.Channel_2G), this.comboBox_channel.Text);
                    data.Channel = ((int)ch).ToString();
                }
                else if (radioButton_5G.Checked) 
                {
                    var ch = (SignalMonitorViewDataModel.Channel_5G)Enum.Parse(typeof(SignalMonitorViewDataModel.Channel_5G), this.comboBox_channel.Text);
                    data.Channel = ((int)ch).ToString();
                }

                m_presenter.AddApToMonitorList(data);
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Ap list data grid view button click handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        private void dataGridView_ap_list_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Acts only on clicks in the add-image column of a data row; RowIndex is -1 for the
            // header. The four text cells are read with ToString, so each must hold a value.
            if(e.RowIndex != -1 && e.ColumnIndex == (int)ApListCol.Index_ADD_BTN)
            {
                var dgv = sender as DataGridView;

                SignalMonitorViewDataModel.APListRowItem item = new SignalMonitorViewDataModel.APListRowItem
                {
                    BSSID = dgv.Rows[e.RowIndex].Cells[(int)ApListCol.Index_BSSID].Value.ToString(),
                    Channel = dgv.Rows[e.RowIndex].Cells[(int)ApListCol.Index_CHANNEL].Value.ToString(),
                    SignalLv = dgv.Rows[e.RowIndex].Cells[(int)ApListCol.Index_SIGNAL_LV].Value.ToString(),
                    SSID = dgv.Rows[e.RowIndex].Cells[(int)ApListCol.Index_SSID].Value.ToString()
                };

                // if ch is unkonw... set to 0
                if (item.Channel.Equals("-"))
                {
                    item.Channel = "0";
                }

                // Hands the row to the presenter. A channel stored as "0" can later be replaced
                // through UpdateUnknownChannel.
                m_presenter.AddApToMonitorList(item);
            }            
        }
    
        /// <summary>
        /// Kept RSSI list data grid view button click handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        private void dataGridView_keep_list_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Acts only on the delete-image column. The kept point is identified by its BSSID and
            // its time, taken from the time cell's text and converted to float as
            // RemoveRssiPointFromKeep expects.
            if (e.RowIndex != -1 && e.ColumnIndex == (int)RssiKeepCol.Index_KEEP_DELETE)
            {
                var dgv = sender as DataGridView;
                String bssid = dgv.Rows[e.RowIndex].Cells[(int)RssiKeepCol.Index_KEEP_BSSID].Value.ToString();
                float time_index = (float)Convert.ToDouble (dgv.Rows[e.RowIndex].Cells[(int)RssiKeepCol.Index_KEEP_TIME].Value);
                // Order: the presenter drops the point first, then the grid row, then the circle
                // marker on the chart. e.RowIndex is still valid for RemoveAt because nothing has
                // changed the grid before it.
                m_presenter.RemoveRssiPointFromKeep(bssid, time_index);

                // remove from data grid view.
                RemoveRssiFromKeepList(e.RowIndex);

                // remove annoation from chart.
                foreach (Series series in chart.Series)
                {
                    if (series.Name.Equals(bssid, StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (DataPoint point in series.Points)
                        {
                            // x values are compared after a cast to float, the same precision as
                            // the time read from the grid. Multiples of 1.5 are exact in both
                            // float and double, so they compare equal.
                            if ((float)point.XValue == time_index)
                            {
                                point.MarkerStyle = MarkerStyle.None;
                                break;
                            }
                        }
                        break;
                    }
                }
            }
        }
    
        /// <summary>
        /// 'Start' button click handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        private void button_start_stop_Click(object sender, EventArgs e)
        {
            // The Tag holds the string "0" from the designer or the int 0 or 1 written by
            // SetUIStatus; ToString and int.Parse handle both. With 0, a new monitor run is
            // started, and only if the presenter accepts it are the chart and all panel highlights
            // cleared. With 1, the presenter is asked to stop. Any other value does nothing.
            if (int.Parse(button_start_stop.Tag.ToString()) == 0)
            {
                if (m_presenter.StartMonitor())
                {
                    ClearChart();
                    ClearMonitorListHighlight();
                }
            }
            else if (1 == int.Parse(button_start_stop.Tag.ToString()))
            {
                m_presenter.StopMonitor();
            }
        }

        /// <summary>
        /// 'Export RSSI' button click handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        void toolStripButton_export_Click(object sender, EventArgs e)
        {
            // Exports into the chosen folder. The success line appears only when the presenter
            // reports success.
            if (DialogResult.OK == folderBrowserDialog.ShowDialog())
            {
                if (m_presenter.JsonSerializeExport(folderBrowserDialog.SelectedPath))
                {
                    ShowMessage(m_Message10);
                }
            }
        }

        /// <summary>
        /// 'Import RSSI' button click handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        void toolStripButton_import_Click(object sender, EventArgs e)
        {
            // On a successful import, a message is logged and the keep list tab is brought to
            // front.
            if (DialogResult.OK == openFileDialog.ShowDialog())
            {
                if (m_presenter.JsonDeserializeImport(openFileDialog.FileName))
                {
                    ShowMessage(m_Message11);
                    this.tabControl_bottom_left.SelectedIndex = (int)SignalMonitorViewDataModel.TabControlIndex.RSSI_POINT_LIST;
                }
            }
        }

        /// <summary>
        /// Validate textbox BSSID's input.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        void textBox_bssid_TextChanged(object sender, EventArgs e)
        {
            // Validates as the user types. A BSSID that cannot be parsed disables Add. A valid one
            // enables it and sets its text to Modify or Add, depending on whether the presenter
            // already lists the BSSID, looked up in MACAddress's own string form rather than the
            // raw text.
            MACAddress bssid;
            if (MACAddress.TryParse(textBox_bssid.Text, out bssid))
            {
                button_add.Enabled = true;

                if (m_presenter.IsItemInList(bssid.ToString()))
                {
                    button_add.Text = m_Message8;
                    return;
                }

                button_add.Text = m_Message7;               
            }
            else
            {
                button_add.Enabled = false;
            }
        }

        /// <summary>
        /// 'Scan' button click handler.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event parameter</param>
        void button_scan_Click(object sender, EventArgs e)
        {
            // The scanned list is emptied before the presenter scans the selected band. The two
            // band checks are separate, but the radio buttons allow only one to be checked.
            ClearApListDataGridView();

            if (radioButton_2G.Checked)
            {
                m_presenter.ScanApSignal(SignalMonitorViewDataModel.Band.Band_2G);
            }
            if (radioButton_5G.Checked)
            {
                m_presenter.ScanApSignal(SignalMonitorViewDataModel.Band.Band_5G);
            }
        }

        /// <summary>
        /// ZoomReset(0) undoes every zoom level on the primary x axis. The handler is then called
        /// directly so X2 follows the reset view; it ignores its arguments, so nulls are passed.
        /// </summary>
        void toolStripButton_zoom_reset_Click(object sender, EventArgs e)
        {
            this.chart.ChartAreas[0].AxisX.ScaleView.ZoomReset(0);

            // update axis x2
            this.chart_AxisViewChanged(null, null);
        }

        /// <summary>
        /// Brings the message tab forward and logs a note before asking the presenter to check the
        /// status.
        /// </summary>
        void toolStripButton_check_monitor_status_Click(object sender, EventArgs e)
        {
            this.tabControl_bottom_left.SelectedIndex = (int)SignalMonitorViewDataModel.TabControlIndex.MESSAGE;
            ShowMessage(m_Message12);
           m_presenter.CheckMonitorApStatus();
        }

        /// <summary>
        /// On load, the form runs the same status check as the toolbar button, once.
        /// </summary>
        void ApSignalStrengthMonitorForm_Load(object sender, EventArgs e)
        {
            toolStripButton_check_monitor_status_Click(null, e);
        }

        /// <summary>
        /// Repeated MouseMove events at the previous pixel are skipped so the tooltip is not shown
        /// again. Each new position is saved for chart_Click.
        /// </summary>
        void chart_MouseMove(object sender, MouseEventArgs e)
        {            
            Point pt = e.Location;
            if (false == m_pre_pos.IsEmpty && pt == m_pre_pos)
            {
                return;
            }
            else
            {
                m_mouse_pos = pt;
            }

            // HitTest ignores transparent elements.
            var result = chart.HitTest(pt.X, pt.Y, true);
            m_pre_pos = pt;

            try
            {
                // A data-point hit shows the AP details from the presenter. The point's RSSI is
                // shown only when the cursor is within 3 pixels of it on both axes. A hit farther
                // away, such as along the line, shows "-" for RSSI together with the point's time.
                if (ChartElementType.DataPoint == result.ChartElementType)
                {
                    var data_point = result.Object as DataPoint;
                    if (null != data_point)
                    {
                        var detail = m_presenter.GetMonitorAp(result.Series.Name);
                        double pos_x = result.ChartArea.AxisX.ValueToPixelPosition(data_point.XValue);
                        double pos_y = result.ChartArea.AxisY.ValueToPixelPosition(data_point.YValues[0]);
                        if (Math.Abs(pt.X - pos_x) < 3 && Math.Abs(pt.Y - pos_y) < 3)
                        {
                            String text = "BSSID : " + result.Series.Name + "\nSSID : " + detail.SSID + "\nChannel : " + detail.Channel + "\nRSSI : " + data_point.YValues[0].ToString() + "\nTime : " + data_point.XValue.ToString();
                            m_chart_line_tip.Show(text, this.chart, pt.X + 5, pt.Y - 15);
                        }
                        else
                        {
                            String text = "BSSID : " + result.Series.Name + "\nSSID : " + detail.SSID + "\nChannel : " + detail.Channel + "\nRSSI : -" + "\nTime. : " + data_point.XValue.ToString();
                            m_chart_line_tip.Show(text, this.chart, pt.X + 5, pt.Y - 15);
                        }                        
                    }
                }
                else if(ChartElementType.AxisLabels == result.ChartElementType)
                {
                    // Hovering a roaming region marker shows the begin and end times of the region
                    // kept in the label's Tag: region (3, 5) shows 6 and 9.
                    var mark = result.Object as CustomLabel;
                    var region = (SignalMonitorViewDataModel.ValuePair<int>)mark.Tag;
                    if (null != mark && null != mark.Tag)
                    {
                        String text = "Time Begin : " + IndexToTime(region.Value1) + "\nTime End : " + IndexToTime(region.Value2);
                        m_chart_line_tip.Show(text, this.chart, pt.X + 5, pt.Y - 15);
                    }
                }
                else
                {
                    // Anywhere else, the tooltip is removed.
                    m_chart_line_tip.RemoveAll();
                }
            }
            catch (Exception)
            {
                
            }            
        }

        /// <summary>
        /// Hit-tests at the position last recorded by chart_MouseMove. Modifier keys must match
        /// exactly, so Ctrl+Shift counts as neither Ctrl nor Shift.
        /// </summary>
        void chart_Click(object sender, EventArgs e)
        {
            try
            {
                var pt = m_mouse_pos;
                var result = chart.HitTest(pt.X, pt.Y, true);
                if (ChartElementType.DataPoint == result.ChartElementType)
                {
                    var data_point = result.Object as DataPoint;
                    var detail = m_presenter.GetMonitorAp(result.Series.Name);

                    // Ctrl+click toggles a kept point. If the point is already kept, the presenter
                    // drops it, the circle goes away, and the first keep row with the same BSSID
                    // (exact case) and time is deleted. Otherwise the point gets a circle, is
                    // passed to the presenter with the AP's SSID, and the keep list tab is shown.
                    if (Control.ModifierKeys == Keys.Control)
                    {
                        if (m_presenter.IsRSSIPointKept(detail.BSSID, (float)data_point.XValue))
                        {
                            m_presenter.RemoveRssiPointFromKeep(detail.BSSID, (float)data_point.XValue);
                            data_point.MarkerStyle = MarkerStyle.None;

                            // remove from data grid view.
                            foreach (DataGridViewRow row in dataGridView_keep_list.Rows)
                            {
                                if (null != row.Cells[(int)RssiKeepCol.Index_KEEP_BSSID].Value &&
                                    null != row.Cells[(int)RssiKeepCol.Index_KEEP_TIME].Value)
                                {
                                    if (0 == String.Compare (row.Cells[(int)RssiKeepCol.Index_KEEP_BSSID].Value.ToString (), detail.BSSID) &&
                                        Convert.ToDouble (row.Cells[(int)RssiKeepCol.Index_KEEP_TIME].Value) == data_point.XValue)
                                    {
                                        dataGridView_keep_list.Rows.RemoveAt(row.Index);
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            data_point.MarkerStyle = MarkerStyle.Circle;
                            m_presenter.AddRssiPointToKeep(detail.BSSID, detail.SSID, data_point);
                            tabControl_bottom_left.SelectedIndex = (int)SignalMonitorViewDataModel.TabControlIndex.RSSI_POINT_LIST;
                        }
                    }
                    else
                    {
                        // A plain click on a kept point only selects its row in the keep grid and
                        // scrolls to it.
                        if (m_presenter.IsRSSIPointKept(detail.BSSID, (float)data_point.XValue))
                        {
                            foreach (DataGridViewRow row in dataGridView_keep_list.Rows)
                            {
                                if (null != row.Cells[(int)RssiKeepCol.Index_KEEP_BSSID].Value &&
                                    null != row.Cells[(int)RssiKeepCol.Index_KEEP_TIME].Value)
                                {
                                    if (0 == String.Compare (row.Cells[(int)RssiKeepCol.Index_KEEP_BSSID].Value.ToString (), detail.BSSID) &&
                                        Convert.ToDouble (row.Cells[(int)RssiKeepCol.Index_KEEP_TIME].Value) == data_point.XValue)
                                    {
                                        HighlightDataGridViewRow(dataGridView_keep_list, row.Index);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Shift+click on the plot, a point or a grid line places a dashed vertical line at
                // the clicked x, plus a dashed -70 dBm reference line with its Y2 label. Earlier
                // strip lines on X2 and Y2 and the Y2 labels are replaced, while roaming region
                // markers on X2 stay.
                if (ChartElementType.DataPoint == result.ChartElementType || 
                    ChartElementType.PlottingArea == result.ChartElementType ||
                    ChartElementType.Gridlines == result.ChartElementType)
                {
                    if (Control.ModifierKeys == Keys.Shift)
                    {
                        // PixelPositionToValue turns the click's x pixel into seconds; a value of
                        // 7.26 is labeled "7.3".
                        double pos = this.chart.ChartAreas[0].AxisX.PixelPositionToValue(pt.X);                        

                        this.chart.ChartAreas[0].AxisX2.StripLines.Clear();
                        var line = new StripLine();
                        line.BorderDashStyle = ChartDashStyle.Dash;
                        line.BorderColor = Color.FromArgb(128, 255, 0, 0);
                        line.ForeColor = Color.FromArgb(128, 255, 0, 0);
                        line.IntervalOffset = pos;
                        line.Text = pos.ToString("0.0");
                        line.Interval = 0;
                        this.chart.ChartAreas[0].AxisX2.StripLines.Add(line);

                        this.chart.ChartAreas[0].AxisY2.StripLines.Clear();
                        var reference_line = new StripLine();
                        reference_line.BorderDashStyle = ChartDashStyle.Dash;
                        reference_line.BorderColor = Color.FromArgb(128, 255, 0, 0);
                        // -70 is a fixed reference in dBm. Its label spans -75 to -65 so the text
                        // is centred on the line.
                        reference_line.IntervalOffset = -70;
                        reference_line.Interval = 0;

                        this.chart.ChartAreas[0].AxisY2.StripLines.Add(reference_line);

                        this.chart.ChartAreas[0].AxisY2.CustomLabels.Clear();
                        var label = new CustomLabel();
                        label.FromPosition = -75;
                        label.ToPosition = -65;
                        label.Text = "-70";
                        label.ForeColor = Color.FromArgb(128, 255, 0, 0);
                        label.GridTicks = GridTickTypes.None;
                        label.RowIndex = 0;
                        this.chart.ChartAreas[0].AxisY2.CustomLabels.Add(label);
                    }
                }
                else if(ChartElementType.AxisLabels == result.ChartElementType)
                {
                    // Shift+click on a region marker puts the vertical line at the marker's centre
                    // instead: for a label from 4.5 to 10.5, the line sits at 7.5. The reference
                    // line and its label are the same as above.
                    var mark = result.Object as CustomLabel;

                    if (Control.ModifierKeys == Keys.Shift)
                    {
                        this.chart.ChartAreas[0].AxisX2.StripLines.Clear();
                        var line = new StripLine();
                        line.BorderDashStyle = ChartDashStyle.Dash;
                        line.BorderColor = Color.FromArgb(128, 255, 0, 0);
                        line.ForeColor = Color.FromArgb(128, 255, 0, 0);
                        line.IntervalOffset = (mark.FromPosition + mark.ToPosition) / 2;
                        line.Text = line.IntervalOffset.ToString("0.0");
                        line.Interval = 0;
                        this.chart.ChartAreas[0].AxisX2.StripLines.Add(line);

                        this.chart.ChartAreas[0].AxisY2.StripLines.Clear();
                        var reference_line = new StripLine();
                        reference_line.BorderDashStyle = ChartDashStyle.Dash;
                        reference_line.BorderColor = Color.FromArgb(128, 255, 0, 0);
                        reference_line.IntervalOffset = -70;
                        reference_line.Interval = 0;

                        this.chart.ChartAreas[0].AxisY2.StripLines.Add(reference_line);

                        this.chart.ChartAreas[0].AxisY2.CustomLabels.Clear();
                        var label = new CustomLabel();
                        label.FromPosition = -75;
                        label.ToPosition = -65;
                        label.Text = "-70";
                        label.ForeColor = Color.FromArgb(128, 255, 0, 0);
                        label.GridTicks = GridTickTypes.None;
                        label.RowIndex = 0;
                        this.chart.ChartAreas[0].AxisY2.CustomLabels.Add(label);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception is reported in the message list as an error, which brings the
                // message tab forward.
                ShowMessage(ex.Message, true);
            }
        }

        /// <summary>
        /// Closes the form when the device manager reports a detach; FormClose handles the switch
        /// to the UI thread.
        /// </summary>
        private void HandleDeviceManagerDeviceDetached(Object sender, EventArgs e)
        {
            FormClose();
        }

        void button_exit_Click(object sender, EventArgs e)
        {
            FormClose();
        }

        /// <summary>
        /// Releases the presenter and removes the DeviceDetached subscription made in SetFormData,
        /// so the manager no longer calls into this form once it has closed.
        /// </summary>
        void ApSignalStrengthMonitorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_presenter.Release();
            if (deviceManager != null)
            {
                deviceManager.DeviceDetached -= HandleDeviceManagerDeviceDetached;
            }
        }

        /// <summary>
        /// Runs for any edited cell; the annotation column is the only editable one. A null
        /// annotation value is skipped. Otherwise the text goes to the presenter with the row's
        /// BSSID and its time as a float, the same key used for kept points.
        /// </summary>
        void dataGridView_keep_list_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if(null == dataGridView_keep_list.Rows[e.RowIndex].Cells[(int)RssiKeepCol.Index_KEEP_ANNOTATION].Value)
            {
                return;
            }

            String annotation = dataGridView_keep_list.Rows[e.RowIndex].Cells[(int)RssiKeepCol.Index_KEEP_ANNOTATION].Value.ToString();
            m_presenter.EditRssiPointAnnotation (dataGridView_keep_list.Rows[e.RowIndex].Cells[(int)RssiKeepCol.Index_KEEP_BSSID].Value.ToString(),
                                                 (float)Convert.ToDouble (dataGridView_keep_list.Rows[e.RowIndex].Cells[(int)RssiKeepCol.Index_KEEP_TIME].Value),
                                                 annotation);
        }

        /// <summary>
        /// The designer hides this toolbar button; its click hands the analysis to the presenter.
        /// </summary>
        private void toolStripButton_signal_analysis_Click(object sender, EventArgs e)
        {
            m_presenter.RoamingAnalysis();
        }

        /// <summary>
        /// Keeps X2 scrolled and ranged with the primary x view after zooming or scrolling, so
        /// roaming markers and the Shift-click line stay above the samples they refer to. Interval
        /// and offset are copied too, so both axes use the same label spacing.
        /// </summary>
        private void chart_AxisViewChanged(object sender, ViewEventArgs e)
        {
            // view 
            this.chart.ChartAreas[0].AxisX2.ScaleView.Position = this.chart.ChartAreas[0].AxisX.ScaleView.Position;
            this.chart.ChartAreas[0].AxisX2.Minimum = this.chart.ChartAreas[0].AxisX.ScaleView.ViewMinimum;
            this.chart.ChartAreas[0].AxisX2.Maximum = this.chart.ChartAreas[0].AxisX.ScaleView.ViewMaximum;

            // label
            this.chart.ChartAreas[0].AxisX2.Interval = chart.ChartAreas[0].AxisX.Interval;
            this.chart.ChartAreas[0].AxisX2.IntervalOffset = this.chart.ChartAreas[0].AxisX.IntervalOffset;
        }

        /// <summary>
        /// Disposes resources used by the form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container before the base form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: chart above tabs on the left, the monitor panel, scan and edit boxes
        /// with Start and Exit on the right, toolbar on top and status bar below. Points the code
        /// relies on: the chart area allows drag selection on x in 5-unit steps, which zooms and
        /// raises AxisViewChanged; a placeholder Series1 exists until the first ClearChart; the 2.4
        /// GHz button is checked before its handler is attached; the start button Tag starts as
        /// "0"; and the signal analysis button is hidden.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApSignalStrengthMonitorForm));
            this.splitContainer_Main = new System.Windows.Forms.SplitContainer();
            this.groupBox_SignalChart = new System.Windows.Forms.GroupBox();
            this.chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.tabControl_bottom_left = new System.Windows.Forms.TabControl();
            this.tabPage_Scaned_ap_list = new System.Windows.Forms.TabPage();
            this.dataGridView_ap_list = new System.Windows.Forms.DataGridView();
            this.tabPage_rssi_keep_list = new System.Windows.Forms.TabPage();
            this.dataGridView_keep_list = new System.Windows.Forms.DataGridView();
            this.tabPage_Message = new System.Windows.Forms.TabPage();
            this.listBox_message = new System.Windows.Forms.ListBox();
            this.groupBox_MonitorList = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel_MonitorList = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBox_scan = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel_band = new System.Windows.Forms.TableLayoutPanel();
            this.radioButton_2G = new System.Windows.Forms.RadioButton();
            this.radioButton_5G = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.button_scan = new System.Windows.Forms.Button();
            this.tableLayoutPanel_right = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel_right_up = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBox_Edit = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel_Edit = new System.Windows.Forms.TableLayoutPanel();
            this.label_BSSID = new System.Windows.Forms.Label();
            this.label_Channel = new System.Windows.Forms.Label();
            this.textBox_bssid = new System.Windows.Forms.TextBox();
            this.comboBox_channel = new System.Windows.Forms.ComboBox();
            this.button_add = new System.Windows.Forms.Button();
            this.tableLayoutPanel_button = new System.Windows.Forms.TableLayoutPanel();
            this.button_exit = new System.Windows.Forms.Button();
            this.button_start_stop = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel_remaining_time = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.tableLayoutPanel_main = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_import = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_export = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_check_monitor_status = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_signal_analysis = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_zoom_reset = new System.Windows.Forms.ToolStripButton();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_Main)).BeginInit();
            this.splitContainer_Main.Panel1.SuspendLayout();
            this.splitContainer_Main.Panel2.SuspendLayout();
            this.splitContainer_Main.SuspendLayout();
            this.groupBox_SignalChart.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chart)).BeginInit();
            this.tabControl_bottom_left.SuspendLayout();
            this.tabPage_Scaned_ap_list.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_ap_list)).BeginInit();
            this.tabPage_rssi_keep_list.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_keep_list)).BeginInit();
            this.tabPage_Message.SuspendLayout();
            this.groupBox_MonitorList.SuspendLayout();
            this.groupBox_scan.SuspendLayout();
            this.tableLayoutPanel_band.SuspendLayout();
            this.tableLayoutPanel_right.SuspendLayout();
            this.flowLayoutPanel_right_up.SuspendLayout();
            this.groupBox_Edit.SuspendLayout();
            this.tableLayoutPanel_Edit.SuspendLayout();
            this.tableLayoutPanel_button.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.tableLayoutPanel_main.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer_Main
            // 
            this.splitContainer_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_Main.Location = new System.Drawing.Point(3, 3);
            this.splitContainer_Main.Name = "splitContainer_Main";
            this.splitContainer_Main.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer_Main.Panel1.Controls.Add(this.groupBox_SignalChart);
            this.splitContainer_Main.Panel2.Controls.Add(this.tabControl_bottom_left);
            this.splitContainer_Main.Size = new System.Drawing.Size(638, 434);
            this.splitContainer_Main.SplitterDistance = 278;
            this.splitContainer_Main.TabIndex = 0;
            // 
            // groupBox_SignalChart
            // 
            this.groupBox_SignalChart.Controls.Add(this.chart);
            this.groupBox_SignalChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox_SignalChart.Location = new System.Drawing.Point(0, 0);
            this.groupBox_SignalChart.Name = "groupBox_SignalChart";
            this.groupBox_SignalChart.Size = new System.Drawing.Size(638, 278);
            this.groupBox_SignalChart.TabIndex = 1;
            this.groupBox_SignalChart.TabStop = false;
            this.groupBox_SignalChart.Text = "Signal Strength Chart";
            // 
            // chart
            // 
            chartArea1.AxisX.MajorGrid.Enabled = false;
            chartArea1.AxisX.ScrollBar.Enabled = false;
            chartArea1.AxisY.Interval = 5D;
            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.Silver;
            chartArea1.CursorX.Interval = 5D;
            chartArea1.CursorX.IsUserSelectionEnabled = true;
            chartArea1.CursorY.AutoScroll = false;
            chartArea1.Name = "RSSI";
            this.chart.ChartAreas.Add(chartArea1);
            this.chart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chart.IsSoftShadows = false;
            legend1.Name = "Legend1";
            this.chart.Legends.Add(legend1);
            this.chart.Location = new System.Drawing.Point(3, 18);
            this.chart.Name = "chart";
            series1.ChartArea = "RSSI";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series1.IsVisibleInLegend = false;
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            this.chart.Series.Add(series1);
            this.chart.Size = new System.Drawing.Size(632, 257);
            this.chart.TabIndex = 0;
            this.chart.Text = "Signal Strength";
            this.chart.AxisViewChanged += new System.EventHandler<System.Windows.Forms.DataVisualization.Charting.ViewEventArgs>(this.chart_AxisViewChanged);
            this.chart.Click += new System.EventHandler(this.chart_Click);
            this.chart.MouseMove += new System.Windows.Forms.MouseEventHandler(this.chart_MouseMove);
            // 
            // tabControl_bottom_left
            // 
            this.tabControl_bottom_left.Controls.Add(this.tabPage_Scaned_ap_list);
            this.tabControl_bottom_left.Controls.Add(this.tabPage_rssi_keep_list);
            this.tabControl_bottom_left.Controls.Add(this.tabPage_Message);
            this.tabControl_bottom_left.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl_bottom_left.Location = new System.Drawing.Point(0, 0);
            this.tabControl_bottom_left.Name = "tabControl_bottom_left";
            this.tabControl_bottom_left.SelectedIndex = 0;
            this.tabControl_bottom_left.Size = new System.Drawing.Size(638, 152);
            this.tabControl_bottom_left.TabIndex = 0;
            // 
            // tabPage_Scaned_ap_list
            // 
            this.tabPage_Scaned_ap_list.Controls.Add(this.dataGridView_ap_list);
            this.tabPage_Scaned_ap_list.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Scaned_ap_list.Name = "tabPage_Scaned_ap_list";
            this.tabPage_Scaned_ap_list.Size = new System.Drawing.Size(630, 126);
            this.tabPage_Scaned_ap_list.TabIndex = 2;
            this.tabPage_Scaned_ap_list.Text = "AP List";
            this.tabPage_Scaned_ap_list.UseVisualStyleBackColor = true;
            // 
            // dataGridView_ap_list
            // 
            this.dataGridView_ap_list.AllowUserToAddRows = false;
            this.dataGridView_ap_list.AllowUserToDeleteRows = false;
            this.dataGridView_ap_list.AllowUserToResizeColumns = false;
            this.dataGridView_ap_list.AllowUserToResizeRows = false;
            this.dataGridView_ap_list.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView_ap_list.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView_ap_list.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridView_ap_list.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView_ap_list.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView_ap_list.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView_ap_list.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView_ap_list.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView_ap_list.Location = new System.Drawing.Point(0, 0);
            this.dataGridView_ap_list.MultiSelect = false;
            this.dataGridView_ap_list.Name = "dataGridView_ap_list";
            this.dataGridView_ap_list.ReadOnly = true;
            this.dataGridView_ap_list.RowHeadersVisible = false;
            this.dataGridView_ap_list.RowTemplate.Height = 24;
            this.dataGridView_ap_list.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_ap_list.Size = new System.Drawing.Size(630, 126);
            this.dataGridView_ap_list.TabIndex = 0;
            this.dataGridView_ap_list.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_ap_list_CellContentClick);
            // 
            // tabPage_rssi_keep_list
            // 
            this.tabPage_rssi_keep_list.Controls.Add(this.dataGridView_keep_list);
            this.tabPage_rssi_keep_list.Location = new System.Drawing.Point(4, 22);
            this.tabPage_rssi_keep_list.Name = "tabPage_rssi_keep_list";
            this.tabPage_rssi_keep_list.Size = new System.Drawing.Size(630, 126);
            this.tabPage_rssi_keep_list.TabIndex = 3;
            this.tabPage_rssi_keep_list.Text = "RSSI Keep List";
            this.tabPage_rssi_keep_list.UseVisualStyleBackColor = true;
            // 
            // dataGridView_keep_list
            // 
            this.dataGridView_keep_list.AllowUserToAddRows = false;
            this.dataGridView_keep_list.AllowUserToDeleteRows = false;
            this.dataGridView_keep_list.AllowUserToResizeColumns = false;
            this.dataGridView_keep_list.AllowUserToResizeRows = false;
            this.dataGridView_keep_list.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView_keep_list.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView_keep_list.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridView_keep_list.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView_keep_list.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView_keep_list.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView_keep_list.DefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridView_keep_list.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView_keep_list.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView_keep_list.Location = new System.Drawing.Point(0, 0);
            this.dataGridView_keep_list.MultiSelect = false;
            this.dataGridView_keep_list.Name = "dataGridView_keep_list";
            this.dataGridView_keep_list.RowHeadersVisible = false;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.Color.DodgerBlue;
            this.dataGridView_keep_list.RowsDefaultCellStyle = dataGridViewCellStyle5;
            this.dataGridView_keep_list.RowTemplate.Height = 24;
            this.dataGridView_keep_list.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_keep_list.Size = new System.Drawing.Size(630, 126);
            this.dataGridView_keep_list.TabIndex = 1;
            this.dataGridView_keep_list.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_keep_list_CellContentClick);
            this.dataGridView_keep_list.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_keep_list_CellEndEdit);
            // 
            // tabPage_Message
            // 
            this.tabPage_Message.Controls.Add(this.listBox_message);
            this.tabPage_Message.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Message.Name = "tabPage_Message";
            this.tabPage_Message.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Message.Size = new System.Drawing.Size(630, 126);
            this.tabPage_Message.TabIndex = 1;
            this.tabPage_Message.Text = "Message";
            this.tabPage_Message.UseVisualStyleBackColor = true;
            // 
            // listBox_message
            // 
            this.listBox_message.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox_message.FormattingEnabled = true;
            this.listBox_message.ItemHeight = 12;
            this.listBox_message.Location = new System.Drawing.Point(3, 3);
            this.listBox_message.Name = "listBox_message";
            this.listBox_message.Size = new System.Drawing.Size(624, 120);
            this.listBox_message.TabIndex = 0;
            // 
            // groupBox_MonitorList
            // 
            this.groupBox_MonitorList.Controls.Add(this.flowLayoutPanel_MonitorList);
            this.groupBox_MonitorList.Location = new System.Drawing.Point(3, 3);
            this.groupBox_MonitorList.Name = "groupBox_MonitorList";
            this.groupBox_MonitorList.Size = new System.Drawing.Size(294, 260);
            this.groupBox_MonitorList.TabIndex = 0;
            this.groupBox_MonitorList.TabStop = false;
            this.groupBox_MonitorList.Text = "Monitor List";
            // 
            // flowLayoutPanel_MonitorList
            // 
            this.flowLayoutPanel_MonitorList.AutoScroll = true;
            this.flowLayoutPanel_MonitorList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel_MonitorList.Location = new System.Drawing.Point(3, 18);
            this.flowLayoutPanel_MonitorList.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel_MonitorList.Name = "flowLayoutPanel_MonitorList";
            this.flowLayoutPanel_MonitorList.Size = new System.Drawing.Size(288, 239);
            this.flowLayoutPanel_MonitorList.TabIndex = 0;
            // 
            // groupBox_scan
            // 
            this.groupBox_scan.Controls.Add(this.tableLayoutPanel_band);
            this.groupBox_scan.Location = new System.Drawing.Point(3, 269);
            this.groupBox_scan.Name = "groupBox_scan";
            this.groupBox_scan.Size = new System.Drawing.Size(294, 54);
            this.groupBox_scan.TabIndex = 0;
            this.groupBox_scan.TabStop = false;
            this.groupBox_scan.Text = "Scan AP";
            // 
            // tableLayoutPanel_band
            // 
            this.tableLayoutPanel_band.ColumnCount = 4;
            this.tableLayoutPanel_band.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel_band.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel_band.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel_band.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel_band.Controls.Add(this.radioButton_2G, 1, 0);
            this.tableLayoutPanel_band.Controls.Add(this.radioButton_5G, 2, 0);
            this.tableLayoutPanel_band.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel_band.Controls.Add(this.button_scan, 3, 0);
            this.tableLayoutPanel_band.Location = new System.Drawing.Point(3, 18);
            this.tableLayoutPanel_band.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel_band.Name = "tableLayoutPanel_band";
            this.tableLayoutPanel_band.RowCount = 1;
            this.tableLayoutPanel_band.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_band.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutPanel_band.Size = new System.Drawing.Size(288, 34);
            this.tableLayoutPanel_band.TabIndex = 0;
            // 
            // radioButton_2G
            // 
            this.radioButton_2G.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.radioButton_2G.AutoSize = true;
            this.radioButton_2G.Checked = true;
            this.radioButton_2G.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButton_2G.Location = new System.Drawing.Point(75, 9);
            this.radioButton_2G.Name = "radioButton_2G";
            this.radioButton_2G.Size = new System.Drawing.Size(46, 16);
            this.radioButton_2G.TabIndex = 0;
            this.radioButton_2G.TabStop = true;
            this.radioButton_2G.Text = "2.4G";
            this.radioButton_2G.UseVisualStyleBackColor = true;
            this.radioButton_2G.CheckedChanged += new System.EventHandler(this.radioButton_2G_CheckedChanged);
            // 
            // radioButton_5G
            // 
            this.radioButton_5G.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.radioButton_5G.AutoSize = true;
            this.radioButton_5G.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButton_5G.Location = new System.Drawing.Point(147, 9);
            this.radioButton_5G.Name = "radioButton_5G";
            this.radioButton_5G.Size = new System.Drawing.Size(37, 16);
            this.radioButton_5G.TabIndex = 1;
            this.radioButton_5G.Text = "5G";
            this.radioButton_5G.UseVisualStyleBackColor = true;
            this.radioButton_5G.CheckedChanged += new System.EventHandler(this.radioButton_5G_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(9, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "Wi-Fi Band";
            // 
            // button_scan
            // 
            this.button_scan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.button_scan.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_scan.Location = new System.Drawing.Point(219, 5);
            this.button_scan.Name = "button_scan";
            this.button_scan.Size = new System.Drawing.Size(66, 23);
            this.button_scan.TabIndex = 1;
            this.button_scan.Text = "Scan";
            this.button_scan.UseVisualStyleBackColor = true;
            this.button_scan.Click += new System.EventHandler(this.button_scan_Click);
            // 
            // tableLayoutPanel_right
            // 
            this.tableLayoutPanel_right.ColumnCount = 1;
            this.tableLayoutPanel_right.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_right.Controls.Add(this.flowLayoutPanel_right_up, 0, 0);
            this.tableLayoutPanel_right.Controls.Add(this.tableLayoutPanel_button, 0, 1);
            this.tableLayoutPanel_right.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_right.Location = new System.Drawing.Point(644, 0);
            this.tableLayoutPanel_right.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel_right.Name = "tableLayoutPanel_right";
            this.tableLayoutPanel_right.RowCount = 2;
            this.tableLayoutPanel_right.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_right.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel_right.Size = new System.Drawing.Size(300, 440);
            this.tableLayoutPanel_right.TabIndex = 1;
            // 
            // flowLayoutPanel_right_up
            // 
            this.flowLayoutPanel_right_up.Controls.Add(this.groupBox_MonitorList);
            this.flowLayoutPanel_right_up.Controls.Add(this.groupBox_scan);
            this.flowLayoutPanel_right_up.Controls.Add(this.groupBox_Edit);
            this.flowLayoutPanel_right_up.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel_right_up.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel_right_up.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel_right_up.Name = "flowLayoutPanel_right_up";
            this.flowLayoutPanel_right_up.Size = new System.Drawing.Size(300, 410);
            this.flowLayoutPanel_right_up.TabIndex = 2;
            // 
            // groupBox_Edit
            // 
            this.groupBox_Edit.Controls.Add(this.tableLayoutPanel_Edit);
            this.groupBox_Edit.Location = new System.Drawing.Point(3, 329);
            this.groupBox_Edit.Name = "groupBox_Edit";
            this.groupBox_Edit.Size = new System.Drawing.Size(294, 80);
            this.groupBox_Edit.TabIndex = 1;
            this.groupBox_Edit.TabStop = false;
            this.groupBox_Edit.Text = "Manual Add";
            // 
            // tableLayoutPanel_Edit
            // 
            this.tableLayoutPanel_Edit.ColumnCount = 3;
            this.tableLayoutPanel_Edit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel_Edit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_Edit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel_Edit.Controls.Add(this.label_BSSID, 0, 0);
            this.tableLayoutPanel_Edit.Controls.Add(this.label_Channel, 0, 1);
            this.tableLayoutPanel_Edit.Controls.Add(this.textBox_bssid, 1, 0);
            this.tableLayoutPanel_Edit.Controls.Add(this.comboBox_channel, 1, 1);
            this.tableLayoutPanel_Edit.Controls.Add(this.button_add, 2, 1);
            this.tableLayoutPanel_Edit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_Edit.Location = new System.Drawing.Point(3, 18);
            this.tableLayoutPanel_Edit.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel_Edit.Name = "tableLayoutPanel_Edit";
            this.tableLayoutPanel_Edit.RowCount = 2;
            this.tableLayoutPanel_Edit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_Edit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_Edit.Size = new System.Drawing.Size(288, 59);
            this.tableLayoutPanel_Edit.TabIndex = 0;
            // 
            // label_BSSID
            // 
            this.label_BSSID.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_BSSID.AutoSize = true;
            this.label_BSSID.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_BSSID.Location = new System.Drawing.Point(32, 8);
            this.label_BSSID.Name = "label_BSSID";
            this.label_BSSID.Size = new System.Drawing.Size(37, 12);
            this.label_BSSID.TabIndex = 0;
            this.label_BSSID.Text = "BSSID";
            // 
            // label_Channel
            // 
            this.label_Channel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_Channel.AutoSize = true;
            this.label_Channel.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Channel.Location = new System.Drawing.Point(25, 38);
            this.label_Channel.Name = "label_Channel";
            this.label_Channel.Size = new System.Drawing.Size(44, 12);
            this.label_Channel.TabIndex = 1;
            this.label_Channel.Text = "Channel";
            // 
            // textBox_bssid
            // 
            this.textBox_bssid.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBox_bssid.Location = new System.Drawing.Point(75, 3);
            this.textBox_bssid.Name = "textBox_bssid";
            this.textBox_bssid.Size = new System.Drawing.Size(121, 22);
            this.textBox_bssid.TabIndex = 2;
            this.textBox_bssid.TextChanged += new System.EventHandler(this.textBox_bssid_TextChanged);
            // 
            // comboBox_channel
            // 
            this.comboBox_channel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBox_channel.FormattingEnabled = true;
            this.comboBox_channel.Location = new System.Drawing.Point(75, 34);
            this.comboBox_channel.Name = "comboBox_channel";
            this.comboBox_channel.Size = new System.Drawing.Size(121, 20);
            this.comboBox_channel.TabIndex = 3;
            // 
            // button_add
            // 
            this.button_add.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.button_add.Enabled = false;
            this.button_add.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_add.Location = new System.Drawing.Point(219, 32);
            this.button_add.Name = "button_add";
            this.button_add.Size = new System.Drawing.Size(66, 23);
            this.button_add.TabIndex = 4;
            this.button_add.Text = "Add";
            this.button_add.UseVisualStyleBackColor = true;
            this.button_add.Click += new System.EventHandler(this.button_add_Click);
            // 
            // tableLayoutPanel_button
            // 
            this.tableLayoutPanel_button.ColumnCount = 2;
            this.tableLayoutPanel_button.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_button.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_button.Controls.Add(this.button_exit, 0, 0);
            this.tableLayoutPanel_button.Controls.Add(this.button_start_stop, 0, 0);
            this.tableLayoutPanel_button.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_button.Location = new System.Drawing.Point(0, 410);
            this.tableLayoutPanel_button.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel_button.Name = "tableLayoutPanel_button";
            this.tableLayoutPanel_button.RowCount = 1;
            this.tableLayoutPanel_button.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_button.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel_button.Size = new System.Drawing.Size(300, 30);
            this.tableLayoutPanel_button.TabIndex = 3;
            // 
            // button_exit
            // 
            this.button_exit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button_exit.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_exit.Location = new System.Drawing.Point(153, 3);
            this.button_exit.Name = "button_exit";
            this.button_exit.Size = new System.Drawing.Size(144, 24);
            this.button_exit.TabIndex = 2;
            this.button_exit.Tag = "0";
            this.button_exit.Text = "Exit";
            this.button_exit.UseVisualStyleBackColor = true;
            this.button_exit.Click += new System.EventHandler(this.button_exit_Click);
            // 
            // button_start_stop
            // 
            this.button_start_stop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button_start_stop.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_start_stop.Location = new System.Drawing.Point(3, 3);
            this.button_start_stop.Name = "button_start_stop";
            this.button_start_stop.Size = new System.Drawing.Size(144, 24);
            this.button_start_stop.TabIndex = 1;
            this.button_start_stop.Tag = "0";
            this.button_start_stop.Text = "Start";
            this.button_start_stop.UseVisualStyleBackColor = true;
            this.button_start_stop.Click += new System.EventHandler(this.button_start_stop_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel_remaining_time});
            this.statusStrip1.Location = new System.Drawing.Point(0, 0);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(944, 22);
            this.statusStrip1.TabIndex = 0;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel_remaining_time
            // 
            this.toolStripStatusLabel_remaining_time.Name = "toolStripStatusLabel_remaining_time";
            this.toolStripStatusLabel_remaining_time.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusStrip1);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.tableLayoutPanel_main);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(944, 440);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.Size = new System.Drawing.Size(944, 501);
            this.toolStripContainer1.TabIndex = 2;
            this.toolStripContainer1.Text = "toolStripContainer1";
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // tableLayoutPanel_main
            // 
            this.tableLayoutPanel_main.AutoSize = true;
            this.tableLayoutPanel_main.ColumnCount = 2;
            this.tableLayoutPanel_main.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_main.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 300F));
            this.tableLayoutPanel_main.Controls.Add(this.tableLayoutPanel_right, 1, 0);
            this.tableLayoutPanel_main.Controls.Add(this.splitContainer_Main, 0, 0);
            this.tableLayoutPanel_main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_main.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel_main.Name = "tableLayoutPanel_main";
            this.tableLayoutPanel_main.RowCount = 1;
            this.tableLayoutPanel_main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_main.Size = new System.Drawing.Size(944, 440);
            this.tableLayoutPanel_main.TabIndex = 2;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_import,
            this.toolStripButton_export,
            this.toolStripSeparator1,
            this.toolStripButton_check_monitor_status,
            this.toolStripSeparator2,
            this.toolStripButton_signal_analysis,
            this.toolStripSeparator3,
            this.toolStripButton_zoom_reset});
            this.toolStrip1.Location = new System.Drawing.Point(3, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(174, 39);
            this.toolStrip1.TabIndex = 0;
            // 
            // toolStripButton_import
            // 
            this.toolStripButton_import.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_import.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_import.Image")));
            this.toolStripButton_import.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_import.Name = "toolStripButton_import";
            this.toolStripButton_import.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton_import.Text = "Import";
            this.toolStripButton_import.ToolTipText = "Import RSSI";
            this.toolStripButton_import.Click += new System.EventHandler(this.toolStripButton_import_Click);
            // 
            // toolStripButton_export
            // 
            this.toolStripButton_export.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_export.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_export.Image")));
            this.toolStripButton_export.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_export.Name = "toolStripButton_export";
            this.toolStripButton_export.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton_export.Text = "Export";
            this.toolStripButton_export.ToolTipText = "Export RSSI";
            this.toolStripButton_export.Click += new System.EventHandler(this.toolStripButton_export_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 39);
            // 
            // toolStripButton_check_monitor_status
            // 
            this.toolStripButton_check_monitor_status.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_check_monitor_status.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_check_monitor_status.Image")));
            this.toolStripButton_check_monitor_status.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_check_monitor_status.Name = "toolStripButton_check_monitor_status";
            this.toolStripButton_check_monitor_status.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton_check_monitor_status.Text = "Fatch Monitor Data";
            this.toolStripButton_check_monitor_status.ToolTipText = "Check Monitor Status";
            this.toolStripButton_check_monitor_status.Click += new System.EventHandler(this.toolStripButton_check_monitor_status_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 39);
            // 
            // toolStripButton_signal_analysis
            // 
            this.toolStripButton_signal_analysis.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_signal_analysis.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_signal_analysis.Image")));
            this.toolStripButton_signal_analysis.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_signal_analysis.Name = "toolStripButton_signal_analysis";
            this.toolStripButton_signal_analysis.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton_signal_analysis.Text = "Signal Analysis";
            this.toolStripButton_signal_analysis.Visible = false;
            this.toolStripButton_signal_analysis.Click += new System.EventHandler(this.toolStripButton_signal_analysis_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 39);
            // 
            // toolStripButton_zoom_reset
            // 
            this.toolStripButton_zoom_reset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_zoom_reset.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_zoom_reset.Image")));
            this.toolStripButton_zoom_reset.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_zoom_reset.Name = "toolStripButton_zoom_reset";
            this.toolStripButton_zoom_reset.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton_zoom_reset.Text = "Zoom Reset";
            this.toolStripButton_zoom_reset.Click += new System.EventHandler(this.toolStripButton_zoom_reset_Click);
            // 
            // ApSignalStrengthMonitorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(944, 501);
            this.Controls.Add(this.toolStripContainer1);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApSignalStrengthMonitorForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "AP Signal Strength Monitor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ApSignalStrengthMonitorForm_FormClosing);
            this.Load += new System.EventHandler(this.ApSignalStrengthMonitorForm_Load);
            this.splitContainer_Main.Panel1.ResumeLayout(false);
            this.splitContainer_Main.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_Main)).EndInit();
            this.splitContainer_Main.ResumeLayout(false);
            this.groupBox_SignalChart.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chart)).EndInit();
            this.tabControl_bottom_left.ResumeLayout(false);
            this.tabPage_Scaned_ap_list.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_ap_list)).EndInit();
            this.tabPage_rssi_keep_list.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_keep_list)).EndInit();
            this.tabPage_Message.ResumeLayout(false);
            this.groupBox_MonitorList.ResumeLayout(false);
            this.groupBox_scan.ResumeLayout(false);
            this.tableLayoutPanel_band.ResumeLayout(false);
            this.tableLayoutPanel_band.PerformLayout();
            this.tableLayoutPanel_right.ResumeLayout(false);
            this.flowLayoutPanel_right_up.ResumeLayout(false);
            this.groupBox_Edit.ResumeLayout(false);
            this.tableLayoutPanel_Edit.ResumeLayout(false);
            this.tableLayoutPanel_Edit.PerformLayout();
            this.tableLayoutPanel_button.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ContentPanel.PerformLayout();
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.tableLayoutPanel_main.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
