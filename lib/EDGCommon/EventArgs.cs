/*
 * Event argument types and their delegates, carrying a string, a success flag, progress-bar values
 * or a control-property change from sender to handlers; the argument classes take their values in
 * the constructor and expose them only through getters.
 */
using System;
using System.Windows.Forms;

namespace EDGCommon
{
	#region Delegates
	public delegate void StringEventHandler(object sender, StringEventArgs e);
	/// <summary>
	/// Unlike the other delegates, this one passes no sender and no arguments, so a handler cannot
	/// tell which object raised the event.
	/// </summary>
	public delegate void NoArgsEventHandler();
	public delegate void ResultEventHandler(object sender, ResultEventArgs e);
	public delegate void SetControlEventHandler(object sender, SetControlEventArgs e);
	#endregion

	/// <summary>
	/// EventArgs carrying one string.
	/// </summary>
	public class StringEventArgs : EventArgs
	{
		private string m_StringValue;

		public StringEventArgs(string value)
		{
			m_StringValue = value;
		}

		public string StringValue
		{
			get
			{
				return m_StringValue;
			}
		}
	}

	/// <summary>
	/// EventArgs carrying a success flag.
	/// </summary>
	public class ResultEventArgs : EventArgs
	{
		private bool m_Result;

		public ResultEventArgs(bool result)
		{
			m_Result = result;
		}

		public bool Result
		{
			get
			{
				return m_Result;
			}
		}
	}

	/// <summary>
	/// Progress-bar update request: range, step and current value.
	/// </summary>
	public class UpdateProgressBarEventArgs : EventArgs
	{
		private int m_Maximum;
		private int m_Minimum;
		private int m_Step;
		private int m_Value;

		/// <summary>
		/// Maximum comes before minimum, so a caller passing (min, max) stores an inverted range;
		/// the values are stored as given, and Value is not clamped to the range.
		/// </summary>
		public UpdateProgressBarEventArgs(int maximum, int minimum, int step, int value)
		{
			m_Maximum = maximum;
			m_Minimum = minimum;
			m_Step = step;
			m_Value = value;
		}

		public int Maximum
		{
			get
			{
				return m_Maximum;
			}
		}

		public int Minimum
		{
			get
			{
				return m_Minimum;
			}
		}

		public int Step
		{
			get
			{
				return m_Step;
			}
		}

		public int Value
		{
			get
			{
				return m_Value;
			}
		}
	}

	/// <summary>
	/// Which control property a SetControlEventArgs changes.
	/// </summary>
	public enum ControlAttributes
	{
		Enabled,
		Text
	}

	/// <summary>
	/// Request to set Enabled or Text of a control (re-posted to the UI thread by the receiver).
	/// </summary>
	public class SetControlEventArgs : EventArgs
	{
		private Control m_Control;
		private ControlAttributes m_Attribute;
		private bool m_BooleanValue;
		private string m_StringValue;

		/// <summary>
		/// Sets only the boolean value and leaves StringValue null; the attribute is not checked
		/// against the kind of value, so Enabled may be paired with either constructor.
		/// </summary>
		public SetControlEventArgs(Control control, ControlAttributes attribute, bool value)
		{
			m_Control = control;
			m_Attribute = attribute;
			m_BooleanValue = value;
		}

		/// <summary>
		/// Sets only the string value and leaves BooleanValue false, so a reader has to choose the
		/// value property by Attribute.
		/// </summary>
		public SetControlEventArgs(Control control, ControlAttributes attribute, string value)
		{
			m_Control = control;
			m_Attribute = attribute;
			m_StringValue = value;
		}

		public Control Control
		{
			get
			{
				return m_Control;
			}
		}

		public ControlAttributes Attribute
		{
			get
			{
				return m_Attribute;
			}
		}

		public bool BooleanValue
		{
			get
			{
				return m_BooleanValue;
			}
		}

		public string StringValue
		{
			get
			{
				return m_StringValue;
			}
		}
	}
}
