using System;

using EDGCommon;
using EDGConfigBase;

namespace EDGDeviceBase
{
	/// <summary>
	/// Configuration synchronisation part of DeviceBase: the source device hands out its configuration
	/// (CONFSYNC_CREATE, reply Status(1) Configuration), which is then given to each target
	/// (CONFSYNC_RESTORE, payload Mode(1: 0 all, 1 all but the LAN settings) Configuration, reply Status(1)).
	/// </summary>
	public abstract partial class DeviceBase
	{
		#region Configuration synchronisation
		/// <summary>
		/// Configuration taken from the last source device.
		/// </summary>
		private static byte[] m_ConfSyncData;

		/// <summary>
		/// Takes the configuration of this (source) device for the following RestoreConfSyncCommand calls.
		/// </summary>
		public bool CreateConfSyncCommand()
		{
			m_ConfSyncData = null;
			AdvCommandInfo command = SendAdvCommand((ushort)AdvWirelessProtocol.CONFSYNC_CREATE, null);
			try
			{
				if (command == null || !WaitForReply(command, (ushort)AdvWirelessProtocol.CONFSYNC_CREATE))
					return false;
			}
			catch (TimeoutException ex)
			{
				AdvLog.LogException(ex, this.ToString());
				return false;
			}
			byte[] reply = command.ReplyData;
			if (reply == null || reply.Length < 2 || reply[0] != (byte)ReplyStatus.OK)
				return false;
			m_ConfSyncData = new PacketReader(reply, 1).Bytes(reply.Length - 1);
			return true;
		}

		/// <summary>
		/// Gives this (target) device the configuration of the source; mode 0 = all, 1 = all but the LAN
		/// settings.
		/// </summary>
		public bool RestoreConfSyncCommand(byte mode)
		{
			byte[] data = m_ConfSyncData;
			if (data == null)
				return false;
			try
			{
				return ExecuteCommand((ushort)AdvWirelessProtocol.CONFSYNC_RESTORE, new PacketWriter().U8(mode).Bytes(data).ToArray(), (ushort)AdvWirelessProtocol.CONFSYNC_RESTORE);
			}
			catch (TimeoutException ex)
			{
				AdvLog.LogException(ex, this.ToString());
				return false;
			}
		}
		#endregion
	}
}
