using System;
using System.Threading;

namespace EDGCommon
{
	/// <summary>
	/// Handle of one command sent to a device: the code and message id it went out with, and the
	/// reply once it has come back. Only handed back to WaitForReply.
	/// </summary>
	public class AdvCommandInfo
	{
		private ManualResetEvent m_ReplyEvent = new ManualResetEvent(false);

		public AdvCommandInfo(ushort commandCode, uint messageId)
		{
			CommandCode = commandCode;
			MessageId = messageId;
		}

		public ushort CommandCode { get; private set; }
		public uint MessageId { get; private set; }
		public ushort ReplyCode { get; private set; }
		public byte[] ReplyData { get; private set; }

		/// <summary>
		/// Raw reply packet (header and payload).
		/// </summary>
		public byte[] ReplyPacket { get; private set; }

		public void SetReply(ushort replyCode, byte[] replyData, byte[] replyPacket)
		{
			ReplyCode = replyCode;
			ReplyData = replyData;
			ReplyPacket = replyPacket;
			m_ReplyEvent.Set();
		}

		/// <summary>
		/// True when the reply arrived within the time.
		/// </summary>
		public bool Wait(int milliseconds)
		{
			return m_ReplyEvent.WaitOne(milliseconds);
		}
	}
}
