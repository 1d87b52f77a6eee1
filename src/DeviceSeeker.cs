/*
 * Looks for one device at a known address over TCP, trying each message version from every local
 * adapter address of the same family, and reports the first reply. Start launches a coordinator
 * thread that creates the shared record list and a timeout timer, then one thread per adapter
 * address; each of those walks the versions newest first, connecting, sending a query and waiting
 * on its record's signal. Replies arrive through the dispatcher's OnDataArrive and
 * OnReceiveComplete, and only the first one raises DeviceFound. Dispose unregisters the sockets
 * and runs on the timeout, on receive errors and after listeners finish.
 */
using System;
using System.Collections.Generic;
using EDGCommon;
using EDGToolUtility;
using EDGConfigBase;
using ipxconfig;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SelvoNix
{
    /// <summary>
    /// Carries the reply buffer by ref, the device endpoint and the local adapter address the reply
    /// came through.
    /// </summary>
    public delegate void DeviceFoundEventHandler(ref byte[] replyData,IPEndPoint remoteIPEP,IPAddress bindIP);
    /// <summary>
    /// One record per adapter address and message version; RecvBuf holds the outgoing query and
    /// then the reply, and eventFlag releases the waiting per-adapter thread once listeners finish.
    /// </summary>
    public class SeekerInfo
    {
        public Socket Sock;
        public byte[] RecvBuf = new byte[1500];
        public ushort MsgVer = ConfigMessageVersion.MESSAGE_VERSION;
        public IPAddress BindingIP = IPAddress.None;
        public ConfigDataBase confData = new ConfigDataBase();
        public AutoResetEvent eventFlag = new AutoResetEvent(false);
    }
    
    
	public class DeviceSeeker : ISocketDispatch, IDisposable
	{
		IPEndPoint remoteIPEP;
		List<IPAddress>	hostIPs;
		List<ushort>	msgVers;
		List<SeekerInfo> seekInfos;
		object seekLock = new object();
		/// <summary>
		/// Set by the first completed receive, after which later replies are dropped.
		/// </summary>
		bool firstDeviceFound;
		System.Threading.Timer stateTimer;

		public DeviceSeeker(IPAddress ip)
		{
			AdvLog.WriteLog(MsgLevel.DEBUG,"Searching for "+ip.ToString());
			// Queries always go to the device's normal port, whatever the message version.
			remoteIPEP = new IPEndPoint(ip,ConfigMessageVersion.MESSAGE_PORT_NORMAL);
			
			hostIPs = new List<IPAddress>();
			List<IPAddress> tmpIPs=null;
			AdapterInfo.GetIPAddress(ref tmpIPs);
			foreach(IPAddress tip in tmpIPs)
			{
                // Only adapter addresses of the target's family are kept, so an IPv6 target is
                // never tried from an IPv4 address.
                if (tip.AddressFamily == ip.AddressFamily)
                {
                    hostIPs.Add(tip);
                }
			}

			msgVers = new List<ushort>();
			// Versions are tried newest first.
			msgVers.Add(ConfigMessageVersion.MESSAGE_VERSION_3);
			msgVers.Add(ConfigMessageVersion.MESSAGE_VERSION_2);
			msgVers.Add(ConfigMessageVersion.MESSAGE_VERSION);
		}

        public event DeviceFoundEventHandler DeviceFound;

		#region ISocketDispatch Member

        public System.Object Owner
        {
            get
            {
                return this;
            }
        }

		public void OnSocketSelectError()
		{
			AdvLog.WriteLog(MsgLevel.ERROR,"OnSocketSelectError",this.ToString());
		}

		public void OnSocketInitError()
		{
		}

		public bool OnDataArrive(System.Net.Sockets.Socket s)
		{
			try
			{
				// Returns false for an unconnected socket or one not found among the records;
				// otherwise starts an asynchronous receive into the matching record's buffer.
				if(!s.Connected)
					return false;
                foreach(SeekerInfo info in seekInfos)
				{
                    if(info.Sock==s)
					{
						s.BeginReceive(info.RecvBuf,0,info.RecvBuf.Length,SocketFlags.None,new AsyncCallback(OnReceiveComplete),info);
						return true ;
					}
				}
			}
			catch(SocketException se)
			{
				AdvLog.LogException(se,this.ToString());				
				 return false;
			}
            return false;
		}

		#endregion
		#region IDisposable Member

		public void Dispose()
		{
			// Only removes the sockets from the dispatcher; it can run several times, from the
			// timer, errors and completion.
			if( seekInfos != null)
			{
				// The per-adapter threads may still be adding records, under the same lock.
				lock(seekLock)
				{
					foreach (SeekerInfo info in seekInfos)
					{
						SocketDispatcher.Instance.DelSocket(info.Sock);				
					}
				}
			}
		}

		#endregion

		public void Start()
		{
			// With no adapter address of the target's family, no thread or timer starts and
			// DeviceFound is never raised.
			if(hostIPs.Count>0)
			{
				Thread seekerThread = new Thread(new ThreadStart(SeekerThread));
				seekerThread.Name="SeekerThread"+remoteIPEP.Address.ToString();
				seekerThread.Start();
			}
		}
		void SeekerThread()
		{
			seekInfos = new List<SeekerInfo>();
			firstDeviceFound = false;
			// With three versions, Dispose runs once (3+1)*1000 = 4000 ms after the coordinator
			// thread starts.
			stateTimer = new Timer(new TimerCallback(OnDeviceSeekTimeout),null,(msgVers.Count+1)*1000,System.Threading.Timeout.Infinite);
			//Begin Client Socket Connection Session
			foreach(IPAddress ip in hostIPs)
			{
				Thread t = new Thread(new ParameterizedThreadStart(SeekerThreadPerIF));
				t.Start(ip);
			}
		}
		void SeekerThreadPerIF(object arg)
		{
			IPAddress ip= arg as IPAddress;
			foreach(ushort ver in msgVers)
			{
				SeekerInfo info = new SeekerInfo();
				info.MsgVer = ver;
				info.BindingIP = ip; 
				info.Sock = new Socket(ip.AddressFamily,SocketType.Stream,ProtocolType.Tcp);				
				// The socket is registered and listed before connecting, so OnDataArrive can match
				// it to this record.
				SocketDispatcher.Instance.AddSocket(info.Sock,this);
				lock(seekLock)
				{
					seekInfos.Add(info);
				}
				try
				{
                    // A failed bind skips to the next version.
                    if (!AdvNetUtil.BindRandomPort(info.Sock, info.BindingIP, 10))
                    {
                        AdvLog.WriteLog(MsgLevel.DEBUG, "can't find a port to bind", ToString());
                        continue;
                    }

					info.Sock.Connect(remoteIPEP);
					if(info.Sock.Connected)
					{
                        info.confData.Command = (ushort)Command.CFG_QRY_CMD;
						info.confData.DeviceType = (ushort)(ConfigHeaderDeviceType.QUERY_DEVICE);
						info.confData.NodeIdHigh = (uint)ConfigHeaderDeviceType.QUERY_DEVICE;
						info.confData.NodeIdLow = (uint)ConfigHeaderDeviceType.QUERY_DEVICE;
						info.confData.GenRandomMessageID();
						info.confData.MessageVersion=info.MsgVer;
						info.confData.ExtraDataLength = 0;
						// The query is serialized into RecvBuf, which then receives the reply.
						int len = info.confData.GetQueryDataBlob(info.RecvBuf);
						info.Sock.Send(info.RecvBuf,0,len,SocketFlags.None);
						
						// Waits 10000 ms for OnDeviceFoundDone; on timeout the socket is closed,
						// and either way the loop moves on to the next version.
						if(!info.eventFlag.WaitOne(10000,true))
							info.Sock.Close();

					}
					else
						continue;
				}
				catch(SocketException se)
				{
					// A SocketException ends this adapter's thread, so its remaining versions are
					// not tried.
					AdvLog.LogException(se,this.ToString());
					return ;
				}
			}
		}
		void OnDeviceSeekTimeout(object state)
		{
			Dispose(); //release all resource
		}
		void OnReceiveComplete(IAsyncResult ar)
		{
            SeekerInfo info = ar.AsyncState as SeekerInfo;
			int received=0;
			try
			{
				received =info.Sock.EndReceive(ar);
			}
			catch (SocketException se)
			{
				AdvLog.LogException(se,this.ToString());
				Dispose();
				return ;
			}
			catch (Exception ex)
			{
				AdvLog.LogException(ex,this.ToString());
				return;
			}
			if(!ar.IsCompleted)
				return;
			// Zero bytes means the device closed the connection.
			if(received==0)
			{
				AdvLog.WriteLog(MsgLevel.ERROR,"Remote host shutdown the connection.",this.ToString());
				Dispose();
				return;
			}
			
			// A socket is unregistered and closed once a reply arrives, whether or not that reply
			// is reported.
			SocketDispatcher.Instance.DelSocket(info.Sock);
			info.Sock.Close();

			if(firstDeviceFound)
				return;
			firstDeviceFound=true;
			if(info.confData.ParseDataBlob(info.RecvBuf,0)==-1)
				return;


			//Notify All
			if(DeviceFound!=null)
			{
                // Listeners run asynchronously; the record is passed along so completion can wake
                // its waiting thread. The reported port tells new devices (message version above the
                // base one) from old ones, as the source port of a detection reply does.
                DeviceFound.BeginInvoke(ref info.RecvBuf, new IPEndPoint(remoteIPEP.Address, info.confData.MessageVersion > ConfigMessageVersion.MESSAGE_VERSION ? ConfigMessageVersion.MESSAGE_PORT_ADVANCE : ConfigMessageVersion.MESSAGE_PORT_NORMAL), info.BindingIP, new AsyncCallback(OnDeviceFoundDone), info);
			}
		}
		void OnDeviceFoundDone(IAsyncResult ar)
		{
            // Finishes the listener call, wakes the per-adapter thread waiting on this record,
            // then unregisters all sockets.
            SeekerInfo info = ar.AsyncState as SeekerInfo;
			DeviceFound.EndInvoke(ref info.RecvBuf,ar);
			info.eventFlag.Set();
			Dispose();
		}
	}
}
