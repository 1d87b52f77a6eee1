using System;
using System.Windows.Forms;

using EDGCommon;
using EDGConfigBase;

namespace EDGDeviceBase
{
	/// <summary>
	/// Firmware update part of DeviceBase: the device menu's "Update firmware" and the batch update
	/// of the firmware wizard (see FirmwareUpdateHandler for the image format and the transfer).
	/// </summary>
	public abstract partial class DeviceBase
	{
		#region Firmware update
		public delegate void BatchUpdateFirmwareHandler(object sender, int result);

		/// <summary>
		/// Raised when a batch update of this device has finished; result is a FirmwareUpdateResult.
		/// </summary>
		public event BatchUpdateFirmwareHandler OnBatchDone;

		private int m_UpdateFirmwareMode = 1;
		private string m_BatchFirmwareFile = null;

		/// <summary>
		/// Batch mode: 1 = continue on error, 2 = stop on errors.
		/// </summary>
		public int UpdateFirmwareMode
		{
			get { return m_UpdateFirmwareMode; }
			set { m_UpdateFirmwareMode = value; }
		}

		/// <summary>
		/// Takes the image for the next batch update; false when it is no image for this model.
		/// </summary>
		public bool BatchUpdateFirmwareFile(string fileName)
		{
			m_BatchFirmwareFile = null;
			if (!FirmwareUpdateHandler.CheckImageFile(fileName, DeviceTypeName))
				return false;
			m_BatchFirmwareFile = fileName;
			return true;
		}

		/// <summary>
		/// Starts the batch update with the image given to BatchUpdateFirmwareFile; UB_FLASH_OK means
		/// started, the result follows through OnBatchDone.
		/// </summary>
		public FirmwareUpdateResult BatchUpdateFirmware(object sender, EventArgs e)
		{
			if (m_BatchFirmwareFile == null)
				return FirmwareUpdateResult.UB_URLOAD_FILE_FAIL;

			new FirmwareUpdateHandlerV2().UpdateBatch(this, m_BatchFirmwareFile, m_UpdateFirmwareMode, sender, delegate (FirmwareUpdateResult result)
			{
				BatchUpdateFirmwareHandler handler = OnBatchDone;
				if (handler != null)
					handler(this, (int)result);
			});
			return FirmwareUpdateResult.UB_FLASH_OK;
		}

		/// <summary>
		/// Device menu "Update firmware".
		/// </summary>
		public virtual void HandleContextMenuUpdateFirmware(object sender, EventArgs e)
		{
			new FirmwareUpdateHandler().UpdateDevice(this);
		}

		internal void NotifyFirmwareMessage(string message)
		{
			OnNotifyMessage(message);
		}

		/// <summary>
		/// Raises FirmwareUpdateComplete on the main window's thread (its handler searches again).
		/// </summary>
		internal void CompleteFirmwareUpdate(bool result)
		{
			if (m_MainForm != null && m_MainForm.InvokeRequired)
				m_MainForm.BeginInvoke(new MethodInvoker(delegate { OnFirmwareUpdateComplete(result); }));
			else
				OnFirmwareUpdateComplete(result);
		}

		/// <summary>
		/// Sends FIRMWAREUPGRADE and waits up to timeout ms (the device fetches the image before it
		/// answers); the reply payload, or null when no reply came.
		/// </summary>
		internal byte[] SendFirmwareCommand(byte[] payload, int timeout)
		{
			AdvCommandInfo command = SendAdvCommand((ushort)AdvWirelessProtocol.FIRMWAREUPGRADE, payload);
			if (command == null)
				return null;
			command.Wait(timeout);
			try
			{
				return WaitForReply(command, (ushort)AdvWirelessProtocol.FIRMWAREUPGRADERES) ? command.ReplyData : null;
			}
			catch (TimeoutException)
			{
				return null;
			}
		}

		/// <summary>
		/// True when the device answers a query; the reply refreshes the device data (its version).
		/// </summary>
		internal bool QueryFirmwareDevice()
		{
			try
			{
				return WaitForReply(SendQuery(), (ushort)EDGConfigBase.Command.CFG_QRY_RESP);
			}
			catch (TimeoutException)
			{
				return false;
			}
		}
		#endregion
	}
}
