using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace EDGCommon
{
	/// <summary>
	/// Input mask of MaskedTextBox.
	/// </summary>
	public enum DataMask
	{
		IpAddress,
		MacAddress
	}

	/// <summary>
	/// Text box for an IPv4 or MAC address. Typing is limited to the characters of the mask; on
	/// leaving (or Enter when EventOnEnter) the text is checked and normalised ("192.168.001.010" to
	/// "192.168.1.10", "aa-bb-cc-dd-ee-ff" to "AA:BB:CC:DD:EE:FF"). Text that is not a valid address
	/// is replaced by the last valid text, or by DefaultValue when AutoResetDefaultValue is set;
	/// empty text is kept only when AllowNullValue is set. Esc clears the box when ClearOnEsc is set.
	/// </summary>
	public class MaskedTextBox : TextBox
	{
		#region Member Variables
		private DataMask m_Masked = DataMask.IpAddress;
		private bool m_AllowNullValue = true;
		private bool m_AutoResetDefaultValue = false;
		private bool m_ClearOnEsc = true;
		private bool m_EventOnEnter = false;
		private string m_DefaultValue = String.Empty;
		private int m_MaximumValue = int.MaxValue;
		private int m_MinimumValue = int.MinValue;
		private string m_LastValidText = String.Empty;
		#endregion

		#region Properties
		[DefaultValue(true)]
		public bool AllowNullValue
		{
			get { return m_AllowNullValue; }
			set { m_AllowNullValue = value; }
		}

		[DefaultValue(false)]
		public bool AutoResetDefaultValue
		{
			get { return m_AutoResetDefaultValue; }
			set { m_AutoResetDefaultValue = value; }
		}

		[DefaultValue(true)]
		public bool ClearOnEsc
		{
			get { return m_ClearOnEsc; }
			set { m_ClearOnEsc = value; }
		}

		[DefaultValue("")]
		public string DefaultValue
		{
			get { return m_DefaultValue; }
			set { m_DefaultValue = value ?? String.Empty; }
		}

		[DefaultValue(false)]
		public bool EventOnEnter
		{
			get { return m_EventOnEnter; }
			set { m_EventOnEnter = value; }
		}

		[DefaultValue(DataMask.IpAddress)]
		public DataMask Masked
		{
			get { return m_Masked; }
			set { m_Masked = value; }
		}

		/// <summary>
		/// Range of a numeric mask; the address masks do not use it.
		/// </summary>
		public int MaximumValue
		{
			get { return m_MaximumValue; }
			set { m_MaximumValue = value; }
		}

		public int MinimumValue
		{
			get { return m_MinimumValue; }
			set { m_MinimumValue = value; }
		}
		#endregion

		#region Protected Methods
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (!Char.IsControl(e.KeyChar) && !IsMaskChar(e.KeyChar))
			{
				e.Handled = true;
				return;
			}
			base.OnKeyPress(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape && m_ClearOnEsc)
			{
				Text = m_AllowNullValue ? String.Empty : m_DefaultValue;
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Enter && m_EventOnEnter)
			{
				Normalize();
			}
			base.OnKeyDown(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			string text = Check(Text);
			if (text != null)
				m_LastValidText = text;
			base.OnTextChanged(e);
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			Normalize();
			base.OnValidating(e);
		}
		#endregion

		#region Private Methods
		private bool IsMaskChar(char c)
		{
			if (m_Masked == DataMask.IpAddress)
				return Char.IsDigit(c) || c == '.';
			return Uri.IsHexDigit(c) || c == ':' || c == '-';
		}

		/// <summary>
		/// Normalised address text, String.Empty for empty text, null when not valid.
		/// </summary>
		private string Check(string text)
		{
			text = (text ?? String.Empty).Trim();
			if (text.Length == 0)
				return String.Empty;
			if (m_Masked == DataMask.IpAddress)
			{
				IPAddress address;
				if (text.Split('.').Length == 4 && IPAddress.TryParse(text, out address) &&
					address.AddressFamily == AddressFamily.InterNetwork)
					return address.ToString();
				return null;
			}
			MACAddress mac;
			if (MACAddress.TryParse(text, out mac))
				return mac.ToString();
			return null;
		}

		private void Normalize()
		{
			string text = Check(Text);
			if (text == null)
				text = m_AutoResetDefaultValue ? m_DefaultValue : m_LastValidText;
			if (text.Length == 0 && !m_AllowNullValue)
				text = m_DefaultValue;
			if (Text != text)
				Text = text;
			m_LastValidText = text;
		}
		#endregion
	}
}
