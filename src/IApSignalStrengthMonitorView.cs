/*
 * Declares the calls a signal-monitor presenter makes on its view: setting UI status and band,
 * filling and clearing the AP grid and the monitor list by item or BSSID, drawing charts point by
 * point, and showing messages.
 */
using System.Collections.Generic;

namespace SelvoNix
{
	public interface IApSignalStrengthMonitorView
	{
		void SetUIStatus(SignalMonitorViewDataModel.SignalMonitorStatus status);
		void ClearApListDataGridView();
		void ClearMonitorList();
		void AddItemToAPListGridView(SignalMonitorViewDataModel.APListRowItem item, bool is_bold = false);
		void AddMonitorListItem(SignalMonitorViewDataModel.MonitorItem item);
		void RemoveMonitorListItem(string bssid);
		void ShowTimeRemain(string value);
		void ShowMessage(string msg, bool is_error = false);
		void ShowMessageBox(string msg);
		void ClearChart();
		void DrawChart(int series, string start_time, SignalMonitorViewDataModel.MonitorItem item);
		void AddChartPoint(int series, string start_time, int rssi_idx, SignalMonitorViewDataModel.MonitorItem item);
		void AddRssiToKeepList(string bssid, string ssid, SignalMonitorViewDataModel.RSSIKeep keep);
		/// <summary>
		/// regions may be left out and then arrives as null; sbyte keeps both bounds within -128 to
		/// 127.
		/// </summary>
		void DrawRoamingAnalysis(sbyte up_bound, sbyte low_bound, IList<SignalMonitorViewDataModel.ValuePair<int>> regions = null);
		void UpdateUnknownChannel(string bssid, byte channel);
		void HighlightMonitorAP(string bssid, bool is_highlight);
		void SetBand(SignalMonitorViewDataModel.Band band);
	}
}
