/*
 * PacketWriter appends fields in order to a growing MemoryStream, and each call returns the same
 * writer so fields can be chained; ToArray gives the bytes written so far. PacketReader walks a
 * byte array with a moving offset, and each read checks the remaining length before it copies.
 * Both use the same big-endian layouts and fixed-width text fields, so a payload written by one
 * side can be read by the other in the same field order.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using EDGCommon;

namespace EDGConfigBase
{
	/// <summary>
	/// Big-endian payload builder shared by the program and the device side.
	/// </summary>
	public class PacketWriter
	{
		private MemoryStream m_Stream = new MemoryStream();

		public static void PutU16(byte[] buffer, int offset, ushort value)
		{
			// Most significant byte first: 0x1234 is written as 0x12 then 0x34.
			buffer[offset] = (byte)(value >> 8);
			buffer[offset + 1] = (byte)value;
		}

		public static void PutU32(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		public PacketWriter U8(byte value)
		{
			m_Stream.WriteByte(value);
			return this;
		}

		public PacketWriter U16(ushort value)
		{
			byte[] b = new byte[2];
			PutU16(b, 0, value);
			return Bytes(b);
		}

		public PacketWriter U32(uint value)
		{
			byte[] b = new byte[4];
			PutU32(b, 0, value);
			return Bytes(b);
		}

		public PacketWriter I32(int value)
		{
			// The cast keeps the bit pattern, so -1 is written as FF FF FF FF.
			return U32((uint)value);
		}

		public PacketWriter Bytes(byte[] value)
		{
			// A null array writes nothing instead of throwing.
			if (value != null)
				m_Stream.Write(value, 0, value.Length);
			return this;
		}

		/// <summary>
		/// UTF-8 text in a NUL-padded field of fixedLength bytes (cut when longer).
		/// </summary>
		public PacketWriter Str(string s, int fixedLength)
		{
			byte[] field = new byte[fixedLength];
			byte[] text = Encoding.UTF8.GetBytes(s ?? string.Empty);
			// For "abc" with length 5 the field is 61 62 63 00 00. A cut can split a multi-byte
			// UTF-8 character at the end of the field.
			Array.Copy(text, field, Math.Min(text.Length, fixedLength));
			return Bytes(field);
		}

		/// <summary>
		/// IPv4 address, 4 bytes; null is written as 0.0.0.0.
		/// </summary>
		public PacketWriter IP(IPAddress ip)
		{
			byte[] b = (ip == null) ? new byte[4] : ip.GetAddressBytes();
			// An IPv6 address has 16 bytes and would break the 4-byte field, so it is written as
			// zeros.
			if (b.Length != 4)
				b = new byte[4];
			return Bytes(b);
		}

		public PacketWriter Mac(MACAddress mac)
		{
			byte[] b = (mac == null) ? new byte[6] : mac.GetAddressBytes();
			return Bytes(b);
		}

		public byte[] ToArray()
		{
			return m_Stream.ToArray();
		}
	}

	/// <summary>
	/// Big-endian payload reader; reading past the end throws ArgumentException.
	/// </summary>
	public class PacketReader
	{
		private byte[] m_Data;
		private int m_Offset;

		public PacketReader(byte[] data, int offset = 0)
		{
			m_Data = data ?? new byte[0];
			// The offset is not checked here, so an offset beyond the data makes Remaining
			// negative and every later read throw.
			m_Offset = offset;
		}

		public int Remaining
		{
			get { return m_Data.Length - m_Offset; }
		}

		public byte[] Bytes(int n)
		{
			if (n < 0 || n > Remaining)
				throw new ArgumentException("Packet too short");
			byte[] b = new byte[n];
			Array.Copy(m_Data, m_Offset, b, 0, n);
			m_Offset += n;
			return b;
		}

		public byte U8()
		{
			return Bytes(1)[0];
		}

		public ushort U16()
		{
			byte[] b = Bytes(2);
			// Rebuilds the big-endian value: bytes 12 34 give 0x1234.
			return (ushort)((b[0] << 8) | b[1]);
		}

		public uint U32()
		{
			byte[] b = Bytes(4);
			return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
		}

		public int I32()
		{
			return (int)U32();
		}

		public string Str(int fixedLength)
		{
			byte[] b = Bytes(fixedLength);
			int end = Array.IndexOf(b, (byte)0);
			// Text ends at the first NUL, or fills the whole field when there is none; the full
			// fixed field is consumed either way.
			return Encoding.UTF8.GetString(b, 0, end < 0 ? b.Length : end);
		}

		public IPAddress IP()
		{
			// Four bytes make an IPv4 address.
			return new IPAddress(Bytes(4));
		}

		public MACAddress Mac()
		{
			return new MACAddress(Bytes(6));
		}
	}
}
