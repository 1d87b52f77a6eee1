using System;
using System.Collections.Generic;

namespace SelvoNix
{
	/// <summary>
	/// Roaming analysis of the AP signal monitor. All monitored series start together and hold one sample
	/// per 1.5 s, so sample index i of every AP is the same moment; a reading of 0 means no signal.
	/// </summary>
	internal static class SignalProcess
	{
		/// <summary>
		/// Lowest signal (dBm) a client may roam at.
		/// </summary>
		public static readonly sbyte LOW_SIGNAL = -70;

		/// <summary>
		/// At each moment a client can reach the strongest monitored AP; the weakest of these best signals
		/// over the whole session is the upper bound of the recommended roaming range (-70 dBm up to it).
		/// A bound below -70 means some moments had no AP strong enough, so no range can be recommended.
		/// </summary>
		/// <param name="items">Monitored APs with their RSSI series.</param>
		/// <param name="regions">Sample-index ranges (inclusive) where even the best AP was below -70 dBm.</param>
		public static sbyte CalculateRoamingUpperBound(IList<SignalMonitorViewDataModel.MonitorItem> items, out IList<SignalMonitorViewDataModel.ValuePair<int>> regions)
		{
			regions = new List<SignalMonitorViewDataModel.ValuePair<int>>();
			int length = 0;
			foreach (var item in items)
			{
				length = Math.Max(length, item.RSSIs.Count);
			}
			if (length == 0)
			{
				return sbyte.MinValue;
			}

			sbyte upper_bound = sbyte.MaxValue;
			SignalMonitorViewDataModel.ValuePair<int> region = null;
			for (int i = 0; i < length; i++)
			{
				sbyte best = sbyte.MinValue;
				foreach (var item in items)
				{
					if (i < item.RSSIs.Count && item.RSSIs[i] != 0 && item.RSSIs[i] > best)
					{
						best = item.RSSIs[i];
					}
				}
				upper_bound = Math.Min(upper_bound, best);

				if (best < LOW_SIGNAL)
				{
					if (region == null)
					{
						region = new SignalMonitorViewDataModel.ValuePair<int> { Value1 = i, Value2 = i };
						regions.Add(region);
					}
					region.Value2 = i;
				}
				else
				{
					region = null;
				}
			}
			return upper_bound;
		}
	}
}
