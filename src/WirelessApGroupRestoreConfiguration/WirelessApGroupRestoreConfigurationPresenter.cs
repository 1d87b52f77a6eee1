/*
 * Presents the group configuration restore for wireless APs. SetFormData fills the grid and
 * m_device_search_list in step, so a grid row index is a list index throughout.
 * GroupRestoreConfiguration runs the restore on a background thread; APs the restore reports as
 * restarting are tracked by name, a detach marks them RESTARTING, a reattach marks them FINISHED,
 * and the last reattach ends the process with a notice. CheckDeviceSubnet checks that a selected
 * AP shares its local interface's subnet before an FTP server is prepared. Release stops the
 * thread and unhooks every handler.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix.WirelessApGroupRestoreConfiguration
{
    internal class WirelessApGroupRestoreConfigurationPresenter
    {
        /// <summary>
        /// Defaults that the constructor replaces with localized text from the language node,
        /// passing these strings as fallbacks.
        /// </summary>
        private static string m_Message1 = "Restore finished.";
        private static string m_Message2 = "Fail to create FTP service.";
        private static string m_Message3 = "Device IP is not in the same subnet.";
        IWirelessApGroupRestoreConfigurationView m_form_handle;
        
        /// <summary>
        /// Devices in grid order, so a position here is the grid row used by the index-based
        /// methods.
        /// </summary>
        ArrayList m_device_search_list = new ArrayList();
        /// <summary>
        /// Maps each selected device to its row index; cleared on each search and each restore.
        /// </summary>
        Hashtable m_device_selected_list = new Hashtable();

        WirelessApRestoreConfiguration m_restore_cfg;
        Thread m_thread;

        /// <summary>
        /// Names of APs reported as restarting; reattach handling removes them, and the restore
        /// counts as finished when it empties.
        /// </summary>
        IList<string> m_device_restart_list = new List<string>();

        DeviceManager m_device_manager;
        DeviceFavoriteManager m_device_favorite_manager;

        public WirelessApGroupRestoreConfigurationPresenter(IWirelessApGroupRestoreConfigurationView handle)
        {
            AdvDataNode dn = AdvLanguage.GetDataNode("WirelessApGroupRestoreConfigurationPresenter");

            m_Message1 = dn["Message1"].GetString(m_Message1);
            m_Message2 = dn["Message2"].GetString(m_Message2);
            m_Message3 = dn["Message3"].GetString(m_Message3);

            m_form_handle = handle;
            m_restore_cfg = new WirelessApRestoreConfiguration();
            m_restore_cfg.EvtShowMessage += new WirelessApRestoreConfiguration.DelegateShowMessage(OnShowMessage);
            m_restore_cfg.EvtSetStatusByName += new WirelessApRestoreConfiguration.DelegateSetStatusByName(OnSetStatusByName);
            m_restore_cfg.EvtDeviceRestart += new WirelessApRestoreConfiguration.DelegateDeviceRestart(OnDeviceRestart);
        }

        public void OnShowMessage(string msg, string title)
        {
            m_form_handle.ShowMessage(msg, title);
        }

        public void OnSetStatusByName(string dev_name, DeviceStatus status)
        {
            m_form_handle.SetDeviceStatus(dev_name, status);
        }

        public void OnDeviceRestart(string dev_name)
        {
            m_device_restart_list.Add(dev_name);
        }

        /// <summary>
        /// Must run before a restore, since the search and the attach and detach handlers read
        /// these managers.
        /// </summary>
        public void SetFormData(DeviceManager dm, DeviceFavoriteManager dfm)
        {
            m_device_manager = dm;
            m_device_manager.DeviceDetached += HandleDeviceManagerDeviceDetached;
            m_device_manager.DeviceAttached += HandleDeviceManagerDeviceAttached;

            m_device_favorite_manager = dfm;
            m_device_favorite_manager.DeviceReconnected += HandleDeviceManagerDeviceAttached;

            m_form_handle.ClearDataGridView();
            SearchAndRefresh();
        }

        /// <summary>
        /// Found devices come first, then favorites; devices without group backup and restore
        /// support are skipped in both, keeping list and grid aligned.
        /// </summary>
        private void SearchAndRefresh()
        {
            m_device_search_list.Clear();
            m_device_selected_list.Clear();

            foreach (DeviceBase d in m_device_manager.FoundDevices)
            {
                if (d.SupportGroupBackupRestoreConfiguration)
                {
                    m_form_handle.AddItemToDataGridView(d);
                    m_device_search_list.Add(d);
                }
            }

            foreach (DeviceBase d in m_device_favorite_manager.DeviceList)
            {
                if (d.SupportGroupBackupRestoreConfiguration)
                {
                    m_form_handle.AddItemToDataGridView(d);
                    m_device_search_list.Add(d);
                }
                    
            }
        }

        private void HandleDeviceManagerDeviceDetached(object sender, System.EventArgs args)
        {
            WirelessAPClientBase device = sender as WirelessAPClientBase;

            if (device == null)
            {
                return;
            }

            // Detaches of APs that the restore did not restart are ignored.
            if (!m_device_restart_list.Contains(device.DeviceName))
            {
                return;
            }

            int index = 0;
            foreach (DeviceBase listed_device in m_device_search_list)
            {
                // The first MAC match gives the grid row, found by counting positions in the list.
                if (device.GetMACAddress(0).CompareTo(listed_device.GetMACAddress(0)))
                {
                    m_form_handle.SetDeviceStatus(index, DeviceStatus.RESTARTING); 
                    break;
                }
                index++;
            }
        }

        private void HandleDeviceManagerDeviceAttached(object sender, System.EventArgs args)
        {
            // Only a reattached AP whose name is in the restart list is handled; if no MAC
            // matches, its name stays listed.
            if (!(sender is WirelessAPClientBase))
            {
                return;
            }

            WirelessAPClientBase device = sender as WirelessAPClientBase;

            if (!m_device_restart_list.Contains(device.DeviceName))
            {
                return;
            }

            int index = 0;
            foreach (DeviceBase listed_device in m_device_search_list)
            {
                if (device.GetMACAddress(0).CompareTo(listed_device.GetMACAddress(0)))
                {
                    m_form_handle.SetDeviceStatus(index, DeviceStatus.FINISHED);
                    m_form_handle.RefreshDataGridViewItem(device);
                    m_device_restart_list.Remove(device.DeviceName);
                    
                    // The last pending reattach ends the process and shows the finish message.
                    if (m_device_restart_list.Count == 0)
                    {
                        m_form_handle.SetProcessStatus(ProcessStatus.FINISHED);
                        m_form_handle.ShowMessage(m_Message1, "NOTICE");
                    }
                    break;
                }
                index++;
            }
        }

        public void FilterDataGridViewByDeviceType(int selected_index)
        {
            int index = 0;
            foreach (DeviceBase device in m_device_search_list)
            {
                if (selected_index == -1)
                {
                    m_form_handle.SetItemVisible(index++, true);
                }
                else
                {
                    // Masking with 0xfff0 ignores the low four bits, so types 0x1234 and 0x123A
                    // match the same family; selected_index -1 shows every row.
                    bool visible = ((device.DeviceType & 0xfff0) == (((DeviceBase)(m_device_search_list[selected_index])).DeviceType & 0xfff0));
                    m_form_handle.SetItemVisible(index++, visible);
                }

            }
        }

        public void CheckDeviceSubnet(int selected_index)
        {
            WirelessAPClientBase device = m_device_search_list[selected_index] as WirelessAPClientBase;

            System.Net.IPAddress device_subnet_mask = device.GetSubnetMask(0);
            System.Net.IPAddress device_ip = System.Net.IPAddress.Parse(device.GetIPAddress(0));

            // Bytes are reversed so the first octet becomes the most significant byte of the uint
            // on a little-endian machine.
            uint device_mask = System.BitConverter.ToUInt32(device_subnet_mask.GetAddressBytes().Reverse().ToArray(), 0);
            uint local_ip = System.BitConverter.ToUInt32(device.LocalIP.GetAddressBytes().Reverse().ToArray(), 0);

            if ((System.BitConverter.ToUInt32(device_ip.GetAddressBytes().Reverse().ToArray(), 0) & device_mask) == (local_ip & device_mask))
            {
                if (m_restore_cfg.CreateFTPServer(device.LocalIP))
                {
                    m_form_handle.SetDeviceStatus(device.DeviceName, DeviceStatus.READY);
                }
                else
                {
                    m_form_handle.SetDeviceStatus(device.DeviceName, DeviceStatus.OTHERS, "FTP Error");
                    m_form_handle.ShowMessage(m_Message2, "ERROR");
                }
            }
            else
            {
                m_form_handle.SetDeviceStatus(device.DeviceName, DeviceStatus.OTHERS, "IP Error");
                m_form_handle.ShowMessage(m_Message3, "ERROR");
            }
        }

        public bool GroupRestoreConfiguration(IList<RestoreInfo> restore_list)
        {
            try
            {
                m_device_selected_list.Clear();

                foreach (RestoreInfo restore_cfg in restore_list)
                {
                    // Hashtable.Add throws if the same index appears twice, and the catch then
                    // shows the message and returns false.
                    m_device_selected_list.Add(m_device_search_list[restore_cfg.Index], restore_cfg.Index);

                    // Each entry is handed its device so the restore thread needs no access to
                    // this list.
                    restore_cfg.Ap = m_device_search_list[restore_cfg.Index];
                }

                // A restore still running is aborted before the new one starts.
                if (m_thread != null && m_thread.IsAlive)
                {
                    m_thread.Abort();
                }

                m_thread = new Thread(() =>
                {
                    m_restore_cfg.StartRestoreConfiguration(restore_list);
                    // With no AP restarting, no reattach ends the restore: the form is unlocked here.
                    if (m_device_restart_list.Count == 0)
                    {
                        m_form_handle.SetProcessStatus(ProcessStatus.STOPPED);
                    }
                });

                m_thread.Name = "GroupRestoreConfigurationThread";
                m_thread.Start();

                return true;
            }
            catch (System.Exception err)
            {
                m_form_handle.ShowMessage(err.Message, "Error");

                return false;
            }
        }

        public bool Release()
        {
            if (m_thread != null && m_thread.IsAlive)
            {
                // The restore thread is stopped, not awaited: its status calls wait for the UI
                // thread this runs on.
                m_thread.Abort();
                // Waits at most 10 seconds, then teardown goes on whether or not the thread has
                // ended.
                m_thread.Join(10000); //wait 10 seconds
            }

            m_restore_cfg.Release();

            if (m_device_manager != null)
            {
                m_device_manager.DeviceDetached -= HandleDeviceManagerDeviceDetached;
                m_device_manager.DeviceAttached -= HandleDeviceManagerDeviceAttached;
                m_device_favorite_manager.DeviceReconnected -= HandleDeviceManagerDeviceAttached;
            }

            // Removal with new delegate instances works because delegates compare equal by target
            // and method.
            m_restore_cfg.EvtShowMessage -= new WirelessApRestoreConfiguration.DelegateShowMessage(OnShowMessage);
            m_restore_cfg.EvtSetStatusByName -= new WirelessApRestoreConfiguration.DelegateSetStatusByName(OnSetStatusByName);
            m_restore_cfg.EvtDeviceRestart -= new WirelessApRestoreConfiguration.DelegateDeviceRestart(OnDeviceRestart);

            return true;
        }
    }
}
