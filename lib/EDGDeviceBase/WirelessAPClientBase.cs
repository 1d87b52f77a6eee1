using System;

using EDGCommon;
using EDGConfigBase;

namespace EDGDeviceBase
{
	/// <summary>
	/// Base of wireless AP devices. The radios (BSSID/SSID per band) come from the discovery reply;
	/// the wireless tools' commands and the data their replies fill live in the other parts of this
	/// class (WirelessAPClientBase.Wireless.cs, WirelessAPClientBase.Config.cs).
	/// </summary>
	public abstract partial class WirelessAPClientBase : DeviceBase
	{
		/// <summary>
		/// Hands each reply to the wireless parts after the base data is taken.
		/// </summary>
		protected override void ApplyReply(ushort replyCode, byte[] payload, byte[] packet, ref bool result)
		{
			base.ApplyReply(replyCode, payload, packet, ref result);
			ApplyWirelessReply(replyCode, payload, ref result);
			ApplyConfigReply(replyCode, payload, ref result);
		}

		partial void ApplyWirelessReply(ushort replyCode, byte[] payload, ref bool result);

		partial void ApplyConfigReply(ushort replyCode, byte[] payload, ref bool result);

		private WirelessBandInfo GetBand(int band)
		{
			if (band >= 0 && band < m_Info.Bands.Count)
				return m_Info.Bands[band];
			return new WirelessBandInfo();
		}

		/// <summary>
		/// BSSID text of the AP's own radio on a band.
		/// </summary>
		public string GetBSSID(EnumWirelessBand band)
		{
			return GetBand((int)band).BSSID.ToString();
		}

		/// <summary>
		/// Same, for any band enum with 0 = 2.4 GHz and 1 = 5 GHz.
		/// </summary>
		public string GetBSSID(Enum band)
		{
			return GetBand(Convert.ToInt32(band)).BSSID.ToString();
		}

		/// <summary>
		/// SSID of the AP's radio on a band (0 = 2.4 GHz, 1 = 5 GHz).
		/// </summary>
		public string GetSSID(Enum band)
		{
			return GetBand(Convert.ToInt32(band)).SSID;
		}
	}
}
