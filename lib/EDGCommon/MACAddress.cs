using System;
using System.Globalization;

namespace EDGCommon
{
	/// <summary>
	/// A 6-byte MAC address with value equality. Text form "AA:BB:CC:DD:EE:FF"; Parse also takes
	/// '-' as separator.
	/// </summary>
	public class MACAddress
	{
		#region Member Variables
		private readonly byte[] m_Address = new byte[6];
		#endregion

		#region Constructors
		/// <summary>
		/// The all-zero address ("no MAC").
		/// </summary>
		public MACAddress()
		{
		}

		public MACAddress(byte[] address)
		{
			if (address == null || address.Length != 6)
				throw new ArgumentException("A MAC address has 6 bytes.");
			Array.Copy(address, m_Address, 6);
		}
		#endregion

		#region Properties
		/// <summary>
		/// True for the all-zero address.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				foreach (byte b in m_Address)
				{
					if (b != 0)
						return false;
				}
				return true;
			}
		}
		#endregion

		#region Public Methods
		public static MACAddress Parse(string text)
		{
			MACAddress mac;
			if (!TryParse(text, out mac))
				throw new FormatException("Invalid MAC address: " + text);
			return mac;
		}

		/// <summary>
		/// Six two-digit hex groups separated by ':' or '-'. On failure mac is the empty address.
		/// </summary>
		public static bool TryParse(string text, out MACAddress mac)
		{
			mac = new MACAddress();
			if (text == null)
				return false;
			string[] parts = text.Trim().Split(':', '-');
			if (parts.Length != 6)
				return false;
			byte[] bytes = new byte[6];
			for (int i = 0; i < 6; i++)
			{
				if (parts[i].Length != 2 ||
					!Byte.TryParse(parts[i], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bytes[i]))
					return false;
			}
			mac = new MACAddress(bytes);
			return true;
		}

		public byte[] GetAddressBytes()
		{
			return (byte[])m_Address.Clone();
		}

		/// <summary>
		/// Equality, not ordering: true when both hold the same address.
		/// </summary>
		public bool CompareTo(MACAddress other)
		{
			return Equals(other);
		}

		public override bool Equals(object obj)
		{
			MACAddress other = obj as MACAddress;
			if (other == null)
				return false;
			for (int i = 0; i < 6; i++)
			{
				if (m_Address[i] != other.m_Address[i])
					return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			int hash = 17;
			foreach (byte b in m_Address)
				hash = hash * 31 + b;
			return hash;
		}

		public override string ToString()
		{
			return String.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}",
				m_Address[0], m_Address[1], m_Address[2], m_Address[3], m_Address[4], m_Address[5]);
		}
		#endregion
	}
}
