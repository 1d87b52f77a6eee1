using System;

namespace EDGDeviceBase
{
	/// <summary>
	/// How a device instance came to exist.
	/// </summary>
	public enum CreationFlag
	{
		/// <summary>
		/// Found by the periodic detection.
		/// </summary>
		byAuto = 0,
		/// <summary>
		/// Asked for by the user (IP search).
		/// </summary>
		byUser = 1,
		/// <summary>
		/// Restored from the user's favourites.
		/// </summary>
		UserInput = 2,
	}

	/// <summary>
	/// Wi-Fi band.
	/// </summary>
	public enum EnumWirelessBand : ushort
	{
		BAND_2G = 0,
		BAND_5G = 1,
	}
}
