/*
 * Defines the value sets used by the AirPeek view data model: one-member ushort masks for control,
 * management and data, a plain channel list, two channel lists that carry a StringValue text on
 * each member, a band choice and a run status. The plain Channel values equal their channel
 * numbers. Channel_2G and Channel_5G instead count upward from 1 in declaration order, so their
 * numeric value is a list position and the channel number lives only in the member name and text.
 * Inserting or reordering members in those two lists shifts every later value.
 */
namespace SelvoNix.AirPeekViewDataModel
{
	/// <summary>
	/// ALL is the only member and sets just the top bit of the 16-bit underlying type, 0x8000;
	/// MANAGEMENT and DATA below have the same shape.
	/// </summary>
	public enum CONTROL : ushort
	{
		ALL = 0x8000
	};

	public enum MANAGEMENT : ushort
	{
		ALL = 0x8000
	};

	public enum DATA : ushort
	{
		ALL = 0x8000
	};

	public enum Channel : int
	{
		/// <summary>
		/// CH_1 is pinned to 1 and CH_2 to CH_14 take 2 to 14 by implicit increment, while every 5
		/// GHz member is given its number explicitly, so casting any member to int yields its
		/// channel number.
		/// </summary>
		CH_1 = 1,
		CH_2, CH_3, CH_4, CH_5, CH_6, CH_7, CH_8, CH_9, CH_10, CH_11, CH_12, CH_13, CH_14,
		CH_36 = 36,
		CH_40 = 40, CH_44 = 44, CH_48 = 48, CH_52 = 52, CH_56 = 56, CH_60 = 60, CH_64 = 64,
		CH_100 = 100,
		CH_104 = 104, CH_108 = 108, CH_112 = 112, CH_116 = 116, CH_120 = 120, CH_124 = 124, CH_128 = 128, CH_132 = 132, CH_136 = 136, CH_140 = 140, CH_144 = 144,
		CH_149 = 149, CH_153 = 153, CH_157 = 157, CH_161 = 161, CH_165 = 165
	};

	/// <summary>
	/// Holds several entries per channel number, one per text variant (bgn, n40h, n40l); values run
	/// 1 to 32 in listed order, e.g. CH_1_2422MHz_n40h is 2 and CH_14_2484MHz_bgn is 32, so the int
	/// is not the channel number.
	/// </summary>
	public enum Channel_2G : int
	{
		[StringValue("1-2412 MHz (bgn)")]
		CH_1_2412MHz_bgn = 1,
		[StringValue("1-2422 MHz (n40h)")]
		CH_1_2422MHz_n40h,
		[StringValue("2-2417 MHz (bgn)")]
		CH_2_2417MHz_bgn,
		[StringValue("2-2427 MHz (n40h)")]
		CH_2_2427MHz_n40h,
		[StringValue("3-2422 MHz (bgn)")]
		CH_3_2422MHz_bgn,
		[StringValue("3-2432 MHz (n40h)")]
		CH_3_2432MHz_n40h,
		[StringValue("4-2427 MHz (bgn)")]
		CH_4_2427MHz_bgn,
		[StringValue("4-2437 MHz (n40h)")]
		CH_4_2437MHz_n40h,
		/// <summary>
		/// Channels 5 to 9 list three entries and channels 10 to 13 list two, so the number of
		/// entries per channel is not fixed.
		/// </summary>
		[StringValue("5-2422 MHz (n40l)")]
		CH_5_2422MHz_n40l,
		[StringValue("5-2432 MHz (bgn)")]
		CH_5_2432MHz_bgn,
		[StringValue("5-2442 MHz (n40h)")]
		CH_5_2442MHz_n40h,
		[StringValue("6-2427 MHz (n40l)")]
		CH_6_2427MHz_n40l,
		[StringValue("6-2437 MHz (bgn)")]
		CH_6_2437MHz_bgn,
		[StringValue("6-2447 MHz (n40h)")]
		CH_6_2447MHz_n40h,
		[StringValue("7-2432 MHz (n40l)")]
		CH_7_2432MHz_n40l,
		[StringValue("7-2442 MHz (bgn)")]
		CH_7_2442MHz_bgn,
		[StringValue("7-2452 MHz (n40h)")]
		CH_7_2452MHz_n40h,
		[StringValue("8-2437 MHz (n40l)")]
		CH_8_2437MHz_n40l,
		[StringValue("8-2447 MHz (bgn)")]
		CH_8_2447MHz_bgn,
		[StringValue("8-2457 MHz (n40h)")]
		CH_8_2457MHz_n40h,
		[StringValue("9-2442 MHz (n40l)")]
		CH_9_2442MHz_n40l,
		[StringValue("9-2452 MHz (bgn)")]
		CH_9_2452MHz_bgn,
		[StringValue("9-2462 MHz (n40h)")]
		CH_9_2462MHz_n40h,
		[StringValue("10-2447 MHz (n40l)")]
		CH_10_2447MHz_n40l,
		[StringValue("10-2457 MHz (bgn)")]
		CH_10_2457MHz_bgn,
		[StringValue("11-2452 MHz (n40l)")]
		CH_11_2452MHz_n40l,
		[StringValue("11-2462 MHz (bgn)")]
		CH_11_2462MHz_bgn,
		[StringValue("12-2457 MHz (n40l)")]
		CH_12_2457MHz_n40l,
		[StringValue("12-2467 MHz (bgn)")]
		CH_12_2467MHz_bgn,
		[StringValue("13-2462 MHz (n40l)")]
		CH_13_2462MHz_n40l,
		[StringValue("13-2472 MHz (bgn)")]
		CH_13_2472MHz_bgn,
		[StringValue("14-2484 MHz (bgn)")]
		CH_14_2484MHz_bgn
	};

	/// <summary>
	/// Values run 1 to 73 in listed order, so CH_36_5180MHz_an is 1 and CH_165_5825MHz_an is 73;
	/// they are positions, not channel or frequency numbers.
	/// </summary>
	public enum Channel_5G : int
	{
		[StringValue("36-5180 MHz (an)")]
		CH_36_5180MHz_an = 1,
		[StringValue("36-5180 MHz (u1)")]
		CH_36_5180MHz_u1,
		/// <summary>
		/// One frequency can appear under two channel numbers, here 5190 MHz as 36 (n40h) and as 40
		/// (n40l), so a frequency alone does not pick a single member.
		/// </summary>
		[StringValue("36-5190 MHz (n40h)")]
		CH_36_5190MHz_n40h,
		[StringValue("40-5190 MHz (n40l)")]
		CH_40_5190MHz_n40l,
		[StringValue("40-5200 MHz (an)")]
		CH_40_5200MHz_an,
		[StringValue("40-5200 MHz (u2)")]
		CH_40_5200MHz_u2,
		[StringValue("44-5220 MHz (an)")]
		CH_44_5220MHz_an,
		[StringValue("44-5220 MHz (u3)")]
		CH_44_5220MHz_u3,
		[StringValue("44-5230 MHz (n40h)")]
		CH_44_5230MHz_n40h,
		[StringValue("48-5230 MHz (n40l)")]
		CH_48_5230MHz_n40l,
		[StringValue("48-5240 MHz (an)")]
		CH_48_5240MHz_an,
		[StringValue("48-5240 MHz (u4)")]
		CH_48_5240MHz_u4,
		[StringValue("52-5260 MHz (an)")]
		CH_52_5260MHz_an,
		[StringValue("52-5260 MHz (u1)")]
		CH_52_5260MHz_u1,
		[StringValue("52-5270 MHz (n40h)")]
		CH_52_5270MHz_n40h,
		[StringValue("56-5270 MHz (n40l)")]
		CH_56_5270MHz_n40l,
		[StringValue("56-5280 MHz (an)")]
		CH_56_5280MHz_an,
		[StringValue("56-5280 MHz (u2)")]
		CH_56_5280MHz_u2,
		[StringValue("60-5300 MHz (an)")]
		CH_60_5300MHz_an,
		[StringValue("60-5300 MHz (u3)")]
		CH_60_5300MHz_u3,
		[StringValue("60-5310 MHz (n40h)")]
		CH_60_5310MHz_n40h,
		[StringValue("64-5310 MHz (n40l)")]
		CH_64_5310MHz_n40l,
		[StringValue("64-5320 MHz (an)")]
		CH_64_5320MHz_an,
		[StringValue("64-5320 MHz (u4)")]
		CH_64_5320MHz_u4,
		[StringValue("100-5500 MHz (an)")]
		CH_100_5500MHz_an,
		[StringValue("100-5500 MHz (u1)")]
		CH_100_5500MHz_u1,
		[StringValue("100-5510 MHz (n40h)")]
		CH_100_5510MHz_n40h,
		[StringValue("104-5510 MHz (n40l)")]
		CH_104_5510MHz_n40l,
		[StringValue("104-5520 MHz (an)")]
		CH_104_5520MHz_an,
		[StringValue("104-5520 MHz (u2)")]
		CH_104_5520MHz_u2,
		[StringValue("108-5540 MHz (an)")]
		CH_108_5540MHz_an,
		[StringValue("108-5540 MHz (u3)")]
		CH_108_5540MHz_u3,
		[StringValue("108-5550 MHz (n40h)")]
		CH_108_5550MHz_n40h,
		[StringValue("112-5550 MHz (n40l)")]
		CH_112_5550MHz_n40l,
		[StringValue("112-5560 MHz (an)")]
		CH_112_5560MHz_an,
		[StringValue("112-5560 MHz (u4)")]
		CH_112_5560MHz_u4,
		[StringValue("116-5580 MHz (an)")]
		CH_116_5580MHz_an,
		[StringValue("116-5580 MHz (u1)")]
		CH_116_5580MHz_u1,
		[StringValue("116-5590 MHz (n40h)")]
		CH_116_5590MHz_n40h,
		[StringValue("120-5590 MHz (n40l)")]
		CH_120_5590MHz_n40l,
		[StringValue("120-5600 MHz (an)")]
		CH_120_5600MHz_an,
		[StringValue("120-5600 MHz (u2)")]
		CH_120_5600MHz_u2,
		[StringValue("124-5620 MHz (an)")]
		CH_124_5620MHz_an,
		[StringValue("124-5620 MHz (u3)")]
		CH_124_5620MHz_u3,
		[StringValue("124-5630 MHz (n40h)")]
		CH_124_5630MHz_n40h,
		[StringValue("128-5630 MHz (n40l)")]
		CH_128_5630MHz_n40l,
		[StringValue("128-5640 MHz (an)")]
		CH_128_5640MHz_an,
		[StringValue("128-5640 MHz (u4)")]
		CH_128_5640MHz_u4,
		[StringValue("132-5660 MHz (an)")]
		CH_132_5660MHz_an,
		[StringValue("132-5660 MHz (u1)")]
		CH_132_5660MHz_u1,
		[StringValue("132-5670 MHz (n40h)")]
		CH_132_5670MHz_n40h,
		[StringValue("136-5670 MHz (n40l)")]
		CH_136_5670MHz_n40l,
		[StringValue("136-5680 MHz (an)")]
		CH_136_5680MHz_an,
		[StringValue("136-5680 MHz (u2)")]
		CH_136_5680MHz_u2,
		[StringValue("140-5700 MHz (an)")]
		CH_140_5700MHz_an,
		[StringValue("140-5700 MHz (u3)")]
		CH_140_5700MHz_u3,
		[StringValue("140-5710 MHz (n40h)")]
		CH_140_5710MHz_n40h,
		[StringValue("144-5710 MHz (n40l)")]
		CH_144_5710MHz_n40l,
		[StringValue("144-5720 MHz (an)")]
		CH_144_5720MHz_an,
		[StringValue("144-5720 MHz (u4)")]
		CH_144_5720MHz_u4,
		[StringValue("149-5745 MHz (an)")]
		CH_149_5745MHz_an,
		[StringValue("149-5745 MHz (u1)")]
		CH_149_5745MHz_ui,
		[StringValue("149-5755 MHz (n40h)")]
		CH_149_5755MHz_n40h,
		[StringValue("153-5755 MHz (n40l)")]
		CH_153_5755MHz_n40l,
		[StringValue("153-5765 MHz (an)")]
		CH_153_5765MHz_an,
		[StringValue("153-5765 MHz (u2)")]
		CH_153_5765MHz_u2,
		[StringValue("157-5785 MHz (an)")]
		CH_157_5785MHz_an,
		[StringValue("157-5785 MHz (u3)")]
		CH_157_5785MHz_u3,
		[StringValue("157-5795 MHz (n40h)")]
		CH_157_5795MHz_n40h,
		[StringValue("161-5795 MHz (n40l)")]
		CH_161_5795MHz_n40l,
		[StringValue("161-5805 MHz (an)")]
		CH_161_5805MHz_an,
		[StringValue("161-5805 MHz (u4)")]
		CH_161_5805MHz_u4,
		[StringValue("165-5825 MHz (an)")]
		CH_165_5825MHz_an
	};

	/// <summary>
	/// Band_2G is 0 and Band_5G is 1; SignalMonitorViewDataModel declares its own Band with the
	/// same members, and the two are distinct types that need a cast between them.
	/// </summary>
	public enum Band : ushort
	{
		Band_2G, Band_5G
	};

	/// <summary>
	/// Values run 0 to 5 in this order, so INIT is also the default value of an unset field of this
	/// type.
	/// </summary>
	public enum AirPeekStatus : ushort
	{
		INIT,
		RUNNING,
		STOPPING,
		STOP,
		IP_ERROR,
		ERROR
	};
}
