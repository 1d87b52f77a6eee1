/*
 * Drives the signal scan and monitoring commands of one wireless AP. ScanWLanApSignal starts a
 * local FTP server with a throwaway random account and sends the scan command carrying the FTP
 * details. It waits for the reply and then reports the file path that the upload handler recorded
 * meanwhile. StartMonitor sends the BSSIDs to watch and keeps the caller's list; GetWLanSignal
 * then queries each slot by 1-based index and writes the RSSIs back into those same objects, so
 * StartMonitor must run first. StopMonitor and GetApMonitorStatus each send a command and wait for
 * its reply before reading the AP's reply properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using EDGCommon;
using EDGConfigNew;
using EDGDeviceBase;
using TrivialFTP;

namespace SelvoNix {
    internal class SignalMonitor {
        //---------------------------------------------------------------------
        //  DataStructure & Enum
        //---------------------------------------------------------------------
        public class ApRSSIInfo
        {
            /// <summary>
            /// An all-zero BSSID marks an unused slot: GetWLanSignal and GetApMonitorStatus skip
            /// entries that still hold it.
            /// </summary>
            public MACAddress BSSID { get; set; } = MACAddress.Parse("00:00:00:00:00:00");
            public byte Channel { get; set; }
            /// <summary>
            /// GetWLanSignal replaces this list with the AP's list rather than appending to it.
            /// </summary>
            public List<SByte> RSSIs { get; set; } = new List<SByte>();

            public string SSID { get; set; } = string.Empty;
        }

        public class MonitorInfo {
            public bool IsMonitor { get; set; }
            public DateTime StartTime { get; set; }
            /// <summary>
            /// GetApMonitorStatus fills this with one entry per non-empty slot the AP reports.
            /// </summary>
            public IList<ApRSSIInfo> ApList { get; set; } = new List<ApRSSIInfo>();
        }

        /// <summary>
        /// The numeric value is sent unchanged as the Band byte of the FTP information.
        /// </summary>
        public enum WLanBand : ushort {
            Band_2G = 0,
            Band_5G = 1,
        }

        //---------------------------------------------------------------------
        //  Delegate Method
        //---------------------------------------------------------------------
        public delegate void DelegateShowMessage(string msg);
        /// <summary>
        /// Receives the path of the file uploaded during a scan; it is raised only when an upload
        /// was recorded before the scan reply returned.
        /// </summary>
        public delegate void DelegateScanWLanApFinished(string file_path);
        public delegate void DelegateStopWLanApFinished();

        //---------------------------------------------------------------------
        //  Member variables
        //---------------------------------------------------------------------
        private EDGDeviceBase.WirelessAPClientBase m_ap;

        /// <summary>
        /// Created anew for each scan; a server left from an earlier scan is disposed before the
        /// new one is made.
        /// </summary>
        private FtpServer m_ftp_server;

        /// <summary>
        ///  用來保存，開始監測時，傳入的AP list
        /// </summary>
        private IList<ApRSSIInfo> m_ap_rssi_info_list;

        //---------------------------------------------------------------------
        // Public Static constant data
        //---------------------------------------------------------------------
        public static readonly string WLanScanFile = "wlanScan.txt";

        //---------------------------------------------------------------------
        // Asynchronous Callback Method
        //---------------------------------------------------------------------
        public DelegateShowMessage EvtShowMessage;
        /// <summary>
        /// Both callbacks are invoked with ?., so leaving them unset is allowed.
        /// </summary>
        public DelegateScanWLanApFinished EvtScanWLanApFinished;
        public DelegateStopWLanApFinished EvtStopWLanApFinished;

        //---------------------------------------------------------------------
        // Private Member Functions
        //---------------------------------------------------------------------
        private void GetWlanSignalData() {
        }

        /// <summary>
        /// Each character comes from four fresh random bytes read as a uint and reduced modulo the
        /// 62-character alphabet, e.g. a value of 65 gives 65 % 62 = 3, which picks 'D'.
        /// </summary>
        private string RandomString(int length) {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            char[] result = new char[length];
            using (var rng = new RNGCryptoServiceProvider()) {
                byte[] buffer = new byte[4];
                for (int i = 0; i < length; i++) {
                    rng.GetBytes(buffer);
                    result[i] = chars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length)];
                }
            }
            return new string(result);
        }

        /// <summary>
        /// Random.Next excludes max, so a call with 10000 and 50000 yields 10000 to 49999.
        /// </summary>
        private ushort RandomUInt16(int min, int max) {
            return (ushort)new Random().Next(min, max);
        }

        /// <summary>
        /// Returns the first local IPv4 address that lies in the AP's subnet, using each Ethernet
        /// port's subnet mask in turn; if no local address matches, the AP's LocalIP is returned.
        /// </summary>
        private IPAddress AutoSelectFTPServerIP() {
            for (int i = 0; i < m_ap.EthPortAmount; i++) {
                IPAddress subnet_mask = m_ap.GetSubnetMask(i);
                IPAddress ap_ip = IPAddress.Parse(m_ap.GetIPAddress(0));
                foreach (IPAddress local_ip in AdvNetUtil.GetLocalIPs()) {
                    if (local_ip.AddressFamily == AddressFamily.InterNetwork) {
                        uint mask_value = BitConverter.ToUInt32(subnet_mask.GetAddressBytes().Reverse().ToArray(), 0);
                        uint local_value = BitConverter.ToUInt32(local_ip.GetAddressBytes().Reverse().ToArray(), 0);
                        uint ap_value = BitConverter.ToUInt32(ap_ip.GetAddressBytes().Reverse().ToArray(), 0);
                        if ((ap_value & mask_value) == (local_value & mask_value)) {
                            return local_ip;
                        }
                    }
                }
            }
            return m_ap.LocalIP;
        }

        //---------------------------------------------------------------------
        // Constructor
        //---------------------------------------------------------------------
        public SignalMonitor(DeviceBase ap) {
            this.m_ap = ap as WirelessAPClientBase;
            // The field initializer has already set the path to the current directory plus \RSSI,
            // so a MAC of 00:11:22:33:44:55 gives ...\RSSI\001122334455, a separate upload folder
            // per AP.
            this.m_ftp_home_path = m_ftp_home_path + "\\" + ap.GetMACAddress(0).ToString().Replace(":", "");
        }

        /// <summary>
        /// Blocks until the AP answers the scan command, then returns the AP's ScanSignalReply; the
        /// FTP server is stopped on every path, including when sending the command throws.
        /// </summary>
        public bool ScanWLanApSignal(WLanBand band) {
            if(m_ftp_server != null)
            {
                m_ftp_server.Dispose();
                m_ftp_server = null;
            }

            // FTP random account
            string ftp_user_name, ftp_password;
            ushort port;
            IPAddress ip;
            port = RandomUInt16(10000, 50000);
            // The server listens on the AP's LocalIP, and the same address is sent to the AP as
            // the upload target.
            ip = m_ap.LocalIP; //AutoSelectFTPServerIP() 用此方法可以自動找到AP與NB遠端連線時，替NB自動選擇FTP Server IP
            m_ftp_server = TrivialFtpAPI.CreateFtpServer(ip, port);
            m_ftp_server.EvtFileUploadFinished += OnFTPFileUploadFinished;
            // One 20-character string is split into a 10-character user name and a 10-character
            // password.
            string user_and_password = RandomString(20);
            ftp_user_name = user_and_password.Substring(0, 10);
            ftp_password = user_and_password.Substring(10, 10);
            // The account's home is the per-AP folder built in the constructor, so the uploaded
            // file lands there.
            m_ftp_server.CreateDisposableAccount(ftp_user_name, ftp_password, m_ftp_home_path);

            // Start FTP Server
            if (!m_ftp_server.IsRunning()) {
                m_ftp_server.Start();
            }

            // The credentials travel as the ASCII bytes of their Base64 text, not as raw
            // characters.
            ScanWLanSignalApMsg.FtpInformation ftp_info = new ScanWLanSignalApMsg.FtpInformation() {
                IP = ip,
                Port = port,
                Band = (byte)band,
                UserName = Encoding.ASCII.GetBytes(AdvString.Base64String(ftp_user_name)),
                Password = Encoding.ASCII.GetBytes(AdvString.Base64String(ftp_password)),
            };

            // Only a file uploaded for this scan is reported.
            m_upload_file = string.Empty;

            try {
                // Send command
                AdvCommandInfo adv_cmd_info = m_ap.AsyncScanWLanSignalApMSG(ftp_info);
            
                if (adv_cmd_info == null) {
                    // A command that could not be sent raises here; the finally still stops the
                    // server, and the exception reaches the caller.
                    throw new Exception();
                }

                // m_upload_file is read only after this wait returns, so an upload that finishes
                // after the reply fires no event.
                m_ap.WaitForReply(adv_cmd_info, (UInt16)EDGCommon.AdvWirelessProtocol.SCANWLANSIGNALAP);

                if (!string.IsNullOrEmpty(m_upload_file))
                {
                    EvtScanWLanApFinished?.Invoke(m_upload_file);
                }
            }
            finally {
                // Stop FTP Server, also when the scan failed
                m_ftp_server.Stop();
            }

            // ScanSignalReply is set by the AP object's reply handling, not by this method.
            return m_ap.ScanSignalReply;
        }

        /// <summary>
        /// The sender is taken as the uploaded file's path; a sender that is not a string gives
        /// null, which the later IsNullOrEmpty check treats as no upload.
        /// </summary>
        public void OnFTPFileUploadFinished(object sender, EventArgs e) {
            // Call back say upload finished already
            m_upload_file = sender as string;
        }

        /// <summary>
        /// Stops the FTP server only if it is still running, so repeated disconnects do no harm.
        /// </summary>
        public void OnFTPClientDisconnect(object sender, EventArgs e)
        {
            if (m_ftp_server.IsRunning())
            {
                m_ftp_server.Stop();
            }
        }

        /// <summary>
        /// Converts each entry into a command record, with the SSID as ASCII bytes, and keeps a
        /// reference to the caller's list, so later GetWLanSignal calls update the caller's own
        /// objects. With is_resume set, nothing is sent and only the list is kept, for reading
        /// results from a monitor already running on the AP. It returns true in every case.
        /// </summary>
        public bool StartMonitor(IList<ApRSSIInfo> ap_list, DateTime start_time, bool is_resume = false) {
            // Set AP monitor 
            IList<SetSignalApMsg.ApInfo> monitor_list = new List<SetSignalApMsg.ApInfo>();
            foreach(var one in ap_list) {
                var monitor_one = new SetSignalApMsg.ApInfo();
                monitor_one.BSSID = one.BSSID;
                monitor_one.Channel = one.Channel;
                monitor_one.SSID = Encoding.ASCII.GetBytes(one.SSID);
                monitor_list.Add(monitor_one);
            }

            // Save monitor list
            m_ap_rssi_info_list = ap_list;

            if (!is_resume)
            {
                // The command is sent without waiting for its reply.
                m_ap.AsyncSetSignalApMSG(monitor_list, start_time);
            }

            

            return true;
        }

        /// <summary>
        /// Waits for the AP to acknowledge the stop, then raises EvtStopWLanApFinished and returns
        /// true.
        /// </summary>
        public bool StopMonitor() {
            // Stop ap scan
            AdvCommandInfo adv_cmd_info = m_ap.AsyncStopSignalApMSG();
            m_ap.WaitForReply(adv_cmd_info, (UInt16)EDGCommon.AdvWirelessProtocol.STOPSIGNALAP);
            EvtStopWLanApFinished?.Invoke();
            return true;
        }

        /// <summary>
        /// Queries one slot per kept entry, numbered from 1 in list order; empty-BSSID entries are
        /// skipped but still use up their number, so entry i always maps to slot i + 1. Results are
        /// applied only when the returned BSSID matches the entry, and a channel is filled in only
        /// when the entry has none. Calling this before StartMonitor raises an Exception.
        /// </summary>
        public IList<ApRSSIInfo> GetWLanSignal(UInt16 rssi_begin, UInt16 rssi_end) {
            try
            {
                // Get result
                for (int i = 0; i < m_ap_rssi_info_list.Count; i++) {
                    if (m_ap_rssi_info_list[i].BSSID.CompareTo(MACAddress.Parse("00:00:00:00:00:00"))) continue;
                    var ap_cmd_info = m_ap.AsyncGetWLanSignalApMSG(i + 1, rssi_begin, rssi_end);
                    if (ap_cmd_info != null) {
                        m_ap.WaitForReply(ap_cmd_info, (UInt16)EDGCommon.AdvWirelessProtocol.GETWLANSIGNALAP);
                        if (m_ap.ScanedRSSIInfo != null) {
                            if (m_ap_rssi_info_list[i].BSSID.CompareTo(m_ap.ScanedRSSIInfo.BSSID)) {
                                m_ap_rssi_info_list[i].RSSIs = m_ap.ScanedRSSIInfo.RSSIs;
                                if(m_ap_rssi_info_list[i].Channel == 0) {
                                    m_ap_rssi_info_list[i].Channel = m_ap.ScanedRSSIInfo.Channel;
                                }
                            }
                        }
                    }
                }

                // An empty kept list gives null rather than an empty list.
                return (m_ap_rssi_info_list.Count > 0) ? m_ap_rssi_info_list : null;
            }
            catch (Exception ex) {
                // Rethrowing this way keeps only the message; the original exception type and
                // stack trace are lost.
                throw new Exception(ex.Message);
            }
        }

        public bool ShowStrengthDataFromFile(string file_name) {
            return false;
        }

        /// <summary>
        /// Returns null if the command or the parsing throws. StartTime and IsMonitor are copied
        /// only inside the loop, so when every slot is empty the result keeps its defaults: false
        /// and DateTime.MinValue.
        /// </summary>
        public MonitorInfo GetApMonitorStatus() {
            // Read monitor data from file
            try {
                AdvCommandInfo adv_cmd_info = m_ap.AsyncGetMonitorApInfoMsg();
                m_ap.WaitForReply(adv_cmd_info, (UInt16)EDGCommon.AdvWirelessProtocol.GETMONITORAPINFO);

                MonitorInfo monitor = new MonitorInfo();

                foreach (var one in m_ap.MonitorApStatus.MonitoredList) {
                    if(!one.BSSID.CompareTo(MACAddress.Parse("00:00:00:00:00:00"))) {
                        var ap_info = new ApRSSIInfo() {
                            BSSID = one.BSSID,
                            Channel = one.Channel,
                            SSID = Encoding.ASCII.GetString(one.SSID).TrimEnd('\0'),
                        };
                        monitor.ApList.Add(ap_info);
                        monitor.StartTime = m_ap.MonitorApStatus.StartTime;
                        monitor.IsMonitor = m_ap.MonitorApStatus.IsMonitor;
                    }
                }
                return monitor;
            }
            catch(Exception) {
                return null;
            } 
        }


        /// <summary>
        /// Field initializers run before the constructor body, so this value is already set when
        /// the constructor appends the MAC folder.
        /// </summary>
        private readonly string m_ftp_home_path = Directory.GetCurrentDirectory() + "\\RSSI";

        // Upload file
        private string m_upload_file = string.Empty;
    }
}
