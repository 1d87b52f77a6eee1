using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace EDGCommon
{
	/// <summary>
	/// Owner of sockets registered with the SocketDispatcher.
	/// </summary>
	public interface ISocketDispatch
	{
		/// <summary>
		/// Logical owner (shown on the debug page).
		/// </summary>
		object Owner { get; }

		/// <summary>
		/// Called when select() on the registered sockets failed.
		/// </summary>
		void OnSocketSelectError();

		/// <summary>
		/// Called when one of the owner's sockets turned out to be unusable (closed without being
		/// unregistered); the socket has been dropped.
		/// </summary>
		void OnSocketInitError();

		/// <summary>
		/// The socket is readable; the owner starts a receive. False drops the socket.
		/// </summary>
		bool OnDataArrive(Socket s);
	}

	/// <summary>
	/// Process-wide select loop: one thread waits until a registered socket is readable and calls
	/// its owner's OnDataArrive. The owner receives asynchronously, so a socket that was just handed
	/// over is left out until its data is taken (Available drops to 0; stream sockets always wait)
	/// or a short grace time passed;
	/// this keeps a second receive from being started for the same data. Stream sockets take part
	/// once connected, datagram sockets once bound.
	/// </summary>
	public class SocketDispatcher
	{
		#region Member Variables
		private static readonly SocketDispatcher m_Instance = new SocketDispatcher();

		// Select wait per round (microseconds) and the time a handed-over socket is left out.
		private const int m_SelectTimeout = 100000;
		private const int m_PendingMilliseconds = 30;

		private readonly object m_Lock = new object();
		private ArrayList m_SocketList = new ArrayList();
		private Hashtable m_SocketToDevice = new Hashtable();
		// Socket -> Environment.TickCount when it was handed to its owner.
		private Dictionary<Socket, int> m_Pending = new Dictionary<Socket, int>();
		private AutoResetEvent m_Wakeup = new AutoResetEvent(false);
		private Thread m_Thread;
		private volatile bool m_Running;
		// Each start gets a new generation, so a thread stopped by EndOfService never keeps
		// running beside the one a later AddSocket starts.
		private volatile int m_Generation;
		#endregion

		#region Constructors
		private SocketDispatcher()
		{
		}
		#endregion

		#region Events
		public event EventHandler SocketAttached;
		public event EventHandler SocketDetached;
		#endregion

		#region Properties
		public static SocketDispatcher Instance
		{
			get
			{
				return m_Instance;
			}
		}

		/// <summary>
		/// Copy of the registered sockets.
		/// </summary>
		public ArrayList SocketList
		{
			get
			{
				lock (m_Lock)
				{
					return (ArrayList)m_SocketList.Clone();
				}
			}
		}

		/// <summary>
		/// Copy of the socket -> ISocketDispatch table.
		/// </summary>
		public Hashtable SocketToDeviceHashtable
		{
			get
			{
				lock (m_Lock)
				{
					return (Hashtable)m_SocketToDevice.Clone();
				}
			}
		}
		#endregion

		#region Public Methods
		public void AddSocket(Socket socket, ISocketDispatch owner)
		{
			if (socket == null || owner == null)
				return;
			lock (m_Lock)
			{
				// already registered to this owner: nothing changes (a pending receive stays pending)
				if (m_Running && m_SocketToDevice[socket] == owner)
					return;
				if (!m_SocketList.Contains(socket))
					m_SocketList.Add(socket);
				m_SocketToDevice[socket] = owner;
				m_Pending.Remove(socket);
				// Started on first use, and again after EndOfService.
				if (!m_Running)
				{
					m_Running = true;
					int generation = ++m_Generation;
					m_Thread = new Thread(delegate () { DispatchThread(generation); });
					m_Thread.Name = "SocketDispatcher";
					m_Thread.IsBackground = true;
					m_Thread.Start();
				}
			}
			m_Wakeup.Set();
			Raise(SocketAttached);
		}

		public void DelSocket(Socket socket)
		{
			if (socket == null)
				return;
			bool removed;
			lock (m_Lock)
			{
				removed = m_SocketList.Contains(socket);
				m_SocketList.Remove(socket);
				m_SocketToDevice.Remove(socket);
				m_Pending.Remove(socket);
			}
			if (removed)
				Raise(SocketDetached);
		}

		public void ClearSocket()
		{
			lock (m_Lock)
			{
				m_SocketList.Clear();
				m_SocketToDevice.Clear();
				m_Pending.Clear();
			}
			Raise(SocketDetached);
		}

		/// <summary>
		/// Stops the dispatcher thread (sockets stay registered; AddSocket starts it again).
		/// </summary>
		public void EndOfService()
		{
			Thread thread;
			lock (m_Lock)
			{
				m_Running = false;
				thread = m_Thread;
				m_Thread = null;
			}
			m_Wakeup.Set();
			if (thread != null && thread != Thread.CurrentThread)
				thread.Join(2000);
		}
		#endregion

		#region Private Methods
		private void DispatchThread(int generation)
		{
			while (m_Running && generation == m_Generation)
			{
				List<Socket> readList = CollectSockets();
				if (readList.Count == 0)
				{
					// Nothing to watch: wait for AddSocket or for a pending socket's grace time.
					m_Wakeup.WaitOne(m_PendingMilliseconds, false);
					continue;
				}

				try
				{
					Socket.Select(readList, null, null, m_SelectTimeout);
				}
				catch (ObjectDisposedException)
				{
					// a socket was closed meanwhile; CollectSockets drops it next round
					continue;
				}
				catch (SocketException ex)
				{
					AdvLog.LogException(ex, ToString());
					foreach (ISocketDispatch owner in Owners())
						Call(delegate { owner.OnSocketSelectError(); });
					Thread.Sleep(m_PendingMilliseconds);
					continue;
				}
				catch (Exception ex)
				{
					// any other failure of Select must not end the dispatcher thread
					AdvLog.LogException(ex, ToString());
					Thread.Sleep(m_PendingMilliseconds);
					continue;
				}

				foreach (Socket socket in readList)
				{
					if (!m_Running || generation != m_Generation)
						break;
					ISocketDispatch owner;
					lock (m_Lock)
					{
						owner = (ISocketDispatch)m_SocketToDevice[socket];
						if (owner == null)
							continue;	// unregistered meanwhile
						m_Pending[socket] = Environment.TickCount;
					}
					bool keep = true;
					try
					{
						keep = owner.OnDataArrive(socket);
					}
					catch (Exception ex)
					{
						AdvLog.LogException(ex, ToString());
					}
					if (!keep)
						DelSocket(socket);
				}
			}
		}

		/// <summary>
		/// The sockets to select on this round: registered, usable and not waiting for their owner's
		/// receive. Closed sockets are dropped and their owners told through OnSocketInitError.
		/// </summary>
		private List<Socket> CollectSockets()
		{
			List<Socket> readList = new List<Socket>();
			List<Socket> closed = new List<Socket>();
			lock (m_Lock)
			{
				int now = Environment.TickCount;
				foreach (Socket socket in m_SocketList)
				{
					try
					{
						int available = socket.Available;
						int since;
						if (m_Pending.TryGetValue(socket, out since))
						{
							// A datagram socket whose data is taken may be selected at once; a
							// stream socket (whose end of data also reads as 0) waits the grace time.
							if (now - since < m_PendingMilliseconds &&
								(available > 0 || socket.SocketType == SocketType.Stream))
								continue;
							m_Pending.Remove(socket);
						}
						if (socket.SocketType == SocketType.Stream ? !socket.Connected : !socket.IsBound)
							continue;
						readList.Add(socket);
					}
					catch (ObjectDisposedException)
					{
						closed.Add(socket);
					}
					catch (SocketException)
					{
						// not connected yet, or reset: nothing to read now
					}
				}
			}

			foreach (Socket socket in closed)
			{
				ISocketDispatch owner;
				lock (m_Lock)
				{
					owner = (ISocketDispatch)m_SocketToDevice[socket];
				}
				DelSocket(socket);
				if (owner != null)
					Call(delegate { owner.OnSocketInitError(); });
			}
			return readList;
		}

		private List<ISocketDispatch> Owners()
		{
			List<ISocketDispatch> owners = new List<ISocketDispatch>();
			lock (m_Lock)
			{
				foreach (ISocketDispatch owner in m_SocketToDevice.Values)
				{
					if (!owners.Contains(owner))
						owners.Add(owner);
				}
			}
			return owners;
		}

		private void Call(ThreadStart action)
		{
			try
			{
				action();
			}
			catch (Exception ex)
			{
				AdvLog.LogException(ex, ToString());
			}
		}

		private void Raise(EventHandler handler)
		{
			if (handler == null)
				return;
			try
			{
				handler(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				AdvLog.LogException(ex, ToString());
			}
		}
		#endregion
	}
}
