/*
 * Discovers devices on the local network by periodically sending query messages over UDP and
 * reporting the replies. The constructor opens one UDP socket per local adapter address, maps each
 * usable socket to that address, builds three query commands and registers the sockets with the
 * shared SocketDispatcher, which later calls OnDataArrive when data is waiting. A timer drives
 * BroadcastQueryCommand, which sends every query to every target endpoint through each socket of
 * matching address family, and OnTimerCallback reschedules itself after each round. Received
 * datagrams are parsed in OnDataReceived, and valid query responses raise DeviceFound
 * asynchronously with the sender and the local adapter address.
 */
using System;
using System.Text;

using EDGCommon;
using EDGToolUtility;
using EDGConfigBase;
using ipxconfig;

using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace SelvoNix
{
    public class DeviceDetector : ISocketDispatch
    {
        /// <summary>
        /// Three send targets filled in the constructor: the broadcast address on the normal port,
        /// the same address on the advance port, and the multicast address on the advance port.
        /// </summary>
        protected IPEndPoint[] m_EndPoints = new IPEndPoint[3] ;
        /// <summary>
        /// Maps each socket that bound and got its options set to the adapter address it was bound
        /// to; only these sockets are used for sending, registered with the dispatcher, and looked
        /// up to report the bind IP of a reply.
        /// </summary>
        protected Hashtable m_SocketToBindingIP = new Hashtable();
        /// <summary>
        /// Shared send buffer; each query is serialized into it right before its sends are started.
        /// </summary>
        protected byte[] DataBuffer = new byte[MaxConfigDataLength];
        public static readonly int MaxConfigDataLength = 1500;
        /// <summary>
        /// Milliseconds between detection rounds; this 30 s default is replaced by ApplySettings
        /// from the configuration.
        /// </summary>
        protected int m_DetectPeriod = (int)(Consts._30_SECONDS * 1000);
        protected ArrayList m_QueryCommands = new ArrayList();
        protected AdvDataNode m_DataNode;
        protected IPHostEntry m_LocalHostEntry;
        protected Socket[]      m_Sockets;
        protected int m_addrListCount;
        /// <summary>
        /// Milliseconds before the first round; a negative value disables detection in
        /// ApplySettings, Start and RequestBroadcast.
        /// </summary>
        protected int m_StartDelay;
        protected Timer m_BroadcastTimer;
        /// <summary>
        /// Set by OnBroadcastComplete and waited on by OnTimerCallback, tying the rescheduling of a
        /// round to send completion.
        /// </summary>
        private AutoResetEvent m_BroadcastCompleteEvent = new AutoResetEvent(false);

        /// <summary>
        /// Log text for each round; it is static, so the localized value read in the constructor is
        /// shared by all instances.
        /// </summary>
        private static string m_Message1 = "Broadcast Device Query Message ";
        /// <summary>
        /// ff02::1 is the IPv6 link-local all-nodes group; IPv6 sockets join it and it is the
        /// default multicast target.
        /// </summary>
        private static readonly IPAddress MulticastIP = IPAddress.Parse("ff02::1");
        private static readonly int MulticastPort = ConfigMessageVersion.MESSAGE_PORT_ADVANCE;
        /// <summary>
        /// Replies whose header magic differs from this value are ignored in OnDataReceived.
        /// </summary>
        private const uint ConfigHeaderMagic = 1296122945u;

        public DeviceDetector(AdvDataNode node)
        {
            m_Message1 = AdvLanguage.GetDataNode("DeviceDetector")["Message1"].GetString(m_Message1);

            m_DataNode = node;
            IPAddress broadcastIP = IPAddress.Parse(m_DataNode["BroadcastAddress"].GetString(IPAddress.Broadcast.ToString()));
            m_EndPoints[0] = new IPEndPoint(broadcastIP, ConfigMessageVersion.MESSAGE_PORT_NORMAL);
            m_EndPoints[1] = new IPEndPoint(broadcastIP, ConfigMessageVersion.MESSAGE_PORT_ADVANCE);
			
			m_EndPoints[2] = new IPEndPoint(IPAddress.Parse(m_DataNode["MulticastAddress"].GetString(MulticastIP.ToString())), MulticastPort);
            
            //Find how many IP addresses
            List<IPAddress> addrList=null;
            AdapterInfo.GetIPAddress(ref addrList);
			// One slot per adapter address; m_addrListCount keeps the count so
			// ReInitDeviceDetector can walk the old array.
			m_Sockets = new Socket[addrList.Count];
			m_addrListCount = addrList.Count;

			int k=0;
			foreach(IPAddress adr in addrList)
			{
				m_Sockets[k] = new Socket(adr.AddressFamily,SocketType.Dgram,ProtocolType.Udp);
                m_Sockets[k].ReceiveBufferSize = 384000;
                // Only sockets that have a local endpoint after this bind attempt are configured
                // and added to the map below.
                AdvNetUtil.BindRandomPort(m_Sockets[k], adr, 10);
                
                if (m_Sockets[k].LocalEndPoint != null)
                {
                    if (adr.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        try
                        {
                            // Joins ff02::1 on the adapter's scope id, limits hops to 1 so queries
                            // stay on the local link, and sends multicast out of that same
                            // interface; if any option fails, the socket is closed and left out of
                            // the map.
                            IPv6MulticastOption ipmop = new IPv6MulticastOption(MulticastIP, (int)adr.ScopeId);
                            m_Sockets[k].SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.AddMembership, ipmop);
                            m_Sockets[k].SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.MulticastTimeToLive, 1);
                            m_Sockets[k].SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.MulticastInterface, BitConverter.GetBytes((int)adr.ScopeId));
                        }
                        catch (Exception e)
                        {
                            // dummy IP address not able to create socket
                            m_Sockets[k].Close();
                            k++;
                            continue;
                        }
                    }
                    else
                    {
                        // Sends to a broadcast address fail on a socket without EnableBroadcast,
                        // so every IPv4 socket gets it.
                        m_Sockets[k].EnableBroadcast = true;
                    }
                    m_SocketToBindingIP.Add(m_Sockets[k],adr);
                    k++;
                }
			}

            // Three queries that differ only in message version (version 2, base, version 3), sent
            // in this order each round; all use the query-device value as device type and for both
            // node id halves, and carry no extra data.
            ConfigDataBase qryCmd = new ConfigDataBase();
            qryCmd.MessageVersion = ConfigMessageVersion.MESSAGE_VERSION_2;
            qryCmd.DeviceType = (ushort)ConfigHeaderDeviceType.QUERY_DEVICE;
            qryCmd.NodeIdHigh = (uint)ConfigHeaderDeviceType.QUERY_DEVICE;
            qryCmd.NodeIdLow = (uint)ConfigHeaderDeviceType.QUERY_DEVICE;
            qryCmd.ExtraDataLength = 0;
            
            m_QueryCommands.Add(qryCmd);
            
            qryCmd = new ConfigDataBase();
            qryCmd.MessageVersion = ConfigMessageVersion.MESSAGE_VERSION;
            qryCmd.DeviceType = (ushort)ConfigHeaderDeviceType.QUERY_DEVICE;
            qryCmd.NodeIdHigh = (uint)ConfigHeaderDeviceType.QUERY_DEVICE;
            qryCmd.NodeIdLow = (uint)ConfigHeaderDeviceType.QUERY_DEVICE;
            qryCmd.ExtraDataLength = 0;

            m_QueryCommands.Add(qryCmd);
            
            qryCmd = new ConfigDataBase();
            qryCmd.MessageVersion = ConfigMessageVersion.MESSAGE_VERSION_3;
            qryCmd.DeviceType = (ushort)ConfigHeaderDeviceType.QUERY_DEVICE;
            qryCmd.NodeIdHigh = (uint)ConfigHeaderDeviceType.QUERY_DEVICE;
            qryCmd.NodeIdLow = (uint)ConfigHeaderDeviceType.QUERY_DEVICE;
            qryCmd.ExtraDataLength = 0;
            m_QueryCommands.Add(qryCmd);

            //Add all socket to dispatch list!
            foreach (DictionaryEntry de in m_SocketToBindingIP)
            {
                Thread.Sleep(10);
                // Registration lets the dispatcher call OnDataArrive for replies arriving on these
                // sockets.
                SocketDispatcher.Instance.AddSocket((Socket)de.Key, this);
            }

            // The timer is created disarmed and must exist before ApplySettings, which arms it
            // through Change.
            m_BroadcastTimer = new Timer(new TimerCallback(OnTimerCallback), null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            ApplySettings();
        }

        #region public properties

        public event DeviceFoundEventHandler DeviceFound;

        public System.Object Owner
        {
            get
            {
                return this;
            }
        }

        #endregion

        #region public functions

        public void ApplySettings()
        {
            // Both settings are read in seconds and converted to milliseconds: StartDetectorDelay
            // 5 and DetectionPeriod 30 arm the timer at 5000 ms with a 30000 ms period, though
            // OnTimerCallback then switches to one-shot rescheduling; a delay of -1 becomes -1000
            // and disables the timer.
            m_StartDelay = m_DataNode["StartDetectorDelay"].GetInt32((int)Consts._0_SECOND) * 1000;
            m_DetectPeriod = m_DataNode["DetectionPeriod"].GetInt32((int)Consts._30_SECONDS) * 1000;

            if (m_StartDelay < 0)
            {
                m_BroadcastTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                return; //disable percodic detect
            }
            //start detecor, after m_StartDelay
            m_BroadcastTimer.Change(m_StartDelay, m_DetectPeriod);
        }

        /// <summary>
        /// Start Device Detector
        /// </summary>
        public void Start()
        {
            // Re-arms the timer as a one-shot after the start delay; later rounds come from
            // OnTimerCallback rescheduling itself.
            if (m_StartDelay < 0)
            {
                return;
            }

            try
            {
                //trigger timer to invoke BroadcastQueryCommand...
                m_BroadcastTimer.Change(m_StartDelay, Timeout.Infinite);
            }
            catch (System.Exception e)
            {
                AdvLog.LogException(e, this.ToString());
            }
        }
        public void Stop()
        {
            // Disposes the timer and clears the field, so a second Stop does nothing.
            if ( m_BroadcastTimer != null )
                m_BroadcastTimer.Dispose();
            m_BroadcastTimer=null;
        }

        /// <summary>
        /// force to Broadcast
        /// </summary>
        public void RequestBroadcast()
        {
            // Sends one round at once on the caller's thread, outside the timer schedule; nothing
            // is sent while detection is disabled.
            if (m_StartDelay < 0)
            {
                return;
            }
            //Broadcast Command...
            BroadcastQueryCommand(null);
        }

        /// <summary>
        /// Rebuilds the socket set: unregisters the old sockets, clears the map, enumerates adapter
        /// addresses again and repeats the constructor's per-address socket setup before
        /// registering the new sockets; the query commands are kept.
        /// </summary>
        public void ReInitDeviceDetector()
        {
            List<IPAddress> sockaddresses=null;
            SocketDispatcher.Instance.ClearSocket();
            m_SocketToBindingIP.Clear();
            for (int i = 0; i < m_addrListCount; i++)
            {
                if (m_Sockets[i] != null)
                {
                    SocketDispatcher.Instance.DelSocket(m_Sockets[i]);
                }
            }
            
            AdapterInfo.GetIPAddress(ref sockaddresses);
            //setup sockets
            m_Sockets = new Socket[sockaddresses.Count];
            m_addrListCount = sockaddresses.Count;
            int k = 0;
            foreach (IPAddress adr in sockaddresses)
            {
                m_Sockets[k] = new Socket(adr.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                m_Sockets[k].ReceiveBufferSize = 384000;
                AdvNetUtil.BindRandomPort(m_Sockets[k], adr, 10);

                if (m_Sockets[k].LocalEndPoint != null)
                {
                    if (adr.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        try
                        {
                            IPv6MulticastOption ipmop = new IPv6MulticastOption(MulticastIP, (int)adr.ScopeId);
                            m_Sockets[k].SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.AddMembership, ipmop);
                            m_Sockets[k].SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.MulticastTimeToLive, 1);
                            m_Sockets[k].SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.MulticastInterface, BitConverter.GetBytes((int)adr.ScopeId));
                        }
                        catch (Exception e)
                        {
                            // dummy IP address not able to create socket
                            m_Sockets[k].Close();
                            k++;
                            continue;
                        }
                    }
                    else
                    {
                        m_Sockets[k].EnableBroadcast = true;
                    }
                    m_SocketToBindingIP.Add(m_Sockets[k], adr);
                    k++;
                }
            }
            //readding sockets
            foreach (DictionaryEntry de in m_SocketToBindingIP)
            {
                SocketDispatcher.Instance.AddSocket((Socket)de.Key, this);
            }
        }

        #endregion

        #region support functions

        /// <summary>
        /// Nests endpoints, then queries, then sockets, starting an asynchronous send of the first
        /// 56 bytes of DataBuffer wherever socket and endpoint share an address family and pausing
        /// 100 ms after each. With default addresses, two IPv4 sockets and one IPv6 socket give
        /// 2×3×2 + 1×3×1 = 15 sends and at least 1.5 s of blocking; any exception ends the round
        /// and is logged.
        /// </summary>
        public void BroadcastQueryCommand(object state)
        {
			AdvLog.WriteLog(MsgLevel.INFO,m_Message1,this.ToString());
			try
			{
				foreach(IPEndPoint ep in m_EndPoints)
				{
					foreach(ConfigDataBase cmd in m_QueryCommands)
					{
						// Reset before each serialization so every query goes out with no extra
						// data.
						cmd.ExtraDataLength = 0;
						cmd.GetQueryDataBlob( DataBuffer );
						foreach (DictionaryEntry de in m_SocketToBindingIP)
						{
							Socket socket = (Socket) de.Key;
							// Sockets without a local endpoint are skipped.
							if(socket.LocalEndPoint != null)
							{
								if(socket.AddressFamily == ep.AddressFamily)  
								{
									socket.BeginSendTo(DataBuffer,0,56,SocketFlags.None,ep,new AsyncCallback(OnBroadcastComplete),socket);
									Thread.Sleep(100);
								}
							}
						}
					}
				}
			}
            catch (System.Exception e)
            {
                AdvLog.LogException(e, this.ToString());
            }            
        }
        #endregion

        #region ISocketDispatch Member

        public void OnSocketSelectError()
        {
        }

        /// <summary>
        /// After a 50 ms pause, rebuilds all sockets and sends a round at once; unlike
        /// RequestBroadcast, this runs even when the start delay is negative.
        /// </summary>
        public void OnSocketInitError()
        {
			Thread.Sleep(50);
			AdvLog.WriteLog(MsgLevel.FATAL," OnSocketInitError entry...",this.ToString());
            ReInitDeviceDetector();
            BroadcastQueryCommand(null);
        }

        public bool OnDataArrive(System.Net.Sockets.Socket s)
        {
            // Reads at most 1500 bytes, the size of the SocketData buffer; with 2000 bytes
            // available the read asks for 1500.
            int maxReceiveLength = Math.Min(s.Available, 1500);
            // Each arrival gets its own SocketData, so overlapping receives never share a buffer.
            SocketData stateObj = new SocketData(s);
            IPEndPoint localEP=null;
            // The wildcard endpoint only seeds FromClientEP with the right address family; the
            // completed receive replaces it with the sender's address.
            if (s.AddressFamily == AddressFamily.InterNetworkV6)
            {
                localEP = new IPEndPoint(IPAddress.IPv6Any, MulticastPort);
            }
            else
            {
                localEP = new IPEndPoint(IPAddress.Any, MulticastPort);
            }
            EndPoint FromClientEP = localEP;
            try
            {
                s.BeginReceiveFrom(stateObj.RecvBuffer, 0, maxReceiveLength, SocketFlags.None, ref FromClientEP, new AsyncCallback(OnDataReceived), stateObj);
                return true;
            }
            catch (SocketException se)
            {
                // A SocketException is logged and still returns true to the dispatcher, while any
                // other exception returns false.
                AdvLog.LogException(se, this.ToString());
                return true;
            }
            catch (Exception e)
            {
                AdvLog.LogException(e, this.ToString());
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Completes the receive started in OnDataArrive and turns the datagram into a DeviceFound
        /// event when it is a query response.
        /// </summary>
        private void OnDataReceived(IAsyncResult ar)
        {
            SocketData stateObj = (SocketData)ar.AsyncState;
            IPEndPoint localEP=null;
            if (stateObj.s.AddressFamily == AddressFamily.InterNetworkV6)
            {
                localEP = new IPEndPoint(IPAddress.IPv6Any, MulticastPort);
            }
            else
            {
                localEP = new IPEndPoint(IPAddress.Any, MulticastPort);
            }
            EndPoint FromClientEP = localEP;
            try
            {
                // Errors here are logged, and processing continues with whatever the buffer holds.
                stateObj.s.EndReceiveFrom(ar, ref FromClientEP);
            }
            catch (SocketException se)
            {
                AdvLog.LogException(se, this.ToString());
            }
            catch (Exception e)
            {
                AdvLog.LogException(e, this.ToString());
            }
            if (!ar.IsCompleted)
            {
                return;
            }

            // localEP now holds the sender, which is passed on as the device's endpoint.
            localEP = FromClientEP as IPEndPoint;

            ConfigDataBase tmpConfig = new ConfigDataBase();
            // A parse result of -1 marks an unusable datagram, which is dropped.
            if (tmpConfig.ParseDataBlob(stateObj.RecvBuffer, 0) == -1)
            {
                return;
            }

            // Only replies with the expected magic and the query-response command are reported,
            // and only when a listener is attached.
            if (tmpConfig.HeaderMagic == ConfigHeaderMagic
                && tmpConfig.Command == (ushort)Command.CFG_QRY_RESP
                && this.DeviceFound != null)
            {
                // Listeners run asynchronously; the receiving socket is looked up in the map to
                // report which local adapter address the reply came through, and stateObj rides
                // along so OnDeviceFoundDone can end the call.
                this.DeviceFound.BeginInvoke(ref stateObj.RecvBuffer, localEP, (IPAddress)this.m_SocketToBindingIP[stateObj.s], new AsyncCallback(OnDeviceFoundDone), stateObj);
            }
        }
        
        private void OnTimerCallback(object state)
        {
            try
            {
                // Reset clears any signal left by late completions of the previous round, so the
                // wait below reacts to this round's sends.
                m_BroadcastCompleteEvent.Reset();
                BroadcastQueryCommand(state);
                // Waits for the first send to complete, at most two periods, before scheduling
                // the next round one period later.
                m_BroadcastCompleteEvent.WaitOne(m_DetectPeriod * 2, false);
                // With a 30000 ms period the wait lasts at most 60000 ms, and the next round is
                // then armed 30000 ms later as a one-shot.
                m_BroadcastTimer.Change(m_DetectPeriod,System.Threading.Timeout.Infinite);
            }
            catch (System.Exception e)
            {
                AdvLog.LogException(e, this.ToString());
            }
        }
		/// <summary>
		/// Complete Broadcast to a specific destinaton
		/// It can't mean that all expecting devices in all conditions 
		/// are already been received!!!
		/// </summary>
		/// <param name="ar"></param>
		private void OnBroadcastComplete(System.IAsyncResult ar)
		{
			// BeginSendTo passed the sending socket as the state.
			Socket s = (Socket)ar.AsyncState;
			try
			{
                s.EndSendTo(ar); 
			}
			catch( System.Exception e)
			{
				AdvLog.LogException(e,this.ToString());
			}
			// Signals even when the send failed, so the timer callback is released either way.
			m_BroadcastCompleteEvent.Set();
		} 
        /// <summary>
        /// When new found device is parsed in continumously BeginReceiveFrom then call this function to respond the DeviceFound function
        /// </summary>
        /// <param name="ar"></param>
        private void OnDeviceFoundDone(IAsyncResult ar)
        {
            SocketData stateObj = (SocketData)ar.AsyncState;
            // EndInvoke finishes the asynchronous event call and rethrows any exception a listener
            // threw.
            this.DeviceFound.EndInvoke(ref stateObj.RecvBuffer, ar);
        }
    }

    /// <summary>
    /// Pairs a socket with a 1500-byte receive buffer, matching the read cap in OnDataArrive;
    /// RecvBuffer is a field so it can be passed by ref to DeviceFound.
    /// </summary>
    public class SocketData
    {
        public System.Net.Sockets.Socket s;
        public byte[] RecvBuffer = new byte[1500];

        public SocketData()
        {

        }
        public SocketData(Socket socket)
        {
            s = socket;
        }
    }
}
