/*
 * Runs the AP signal-strength monitor screen. It keeps the monitored APs in a map keyed by BSSID
 * text from MACAddress, asks a SignalMonitor bound to the active device to scan or record RSSI,
 * and sends the results to the view interface. SetFormData must run before scanning, monitoring or
 * status checks, because it creates the SignalMonitor and connects its message, scan-finished and
 * stop-finished events to this class. StartMonitor and ResumeMonitor start a one-second countdown
 * timer and an RSSI poll timer. Each poll reads the next index pair and adds chart points until
 * StopMonitor runs or the index limit is passed. The same map feeds export, import, temp files,
 * kept points and roaming analysis.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms.DataVisualization.Charting;
using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	/// <summary>
	/// Both timers are System.Timers.Timer without a synchronizing object, so their callbacks and
	/// the view calls they make run on thread-pool threads.
	/// </summary>
	internal class ApSignalStrengthMonitorPresenter
	{
		private ArrayList m_device_search_list = new ArrayList();
		private Hashtable m_device_selected_list = new Hashtable();
		private IApSignalStrengthMonitorView m_form_handle;
		private WirelessAPClientBase m_act_device;
		/// <summary>
		/// Null until SetFormData creates it; every scan, monitor and read goes through it.
		/// </summary>
		private SignalMonitor m_signal_monitor;
		private DeviceManager m_device_manager;
		private DeviceFavoriteManager m_device_favorite_manager;
		/// <summary>
		/// Band of the latest scan, stored so the scan-finished handler lists the other APs on the
		/// same band.
		/// </summary>
		private SignalMonitorViewDataModel.Band m_scan_band;
		private Thread m_scan_thread;
		private System.Timers.Timer m_timer;
		/// <summary>
		/// Set by StartMonitor or ResumeMonitor; it names export and temp files and labels every
		/// chart series.
		/// </summary>
		private DateTime m_start_time;
		private System.Timers.Timer m_timer_rssi_query;
		/// <summary>
		/// Countdown length in seconds: 900 s is shown as 15:00.
		/// </summary>
		private static readonly int DEFAULT_SCAN_PERIOD = 900;
		/// <summary>
		/// Reset to DEFAULT_SCAN_PERIOD only by StopMonitor; ResumeMonitor recomputes it from the
		/// elapsed time.
		/// </summary>
		private int m_remain_time = DEFAULT_SCAN_PERIOD;
		/// <summary>
		/// Counts one-second ticks since the monitor started. RSSI polls are skipped until it
		/// passes 6, so with the 3000 ms poll the first read is made at about the ninth second.
		/// </summary>
		private ushort m_query_delay = 0;
		/// <summary>
		/// Keys are always MACAddress.ToString() forms, so callers of the lookup methods must pass
		/// the same normalized text. The position of an entry while enumerating is used as its
		/// chart series index.
		/// </summary>
		private Dictionary<string, SignalMonitorViewDataModel.MonitorItem> m_monitor_map = new Dictionary<string, SignalMonitorViewDataModel.MonitorItem>();
		/// <summary>
		/// Ten colors, matching the 10-AP cap in AddApToMonitorList; a new item takes the color at
		/// the current map count, so after removals two APs can share a color.
		/// </summary>
		private static readonly List<Color> m_default_colors = new List<Color>{
			Color.DarkBlue, Color.Aqua, Color.BlueViolet,
			Color.Chocolate, Color.DarkGreen, Color.HotPink, Color.GreenYellow,
			Color.Navy, Color.Orange, Color.Purple};
		/// <summary>
		/// Next 1-based RSSI index to request. Each poll reads idx and idx+1 and then adds 2, so
		/// reads go 1-2, 3-4, 5-6 and so on.
		/// </summary>
		private ushort m_current_rssi_idx = 1;
		/// <summary>
		/// Polling stops once the index passes 599; the full read after a stop asks for indices 1
		/// to 600 at once.
		/// </summary>
		private static readonly int RSSI_MAX_INDEX = 600;

		// Messages
		private static string m_Message1 = "Device IP is not in the same subnet.";
		private static string m_Message2 = "Scanning... Please Wait.";
		private static string m_Message3 = "More than 3 channels be selected";
		private static string m_Message4 = "Start Monitor";
		private static string m_Message5 = "Stop Monitor";
		private static string m_Message6 = "Scan Finished.";
		private static string m_Message7 = "Device is monitoring, Utility will resume monitoring...";
		private static string m_Message8 = "Previous monitor data is found, redrawing again...";
		private static string m_Message9 = "Device is ready.";
		private static string m_Message10 = "Due to the low AP signal (marked in red), we cannot provide a roaming recommendation interval. Please adjust the AP deployment location or increase the number of AP deployments.";
		/// <summary>
		/// RoamingAnalysis replaces %UPPERBOUND% with the computed bound.
		/// </summary>
		private static string m_Message11 = "The recommended roaming range is -70 dBm to %UPPERBOUND% dBm";
		private static string m_Message12 = "At least one known channel must be selected.";
		private static string m_Message13 = "Up to 10 APs are allowed to be added to the Monitor List.";

		public ApSignalStrengthMonitorPresenter(IApSignalStrengthMonitorView handle)
		{
			// The message fields are static, so building any presenter overwrites the text for all
			// instances with the localized strings.
			var Node = AdvLanguage.GetDataNode("ApSignalStrengthMonitorPresenter");
			m_Message1 = Node["Message1"].GetString(m_Message1);
			m_Message2 = Node["Message2"].GetString(m_Message2);
			m_Message3 = Node["Message3"].GetString(m_Message3);
			m_Message4 = Node["Message4"].GetString(m_Message4);
			m_Message5 = Node["Message5"].GetString(m_Message5);
			m_Message6 = Node["Message6"].GetString(m_Message6);
			m_Message7 = Node["Message7"].GetString(m_Message7);
			m_Message8 = Node["Message8"].GetString(m_Message8);
			m_Message9 = Node["Message9"].GetString(m_Message9);
			m_Message10 = Node["Message10"].GetString(m_Message10);
			m_Message11 = Node["Message11"].GetString(m_Message11);
			m_Message12 = Node["Message12"].GetString(m_Message12);
			m_Message13 = Node["Message13"].GetString(m_Message13);
			m_form_handle = handle;
			// one second check timer.
			m_timer = new System.Timers.Timer(1000);
			m_timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerElapsed);
			// Poll period in ms, changeable through SetQueryInterval; neither timer starts until
			// monitoring begins.
			m_timer_rssi_query = new System.Timers.Timer(3000);
			m_timer_rssi_query.Elapsed += new System.Timers.ElapsedEventHandler(OnRssiQueryTimerElapsed);
		}

		/// <summary>
		/// Counts down to zero and then stops changing, while m_query_delay keeps growing. Example:
		/// 900 becomes 899, which is shown as "14:59".
		/// </summary>
		private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			m_query_delay++;
			if (0 < m_remain_time)
			{
				m_remain_time--;
				TimeSpan remain = new TimeSpan(0, 0, m_remain_time);
				m_form_handle.ShowTimeRemain(remain.ToString("mm\\:ss"));
			}
		}

		private void OnRssiQueryTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// A slow poll may still run when the timer fires again; polls take turns, so each
			// index is read once and in order.
			lock (m_timer_rssi_query)
			{
				// Warm-up gate that gives the device time to record its first readings.
				if (m_query_delay <= 6)
				{
					return;
				}
				// With the default 3 s interval the last poll reads 599 and 600, after 300 polls,
				// which is about 900 s and matches the countdown. The next tick sees 601 and
				// stops.
				if (m_current_rssi_idx > RSSI_MAX_INDEX - 1)
				{
					StopMonitor();
					return;
				}
				try
				{
					IDictionary<string, byte> unknown_channels = new Dictionary<string, byte>();
					// Asks for a two-index window; each returned AP replaces the whole RSSIs list
					// on its map entry.
					var item_list = m_signal_monitor.GetWLanSignal(m_current_rssi_idx, (ushort)(m_current_rssi_idx + 1));
					foreach (SignalMonitor.ApRSSIInfo item in item_list)
					{
						string bssid_str = item.BSSID.ToString();
						if (m_monitor_map.ContainsKey(bssid_str))
						{
							m_monitor_map[bssid_str].RSSIs = item.RSSIs;
							// Channel "0" marks an AP added without a known channel. The channel
							// the device reports is only passed to the view; the map entry keeps
							// "0".
							if (m_monitor_map[bssid_str].Channel.Equals("0"))
							{
								unknown_channels[bssid_str] = item.Channel;
							}
						}
					}
					foreach (KeyValuePair<string, byte> kv in unknown_channels)
					{
						m_form_handle.UpdateUnknownChannel(kv.Key, kv.Value);
					}
					// The series index comes from map order, the same order DrawChart uses in
					// OnStopWLanApFinished, so points land on the matching series.
					int idx = 0;
					foreach (var pair in m_monitor_map)
					{
						m_form_handle.AddChartPoint(idx++, m_start_time.ToString("yyyyMMdd'-'HH:mm:ss"), m_current_rssi_idx, pair.Value);
					}
					// Reached only when the read succeeds, so after an exception the next tick
					// retries the same index.
					m_current_rssi_idx += 2;
				}
				catch (Exception ex)
				{
					m_form_handle.ShowMessage(ex.Message, true);
				}
			}
		}

		/// <summary>
		/// Clears the presenter's collections and stops both timers. The SignalMonitor is not told
		/// to stop.
		/// </summary>
		public void Release()
		{
			m_device_search_list.Clear();
			m_device_selected_list.Clear();
			m_monitor_map.Clear();
			if (m_timer.Enabled)
			{
				m_timer.Stop();
			}
			if (m_timer_rssi_query.Enabled)
			{
				m_timer_rssi_query.Stop();
			}
		}

		public bool CheckDeviceSubnet(DeviceBase device)
		{
			// The 'as' cast yields null for a device that is not a WirelessAPClientBase, and the
			// next line then throws; ScanApSignal catches that.
			DeviceBase ap_device = device as WirelessAPClientBase;
			byte[] subnet_mask_bytes = ap_device.GetSubnetMask().GetAddressBytes();
			byte[] ap_ip_bytes = IPAddress.Parse(ap_device.GetIPAddress()).GetAddressBytes();
			UInt32 subnet_mask = BitConverter.ToUInt32(subnet_mask_bytes.Reverse().ToArray(), 0);
			UInt32 local_ip = BitConverter.ToUInt32(ap_device.LocalIP.GetAddressBytes().Reverse().ToArray(), 0);
			UInt32 ap_ip = BitConverter.ToUInt32(ap_ip_bytes.Reverse().ToArray(), 0);
			return (ap_ip & subnet_mask) == (local_ip & subnet_mask);
		}

		/// <summary>
		/// Adds every other discovered device that supports monitoring, but not the active one, as
		/// a row with channel "-" and signal "0", before the rows parsed from the scan file.
		/// </summary>
		private void CollectAdvWirelessAP(SignalMonitorViewDataModel.Band band)
		{
			foreach (DeviceBase device in m_device_manager.FoundDevices)
			{
				WirelessAPClientBase ap_device = device as WirelessAPClientBase;
				if (device.SupportApSignalStrengthMonitor && !ap_device.Equals(m_act_device))
				{
					SignalMonitorViewDataModel.APListRowItem new_ap = new SignalMonitorViewDataModel.APListRowItem();
					new_ap.BSSID = ap_device.GetBSSID(band);
					new_ap.Channel = "-";
					new_ap.SignalLv = "0";
					new_ap.SSID = ap_device.GetSSID(band);
					m_form_handle.AddItemToAPListGridView(new_ap);
				}
			}
		}

		/// <summary>
		/// Each call builds a new SignalMonitor for the given device and subscribes this presenter
		/// to its three events.
		/// </summary>
		public void SetFormData(DeviceBase active_device, DeviceManager dm, DeviceFavoriteManager dfm)
		{
			m_act_device = active_device as WirelessAPClientBase;
			m_device_manager = dm;
			m_device_favorite_manager = dfm;
			m_signal_monitor = new SignalMonitor(active_device);
			m_signal_monitor.EvtShowMessage += new SignalMonitor.DelegateShowMessage(OnShowMessage);
			m_signal_monitor.EvtScanWLanApFinished += new SignalMonitor.DelegateScanWLanApFinished(OnScanWLanApFinished);
			m_signal_monitor.EvtStopWLanApFinished += new SignalMonitor.DelegateStopWLanApFinished(OnStopWLanApFinished);
		}

		/// <summary>
		/// Refuses devices outside the local subnet, ends any running scan thread, and runs the
		/// scan on a background thread. When ScanWLanApSignal returns true the status is left to
		/// OnScanWLanApFinished.
		/// </summary>
		public void ScanApSignal(SignalMonitorViewDataModel.Band band)
		{
			try
			{
				if (!CheckDeviceSubnet(m_act_device))
				{
					m_form_handle.ShowMessage(m_Message1, false);
					m_form_handle.ShowMessageBox(m_Message1);
					return;
				}
				// Stored before the thread starts so the finished handler reads the band of this
				// scan.
				m_scan_band = band;
				if (m_scan_thread != null)
				{
					if (m_scan_thread.IsAlive)
					{
						m_scan_thread.Abort();
					}
				}
				m_scan_thread = new Thread(() =>
				{
					// A scan that fails reports no file, so the screen leaves SCANNING here.
					try
					{
						// The view's Band value is cast straight to WLanBand, so the two enums
						// must share numeric values.
						if (m_signal_monitor.ScanWLanApSignal((SignalMonitor.WLanBand)band))
						{
							return;
						}
					}
					catch (Exception ex)
					{
						m_form_handle.ShowMessage(ex.Message, true);
					}
					m_form_handle.SetUIStatus(0 < m_monitor_map.Count ? SignalMonitorViewDataModel.SignalMonitorStatus.READY : SignalMonitorViewDataModel.SignalMonitorStatus.WAITING);
				});
				m_scan_thread.Name = "ScanWLanApSignalThread";
				m_scan_thread.Start();
				m_form_handle.ShowMessage(m_Message2, false);
				m_form_handle.SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus.SCANNING);
			}
			catch (Exception ex)
			{
				m_form_handle.ShowMessage(ex.Message, true);
			}
		}

		// Return false if start monitor failed.
		public bool StartMonitor()
		{
			List<SignalMonitor.ApRSSIInfo> ap_rssi_info_list = new List<SignalMonitor.ApRSSIInfo>();
			List<int> known_channels = new List<int>();
			// Each monitored AP's kept points are cleared, so a new run starts with an empty keep
			// list.
			foreach (KeyValuePair<string, SignalMonitorViewDataModel.MonitorItem> kv in m_monitor_map)
			{
				kv.Value.KeepList.Clear();
				ap_rssi_info_list.Add(new SignalMonitor.ApRSSIInfo { BSSID = MACAddress.Parse(kv.Value.BSSID), Channel = byte.Parse(kv.Value.Channel), SSID = kv.Value.SSID });
				if (ap_rssi_info_list.Last().Channel != 0 && !known_channels.Contains(ap_rssi_info_list.Last().Channel))
				{
					known_channels.Add(ap_rssi_info_list.Last().Channel);
				}
				m_form_handle.HighlightMonitorAP(kv.Key, false);
			}
			// Only distinct non-zero channels count. Example: channels 1, 6, 11 and 0 give three
			// known channels and pass; adding an AP on 36 makes four and is rejected.
			if (3 < known_channels.Count)
			{
				m_form_handle.ShowMessageBox(m_Message3);
				return false;
			}
			// known_channels holds only non-zero values, so this sum is zero only when every AP
			// has channel 0 or the map is empty.
			if (0 >= known_channels.Sum())
			{
				m_form_handle.ShowMessageBox(m_Message12);
				return false;
			}
			// Taken before the device starts so the device, chart labels and file names share one
			// start time.
			m_start_time = DateTime.Now;
			m_signal_monitor.StartMonitor(ap_rssi_info_list, m_start_time, false);
			m_form_handle.SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus.MONITORING);
			m_form_handle.ShowMessage(m_Message4, false);
			m_query_delay = 0;
			if (m_timer.Enabled) 
			{
				m_timer.Stop();
			}
			m_timer.Start();
			if (m_timer_rssi_query.Enabled) 
			{
				m_timer_rssi_query.Stop();
			}
			// m_remain_time is not set here; it still holds the value from construction or the
			// last StopMonitor.
			m_current_rssi_idx = 1;
			m_timer_rssi_query.Start();
			return true;
		}

		/// <summary>
		/// Called by the user and by the poll when the index limit is passed, in which case it runs
		/// inside the poll lock on a pool thread. Timers stop before the device so no further polls
		/// run, then APs with no non-zero reading are highlighted.
		/// </summary>
		public void StopMonitor()
		{
			m_form_handle.ShowMessage(m_Message5, false);
			m_timer.Stop();
			m_timer_rssi_query.Stop();
			m_remain_time = DEFAULT_SCAN_PERIOD;
			m_signal_monitor.StopMonitor();
			foreach (string bssid in CheckNoSignalAPList())
			{
				m_form_handle.HighlightMonitorAP(bssid, true);
			}
			m_form_handle.SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus.STOP);
		}

		// EvtScanWLanApFinished
		public void OnScanWLanApFinished(string file_path)
		{
			m_form_handle.ShowMessage(m_Message6, false);
			// A missing file ends here after the message and leaves the UI status unchanged.
			if (!File.Exists(file_path))
			{
				return;
			}
			CollectAdvWirelessAP(m_scan_band);
			StreamReader sr = new StreamReader(file_path);
			while (!sr.EndOfStream)
			{
				string line = sr.ReadLine();
				string[] fields = line.Split('|');
				if (fields.Length == 4 && MACAddress.TryParse(fields[0], out MACAddress bssid))
				{
					// SSIDs that begin with an escaped \x00 sequence, with a single or doubled
					// backslash, are left out of the list.
					if (!fields[3].StartsWith("\\x00", StringComparison.OrdinalIgnoreCase) && !fields[3].StartsWith("\\\\x00", StringComparison.OrdinalIgnoreCase))
					{
						SignalMonitorViewDataModel.APListRowItem new_ap = new SignalMonitorViewDataModel.APListRowItem();
						new_ap.BSSID = fields[0].ToUpper();
						new_ap.Channel = fields[1];
						new_ap.SignalLv = fields[2];
						new_ap.SSID = fields[3];
						m_form_handle.AddItemToAPListGridView(new_ap, false);
					}
				}
			}
			sr.Close();
			if (0 < m_monitor_map.Count)
			{
				m_form_handle.SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus.READY);
			}
			else
			{
				m_form_handle.SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus.WAITING);
			}
		}

		// EvtStopWLanApFinished
		public void OnStopWLanApFinished()
		{
			Thread.Sleep(1000);
			try
			{
				var item_list = m_signal_monitor.GetWLanSignal(1, (ushort)RSSI_MAX_INDEX);
				foreach (SignalMonitor.ApRSSIInfo item in item_list)
				{
					string bssid_str = item.BSSID.ToString();
					if (m_monitor_map.ContainsKey(bssid_str))
					{
						m_monitor_map[bssid_str].RSSIs = item.RSSIs;
					}
					// Set for every returned item, including ones not in the map, so the last
					// item's reading count wins; ResumeMonitor relies on this to carry on polling
					// from there.
					m_current_rssi_idx = (ushort)item.RSSIs.Count;
				}
				int idx = 0;
				foreach (var pair in m_monitor_map)
				{
					m_form_handle.DrawChart(idx++, m_start_time.ToString("yyyyMMdd'-'HH:mm:ss"), pair.Value);
				}
			}
			catch (Exception ex)
			{
				m_form_handle.ShowMessage(ex.Message, true);
			}
		}

		/// <summary>
		/// The BSSID is normalized first. The 10-AP cap applies only to new keys; an existing key
		/// gets its channel refreshed and its view item removed and added again.
		/// </summary>
		public void AddApToMonitorList(SignalMonitorViewDataModel.APListRowItem ap_item)
		{
			try
			{
				string ap_key = MACAddress.Parse(ap_item.BSSID).ToString();
				if (10 <= m_monitor_map.Count && !m_monitor_map.ContainsKey(ap_key))
				{
					m_form_handle.ShowMessageBox(m_Message13);
					return;
				}
				if (!m_monitor_map.ContainsKey(ap_key))
				{
					SignalMonitorViewDataModel.MonitorItem item = new SignalMonitorViewDataModel.MonitorItem();
					item.IsDisplay = true;
					item.DisplayColor = m_default_colors[m_monitor_map.Count];
					item.BSSID = ap_key;
					// A null SSID is stored as an empty string so later exports write text.
					item.SSID = string.IsNullOrEmpty(ap_item.SSID) ? "" : ap_item.SSID;
					item.Channel = ap_item.Channel;
					m_monitor_map.Add(ap_key, item);
					m_form_handle.AddMonitorListItem(item);
				}
				else 
				{
					m_monitor_map[ap_key].Channel = ap_item.Channel;
					m_form_handle.RemoveMonitorListItem(ap_key);
					m_form_handle.AddMonitorListItem(m_monitor_map[ap_key]);
				}
			}
			catch (Exception ex)
			{
				m_form_handle.ShowMessage(ex.Message, true);
			}
		}

		public void RemoveApFromMonitor(string bssid_str) 
		{
			bssid_str = MACAddress.Parse(bssid_str).ToString();
			if (m_monitor_map.ContainsKey(bssid_str))
			{
				m_monitor_map.Remove(bssid_str);
				m_form_handle.RemoveMonitorListItem(bssid_str);
			}
		}

		public void ModifyApDisplayColor(string bssid_str, Color display_color)
		{
			bssid_str = MACAddress.Parse(bssid_str).ToString();
			if (m_monitor_map.ContainsKey(bssid_str))
			{
				m_monitor_map[bssid_str].DisplayColor = display_color;
			}
		}

		/// <summary>
		/// Clears the map first, then the chart and the list in the view.
		/// </summary>
		public void ClearMonitorList()
		{
			m_monitor_map.Clear();
			m_form_handle.ClearChart();
			m_form_handle.ClearMonitorList();
		}

		// EvtShowMessage
		public void OnShowMessage(string msg)
		{
			m_form_handle.ShowMessage(msg, false);
		}

		/// <summary>
		/// The current list is cleared before reading, so a failed import leaves it empty or partly
		/// filled. Keys are the BSSIDs as stored in the file, not re-parsed, and a duplicate BSSID
		/// throws from Dictionary.Add and ends the import. m_start_time is not changed; the stored
		/// start time is only passed to DrawChart.
		/// </summary>
		public bool JsonDeserializeImport(string file_path)
		{
			try
			{
				ClearMonitorList();
				SignalMonitorViewDataModel.ExportData export_data;
				using (StreamReader sr = new StreamReader(file_path))
				{
					export_data = Newtonsoft.Json.JsonConvert.DeserializeObject<SignalMonitorViewDataModel.ExportData>(sr.ReadToEnd());
				}
				var idx = 0;
				foreach (var item in export_data.MonitorList)
				{
					m_monitor_map.Add(item.BSSID, item);
					m_form_handle.AddMonitorListItem(item);
					m_form_handle.DrawChart(idx++, export_data.StartTime, item);
				}
				return true;
			}
			catch (Exception ex)
			{
				m_form_handle.ShowMessage(ex.Message, true);
				return false;
			}
		}

		/// <summary>
		/// Writes the start time line, then two lines per AP: BSSID|SSID|channel|R,G,B and the
		/// comma-joined RSSI values. The file name, yyyyMMdd-HHmmss.rssi, is the same one
		/// JsonSerializeExport writes.
		/// </summary>
		public bool ExportRSSIToFile(string file_path)
		{
			try
			{
				string file_name = m_start_time.ToString("yyyyMMdd'-'HHmmss") + ".rssi";
				StreamWriter sw = new StreamWriter(file_path + "\\" + file_name);
				sw.WriteLine(m_start_time.ToString("yyyyMMdd'-'HH:mm:ss"));
				foreach (KeyValuePair<string, SignalMonitorViewDataModel.MonitorItem> kv in m_monitor_map)
				{
					string ap_info = kv.Value.BSSID + "|" + kv.Value.SSID + "|" + kv.Value.Channel + "|" + kv.Value.DisplayColor.R.ToString() + "," + kv.Value.DisplayColor.G.ToString() + "," + kv.Value.DisplayColor.B.ToString();
					sw.WriteLine(ap_info);
					ap_info = string.Join(",", kv.Value.RSSIs);
					sw.WriteLine(ap_info);
				}
				sw.Close();
				return true;
			}
			catch (Exception ex)
			{
				m_form_handle.ShowMessage(ex.Message, true);
				return false;
			}
		}

		/// <summary>
		/// Writes the start time and all monitor items as one UTF-8 JSON object, overwriting a file
		/// with the same name.
		/// </summary>
		public bool JsonSerializeExport(string file_path)
		{
			try
			{
				SignalMonitorViewDataModel.ExportData export_data = new SignalMonitorViewDataModel.ExportData();
				export_data.StartTime = m_start_time.ToString("yyyyMMdd'-'HH:mm:ss");
				export_data.MonitorList = m_monitor_map.Values.ToList();
				string file_name = m_start_time.ToString("yyyyMMdd'-'HHmmss") + ".rssi";
				using (System.IO.StreamWriter file = new System.IO.StreamWriter(file_path + "\\" + file_name, false, System.Text.Encoding.UTF8))
				{
					file.Write(Newtonsoft.Json.JsonConvert.SerializeObject(export_data));
				}
				return true;
			}
			catch (Exception ex)
			{
				m_form_handle.ShowMessage(ex.Message, true);
				return false;
			}
		}

		/// <summary>
		/// Returns false without clearing anything when the file is missing. The entries carry no
		/// SSID or readings, and keys are taken from the file as written.
		/// </summary>
		public bool LoadMonitorTempFile(string file_path)
		{
			if (!File.Exists(file_path))
			{
				return false;
			}
			try
			{
				ClearMonitorList();
				StreamReader sr = new StreamReader(file_path);
				string start_time = sr.ReadLine();
				// Reads the .mtp layout written by SaveMonitorToTempFile, one line per AP, and the
				// fields are BSSID|channel|R,G,B.
				while (!sr.EndOfStream)
				{
					string line = sr.ReadLine();
					var fields = line.Split('|');
					var rgb = fields[2].Split(',');
					var monitor_item = new SignalMonitorViewDataModel.MonitorItem { BSSID = fields[0], Channel = fields[1], DisplayColor = Color.FromArgb(int.Parse(rgb[0]), int.Parse(rgb[1]), int.Parse(rgb[2])), IsDisplay = true };
					m_monitor_map.Add(fields[0], monitor_item);
				}
				sr.Close();
				foreach (KeyValuePair<string, SignalMonitorViewDataModel.MonitorItem> kv in m_monitor_map)
				{
					m_form_handle.AddMonitorListItem(kv.Value);
				}
				return true;
			}
			catch (Exception ex)
			{
				m_form_handle.ShowMessage(ex.Message, true);
				return false;
			}
		}

		/// <summary>
		/// Writes to a relative path, so the file lands in the process working directory, named
		/// HHmmss.mtp from the start time.
		/// </summary>
		public bool SaveMonitorToTempFile()
		{
			try
			{
				StreamWriter sw = new StreamWriter(m_start_time.ToString("HHmmss") + ".mtp");
				sw.WriteLine(m_start_time.ToString("yyyyMMdd'-'HH:mm:ss"));
				foreach (KeyValuePair<string, SignalMonitorViewDataModel.MonitorItem> kv in m_monitor_map)
				{
					string ap_info = kv.Value.BSSID + "|" + kv.Value.Channel + "|" + kv.Value.DisplayColor.R.ToString() + "," + kv.Value.DisplayColor.G.ToString() + "," + kv.Value.DisplayColor.B.ToString();
					sw.WriteLine(ap_info);
				}
				sw.Close();
				return true;
			}
			catch (Exception ex)
			{
				m_form_handle.ShowMessage(ex.Message, true);
				return false;
			}
		}

		/// <summary>
		/// Looks up the key exactly as given, with no MACAddress normalization.
		/// </summary>
		public bool IsItemInList(string bssid)
		{
			return m_monitor_map.ContainsKey(bssid);
		}

		/// <summary>
		/// Rebuilds the monitor list from the device's record, restarts the SignalMonitor in resume
		/// mode and draws the readings already stored. If the device is still monitoring, the
		/// timers restart with the remaining time.
		/// </summary>
		private bool ResumeMonitor(SignalMonitor.MonitorInfo monitor_info)
		{
			try
			{
				foreach (SignalMonitor.ApRSSIInfo ap_rssi_info in monitor_info.ApList)
				{
					// The first AP with a known channel picks the band: a channel defined in
					// Channel_2G gives 2.4 GHz, any other gives 5 GHz.
					if(ap_rssi_info.Channel != 0)
					{
						var band = Enum.IsDefined(typeof(SignalMonitorViewDataModel.Channel_2G), (SignalMonitorViewDataModel.Channel_2G)ap_rssi_info.Channel) ? SignalMonitorViewDataModel.Band.Band_2G : SignalMonitorViewDataModel.Band.Band_5G;
						m_form_handle.SetBand(band);
						break;
					}
				}
				ClearMonitorList();
				m_form_handle.ClearChart();
				foreach (SignalMonitor.ApRSSIInfo ap_rssi_info in monitor_info.ApList)
				{
					var item = new SignalMonitorViewDataModel.MonitorItem { BSSID = ap_rssi_info.BSSID.ToString(), Channel = ap_rssi_info.Channel.ToString(), SSID = ap_rssi_info.SSID, DisplayColor = m_default_colors[m_monitor_map.Count], IsDisplay = true };
					m_monitor_map.Add(item.BSSID, item);
					m_form_handle.AddMonitorListItem(item);
				}
				m_start_time = monitor_info.StartTime;
				m_signal_monitor.StartMonitor(monitor_info.ApList, m_start_time, true);
				OnStopWLanApFinished();
				if (monitor_info.IsMonitor)
				{
					// Example: a start 100 s ago gives 800 s left. A start time in the future
					// gives more than 900, and the method returns without starting the timers.
					m_remain_time = DEFAULT_SCAN_PERIOD - (int)(DateTime.Now - m_start_time).TotalSeconds;
					if (DEFAULT_SCAN_PERIOD < m_remain_time)
					{
						return true;
					}
					m_query_delay = 0;
					if (m_timer.Enabled)
					{
						m_timer.Stop();
					}
					m_timer.Start();
					if (m_timer_rssi_query.Enabled)
					{
						m_timer_rssi_query.Stop();
					}
					m_timer_rssi_query.Start();
					m_form_handle.SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus.MONITORING);
				}
				return true;
			}
			catch (Exception ex)
			{
				m_form_handle.ShowMessage(ex.Message, true);
				return false;
			}
		}

		/// <summary>
		/// A device still monitoring and a device holding earlier data both go through
		/// ResumeMonitor; a null status or an empty AP list only shows the ready message.
		/// </summary>
		public void CheckMonitorApStatus()
		{
			var info = m_signal_monitor.GetApMonitorStatus();
			if (info != null && info.IsMonitor)
			{
				m_form_handle.ShowMessage(m_Message7, false);
				ResumeMonitor(info);
			}
			else if (info != null && 0 < info.ApList.Count)
			{
				m_form_handle.ShowMessage(m_Message8, false);
				ResumeMonitor(info);
			}
			else 
			{
				m_form_handle.ShowMessage(m_Message9, false);
			}
		}

		/// <summary>
		/// Returns null for an unknown key; the key must already be normalized.
		/// </summary>
		public SignalMonitorViewDataModel.MonitorItem GetMonitorAp(string bssid)
		{
			if (m_monitor_map.ContainsKey(bssid))
			{
				return m_monitor_map[bssid];
			}
			return null;
		}

		// Unit: ms
		public void SetQueryInterval(int interval)
		{
			if (m_timer_rssi_query != null)
			{
				m_timer_rssi_query.Interval = interval;
			}
		}

		/// <summary>
		/// Kept points are keyed by their X value as a float. A point already kept returns true
		/// without changes, and an unknown BSSID returns false. The Y value must fit in an sbyte,
		/// from -128 to 127.
		/// </summary>
		public bool AddRssiPointToKeep(string bssid, string ssid, DataPoint data_point)
		{
			if (IsRSSIPointKept(bssid, (float)data_point.XValue))
			{
				return true;
			}
			if (m_monitor_map.ContainsKey(bssid))
			{
				SignalMonitorViewDataModel.RSSIKeep keep = new SignalMonitorViewDataModel.RSSIKeep();
				keep.RSSI = Convert.ToSByte(data_point.YValues[0]);
				keep.Second = (float)Convert.ToDouble(data_point.XValue);
				keep.Annotation = data_point.ToolTip;
				m_monitor_map[bssid].KeepList.Add(keep.Second, keep);
				m_form_handle.AddRssiToKeepList(bssid, ssid, keep);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The float must match the stored key exactly, so callers should pass the X value that was
		/// kept.
		/// </summary>
		public bool RemoveRssiPointFromKeep(string bssid, float second)
		{
			if (IsRSSIPointKept(bssid, second))
			{
				m_monitor_map[bssid].KeepList.Remove(second);
				return true;
			}
			return false;
		}

		public bool IsRSSIPointKept(string bssid, float second)
		{
			return m_monitor_map.ContainsKey(bssid) && m_monitor_map[bssid].KeepList.ContainsKey(second);
		}

		public bool EditRssiPointAnnotation(string bssid, float second, string annotation)
		{
			if (m_monitor_map.ContainsKey(bssid) && m_monitor_map[bssid].KeepList.ContainsKey(second))
			{
				m_monitor_map[bssid].KeepList[second].Annotation = annotation;
				return true;
			}
			return false;
		}

		/// <summary>
		/// -70 dBm is the fixed lower edge. A bound below it means no usable interval; otherwise,
		/// for example, -65 gives "-70 dBm to -65 dBm". The text goes to both the message box and
		/// the status line.
		/// </summary>
		public void RoamingAnalysis()
		{
			IList<SignalMonitorViewDataModel.ValuePair<int>> regions = null;
			sbyte upper_bound = SignalProcess.CalculateRoamingUpperBound(m_monitor_map.Values.ToList(), out regions);
			m_form_handle.DrawRoamingAnalysis(upper_bound, -70, regions);
			string msg;
			if (upper_bound < -70)
			{
				msg = m_Message10;
			}
			else
			{
				msg = m_Message11.Replace("%UPPERBOUND%", upper_bound.ToString());
			}
			m_form_handle.ShowMessageBox(msg);
			m_form_handle.ShowMessage(msg, false);
		}

		/// <summary>
		/// Returns map keys in map order; StopMonitor uses the list to mark those APs in red.
		/// </summary>
		public IList<string> CheckNoSignalAPList()
		{
			List<string> no_signal_ap = new List<string>();
			foreach (KeyValuePair<string, SignalMonitorViewDataModel.MonitorItem> kv in m_monitor_map)
			{
				// first_rssi takes the first non-zero reading, not the largest
				// one. An AP is reported as having no signal only when every reading is 0 or it
				// has no readings at all.
				sbyte first_rssi = 0;
				foreach (var rs in kv.Value.RSSIs)
				{
					if (rs != 0)
					{
						first_rssi = rs;
						break;
					}
				}
				if (first_rssi == 0)
				{
					no_signal_ap.Add(kv.Key);
				}
			}
			return no_signal_ap;
		}
	}
}
