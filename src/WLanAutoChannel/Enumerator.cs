namespace SelvoNix.WLanAutoChannel
{
	/// <summary>
	/// NON, with the value -1, means no priority is assigned. The ranked levels start at 0.
	/// </summary>
	public enum Priority : int
	{
		NON = -1,
		PRIORITY_0 = 0,
		PRIORITY_1 = 1,
		PRIORITY_2 = 2,
		PRIORITY_3 = 3,
	}

	/// <summary>
	/// The RSSI thresholds are negative dBm values, so a larger number means a stronger signal. For
	/// example, -49 is stronger than -79.
	/// </summary>
	public enum Threshold : int
	{

		/// <summary>
		/// 好的訊號強度門檻值，RSSI_DB > -49以上是好的訊號強度
		/// </summary>
		COMPLEX_THRESHOLD_49 = -49,

		/// <summary>
		/// 佳的訊號強度門檻值，RSSI_DB > -59以上是佳的訊號強度
		/// </summary>
		COMPLEX_THRESHOLD_59 = -59,

		/// <summary>
		/// 合格的訊號強度門檻值，RSSI_DB介於-60~-69是合格的訊號強度
		/// </summary>
		COMPLEX_THRESHOLD_69 = -69,

		/// <summary>
		/// 差的訊號強度門檻值，RSSI_DB介於-69以下是差的訊號強度
		/// </summary>
		COMPLEX_THRESHOLD_79 = -79,

		/// <summary>
		/// 干擾因子的門檻值，信號強度RSSI_DB 與 干擾因子的threshold = 22
		/// </summary>
		FACTOR_THRESHOLD = 22
	}
}
