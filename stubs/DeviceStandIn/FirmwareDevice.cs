// Stand-in for the firmware update function of a real wireless AP: on FIRMWAREUPGRADE the device fetches
// the image from the program's FTP server (the device is the FTP client, as in WirelessConfigDevice.cs),
// checks its header (magic and model, see EDGDeviceBase.FirmwareUpdateHandler), takes its version and
// restarts; a rejected image leaves the device as it was.
using System;
using System.Text;
using System.Threading;

using EDGCommon;
using EDGConfigBase;
using EDGConfigNew.WirelessConfigBackupRestore;
using EDGDeviceBase;
using SNXWirelessAP;

namespace DeviceStandIn
{
	public partial class SimulatedDevice
	{
		partial void HandleFirmwareCommand(ushort command, byte[] payload, ref ushort replyCode, ref byte[] replyPayload, ref bool handled)
		{
			if (command != (ushort)AdvWirelessProtocol.FIRMWAREUPGRADE)
				return;
			handled = true;
			replyCode = (ushort)AdvWirelessProtocol.FIRMWAREUPGRADERES;

			int major, minor;
			FirmwareUpdateResult result = TakeFirmware(payload, out major, out minor);
			replyPayload = new byte[] { (byte)(result == FirmwareUpdateResult.UB_FLASH_OK ? ReplyStatus.OK : ReplyStatus.Failed), (byte)result };
			m_Network.Log(this, "firmware image " + (result == FirmwareUpdateResult.UB_FLASH_OK ? "taken, version " + major + "." + minor : "refused: " + result));
			if (result != FirmwareUpdateResult.UB_FLASH_OK)
				return;

			// the reply goes out before the device restarts with the new firmware
			ThreadPool.QueueUserWorkItem(delegate
			{
				Thread.Sleep(100);
				lock (m_SyncRoot)
				{
					FirmwareMajor = (byte)major;
					FirmwareMinor = (byte)minor;
				}
				RestartSilently(m_Network.ResetSeconds);
			});
		}

		/// <summary>
		/// Fetches and checks the image named in the payload.
		/// </summary>
		private FirmwareUpdateResult TakeFirmware(byte[] payload, out int major, out int minor)
		{
			major = minor = 0;
			byte[] image;
			try
			{
				PacketReader r = new PacketReader(payload);
				FtpInformation ftp = FtpInformation.Read(r);
				image = FtpTransfer(ftp, Encoding.UTF8.GetString(r.Bytes(r.U8())), null);
			}
			catch (Exception e)
			{
				m_Network.Log(this, "firmware download failed: " + e.Message);
				return FirmwareUpdateResult.UB_URLOAD_FILE_FAIL;
			}

			string model;
			string ownModel = (DeviceType == SNXWA100.TYPE_ID) ? SNXWA100.MODEL_NAME : DeviceType.ToString("X4");
			if (!FirmwareUpdateHandler.ReadImageHeader(image, out model, out major, out minor) || model != ownModel)
				return FirmwareUpdateResult.UB_FLASH_HEADER_FAIL;
			return FirmwareUpdateResult.UB_FLASH_OK;
		}
	}
}
