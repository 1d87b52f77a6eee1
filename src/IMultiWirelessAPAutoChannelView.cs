/*
 * Declares how a presenter drives an auto-channel view: it adds DeviceBase rows, then addresses
 * them by row index, and reports progress, messages and AutoChannelStatus.
 */
using EDGDeviceBase;

namespace SelvoNix
{
	public interface IMultiWirelessAPAutoChannelView
	{
		void ShowMessage(string msg);
		void UpdateProgress(int progress);
		void ClearDataGridView();
		void AddItemToDataGridView(DeviceBase device);
		void SetItemVisible(int row_idx, bool is_visible);
		void FillItemChannelNum(int row_idx, int channel_num);
		void UpdateStatusInfo(string dev_name, int channel_num);
		void SetUIStatus(AutoChannelStatus status);
	}

}
