/*
 * Runs a wireless packet capture on an access point and collects the capture files over FTP.
 * StartPeekPacket replaces any earlier FTP server with a new one on the device's LocalIP and a
 * random port. It creates a one-time account with random credentials rooted at the home folder and
 * sends these details with the start command. OnFTPFileUploadFinished renames each uploaded .pcap0
 * file to .pcap. StopPeekPacket sends the stop command and records the last file name the device
 * reports. The server started earlier is stopped once a file with that name prefix is present,
 * either at stop time or when its upload finishes.
 */
using EDGCommon;
using EDGConfigNew;
using EDGDeviceBase;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using TrivialFTP;

namespace SelvoNix
{
    class AirPeek
    {
        /// <summary>
        /// Folder the FTP account is rooted at and where StopPeekPacket looks for uploads; the
        /// constructor appends the device MAC, and StartPeekPacket may replace it with
        /// UploadFolder.
        /// </summary>
        private string m_ftp_home_path = Directory.GetCurrentDirectory() + "\\AirPeek";

        private WirelessAPClientBase m_ap;

        private FtpServer m_ftp_server;

        /// <summary>
        /// Name prefix of the final capture file, taken from the device at stop and compared with
        /// upload names to decide when to stop the server.
        /// </summary>
        private string m_last_file_name = string.Empty;

        public AirPeek(DeviceBase ap)
        {
            // The as cast leaves m_ap null if the device is not a WirelessAPClientBase, while the
            // MAC below is still read from ap.
            m_ap = ap as WirelessAPClientBase;
            // Colons are dropped so the MAC forms a valid folder name, e.g. AA:BB:CC:DD:EE:FF
            // becomes AABBCCDDEEFF.
            m_ftp_home_path = m_ftp_home_path + "\\" + ap.GetMACAddress(0).ToString().Replace(":", "");
        }

        /// <summary>
        /// Returns the first local IPv4 address on the same subnet as the device, or the device's
        /// LocalIP if none matches.
        /// </summary>
        private IPAddress AutoSelectFTPServerIP()
        {
            for (int i = 0; i < m_ap.EthPortAmount; i++)
            {
                IPAddress ap_subnetmask = m_ap.GetSubnetMask(i);
                IPAddress ap_ipaddress = IPAddress.Parse(m_ap.GetIPAddress(0));
                foreach (IPAddress ipaddress in AdvNetUtil.GetLocalIPs())
                {
                    if (ipaddress.AddressFamily == AddressFamily.InterNetwork)
                    {
                        // Byte order is reversed before conversion so all three values are built
                        // the same way and the mask lines up with both addresses.
                        UInt32 subnet = BitConverter.ToUInt32(ap_subnetmask.GetAddressBytes().Reverse().ToArray(), 0);
                        UInt32 net1 = BitConverter.ToUInt32(ipaddress.GetAddressBytes().Reverse().ToArray(), 0);
                        UInt32 net2 = BitConverter.ToUInt32(ap_ipaddress.GetAddressBytes().Reverse().ToArray(), 0);
                        if ((net2 & subnet) == (net1 & subnet))
                        {
                            return ipaddress;
                        }
                    }
                }
            }            
            return m_ap.LocalIP;
        }

        private string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            using (var rng = new RNGCryptoServiceProvider())
            {
                var buffer = new byte[4];
                return new string(Enumerable.Repeat(chars, length)
                    .Select(s =>
                    {
                        rng.GetBytes(buffer);
                        // Four random bytes form a UInt32, and the remainder modulo 62 picks one
                        // of the letters or digits.
                        return s[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)s.Length)];
                    }).ToArray());
            }
        }

        private UInt16 RandomUInt16(int min, int max)
        {
            Random random = new Random();
            // Random.Next excludes max, so the call with 10000 and 50000 yields a port from 10000
            // to 49999.
            return (UInt16)random.Next(min, max);
        }

        public bool StartPeekPacket(EDGConfigNew.StartWlanCapPkg.CapPacketParam cap_packet_param)
        {
            if (m_ftp_server != null)
            {
                m_ftp_server.Dispose();
                m_ftp_server = null;
            }
            UInt16 port = RandomUInt16(10000, 50000); //TCP: 0-1023 is System/well-known ports; 1024-49151 is User/Registered ports; 49152-65535 is private and dynamic ports.
            IPAddress ipaddress = m_ap.LocalIP;
            m_ftp_server = TrivialFtpAPI.CreateFtpServer(ipaddress, port);
            m_ftp_server.EvtClientDisconnect += OnFTPClientDisconnect;
            m_ftp_server.EvtFileUploadFinished += OnFTPFileUploadFinished;
            String random_text = RandomString(20);
            // The 20 random characters are split into two halves: characters 0-9 become the
            // user name and 10-19 the password, both on the server and in what the device is
            // sent.
            String username = random_text.Substring(0, 10);
            String password = random_text.Substring(10, 10);
            // An empty UploadFolder keeps the current path; a non-empty one replaces it for later
            // calls as well.
            m_ftp_home_path = string.IsNullOrEmpty(cap_packet_param.UploadFolder) ? m_ftp_home_path : cap_packet_param.UploadFolder;            
            m_ftp_server.CreateDisposableAccount(username, password, m_ftp_home_path);
            if (!m_ftp_server.IsRunning())
            {
                m_ftp_server.Start();
            }
            EDGConfigNew.StartWlanCapPkg.FtpInformation ftp_information = new StartWlanCapPkg.FtpInformation()
            {
                IP = ipaddress, 
                Port = port,
                UserName = System.Text.Encoding.ASCII.GetBytes(AdvString.Base64String(username)),
                Password = System.Text.Encoding.ASCII.GetBytes(AdvString.Base64String(password))
            };
            AdvCommandInfo startcap_cmdtag = m_ap.AsyncStartWlanCapPak(cap_packet_param, ftp_information);
            if (startcap_cmdtag == null)
            {
                throw new Exception();
            }
            m_ap.WaitForReply(startcap_cmdtag, (UInt16)EDGCommon.AdvWirelessProtocol.AsyncStartAirPeekRes);
            // The reply is not inspected here; the method returns true unless the command could
            // not be created.
            return true;
        }
        
        public bool StopPeekPacket()
        {
            AdvCommandInfo stopcap_cmdtag = m_ap.AsyncStopWlanCapPak();
            if (stopcap_cmdtag == null)
            {
                throw new Exception();
            }
            m_ap.WaitForReply(stopcap_cmdtag, (UInt16)EDGCommon.AdvWirelessProtocol.AsyncStopAirPeekRes);
            // If the last file has already arrived, the server is stopped now; otherwise
            // OnFTPFileUploadFinished stops it when that upload completes.
            m_last_file_name = m_ap.AirPeekRemainInfo.LastFileName;
            foreach(string filename in Directory.GetFiles(m_ftp_home_path))
            {
                // The prefix is the part before the first underscore, e.g. cap01_2G.pcap gives
                // cap01.
                if (Path.GetFileNameWithoutExtension(filename).Split('_')[0].Equals(m_last_file_name))
                {
                    m_ftp_server.Stop();
                    break;
                }
            }
            return true;
        }

        public void OnFTPFileUploadFinished(object sender, EventArgs e)
        {
            // The sender carries the full path of the uploaded file.
            string old_file_name = sender as string;
            string new_file_name = old_file_name.Replace(".pcap0", ".pcap");
            //first rename file .pcap0->.pcap
            if (!old_file_name.Equals(new_file_name))
            {
                FileInfo file = new FileInfo(old_file_name);
                file.CopyTo(new_file_name);
                file.Delete();
            }
            // The original name is used here, but removing the extension gives the same prefix as
            // the renamed file.
            if (Path.GetFileNameWithoutExtension(sender as string).Split('_')[0].Equals(m_last_file_name))
            {
                m_ftp_server.Stop();
            }
        }

        public void OnFTPClientDisconnect(object sender, EventArgs e)
        {
        }

        public bool GetPeekingStatus()
        {
            AdvCommandInfo status_cmdtag = m_ap.AsyncGetAirPeekStatusMsg();
            if (status_cmdtag == null)
            {
                throw new Exception();
            }
            m_ap.WaitForReply(status_cmdtag, (UInt16)EDGCommon.AdvWirelessProtocol.AsyncGetAirPeekStatusMsgRes);
            // True when either the 2.4 GHz or the 5 GHz band is still capturing.
            return m_ap.AirPeekStatus.Is2GPeeking | m_ap.AirPeekStatus.Is5GPeeking;            
        }
    }
}
