using System.Collections;
using System.Collections.Generic;
using EDGDeviceBase;
using SelvoNix.WLanAutoChannel;
using System.Threading;
using System;

namespace SelvoNix
{
    /// <summary>
    /// READY allows Start. RUNNING turns Cancel into Stop. OFFLINE, READY and WAITING let Cancel
    /// close the form.
    /// </summary>
    public enum AutoChannelStatus
    {
        OFFLINE,
        READY,
        WAITING,
        RUNNING,
    }

    class MultiWirelessAPAutoChannelPresenter
    {
        private IMultiWirelessAPAutoChannelView m_form_handle;
        private WLanAutoChannel.WLanAutoChannel m_auto_channel;
        private Thread m_thread;

        private DeviceManager m_device_manager;

        private DeviceFavoriteManager m_device_favorite_manager;

        /// <summary>
        /// Filled in the same order as the grid rows, so a row index selects the same device here.
        /// </summary>
        private ArrayList m_device_search_list = new ArrayList();

        /// <summary>
        /// Maps each selected device to its row index.
        /// </summary>
        private Hashtable m_device_selected_list = new Hashtable();

        public delegate void DelegateProcessCancelled();
        /// <summary>
        /// Raised on the cancel thread, not the UI thread.
        /// </summary>
        public DelegateProcessCancelled EvtProcessCancelled = null;

        public MultiWirelessAPAutoChannelPresenter(IMultiWirelessAPAutoChannelView handle)
        {
            this.m_form_handle = handle;
        }

        /// <summary>
        /// Call form the form.
        /// 
        /// This function copy the device list from the DeviceManager and DeviceFavoriteManager.
        /// And compare the device list to filter the device we required.
        /// to init our form data.
        /// </summary>
        /// <param name="dm"></param>
        /// <param name="dfm"></param>
        public void SetFormData(DeviceManager dm, DeviceFavoriteManager dfm)
        {
            m_device_manager = dm; 
            m_device_favorite_manager = dfm;
            m_form_handle.ClearDataGridView();

            // Add device that we required the info into form.
            SearchAndRefresh();
        }

        /// <summary>
        /// Online devices are added first, then saved ones. A device in both lists gets two rows.
        /// </summary>
        public void SearchAndRefresh()
        {
            m_device_search_list.Clear();
            m_device_selected_list.Clear();

            //
            // From online device list and add this type of device into grid view.
            //
            foreach (DeviceBase device in m_device_manager.FoundDevices)
            {
                if(device.SupportMultiWirelessAPAutoChannel)
                {
                    m_form_handle.AddItemToDataGridView(device);
                    m_device_search_list.Add(device);
                }
            }

            //
            // From device favorite list and add this type of device into grid view.
            //
            foreach (DeviceBase device in m_device_favorite_manager.DeviceList)
            {
                if (device.SupportMultiWirelessAPAutoChannel)
                {
                    m_form_handle.AddItemToDataGridView(device);
                    m_device_search_list.Add(device);
                }
            }
        }

        public void FilterDataGridViewByDeviceType(int selected_index)
        {
            int count = 0;
            // count walks the search list in grid-row order. The mask 0xFFF0 ignores the low four
            // bits, so types 0x1234 and 0x1238 count as one family.
            foreach (DeviceBase device in m_device_search_list)
            {
                if (selected_index == -1) // the Device is unselected.
                {
                    m_form_handle.SetItemVisible(count++, true);
                }
                else
                {
                    // 如果要把型號分得更細，請用 (DeviceType & 0xFFFF) 來過濾就可以。
                    bool result = (device.DeviceType & 0xFFF0) == (((DeviceBase)m_device_search_list[selected_index]).DeviceType & 0xFFF0);
                    m_form_handle.SetItemVisible(count++, result);
                }

            }
        }

        /// <summary>
        /// Returns false after logging the exception message when setup fails.
        /// </summary>
        public bool RunAutoChannelSelect(IList<int> selected_idx_list, int band)
        {
            try
            {
                IList<DeviceBase> device_selected_list = new List<DeviceBase>();

                // Put the device in the hashtable as a pool.
                m_device_selected_list.Clear();
                foreach (int device_idx in selected_idx_list)
                {
                    // Hashtable.Add throws on a key already present. The catch below then logs it
                    // and nothing starts.
                    m_device_selected_list.Add(m_device_search_list[device_idx], device_idx);
                    device_selected_list.Add((DeviceBase)m_device_search_list[device_idx]);
                }
                
                // A new instance is made for every run, with its handlers attached before the
                // thread starts.
                m_auto_channel = new WLanAutoChannel.WLanAutoChannel(device_selected_list);

                m_auto_channel.EvtCompleted += OnCompleted;
                m_auto_channel.EvtUpdateProgress += OnProgressUpdate;
                m_auto_channel.EvtShowMessage += OnShowMessage;
                m_auto_channel.EvtRoundComplete += OnRoundComplete;

                // Make sure that our thread is closed.
                if (m_thread != null && m_thread.IsAlive)
                {
                    m_thread.Abort();
                }

                // Start Auto Channel Selection
                m_thread = new Thread(new ThreadStart(() => m_auto_channel.AutoChannelSelect(band)));

                // For identify the thread in the task.
                m_thread.Name = "MultiWirelessAPAutoChannelThread";

                // The view is set to RUNNING only after the thread has started.
                m_thread.Start();

                // Set the form in the running status
                m_form_handle.SetUIStatus(AutoChannelStatus.RUNNING);

                return true;
            }
            catch (Exception ex)
            {
                m_form_handle.ShowMessage(ex.Message);
                return false;
            }
        }

        // Cancel from form
        public void Cancel()
        {
            // Runs on its own thread, so waiting for the worker does not block the UI.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                if (m_auto_channel != null)
                {
                    // Asks the worker to stop on its own before anything else is tried.
                    m_auto_channel.IsCancel = true;
                }

                if (m_thread != null && m_thread.IsAlive)
                {
                    // Gives the worker up to 40 seconds (40000 ms) to finish before it is aborted.
                    if (!m_thread.Join(40000))
                    {
                        m_thread.Abort();
                    }
                }
                // Only used if RemoteDeployProcess can not use different form.
                if (EvtProcessCancelled != null) EvtProcessCancelled();
            }));
            thread.Start();
        }

        public void Abort()
        {
            if (m_thread != null && m_thread.IsAlive)
            {
                m_thread.Abort();
            }
        }

        /// <summary>
        /// These handlers run on the worker thread. The view marshals each call to the UI thread.
        /// </summary>
        public void OnShowMessage(string msg)
        {
            m_form_handle.ShowMessage(msg);
        }

        public void OnProgressUpdate(int progress)
        {
            m_form_handle.UpdateProgress(progress);
        }

        public void OnFillDeviceChannelNum(int row_idx, int channel_num)
        {
            m_form_handle.FillItemChannelNum(row_idx, channel_num);
        }

        public void OnRoundComplete(string dev_name, int channel_num)
        {
            m_form_handle.UpdateStatusInfo(dev_name, channel_num);
        }

        public void OnCompleted()
        {
            m_form_handle.SetUIStatus(AutoChannelStatus.READY);
        }
    }

}
