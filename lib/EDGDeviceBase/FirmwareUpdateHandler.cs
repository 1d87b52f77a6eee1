using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using EDGCommon;
using EDGConfigBase;
using EDGConfigNew.WirelessConfigBackupRestore;
using TrivialFTP;

namespace EDGDeviceBase
{
	/// <summary>
	/// Firmware update of one device from the device menu: the user picks a .bin image, the device
	/// fetches it from a TrivialFTP server of this program (one disposable account), checks it, takes
	/// its version and restarts; the update is complete when the device answers again.
	/// <para>
	/// Image file (.bin): Magic "SNFW"(4) Model(32, NUL-padded, the device type name) Major(1) Minor(1),
	/// then the image itself.
	/// </para>
	/// <para>
	/// FIRMWAREUPGRADE payload: the FtpInformation of the account (IP, port, user, password as ASCII bytes of
	/// their Base64 text), then FileNameLength(1) FileName(n, UTF-8).
	/// The reply FIRMWAREUPGRADERES carries ReplyStatus(1) and the FirmwareUpdateResult(1) of the device.
	/// </para>
	/// </summary>
	public class FirmwareUpdateHandler
	{
		#region Constants
		public const string ImageMagic = "SNFW";
		public const int ModelLength = 32;
		public const int ImageHeaderLength = 4 + ModelLength + 2;
		#endregion

		#region Language
		protected static string m_Message1 = "Select the binary image file";
		protected static string m_Message2 = "Updating firmware from %FileName% ...";
		protected static string m_Message3 = "Firmware update finished, the device restarts.";
		protected static string m_Message4 = "Firmware update failed: %Reason%.";
		protected static string m_Message5 = "the image file could not be read or fetched";
		protected static string m_Message6 = "the device refused the image (wrong header or model)";
		protected static string m_Message7 = "no answer from the device";
		protected static string m_Message8 = "the device did not come back with the new version";
		protected static string m_Message9 = "unknown error";
		#endregion

		// Longest wait for the device's answer (it fetches the image first) and for it to answer
		// again after the restart.
		protected int m_TransferTimeout = 30000;
		protected int m_RestartTimeout = 60000;

		public FirmwareUpdateHandler()
		{
			AdvDataNode langNode = AdvLanguage.GetDataNode(GetType().Name);
			m_Message1 = langNode["m_Message1"].GetString(m_Message1);
			m_Message2 = langNode["m_Message2"].GetString(m_Message2);
			m_Message3 = langNode["m_Message3"].GetString(m_Message3);
			m_Message4 = langNode["m_Message4"].GetString(m_Message4);
			m_Message5 = langNode["m_Message5"].GetString(m_Message5);
			m_Message6 = langNode["m_Message6"].GetString(m_Message6);
			m_Message7 = langNode["m_Message7"].GetString(m_Message7);
			m_Message8 = langNode["m_Message8"].GetString(m_Message8);
			m_Message9 = langNode["m_Message9"].GetString(m_Message9);
		}

		#region Image header
		/// <summary>
		/// Reads the header of an image; false when the data is too short or the magic is wrong.
		/// </summary>
		public static bool ReadImageHeader(byte[] data, out string model, out int major, out int minor)
		{
			model = null;
			major = minor = 0;
			if (data == null || data.Length < ImageHeaderLength)
				return false;
			PacketReader r = new PacketReader(data);
			if (Encoding.ASCII.GetString(r.Bytes(4)) != ImageMagic)
				return false;
			model = r.Str(ModelLength);
			major = r.U8();
			minor = r.U8();
			return true;
		}

		/// <summary>
		/// True when the file holds an image for the given model.
		/// </summary>
		public static bool CheckImageFile(string fileName, string model)
		{
			string imageModel;
			int major, minor;
			try
			{
				byte[] header = new byte[ImageHeaderLength];
				using (FileStream fs = File.OpenRead(fileName))
				{
					if (fs.Read(header, 0, header.Length) != header.Length)
						return false;
				}
				return ReadImageHeader(header, out imageModel, out major, out minor) && imageModel == model;
			}
			catch (Exception ex)
			{
				AdvLog.LogException(ex, "FirmwareUpdateHandler");
				return false;
			}
		}
		#endregion

		#region Update
		/// <summary>
		/// Device menu: asks for the image file on the UI thread, then updates the device in the
		/// background and reports through the device's FirmwareUpdateComplete.
		/// </summary>
		public virtual void UpdateDevice(DeviceBase device)
		{
			OpenFileDialog openFileDlg = new OpenFileDialog();
			openFileDlg.Filter = "Bin files (*.bin)|*.bin|All files (*.*)|*.*";
			openFileDlg.FilterIndex = 1;
			openFileDlg.RestoreDirectory = true;
			openFileDlg.Title = m_Message1;
			if (openFileDlg.ShowDialog() != DialogResult.OK)
				return;

			string fileName = openFileDlg.FileName;
			new Thread(delegate ()
			{
				device.NotifyFirmwareMessage(m_Message2.Replace("%FileName%", Path.GetFileName(fileName)));
				FirmwareUpdateResult result = Update(device, fileName);
				device.NotifyFirmwareMessage(result == FirmwareUpdateResult.UB_FLASH_OK ? m_Message3 : m_Message4.Replace("%Reason%", ReasonText(result)));
				device.CompleteFirmwareUpdate(result == FirmwareUpdateResult.UB_FLASH_OK);
			}) { Name = "FirmwareUpdateThread", IsBackground = true }.Start();
		}

		/// <summary>
		/// Hands the image to the device and waits until it has restarted with the image's version.
		/// Blocking.
		/// </summary>
		public virtual FirmwareUpdateResult Update(DeviceBase device, string fileName)
		{
			string model;
			int major, minor;
			byte[] header = new byte[ImageHeaderLength];
			try
			{
				using (FileStream fs = File.OpenRead(fileName))
				{
					fs.Read(header, 0, header.Length);
				}
			}
			catch (Exception ex)
			{
				AdvLog.LogException(ex, "FirmwareUpdateHandler");
				return FirmwareUpdateResult.UB_URLOAD_FILE_FAIL;
			}

			FtpServer server = null;
			try
			{
				string user = RandomString(10);
				string password = RandomString(10);
				try
				{
					server = TrivialFtpAPI.CreateFtpServer(device.LocalIP, 0);
					server.CreateDisposableAccount(user, password, Path.GetDirectoryName(Path.GetFullPath(fileName)));
					server.Start();
				}
				catch (Exception ex)
				{
					AdvLog.LogException(ex, "FirmwareUpdateHandler");
					return FirmwareUpdateResult.UB_URLOAD_FILE_FAIL;
				}

				FtpInformation ftp = new FtpInformation()
				{
					IP = server.GetServerEndPoint().Address,
					Port = (ushort)server.GetServerEndPoint().Port,
					UserName = Encoding.ASCII.GetBytes(AdvString.Base64String(user)),
					Password = Encoding.ASCII.GetBytes(AdvString.Base64String(password))
				};
				byte[] nameBytes = Encoding.UTF8.GetBytes(Path.GetFileName(fileName));
				PacketWriter w = new PacketWriter();
				ftp.Write(w);
				w.U8((byte)nameBytes.Length).Bytes(nameBytes);

				byte[] reply = device.SendFirmwareCommand(w.ToArray(), m_TransferTimeout);
				if (reply == null)
					return FirmwareUpdateResult.UB_FLASH_PROC_OVERTIME;
				if (reply.Length < 2 || reply[0] != (byte)ReplyStatus.OK)
					return (reply.Length >= 2 && reply[1] != 0) ? (FirmwareUpdateResult)reply[1] : FirmwareUpdateResult.UB_FLASH_UNKNOWN_FAIL;
			}
			finally
			{
				if (server != null)
					server.Dispose();
			}

			if (!WaitForRestart(device))
				return FirmwareUpdateResult.UB_FLASH_REBOOT_FAIL;
			// the device took the image, so its header is sound: the restarted device must show its version
			ReadImageHeader(header, out model, out major, out minor);
			return (device.MajorVersion == major && device.MinorVersion == minor) ? FirmwareUpdateResult.UB_FLASH_OK : FirmwareUpdateResult.UB_FLASH_REBOOT_FAIL;
		}

		/// <summary>
		/// The device goes silent while it restarts; true once it answers a query again.
		/// </summary>
		protected virtual bool WaitForRestart(DeviceBase device)
		{
			DateTime end = DateTime.Now.AddMilliseconds(m_RestartTimeout);
			Thread.Sleep(1000);
			while (DateTime.Now < end)
			{
				if (device.QueryFirmwareDevice())
					return true;
				Thread.Sleep(1000);
			}
			return false;
		}
		#endregion

		#region Helpers
		private static string ReasonText(FirmwareUpdateResult result)
		{
			switch (result)
			{
				case FirmwareUpdateResult.UB_URLOAD_FILE_FAIL:
					return m_Message5;
				case FirmwareUpdateResult.UB_FLASH_HEADER_FAIL:
					return m_Message6;
				case FirmwareUpdateResult.UB_FLASH_PROC_OVERTIME:
					return m_Message7;
				case FirmwareUpdateResult.UB_FLASH_REBOOT_FAIL:
					return m_Message8;
				default:
					return m_Message9;
			}
		}

		private static string RandomString(int length)
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			byte[] buffer = new byte[length];
			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(buffer);
			}
			StringBuilder sb = new StringBuilder(length);
			foreach (byte b in buffer)
				sb.Append(chars[b % chars.Length]);
			return sb.ToString();
		}
		#endregion
	}

	/// <summary>
	/// Firmware update of the wizard's batch: no dialogs (the wizard has checked the image against the
	/// model with BatchUpdateFirmwareFile); the result codes go back to the wizard.
	/// </summary>
	public class FirmwareUpdateHandlerV2 : FirmwareUpdateHandler
	{
		/// <summary>
		/// Updates in the background and calls done with the result; in mode 2 (stop on errors) a
		/// failure also asks the caller form to close, which the wizard takes as "stop after this device".
		/// </summary>
		public virtual void UpdateBatch(DeviceBase device, string fileName, int mode, object caller, Action<FirmwareUpdateResult> done)
		{
			new Thread(delegate ()
			{
				FirmwareUpdateResult result = Update(device, fileName);
				if (mode == 2 && result != FirmwareUpdateResult.UB_FLASH_OK)
				{
					Form form = caller as Form;
					try
					{
						if (form != null && !form.IsDisposed)
							form.Invoke(new MethodInvoker(form.Close));
					}
					catch (Exception ex)
					{
						AdvLog.LogException(ex, "FirmwareUpdateHandlerV2");
					}
				}
				done(result);
			}) { Name = "BatchFirmwareUpdateThread", IsBackground = true }.Start();
		}
	}
}
