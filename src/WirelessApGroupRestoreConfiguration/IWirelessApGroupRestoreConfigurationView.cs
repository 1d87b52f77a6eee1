/*
 * Declares the view a group-restore presenter drives: adding and refreshing DeviceBase rows,
 * per-row visibility and per-cell read-only, device and run status, and messages.
 */
using EDGDeviceBase;

namespace SelvoNix.WirelessApGroupRestoreConfiguration
{
	interface IWirelessApGroupRestoreConfigurationView
	{
		void ClearDataGridView();
		void AddItemToDataGridView(DeviceBase device);
		void RefreshDataGridViewItem(DeviceBase device);
		void SetItemVisible(int row_idx, bool is_visible);

		void SetCellReadOnly(int row_idx, ColumnInfo col, bool is_readonly);
		void SetDeviceStatus(string dev_name, DeviceStatus dev_status, string msg = null);
		/// <summary>
		/// Sets status by row index rather than by device name.
		/// </summary>
		void SetDeviceStatus(int row_idx, DeviceStatus dev_status, string msg = null);
		void SetProcessStatus(ProcessStatus status);
		void ShowMessage(string msg, string title);
	}
}
