/*
 * Declares the view a group-backup presenter drives: adding DeviceBase rows, hiding rows by index,
 * per-device and overall status, and titled messages.
 */
using EDGDeviceBase;

namespace SelvoNix.WirelessApGroupBackupConfiguration
{
        interface IWirelessApGroupBackupConfigurationView
        {
                void ClearDataGridView();
                void AddItemToDataGridView(DeviceBase device);
                void SetItemVisible(int row_idx, bool is_visible);
                void SetDeviceStatus(string dev_name, DeviceStatus dev_status, string msg = null);
                /// <summary>
                /// Finds the device by model name and MAC instead of by device name; msg stays
                /// optional.
                /// </summary>
                void SetDeviceStatus(string model_name, string mac, DeviceStatus dev_status, string msg = null);
                void SetProcessStatus(ProcessStatus status);
                void ShowMessage(string msg, string title);
        }
}
