/*
 * Assigns channels to a group of managed APs on one band. AutoChannelSelect asks every AP for its
 * channel factor table, sums the tables per channel and picks three channels: widely spaced ones
 * on 2.4 GHz, or the three lowest totals on 5 GHz. It then repeats one round per AP. Each round
 * picks the next AP by how many of the three channels are under the factor threshold for it, then
 * by scan-table complexity. It has that AP set a channel, adds the AP's signal weight to the
 * factor tables of the APs that hear it, and removes it from the map. Requests go out to all APs
 * before any reply is awaited. Progress, messages and results leave through delegates, and several
 * of these are called without a null check.
 */
using System;
using System.Collections.Generic;
using EDGDeviceBase;
using EDGConfigBase;
using System.Linq;
using System.Threading;

using EDGCommon;

namespace SelvoNix {
    namespace WLanAutoChannel {

        public class WLanAutoChannel {
            //-----------------------------------------------------------------
            //  Delegate Method
            //-----------------------------------------------------------------

            public delegate void DelegateCompleted();
            public delegate void DelegateUpdateProgress(int progress);
            public delegate void DelegateRoundComplete(string dev_name, int channel_num);
            public delegate void DelegateShowMessage(string msg);

            //-----------------------------------------------------------------
            //  Public Member Variables
            //-----------------------------------------------------------------
            public bool IsCancel { get; set; }

            //-----------------------------------------------------------------
            //  Private Member Variables
            //-----------------------------------------------------------------
            private EnumWirelessBand m_band;
            /// <summary>
            /// Keyed by DeviceName. Each round removes the AP it configured, so the map ends empty
            /// after a full run, and later rounds see only unconfigured APs.
            /// </summary>
            private IDictionary<string, ApInfo> m_ap_map;
            /// <summary>
            /// Rebuilt at the start of every FindNextAPtoSetChannel call, because factor tables
            /// change between rounds.
            /// </summary>
            private IDictionary<Priority, IList<ApInfo>> m_priority_map;
            /// <summary>
            /// Scan tables are fetched only once per instance; later rounds reuse the tables that
            /// ModifyFactorTable edits.
            /// </summary>
            private bool m_is_scan_table_done;
            private int m_progress_step, m_progress_current;

            #region InfoMessage
            //---------------------------------------------------------------------
            // Inforamtion
            //---------------------------------------------------------------------
            private static string m_Message1 = "Auto Channel Depolyment - ";
            /// <summary>
            /// Defaults only: the constructor replaces all ten from the language node, and because
            /// the fields are static, the replaced texts are shared by every instance.
            /// </summary>
            private static string m_Message2 = "Completed.\n";
            private static string m_Message3 = "Fail to find the best 3 channels.";
            private static string m_Message4 = "Best 3 channels : ";
            private static string m_Message5 = "Process has been stopped by user.";
            private static string m_Message6 = "Fail to update AP factor table.";
            private static string m_Message7 = " get WLAN Cahnnel Fatctor Table failed.";
            private static string m_Message8 = "Channels already in use : ";
            private static string m_Message9 = " get WLAN Scan Table failed.";
            private static string m_Message10 = " set command SETWLANWIFIUP failed.";
            #endregion               

            //-----------------------------------------------------------------
            //  Delegate Event
            //-----------------------------------------------------------------
            public DelegateCompleted EvtCompleted;
            public DelegateShowMessage EvtShowMessage;
            public DelegateUpdateProgress EvtUpdateProgress;
            public DelegateRoundComplete EvtRoundComplete;
            //-----------------------------------------------------------------
            //  Private Member Functions
            //-----------------------------------------------------------------

            private void InitialProgress(int amount) {
                m_progress_current = 0;
                m_progress_step = (int)((100.0 / (1.0 * amount)) + 0.5);
                // Show Process bar
                EvtUpdateProgress(m_progress_current * m_progress_step);
            }

            /// <summary>
            /// Called once per AP in FindBest3Channel, once per AP in the first scan-table pass and
            /// once per round, which matches the three-per-AP amount set in AutoChannelSelect.
            /// </summary>
            private void IncreaseProgress() {
                // Show Process bar
                m_progress_current++;
                EvtUpdateProgress(m_progress_current * m_progress_step);
            }

            /// <summary>
            /// Tests the thresholds in order and lets the first one the signal is below decide,
            /// giving weights 0, 11, 12, 14 or 18; a signal at or above all four gets 18.
            /// </summary>
            private int CalculateApComplexity(int signal) {
                int factor = 0;

                if (signal < (int)Threshold.COMPLEX_THRESHOLD_79) {
                    factor = 0;
                }
                else if (signal < (int)Threshold.COMPLEX_THRESHOLD_69) {
                    factor = 11;
                }
                else if (signal < (int)Threshold.COMPLEX_THRESHOLD_59) {
                    factor = 12;
                }
                else if (signal < (int)Threshold.COMPLEX_THRESHOLD_49) {
                    factor = 14;
                }
                else {
                    factor = 18;
                }
                return factor;
            }

            /// <summary>
            /// Sums the per-signal weights over every entry, e.g. two entries weighted 11 and 18
            /// give 29; an empty table gives 0.
            /// </summary>
            private int CalculateApComplexity(IDictionary<MACAddress, SByte> scan_table) {
                try {
                    int complexity = 0;

                    // 1. Read each Signal Streangth from Scan Table
                    foreach (var signal_strength in scan_table.Values) {
                        complexity += CalculateApComplexity(signal_strength);
                    }

                    return complexity;
                }
                catch (Exception ex) {
                    throw new Exception(ex.Message);
                }
            }

            /// <summary>
            /// Treats list position p as channel p + 1 and tries every triple of positions 0..10
            /// spaced at least three apart, e.g. positions 0, 5, 10 stand for channels 1, 6, 11. It
            /// keeps the lowest summed factor. Because the test is strict, ties keep the first
            /// triple found. The list needs at least 11 entries, or indexing throws.
            /// </summary>
            private IList<byte> Cal35Best3Channel(IList<ushort> factor_table) {
                // 1. Init 3 channel & factor
                IList<byte> best3_channel = new List<byte>(3) { 0, 0, 0 };
                int best3_factor = int.MaxValue;

                // 2. Calculate best three channel for 3/5 channel
                for (int one = 0; one <= 4; one++) {
                    for (int two = one + 3; two <= 7; two++) {
                        for (int three = two + 3; three <= 10; three++) {
                            int cur_factor = factor_table[one] + factor_table[two] + factor_table[three];
                            if (cur_factor < best3_factor) {
                                best3_factor = cur_factor;                              
                                best3_channel[0] = (byte)(one + 1);
                                best3_channel[1] = (byte)(two + 1);
                                best3_channel[2] = (byte)(three + 1);
                            }
                        }
                    }
                }

                // 3. Return Result
                if(best3_factor == int.MaxValue) {
                    best3_channel.Clear();
                }
                return best3_channel;
            }

            /// <summary>
            /// Returns the keys of the three lowest summed factors; equal values keep their
            /// enumeration order. A table with fewer than three channels yields fewer entries, and
            /// AutoChannelSelect then throws m_Message3.
            /// </summary>
            private IList<byte> Cal35Best3Channel(IDictionary<uint, ushort> factor_table) {
                IList<byte> best3_channel = new List<byte>();

                foreach (var one_bin in factor_table.OrderBy(pair => pair.Value).Take(3)) {
                    best3_channel.Add((byte)one_bin.Key);
                }

                return best3_channel;
            }

            /// <summary>
            /// Counts how many of the three channels have a factor at or below FACTOR_THRESHOLD in
            /// this AP's own table, giving 0 to 3. The count is later cast to Priority and used as
            /// a key, so it must equal the value of a Priority member.
            /// </summary>
            private int CalApSettingPriority(ApInfo ap_info, IList<byte> best3_channel) {
                int priority = 0;
                foreach (var channel in best3_channel) {
                    if (ap_info.Ap.FactorTable[channel] <= (int)Threshold.FACTOR_THRESHOLD) {
                        priority++;
                    }
                }
                return priority;
            }

            /// <summary>
            /// All requests are sent before any reply is awaited, so the APs work in parallel. An
            /// AP whose request cannot be sent aborts the whole run with its name in the message.
            /// </summary>
            private IList<byte> FindBest3Channel() {
                // Get WLAN Channel Factor Table from all AP
                var get_factor_table_map = new Dictionary<string, AdvCommandInfo>();
                foreach (var ap in m_ap_map.Values) {
                    var adv_cmd_info = ap.Ap.AsyncGetWLanChannelFactor(m_band);
                    if (adv_cmd_info == null) {
                        throw new Exception(ap.Ap.DeviceName + m_Message7);
                    }
                    get_factor_table_map.Add(ap.Ap.DeviceName, adv_cmd_info);
                }
                
                // Apply each AP collect Channels, and calculate factor table
                IDictionary<uint, ushort> ret_factor_table = new Dictionary<uint, ushort>();

                // Sum up all of factor ,Ap[0]:CH1~12, Ap[1]:CH1~12  => sum of factor [0]+[1] :CH1~12
                foreach (var ap in m_ap_map.Values) {
                    IncreaseProgress();
                    UInt16 command_code;
                    // 2.4 GHz and 5 GHz use different command codes, and the wait must use the one
                    // that matches the request.
                    command_code = m_band == EnumWirelessBand.BAND_2G ? (UInt16)EDGCommon.AdvWirelessProtocol.GETWLANCHANNELFACTOR : (UInt16)EDGCommon.AdvWirelessProtocol.EX_GETWLANCHANNELFACTOR;

                    ap.Ap.WaitForReply(get_factor_table_map[ap.Ap.DeviceName], command_code);

                    // Factors are summed per channel key, e.g. AP A with 10 on channel 6 and AP B
                    // with 5 give 15. The total is kept as a ushort, so compound addition wraps
                    // past 65535.
                    foreach (var bin in ap.Ap.FactorTable) {
                        if (ret_factor_table.ContainsKey(bin.Key)) {
                            ret_factor_table[bin.Key] += bin.Value;
                        }
                        else {
                            ret_factor_table.Add(bin);
                        }
                    }
                }

                // Show used channel on GUI
                string channel_str = string.Empty;
                // Lists the channels with the highest summed factor first, at most five, each
                // followed by a comma, and appends "..." when more remain.
                var sort_factor_table = ret_factor_table.OrderBy(pair => pair.Value).Reverse();
                int count = 0;
                foreach (var pair in sort_factor_table.OrderBy(pair => pair.Value).Reverse()){
                    if (count++ < 5) {
                        channel_str += pair.Key.ToString() + ", ";
                    }
                    else {
                        channel_str += "...";
                        break;
                    }
                }
                // Called without a null check, so EvtShowMessage must be set before a run.
                EvtShowMessage(m_Message8 + channel_str);

                // Calculate by band
                if (m_band == EnumWirelessBand.BAND_2G) {
                    // On 2.4 GHz the values are passed as a list, so their enumeration order must
                    // follow the channel order for the list positions to mean channels.
                    return Cal35Best3Channel(ret_factor_table.Values.ToList());
                }
                else {
                    return Cal35Best3Channel(ret_factor_table);
                }
            }

            /// <summary>
            /// Regroups the remaining APs by setting priority. On the first call only, it fetches
            /// every scan table, keeps just the entries that belong to this group's own BSSIDs,
            /// computes each AP's complexity and then pauses 7 s. It returns the AP that is alone
            /// in the first non-empty group; in a larger group, it returns the one with the highest
            /// complexity.
            /// </summary>
            private string FindNextAPtoSetChannel(IList<byte> best3_channel) {
                // Reset Priority Dictionary
                m_priority_map.Clear();
                // Groups are added in Enum.GetValues order, ascending by value, which sets the
                // order in which the loop below checks them.
                foreach (var priority in Enum.GetValues(typeof(Priority))) {
                    m_priority_map.Add((Priority)priority, new List<ApInfo>());
                }
                // According Priority to store in Dictioary
                foreach (var ap_info in m_ap_map.Values) {
                    ap_info.SettingPriority = CalApSettingPriority(ap_info, best3_channel);
                    m_priority_map[(Priority)ap_info.SettingPriority].Add(ap_info);
                }

                // Refresh existed Other AP's best 3 channel, and calculate Ap Complexity
                if (!m_is_scan_table_done) {

                    // Collect others AP's Channel
                    IList<MACAddress> managed_bssids = new List<MACAddress>();
                    var get_scan_table_map = new Dictionary<string, AdvCommandInfo>();
                    foreach (var ap in m_ap_map.Values) {
                        var adv_cmd_info = ap.Ap.AsyncGetWLanScan(m_band);
                        if (adv_cmd_info == null) {
                            throw new Exception(ap.Ap.DeviceName + m_Message9);
                        }
                        get_scan_table_map.Add(ap.Ap.DeviceName, adv_cmd_info);
                        managed_bssids.Add(MACAddress.Parse(ap.Ap.GetBSSID(m_band)));
                    }

                    // Clean other AP's channel
                    foreach (var ap in m_ap_map.Values) {
                        IncreaseProgress();

                        ap.Ap.WaitForReply(get_scan_table_map[ap.Ap.DeviceName], (ushort)EDGCommon.AdvWirelessProtocol.GETWLANSCAN);

                        // Iterating a copied key array lets entries be removed from ScanTable
                        // inside the loop.
                        foreach (var scan_ap_bin in ap.Ap.ScanTable.Keys.ToArray()) {
                            bool status = true;
                            foreach (var managed_bssid in managed_bssids) {
                                // status stays true only when the scanned BSSID matches none of
                                // the managed APs, and such foreign entries are dropped.
                                status &= !managed_bssid.CompareTo(scan_ap_bin);
                            }
                            if (status) {
                                ap.Ap.ScanTable.Remove(scan_ap_bin);
                            }
                        }
                        // Complexity now counts only the signals of APs in this group.
                        ap.Complexity = CalculateApComplexity(ap.Ap.ScanTable);
                    }
                    m_is_scan_table_done = true;

                    // Sleep 7s for waiting other can setting before me
                    Thread.Sleep(7000);
                }

                // Find Priority Group
                var current_priority = Priority.NON;
                foreach (var one_bin in m_priority_map) {
                    if (one_bin.Value.Count == 0) continue;
                    else
                    {
                        current_priority = one_bin.Key;
                        if (1 == one_bin.Value.Count) {
                            return one_bin.Value.First().Ap.DeviceName;
                        }
                        else break;
                    }
                }

                // Exception
                if (Priority.NON == current_priority) {
                    // Every group is empty only when m_ap_map is empty.
                    throw new Exception("Priority is invalid.");
                }

                // Found invalide value in Group
                (m_priority_map[current_priority] as List<ApInfo>).Sort((x, y) => {
                    return x.Complexity.CompareTo(y.Complexity);
                });
                return m_priority_map[current_priority].Last().Ap.DeviceName;
            }

            /// <summary>
            /// Any exception from the AP is shown through EvtShowMessage and turned into -1 instead
            /// of stopping the run.
            /// </summary>
            private int SetAutoChannelSelectCommand(string ap_name, IList<byte> best3_channel) {
                try {
                    // Returns the channel the AP actually took, or -1 when it took none; such an AP
                    // is left out of the round event and ModifyFactorTable.
                    return m_ap_map[ap_name].Ap.SetWLanChannel(best3_channel, m_band);
                }
                catch (Exception ex) {
                    EvtShowMessage(ex.Message);
                    return -1;
                }
            }

            /// <summary>
            /// For every AP that heard the configured AP, adds that signal's weight to its factor
            /// for the chosen channel. For example, a signal weighted 14 raises that AP's factor on
            /// channel 6 by 14, which lowers channel 6's chance to count as good in later priority
            /// rounds. The entry is then removed so the signal is counted only once. A channel
            /// missing from a factor table throws, and the exception is rethrown with only its
            /// message.
            /// </summary>
            private bool ModifyFactorTable(string ap_name, int selected_channel) {
                try {
                    // Find AP in Map
                    MACAddress ap_mac = MACAddress.Parse(m_ap_map[ap_name].Ap.GetBSSID(m_band));

                    // Find AP in all AP Group
                    foreach (var ap_info in m_ap_map.Values) {
                        // Find AP Scan Table in ready to modify AP
                        foreach (var scan_mac in ap_info.Ap.ScanTable.Keys.ToArray()) {
                            // Find match AP & Modify Factor Table
                            if (ap_mac.CompareTo(scan_mac)) {
                                // Calculate AP modify factor, Update Factor Result
                                var factor = CalculateApComplexity(ap_info.Ap.ScanTable[scan_mac]);
                                // Update each AP Factor
                                ap_info.Ap.FactorTable[(uint)selected_channel] += (ushort)factor;
                                // Delete current configured AP in all Scan Table
                                ap_info.Ap.ScanTable.Remove(ap_mac);
                                break;
                            }
                        }
                    }

                    // Finished calculate
                    return true;
                }
                catch (Exception ex) {
                    throw new Exception(ex.Message);
                }
            }

            // Recover wifi up status
            private void SetAPWifiUp()
            {
                // Sends the command to every AP still in the map and only then waits for each
                // reply. An AP whose command cannot be sent aborts with its name before any wait.
                // A fixed 3 s pause follows the last reply.
                try
                {
                    // Send SETWLANWIFIUP command to all AP
                    var reset_wifi_cmd = new Dictionary<string, AdvCommandInfo>();
                    foreach (var ap in m_ap_map.Values)
                    {
                        var adv_cmd_info = ap.Ap.AsyncSetWLanWifiUp();
                        if (adv_cmd_info == null)
                        {
                            throw new Exception(ap.Ap.DeviceName + m_Message10);
                        }
                        reset_wifi_cmd.Add(ap.Ap.DeviceName, adv_cmd_info);
                    }

                    foreach (var ap in m_ap_map.Values)
                    {
                        ap.Ap.WaitForReply(reset_wifi_cmd[ap.Ap.DeviceName], (UInt16)EDGCommon.AdvWirelessProtocol.SETWLANWIFIUP);
                    }
                    System.Threading.Thread.Sleep(3000);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
            //---------------------------------------------------------------------
            // Constructor
            //---------------------------------------------------------------------
            public WLanAutoChannel(IList<DeviceBase> ap_list) {

                // Information
                var infos = AdvLanguage.GetDataNode("WLanAutoChannel");
                // Each lookup is passed the current static text.
                m_Message1  = infos["Message1"].GetString(m_Message1);
                m_Message2 = infos["Message2"].GetString(m_Message2);
                m_Message3 = infos["Message3"].GetString(m_Message3);
                m_Message4 = infos["Message4"].GetString(m_Message4);
                m_Message5 = infos["Message5"].GetString(m_Message5);
                m_Message6 = infos["Message6"].GetString(m_Message6);
                m_Message7 = infos["Message7"].GetString(m_Message7);
                m_Message8 = infos["Message8"].GetString(m_Message8);
                m_Message9 = infos["Message9"].GetString(m_Message9);
                m_Message10 = infos["Message10"].GetString(m_Message10);

                // Map keys are device names, so two devices with the same name make Add throw and
                // the constructor fail.
                m_ap_map = new Dictionary<string, ApInfo>();
                m_priority_map = new Dictionary<Priority, IList<ApInfo>>();
                foreach (var ap in ap_list) {
                    var ap_info = new ApInfo(ap);
                    m_ap_map.Add(ap.DeviceName, ap_info);
                }
            }

            /// <summary>
            /// The int is cast directly to EnumWirelessBand, while the message treats 0 as 2.4 GHz
            /// and any other value as 5 GHz.
            /// </summary>
            public void AutoChannelSelect(int band) {
                m_band = (EnumWirelessBand)band;
                try {
                    // 1. Find a best 3 Channel
                    EvtShowMessage(m_Message1 + (band == 0 ? "2.4GHz" : "5GHz"));
                    InitialProgress(m_ap_map.Count * 3);
                    IList<byte> best3_channel = FindBest3Channel();

                    // Throw Exception, if Best 3 channel result is invalid
                    if (3 != best3_channel.Count) {
                        throw new Exception(m_Message3);
                    }

                    // show best 3 channel
                    if (EvtShowMessage != null) {
                        EvtShowMessage(m_Message4+best3_channel[0].ToString() + ", " + best3_channel[1].ToString() + ", " + best3_channel[2].ToString());
                    }

                    // A cancel at this point throws before any AP is touched; the catch sees
                    // IsCancel and does not send the wifi up command.
                    if (IsCancel) {
                        // Cancel
                        throw new Exception(m_Message5);
                    }

                    // Sleep, waiting other can setting channel before me
                    Thread.Sleep(m_band == EnumWirelessBand.BAND_2G ? 5000 : 8000);

                    // 2. Number of channel amout is equal to Bin total amount
                    int ap_count = m_ap_map.Count;
                    // The loop count is fixed at the starting map size while each pass removes one
                    // AP, so every AP is configured exactly once.
                    for (int i = 0; i < ap_count; i++) {
                        // 3. Setting AP ‘ap_selected’ with the each ‘selected_channel’ in the list
                        string ap_selected = FindNextAPtoSetChannel(best3_channel);
                        // A cancel restores wifi on the APs still in the map, including the one
                        // just chosen, and then throws; the catch skips a second restore because
                        // IsCancel is set.
                        if (IsCancel) {
                            // Recover all wlan wifi up status
                            this.SetAPWifiUp();
                            throw new Exception(m_Message5);
                        }

                        var selected_channel = SetAutoChannelSelectCommand(ap_selected, best3_channel);
                        IncreaseProgress();
                        if (IsCancel) {
                            // Recover all wlan wifi up status
                            this.SetAPWifiUp();
                            throw new Exception(m_Message5);
                        }

                        // 4. Calculate Factor Table
                        if (selected_channel >= 0 && EvtRoundComplete != null) {
                            EvtRoundComplete(ap_selected, selected_channel);
                        }

               
                        // ModifyFactorTable either returns true or throws, so failures reach the
                        // general catch with the original message.
                        if (selected_channel >= 0 && !ModifyFactorTable(ap_selected, selected_channel)) {
                            throw new Exception(m_Message6);
                        }
                                         

                        // remove from filter one by one
                        m_ap_map.Remove(ap_selected);
                    }
                    // EvtShowMessage and EvtCompleted are called here without null checks;
                    // EvtCompleted fires only after the last round and a 5 s pause.
                    EvtShowMessage(m_Message2);
                    Thread.Sleep(5000);
                    EvtCompleted();

                }
                catch (System.Threading.ThreadAbortException) {
                }
                catch (System.Threading.ThreadStateException ex) {
                    // This case only reports the message and leaves the APs as they are.
                    if (EvtShowMessage != null) {
                        EvtShowMessage(ex.Message);
                    }

                }
                catch (Exception ex) {
                    if (EvtShowMessage!=null){
                        EvtShowMessage(ex.Message);
                    }
                    // A run stopped by an error, e.g. an AP that does not answer its scan, brings
                    // back the radios still waiting for their channel, as a cancel does.
                    if (!IsCancel) {
                        // A failure while restoring is ignored, so the message already shown stays
                        // the one the user sees.
                        try {
                            this.SetAPWifiUp();
                        }
                        catch (Exception) {
                        }
                    }
                }
            }
        }
    }
}
