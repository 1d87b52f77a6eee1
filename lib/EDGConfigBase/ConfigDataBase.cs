using System;

namespace EDGConfigBase
{
	/// <summary>
	/// One packet of the configuration protocol: a 56-byte header (big-endian) followed by ExtraData.
	/// <code>
	/// 0 HeaderMagic(4) 4 Command(2) 6 MessageVersion(2) 8 DeviceType(2) 10 reserved(2)
	/// 12 NodeIdHigh(4) 16 NodeIdLow(4) 20 MessageId(4) 24 ExtraDataLength(4) 28 reserved(28) 56 ExtraData
	/// </code>
	/// </summary>
	public class ConfigDataBase
	{
		public const uint MAGIC = 0x4D414441;
		public const int HeaderLength = 56;

		private static Random m_Random = new Random();

		protected uint m_HeaderMagic = MAGIC;
		protected ushort m_Command = (ushort)EDGConfigBase.Command.CFG_QRY_CMD;
		protected ushort m_MessageVersion = ConfigMessageVersion.MESSAGE_VERSION;
		protected ushort m_DeviceType;
		protected uint m_NodeIdHigh;
		protected uint m_NodeIdLow;
		protected uint m_MessageId;
		protected int m_ExtraDataLength;
		protected byte[] m_ExtraData = new byte[0];

		#region Properties
		public uint HeaderMagic
		{
			get { return m_HeaderMagic; }
			set { m_HeaderMagic = value; }
		}

		public ushort Command
		{
			get { return m_Command; }
			set { m_Command = value; }
		}

		public ushort MessageVersion
		{
			get { return m_MessageVersion; }
			set { m_MessageVersion = value; }
		}

		public ushort DeviceType
		{
			get { return m_DeviceType; }
			set { m_DeviceType = value; }
		}

		public uint NodeIdHigh
		{
			get { return m_NodeIdHigh; }
			set { m_NodeIdHigh = value; }
		}

		public uint NodeIdLow
		{
			get { return m_NodeIdLow; }
			set { m_NodeIdLow = value; }
		}

		public uint MessageId
		{
			get { return m_MessageId; }
			set { m_MessageId = value; }
		}

		public int ExtraDataLength
		{
			get { return m_ExtraDataLength; }
			set { m_ExtraDataLength = value; }
		}

		/// <summary>
		/// Payload after the header; setting it also sets ExtraDataLength.
		/// </summary>
		public byte[] ExtraData
		{
			get { return m_ExtraData; }
			set
			{
				m_ExtraData = value ?? new byte[0];
				m_ExtraDataLength = m_ExtraData.Length;
			}
		}
		#endregion

		public void GenRandomMessageID()
		{
			lock (m_Random)
			{
				m_MessageId = (uint)m_Random.Next(1, int.MaxValue);
			}
		}

		/// <summary>
		/// Writes header and extra data into buffer; returns the packet length.
		/// </summary>
		public int GetDataBlob(byte[] buffer)
		{
			int extraLength = Math.Min(m_ExtraDataLength, m_ExtraData.Length);
			Array.Clear(buffer, 0, HeaderLength);
			PacketWriter.PutU32(buffer, 0, m_HeaderMagic);
			PacketWriter.PutU16(buffer, 4, m_Command);
			PacketWriter.PutU16(buffer, 6, m_MessageVersion);
			PacketWriter.PutU16(buffer, 8, m_DeviceType);
			PacketWriter.PutU32(buffer, 12, m_NodeIdHigh);
			PacketWriter.PutU32(buffer, 16, m_NodeIdLow);
			PacketWriter.PutU32(buffer, 20, m_MessageId);
			PacketWriter.PutU32(buffer, 24, (uint)extraLength);
			Array.Copy(m_ExtraData, 0, buffer, HeaderLength, extraLength);
			return HeaderLength + extraLength;
		}

		/// <summary>
		/// A query is a header without extra data.
		/// </summary>
		public int GetQueryDataBlob(byte[] buffer)
		{
			m_ExtraDataLength = 0;
			return GetDataBlob(buffer);
		}

		/// <summary>
		/// Returns the whole packet as a new array.
		/// </summary>
		public byte[] ToArray()
		{
			byte[] buffer = new byte[HeaderLength + m_ExtraData.Length];
			int length = GetDataBlob(buffer);
			if (length != buffer.Length)
				Array.Resize(ref buffer, length);
			return buffer;
		}

		/// <summary>
		/// Reads a packet from buffer at offset. Returns the bytes consumed, or -1 when the data is too
		/// short or its extra length does not fit. The magic is not checked here.
		/// </summary>
		public int ParseDataBlob(byte[] buffer, int offset)
		{
			if (buffer == null || offset < 0 || buffer.Length - offset < HeaderLength)
				return -1;

			PacketReader reader = new PacketReader(buffer, offset);
			uint magic = reader.U32();
			ushort command = reader.U16();
			ushort version = reader.U16();
			ushort deviceType = reader.U16();
			reader.U16();
			uint nodeIdHigh = reader.U32();
			uint nodeIdLow = reader.U32();
			uint messageId = reader.U32();
			int extraLength = reader.I32();
			if (extraLength < 0 || extraLength > buffer.Length - offset - HeaderLength)
				return -1;

			m_HeaderMagic = magic;
			m_Command = command;
			m_MessageVersion = version;
			m_DeviceType = deviceType;
			m_NodeIdHigh = nodeIdHigh;
			m_NodeIdLow = nodeIdLow;
			m_MessageId = messageId;
			m_ExtraDataLength = extraLength;
			m_ExtraData = new byte[extraLength];
			Array.Copy(buffer, offset + HeaderLength, m_ExtraData, 0, extraLength);
			return HeaderLength + extraLength;
		}
	}
}
