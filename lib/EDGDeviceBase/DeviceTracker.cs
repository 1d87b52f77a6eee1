/*
 * Keeps one shared set of devices and checks that each still answers, using a background thread
 * that polls them. Attach adds a device and starts that thread on the first call. Each cycle
 * queries every device and then waits for each reply in turn, and a device that fails MaxFailCount
 * polls in a row is detached and then told it lost contact. The list and the fail counts are
 * guarded by one lock, the list object itself, and the events are raised outside that lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using EDGCommon;

namespace EDGDeviceBase
{
	/// <summary>
	/// Polls the tracked devices every TrackPeriod seconds with a unicast query; a device that misses
	/// MaxFailCount polls in a row is reported through its LostContact event and no longer tracked.
	/// </summary>
	public class DeviceTracker : IDisposable
	{
		private static DeviceTracker m_Instance;
		private static object m_InstanceLock = new object();

		private int m_TrackPeriod = 10;
		private int m_MaxFailCount = 3;
		private ArrayList m_TrackingDevices = new ArrayList();
		/// <summary>
		/// Consecutive missed polls per device. A key exists exactly while the device is in the
		/// list, so the poll loop uses the key to skip devices detached during a cycle.
		/// </summary>
		private Dictionary<DeviceBase, int> m_FailCounts = new Dictionary<DeviceBase, int>();
		private Thread m_Thread;
		private ManualResetEvent m_StopEvent = new ManualResetEvent(false);

		public event EventHandler DeviceAttached;
		public event EventHandler DeviceDetached;

		private DeviceTracker()
		{
		}

		/// <summary>
		/// The tracker; a new one is made after Dispose.
		/// </summary>
		public static DeviceTracker Instance
		{
			get
			{
				lock (m_InstanceLock)
				{
					if (m_Instance == null)
						m_Instance = new DeviceTracker();
					return m_Instance;
				}
			}
		}

		/// <summary>
		/// Seconds between two polls.
		/// </summary>
		public int TrackPeriod
		{
			get { return m_TrackPeriod; }
			// Clamped so the poll wait is never zero or negative; setting 0 gives 1 second.
			set { m_TrackPeriod = Math.Max(1, value); }
		}

		public int MaxFailCount
		{
			get { return m_MaxFailCount; }
			set { m_MaxFailCount = Math.Max(1, value); }
		}

		public ArrayList TrackingDevices
		{
			get
			{
				lock (m_TrackingDevices)
				{
					// A shallow copy, so callers and the poll loop can iterate without holding the
					// lock while Attach or Detach change the list.
					return (ArrayList)m_TrackingDevices.Clone();
				}
			}
		}

		internal void Attach(DeviceBase device)
		{
			lock (m_TrackingDevices)
			{
				if (m_TrackingDevices.Contains(device))
					return;
				m_TrackingDevices.Add(device);
				m_FailCounts[device] = 0;
				// The thread is started only on the first attach and keeps running when the list
				// becomes empty.
				if (m_Thread == null)
				{
					m_Thread = new Thread(new ThreadStart(TrackThread));
					m_Thread.Name = "DeviceTracker";
					m_Thread.IsBackground = true;
					m_Thread.Start();
				}
			}
			if (DeviceAttached != null)
				DeviceAttached(device, EventArgs.Empty);
		}

		/// <summary>
		/// Stops tracking the device, if the tracker exists and tracks it.
		/// </summary>
		internal static void DetachDevice(DeviceBase device)
		{
			DeviceTracker tracker = m_Instance;
			if (tracker != null)
				tracker.Detach(device);
		}

		internal void Detach(DeviceBase device)
		{
			lock (m_TrackingDevices)
			{
				if (!m_TrackingDevices.Contains(device))
					return;
				m_TrackingDevices.Remove(device);
				m_FailCounts.Remove(device);
			}
			if (DeviceDetached != null)
				DeviceDetached(device, EventArgs.Empty);
		}

		private void TrackThread()
		{
			// WaitOne returns true once Dispose sets the stop event, which ends the loop.
			// Otherwise it times out after TrackPeriod seconds, read again each cycle.
			while (!m_StopEvent.WaitOne(m_TrackPeriod * 1000))
			{
				ArrayList devices = this.TrackingDevices;
				Dictionary<DeviceBase, AdvCommandInfo> queries = new Dictionary<DeviceBase, AdvCommandInfo>();
				// Every query is sent before any reply is awaited.
				foreach (DeviceBase device in devices)
					queries[device] = device.SendQuery();

				foreach (DeviceBase device in devices)
				{
					bool alive = false;
					try
					{
						// A null query counts as a failed poll. A timeout fails silently, and any
						// other exception is logged and also counts as a failure.
						alive = queries[device] != null && device.WaitForReply(queries[device], (ushort)EDGConfigBase.Command.CFG_QRY_RESP);
					}
					catch (TimeoutException)
					{
					}
					catch (Exception ex)
					{
						AdvLog.LogException(ex, this.ToString());
					}

					bool lost = false;
					lock (m_TrackingDevices)
					{
						if (!m_FailCounts.ContainsKey(device))
							continue;
						// With MaxFailCount 3, three misses in a row give counts 1, 2 and 3 and
						// mark the device lost; one reply in between resets the count to 0.
						m_FailCounts[device] = alive ? 0 : m_FailCounts[device] + 1;
						lost = m_FailCounts[device] >= m_MaxFailCount;
					}
					if (lost)
					{
						// The device is detached before OnLostContact is called on it.
						Detach(device);
						device.OnLostContact();
					}
				}
			}
		}

		public void Dispose()
		{
			lock (m_InstanceLock)
			{
				// The static slot is cleared only if it still points to this tracker, so the next
				// Instance call builds a new one.
				if (m_Instance == this)
					m_Instance = null;
			}
			m_StopEvent.Set();
			lock (m_TrackingDevices)
			{
				m_TrackingDevices.Clear();
				m_FailCounts.Clear();
			}
		}
	}
}
