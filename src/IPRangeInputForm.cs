using System;
using System.Net;

namespace SelvoNix
{
	/////////////////////////////////////////////////
	// class IPRangeInputForm
	/////////////////////////////////////////////////
	/// <summary>
	/// Asks for the first and last IPv4 address of a range to search; OK is refused while either is
	/// empty or malformed.
	/// </summary>
	public class IPRangeInputForm : IPInputForm
	{
		public IPRangeInputForm()
			: base("IPRangeInputForm", "Search IP Range", "StartIP", "From IP address:", "EndIP", "To IP address:")
		{
		}

		#region Properties
		/// <summary>
		/// The entered first address (null while it is not a valid address).
		/// </summary>
		public IPAddress StartIP
		{
			get { return GetIP(0); }
		}

		/// <summary>
		/// The entered last address (null while it is not a valid address).
		/// </summary>
		public IPAddress EndIP
		{
			get { return GetIP(1); }
		}
		#endregion
	}
}
