/*
 * Runs a wireless packet capture on a device for a view and keeps the view's status in step with
 * it. SetActiveDevice has to come before Start or Stop, because it is the only place that assigns
 * m_air_peek; it also warns when the device and the local address are on different subnets. Start
 * turns the view's config into capture parameters, starts the capture and starts a polling timer.
 * Each timer tick asks whether capture is still running and calls Stop once it is not. Every
 * timeout from the device becomes a localized message on the view.
 */
using EDGCommon;
using EDGConfigNew;
using EDGDeviceBase;
using System;
using System.Linq;
using System.Net;
using System.Timers;

namespace SelvoNix
{
    internal class AirPeekPresenter
    {
        /// <summary>
        /// Poll period in milliseconds, as System.Timers.Timer expects, so the status check runs
        /// every 5 seconds.
        /// </summary>
        private double CHECK_STATUS_INTERVAL = 5000;
        private IAirPeekView m_form_handle;
        private AirPeek m_air_peek;
        private bool m_is_peeking;
        private Timer m_check_status_timer;
        /// <summary>
        /// These texts are static, so each new presenter overwrites them for all instances. The
        /// current text is passed to GetString as its default argument.
        /// </summary>
        private static string m_Message1 = "Device IP is not in the same subnet.";
        private static string m_Message2 = "Check Status Timeout";
        private static string m_Message3 = "Start Timeout";
        private static string m_Message4 = "Stop Timeout";

        public AirPeekPresenter(IAirPeekView handle)
        {
            AdvDataNode adv = AdvLanguage.GetDataNode("AirPeekPresenter");
            m_Message1 = adv["Message1"].GetString(m_Message1);
            m_Message2 = adv["Message2"].GetString(m_Message2);
            m_Message3 = adv["Message3"].GetString(m_Message3);
            m_Message4 = adv["Message4"].GetString(m_Message4);

            m_form_handle = handle;
            // The timer is created stopped and only Start starts it. With the default AutoReset it
            // then repeats, and each tick runs CheckDeviceStatus.
            m_check_status_timer = new Timer(CHECK_STATUS_INTERVAL);
            m_check_status_timer.Elapsed += new ElapsedEventHandler(CheckDeviceStatus);
        }

        public void SetActiveDevice(DeviceBase active_device)
        {
            m_air_peek = new AirPeek(active_device);
            CheckDeviceSubnet(active_device);
        }

        /// <summary>
        /// The config's band, management, control and data values are cast straight to the packet
        /// parameter types. On a timeout the view shows STOP, the method returns false, and
        /// m_is_peeking and the timer stay as they were.
        /// </summary>
        public bool Start(AirPeekViewDataModel.ConfigInfo config)
        {
            StartWlanCapPkg.CapPacketParam param = new StartWlanCapPkg.CapPacketParam();
            param.StartTime = DateTime.Now;
            param.Band = (byte)config.WifiBand;
            param.Channel = config.ChannelNum;
            param.Management = (StartWlanCapPkg.MANAGEMENT)config.Management;
            param.Control = (StartWlanCapPkg.CONTROL)config.Control;
            param.Data = (StartWlanCapPkg.DATA)config.Data;
            param.WirelessMac = config.MAC;
            param.UploadFolder = config.UploadFolder;

            try
            {
                m_air_peek.StartPeekPacket(param);
                m_check_status_timer.Start();
                m_form_handle.SetStatus(AirPeekViewDataModel.AirPeekStatus.RUNNING);
            }
            catch (System.TimeoutException)
            {
                m_form_handle.ShowMessage(m_Message3);
                m_form_handle.SetStatus(AirPeekViewDataModel.AirPeekStatus.STOP);
                return false;
            }

            // This is reached only if StartPeekPacket did not time out.
            m_is_peeking = true;

            return true;
        }

        public bool Stop()
        {
            // The timer is stopped before the stop request is sent. If that request then times
            // out, polling stays off, while the view status and m_is_peeking still say running.
            m_check_status_timer.Stop();
            try
            {
                m_air_peek.StopPeekPacket();
                m_form_handle.SetStatus(AirPeekViewDataModel.AirPeekStatus.STOP);
                m_is_peeking = false;
                return true;
            }
            catch (System.TimeoutException)
            {
                m_form_handle.ShowMessage(m_Message4);
                return false;
            }
        }

        public bool IsPeekingRunning()
        {
            return m_is_peeking;
        }

        public void CheckDeviceSubnet(DeviceBase device)
        {
            WirelessAPClientBase wdevice = device as WirelessAPClientBase;
            IPAddress subnet = wdevice.GetSubnetMask(0);

            IPAddress device_ip = IPAddress.Parse(wdevice.GetIPAddress(0));

            uint subnet_u = BitConverter.ToUInt32(subnet.GetAddressBytes().Reverse().ToArray(), 0);
            uint local_u = BitConverter.ToUInt32(wdevice.LocalIP.GetAddressBytes().Reverse().ToArray(), 0);
            uint device_u = BitConverter.ToUInt32(device_ip.GetAddressBytes().Reverse().ToArray(), 0);

            if ((device_u & subnet_u) != (local_u & subnet_u))
            {
                m_form_handle.SetStatus(AirPeekViewDataModel.AirPeekStatus.IP_ERROR);
                m_form_handle.ShowMessage(m_Message1);
            }

        }

        /// <summary>
        /// If the device says capture has ended, Stop halts the timer and sets the view to STOP.
        /// Otherwise RUNNING is set again. A timeout only shows a message and polling carries on.
        /// </summary>
        private void CheckDeviceStatus(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!m_air_peek.GetPeekingStatus())
                {
                    Stop();
                }
                else
                {
                    m_form_handle.SetStatus(AirPeekViewDataModel.AirPeekStatus.RUNNING);
                }
            }
            catch (System.TimeoutException)
            {
                m_form_handle.ShowMessage(m_Message2); // inform
            }
        }      
        
    }
}
