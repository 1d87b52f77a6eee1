/*
 * Restores saved configurations onto a batch of wireless APs by serving the files over FTP. For
 * each AP it reuses or starts an FtpServer bound to the AP's local IP on a random port, adds a
 * one-time account rooted in the WirelessApCfg folder under the current directory, copies the
 * configuration file there and sends an asynchronous restore command. A second pass waits for each
 * reply and reports RESTARTING or FAILED through the delegates. Servers stay in the list across
 * calls until Release stops and removes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using EDGCommon;
using EDGConfigNew.WirelessConfigBackupRestore;
using EDGDeviceBase;
using TrivialFTP;

namespace SelvoNix.WirelessApGroupRestoreConfiguration
{
	internal class WirelessApRestoreConfiguration
	{
		#region Delegate

		public delegate void DelegateShowMessage(string msg, string title);
		public DelegateShowMessage EvtShowMessage = null;

		public delegate void DelegateSetStatusByName(string dev_name, DeviceStatus status);
		public DelegateSetStatusByName EvtSetStatusByName = null;

		public delegate void DelegateDeviceRestart(string dev_name);
		public DelegateDeviceRestart EvtDeviceRestart = null;

		#endregion

		#region Private data


		/// <summary>
		/// Each cryptographically random byte is mapped onto one of the 62 letters and digits by
		/// taking it modulo 62; byte 65, for example, gives index 3, 'D'.
		/// </summary>
		string RandomString(int length)
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			byte[] data = new byte[length];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(data);
			}
			return new string(data.Select(b => chars[b % chars.Length]).ToArray());
		}
		/// <summary>
		/// The upper bound is exclusive, so (10000, 50000) gives ports 10000 to 49999, which fit in
		/// a ushort.
		/// </summary>
		ushort RandomUInt16(int min, int max)
		{
			Random random = new Random();
			return (ushort)random.Next(min, max);
		}

		private IList<FtpServer> m_ftp_server_list = new List<FtpServer>();
		/// <summary>
		/// Fixed from the current directory at the moment this object is constructed.
		/// </summary>
		private string m_ftp_home_path = Directory.GetCurrentDirectory() + "\\WirelessApCfg";


		#endregion

		#region Public API

		public WirelessApRestoreConfiguration()
		{

		}
		/// <summary>
		/// Stops servers that are still running and clears the list, so later calls create new
		/// servers.
		/// </summary>
		public void Release()
		{
			if (null != m_ftp_server_list)
			{
				foreach (var item in m_ftp_server_list)
				{
					if (item.IsRunning())
					{
						item.Stop();
					}
				}
				m_ftp_server_list.Clear();
			}
		}

		/// <summary>
		/// 建立FTP Server and Start
		/// </summary>
		public bool CreateFTPServer(IPAddress ip)
		{
			// One server per local address; an address that already has a server counts as
			// success.
			foreach (var item in m_ftp_server_list)
			{
				if (item.GetServerEndPoint().Address.Equals(ip))
				{
					return true;
				}
			}
			try
			{
				// If creating or starting fails, nothing is added to the list and the method
				// returns false.
				FtpServer ftp_server = TrivialFtpAPI.CreateFtpServer(ip, RandomUInt16(10000, 50000));
				ftp_server.Start();
				m_ftp_server_list.Add(ftp_server);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}



		public bool StartRestoreConfiguration(IList<RestoreInfo> restore_list)
		{
			bool result = false;
			// An empty list does nothing and returns false.
			if (0 == restore_list.Count)
			{
				return result;
			}
			try
			{
				// Keyed by device, as two APs may share a name.
				Dictionary<DeviceBase, AdvCommandInfo> adv_command_map = new Dictionary<DeviceBase, AdvCommandInfo>();
				// Each file's path and the name it is served under from the FTP home folder.
				Dictionary<string, string> copied_files = new Dictionary<string, string>();
				// A device listed twice makes adv_command_map.Add throw, so the whole call returns
				// false after earlier commands were already sent.
				foreach (RestoreInfo restore_item in restore_list)
				{
					WirelessAPClientBase device = restore_item.Ap as WirelessAPClientBase;
					FtpServer ftp_server = null;

					foreach (var each_ftp_server in m_ftp_server_list)
					{
						// The server is matched by the device's LocalIP, the local address facing
						// that AP.
						if(each_ftp_server.GetServerEndPoint().Address.Equals(device.LocalIP))
						{
							ftp_server = each_ftp_server;
							break;
						}
					}
					if(null == ftp_server)
					{
						ftp_server = TrivialFtpAPI.CreateFtpServer(device.LocalIP, RandomUInt16(10000, 50000));
						if (!ftp_server.IsRunning())
						{
							ftp_server.Start();
						}
						m_ftp_server_list.Add(ftp_server);
					}

					// Twenty random characters are split so the first ten become the username and
					// the last ten the password, giving each AP its own account.
					string random_str = RandomString(20);
					string username = random_str.Substring(0, 10);
					string password = random_str.Substring(10, 10);
					ftp_server.CreateDisposableAccount(username, password, m_ftp_home_path);

					FtpInformation ftpinfo = new FtpInformation()
					{
						IP = ftp_server.GetServerEndPoint().Address,
						Port = (ushort)ftp_server.GetServerEndPoint().Port,
						UserName = Encoding.ASCII.GetBytes(AdvString.Base64String(username)),
						Password = Encoding.ASCII.GetBytes(AdvString.Base64String(password))
					};

					// A file is copied once, not again while an AP sent before may be downloading it.
					// A file whose name another item's file (from another folder) already took is
					// served under that name with underscores in front, so neither overwrites the
					// other.
					string cfg_file;
					if (!copied_files.TryGetValue(restore_item.CfgName, out cfg_file))
					{
						cfg_file = Path.GetFileName(restore_item.CfgName);
						// For example, "C:\a\cfg.bin" is served as "cfg.bin", and a later
						// "C:\b\cfg.bin" as "_cfg.bin".
						while (copied_files.ContainsValue(cfg_file))
							cfg_file = "_" + cfg_file;
						copied_files.Add(restore_item.CfgName, cfg_file);
						// Copied with overwrite, so a file with the same name left from an earlier
						// run is replaced.
						File.Copy(restore_item.CfgName, m_ftp_home_path + "\\" + cfg_file, true);
					}

					RestoreData restore_data = new RestoreData()
					{
						BackupMode = restore_item.Mode,
						Protocol = Convert.ToByte(restore_item.DhcpEnable),
						IP = restore_item.Ip,
						SubnetMask = restore_item.SubnetMask,
						Gateway = restore_item.Gateway,
						CfgFile = cfg_file,
					};
					AdvCommandInfo aci = device.AsyncRestoreConfiguration(ftpinfo, restore_data);
					if (null == aci)
					{
						EvtSetStatusByName?.Invoke(device.DeviceName, DeviceStatus.FAILED);
					}
					// A null command is still stored; its wait below gives FAILED again.
					adv_command_map.Add(device, aci);
				}
				// All commands go out in the first loop before any reply is awaited, so the APs
				// work at the same time and replies are collected in list order.
				foreach (var restore_item in restore_list)
				{
					WirelessAPClientBase device = restore_item.Ap as WirelessAPClientBase;
					if (adv_command_map.ContainsKey(device))
					{
						AdvCommandInfo aci = adv_command_map[device];
						// The outcome is read from the device's RestoreReply after this wait.
						device.WaitForReply(aci, (ushort)EDGCommon.AdvWirelessProtocol.SET_RESTORE_CONFIGURATION);
						if (device.RestoreReply)
						{
							EvtDeviceRestart?.Invoke(device.DeviceName);
							EvtSetStatusByName?.Invoke(device.DeviceName, DeviceStatus.RESTARTING);
						}
						else
						{
							EvtSetStatusByName?.Invoke(device.DeviceName, DeviceStatus.FAILED);
						}
					}
				}
				// True only means both loops finished; the result of each AP is reported only
				// through EvtSetStatusByName.
				result = true;
			}
			catch (Exception)
			{
				result = false;
			}

			return result;
		}
		#endregion
	}

	/// <summary>
	/// The IP, subnet mask and gateway default to IPAddress.Any, and Ap is used as a
	/// WirelessAPClientBase.
	/// </summary>
	public class RestoreInfo
	{
		public string CfgName { get; set; }
		public byte Mode { get; set; }
		public int Index { get; set; }
		public bool DhcpEnable { get; set; }
		public IPAddress Ip { get; set; } = IPAddress.Any;
		public IPAddress SubnetMask { get; set; } = IPAddress.Any;
		public IPAddress Gateway { get; set; } = IPAddress.Any;
		public Object Ap { get; set; }
	}
}
