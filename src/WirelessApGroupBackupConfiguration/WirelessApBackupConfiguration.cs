/*
 * Backs up wireless AP configurations over FTP. For each AP it reuses or starts an FTP server on
 * the AP's local IP, creates an account with random credentials and asks the AP to upload its
 * configuration there. When an upload finishes, the callback copies the file to the save folder,
 * reports the device as finished by model and MAC, and drops its key from the pending list;
 * m_ftp_write_lock serialises that list between the callback and the start method. After all AP
 * replies are awaited, EvtAllDone fires only if no upload is still pending. Release stops every
 * server.
 */
using System;
using System.Linq;
using System.Net;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

using TrivialFTP;
using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix.WirelessApGroupBackupConfiguration
{
    internal class WirelessApBackupConfiguration
    {
        /// <summary>
        /// Servers kept across runs for reuse, one per local address as looked up in
        /// CreateFTPServer and StartBackupConfiguration; Release stops and clears them.
        /// </summary>
        IList<FtpServer> m_ftp_server_list = new List<FtpServer>();

        /// <summary>
        /// Serialises upload callbacks with each other and with the start method's changes to
        /// m_device_backup_list.
        /// </summary>
        object m_ftp_write_lock = new Object();
        /// <summary>
        /// Root directory given to every FTP account, so uploads land under it before being copied
        /// to m_save_folder.
        /// </summary>
        string m_ftp_home_path = Directory.GetCurrentDirectory() + @"\WirelessApCfg";
        string m_save_folder = "./";

        public DelegateShowMessage EvtShowMessage;
        public DelegateSetStatusByName EvtSetStatusByName;
        public DelegateSetStatusByModMac EvtSetStatusByModMac;
        public DelegateAllDone EvtAllDone;

        /// <summary>
        /// Keys of devices whose upload has not arrived yet; after all replies, EvtAllDone is
        /// raised only if this is empty.
        /// </summary>
        IList<string> m_device_backup_list = new List<string>();

        private string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            byte[] data = new byte[length * 4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(data);
            }
            // Four random bytes per character: each 4-byte group is read as a uint and taken
            // modulo 62 to index chars, so 20 characters use 80 bytes.
            return new string(Enumerable.Range(0, length).Select(i => chars[(int)(BitConverter.ToUInt32(data, i * 4) % (uint)chars.Length)]).ToArray());
        }

        private UInt16 RandomUInt16(int min, int max)
        {
            Random random = new Random();
            // Next excludes its upper bound, so (10000, 50000) yields ports 10000 to 49999.
            return (UInt16)(random.Next(min, max));
        }

        public WirelessApBackupConfiguration()
        {
        }
        
        public delegate void DelegateShowMessage(string msg, string title);
        public delegate void DelegateSetStatusByName(string dev_name, DeviceStatus status, string msg = null);
        public delegate void DelegateSetStatusByModMac(string model_name, string part_mac, DeviceStatus status, string msg = null);
        public delegate void DelegateAllDone();

        /// <summary>
        /// Returns true at once if a server already listens on ip, so repeated calls for one
        /// address start only one server; any exception while creating or starting returns false
        /// and adds nothing.
        /// </summary>
        public bool CreateFTPServer(IPAddress ip)
        {
            foreach (FtpServer svr in m_ftp_server_list)
            {
                if (svr.GetServerEndPoint().Address.Equals(ip))
                {
                    return true;
                }
            }
            try
            {
                FtpServer ftp_server = TrivialFtpAPI.CreateFtpServer(ip, RandomUInt16(10000,50000));
                ftp_server.EvtFileUploadFinished += new System.EventHandler(OnFTPFileUploadFinished);
                ftp_server.Start();
                m_ftp_server_list.Add(ftp_server);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void OnFTPFileUploadFinished(object sender, EventArgs e)
        {
            lock (m_ftp_write_lock)
            {
                // sender carries the uploaded file's path; for example, Model_112233.cfg gives the
                // name Model_112233, model "Model" and MAC part "112233", the key the start method
                // stores.
                string file_name = Path.GetFileNameWithoutExtension(sender as string);
                string model_name = file_name.Split('_')[0];
                string mac = file_name.Split('_')[1];

                // Overwrites any earlier copy with the same name in the save folder.
                File.Copy(sender as string, m_save_folder + @"\" + Path.GetFileName(sender as string), true);

                EvtSetStatusByModMac.Invoke(model_name, mac, DeviceStatus.FINISHED);

                // Removing the key marks this device's upload as received.
                if (m_device_backup_list.Contains(file_name))
                {
                    m_device_backup_list.Remove(file_name);
                }
            }
        }

        /// <summary>
        /// After this, the next backup creates new servers on new random ports.
        /// </summary>
        public void Release()
        {
            if (m_ftp_server_list != null)
            {
                foreach (FtpServer svr in m_ftp_server_list)
                {
                    if (svr.IsRunning())
                    {
                        svr.Stop();
                    }
                }
                m_ftp_server_list.Clear();
            }
        }

        /// <summary>
        /// Returns false for an empty list or any exception; true means requests were sent and
        /// replies awaited, not that every upload arrived. A device that is not a
        /// WirelessAPClientBase fails the foreach cast and ends in the catch.
        /// </summary>
        public bool StartBackupConfiguration(string save_path, IList<DeviceBase> ap_list)
        {
            bool result = false;
            if (ap_list.Count == 0)
            {
                return result;
            }

            // Set before any AP is asked to upload, because the upload callback reads it to place
            // copies.
            m_save_folder = save_path;
            // Entries that a device of an earlier run never uploaded are dropped, or the list would
            // never empty again.
            lock (m_ftp_write_lock)
            {
                m_device_backup_list.Clear();
            }

            try
            {
                // Keyed by device, as two APs may share a name.
                Dictionary<DeviceBase, AdvCommandInfo> cmd_table = new Dictionary<DeviceBase, AdvCommandInfo>();

                //Allocate servers to every AP classified by local IP.
                foreach (WirelessAPClientBase ap in ap_list)
                {
                    //find server by local ip
                    FtpServer target_server = null;
                    foreach (FtpServer server in m_ftp_server_list)
                    {
                        if (server.GetServerEndPoint().Address.Equals(ap.LocalIP))
                        {
                            target_server = server;
                            break;
                        }
                    }

                    if (target_server == null)
                    {
                        // No server exists for this local IP yet, so one is created, hooked to the
                        // upload callback and kept for later APs on that address.
                        target_server = TrivialFtpAPI.CreateFtpServer(ap.LocalIP, RandomUInt16(10000, 50000));
                        target_server.EvtFileUploadFinished += new System.EventHandler(OnFTPFileUploadFinished);

                        if (!target_server.IsRunning())
                        {
                            target_server.Start();
                        }
                        m_ftp_server_list.Add(target_server);
                    }

                    // The 20 characters split into a 10-character user name and a 10-character
                    // password.
                    string random_string = RandomString(20); //create random user name and password
                    string user = random_string.Substring(0, 10);
                    string pwd = random_string.Substring(10, 10);

                    // Each AP gets its own account on the chosen server, rooted at
                    // m_ftp_home_path.
                    target_server.CreateDisposableAccount(user, pwd, m_ftp_home_path);

                    // Credentials reach the AP Base64-encoded and then as ASCII bytes.
                    EDGConfigNew.WirelessConfigBackupRestore.FtpInformation ftp_info = new EDGConfigNew.WirelessConfigBackupRestore.FtpInformation()
                    {
                        IP = target_server.GetServerEndPoint().Address, 
                        Port = (UInt16)target_server.GetServerEndPoint().Port, 
                        UserName = Encoding.ASCII.GetBytes(AdvString.Base64String(user)), 
                        Password = Encoding.ASCII.GetBytes(AdvString.Base64String(pwd))
                    };

                    AdvCommandInfo cmd_info = ap.AsyncBackupConfiguration(ftp_info);

                    // A null command leaves the AP out of both cmd_table and the pending list, so
                    // neither the reply wait nor EvtAllDone considers it.
                    if (cmd_info == null)
                    {
                        EvtSetStatusByName?.Invoke(ap.DeviceName, DeviceStatus.FAILED);
                        continue;
                    }

                    cmd_table.Add(ap, cmd_info);

                    // The key is type name, underscore and the MAC with colons stripped and its
                    // first six hex digits dropped, e.g. AA:BB:CC:11:22:33 gives Model_112233,
                    // matching the uploaded file name. The upload callbacks remove from the list
                    // under the lock.
                    lock (m_ftp_write_lock)
                    {
                        m_device_backup_list.Add(ap.DeviceTypeName + "_" + ap.GetMACAddress(0).ToString().Replace(":", "").Remove(0, 6));
                    }

                    EvtSetStatusByName?.Invoke(ap.DeviceName, DeviceStatus.BACKUPING);
                }

                // Replies are awaited only after every request is sent, so the APs upload in
                // parallel while this loop waits on each in turn.
                foreach (WirelessAPClientBase ap in ap_list)
                {
                    if (cmd_table.ContainsKey(ap))
                    {
                        ap.WaitForReply(cmd_table[ap], (ushort)AdvWirelessProtocol.BACKUP_CONFIGURATION_RES);
                        // This reflects the AP's reply; the upload callback reports the same
                        // device separately by model and MAC.
                        if (ap.BackupReply == true)
                        {
                            EvtSetStatusByName?.Invoke(ap.DeviceName, DeviceStatus.FINISHED);
                        }
                        else
                        {
                            EvtSetStatusByName?.Invoke(ap.DeviceName, DeviceStatus.FAILED);
                        }
                    }
                }

                // Any upload still pending here leaves EvtAllDone unraised by this method.
                if (m_device_backup_list.Count == 0)
                {
                    EvtAllDone?.Invoke();
                }
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
    }
}
