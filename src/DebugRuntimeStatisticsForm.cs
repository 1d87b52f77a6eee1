/*
 * Shows five debug pages of runtime state in list views: found devices, favorite devices with
 * their group, tracked devices with status, open sockets with their owning device, and tree view
 * image names with indexes. SetFormData must be called after construction; it stores the sources,
 * subscribes to their change events and the page controls' events, and fills every page once. Each
 * change event leads to a PageRefresh method that clears its list and rebuilds it from the source.
 * Column clicks flip the sort direction in that list's own comparer and re-sort the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;
using EDGCommon;
using EDGDeviceBase;

namespace SelvoNix
{
	/// <summary>
	/// DebugRuntimeStatisticsForm
	/// </summary>
	public partial class DebugRuntimeStatisticsForm : Form
	{
		/// <summary>
		/// Taken from the singleton when the field is initialized, so it is set before SetFormData
		/// runs; the other manager fields stay null until then.
		/// </summary>
		private SocketDispatcher m_SD = SocketDispatcher.Instance;
		private DeviceManager m_DM = null;
		private DeviceFavoriteManager m_DFM = null;
		private DeviceTracker m_DT = null;
		private AdvTreeViewManager m_TVM = null;

		/// <summary>
		/// One comparer per list view holds that list's sort column and direction; SetFormData
		/// installs each as its list's ListViewItemSorter.
		/// </summary>
		private AdvComparerListViewItem m_DMComparer = new AdvComparerListViewItem();
		private AdvComparerListViewItem m_DFMComparer= new AdvComparerListViewItem();
		private AdvComparerListViewItem m_DTComparer = new AdvComparerListViewItem();
		private AdvComparerListViewItem m_SDComparer = new AdvComparerListViewItem();
		private AdvComparerListViewItem m_TVMComparer = new AdvComparerListViewItem();

		/// <summary>
		/// Constructor
		/// </summary>
		public DebugRuntimeStatisticsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region OnAddedEvent

		/// <summary>
		/// dm, dfm and tvm are dereferenced right away to fill pages and subscribe, so none may be
		/// null. Every call subscribes again, so calling it twice makes each column click toggle
		/// the direction twice and leave it unchanged.
		/// </summary>
		public void SetFormData(DeviceManager dm, DeviceFavoriteManager dfm, AdvTreeViewManager tvm)
		{
			m_DM = dm;
			m_DFM = dfm;
			m_DT = DeviceTracker.Instance;
			m_TVM = tvm;

			lvFoundDevices.ColumnClick += new ColumnClickEventHandler(lvFoundDevices_ColumnClick);
			lvTrackingDevices.ColumnClick += new ColumnClickEventHandler(lvTrackingDevices_ColumnClick);
			btSDPageRefresh.Click += new EventHandler(btSDPageRefresh_Click);
			lvSelectedSockets.ColumnClick += new ColumnClickEventHandler(lvSelectedSockets_ColumnClick);

			// DeviceManager
			DeviceManagerPageRefresh();
			// Attach and detach share one handler because the refresh rebuilds the whole list
			// whichever event fired.
			m_DM.DeviceAttached += new EventHandler(dm_DeviceAttached);
			m_DM.DeviceDetached += new EventHandler(dm_DeviceAttached);
			// With Sorting at None the built-in text sort stays off and row order comes only from
			// the comparer.
			lvFoundDevices.Sorting = System.Windows.Forms.SortOrder.None;
			lvFoundDevices.ListViewItemSorter = m_DMComparer;

			// DeviceFavoriteManager
			DeviceFavoriteManagerPageRefresh();
			// Group events also rebuild the page because the Group Name column is read from each
			// device's parent node.
			m_DFM.DeviceAttached += new EventHandler(dfm_DeviceAttached);
			m_DFM.DeviceDetached += new EventHandler(dfm_DeviceAttached);
			m_DFM.DeviceChanged += new EventHandler(dfm_DeviceAttached);

			m_DFM.GroupCreated += new EventHandler(dfm_DeviceAttached);
			m_DFM.GroupRemoved += new EventHandler(dfm_DeviceAttached);
			m_DFM.GroupCleared += new EventHandler(dfm_DeviceAttached);
			lvFavoriteDevices.Sorting = System.Windows.Forms.SortOrder.None;
			lvFavoriteDevices.ListViewItemSorter = m_DFMComparer;
			lvFavoriteDevices.ColumnClick += new ColumnClickEventHandler(lvFavoriteDevices_ColumnClick);

			// DeviceTracker
			DeviceTrackerPageRefresh();
			m_DT.DeviceAttached += new EventHandler(dt_DeviceAttached);
			m_DT.DeviceDetached += new EventHandler(dt_DeviceAttached);
			lvTrackingDevices.Sorting = System.Windows.Forms.SortOrder.None;
			lvTrackingDevices.ListViewItemSorter = m_DTComparer;

			// AdvTreeView
			button1.Click += new EventHandler(button1_Click);
			// Selecting a row shows that image in pictureBox1.
			lvTreeViewImages.SelectedIndexChanged += new EventHandler(lvTreeViewImages_SelectedIndexChanged);
			lvTreeViewImages.ColumnClick += new ColumnClickEventHandler(lvTreeViewImages_ColumnClick);

			TreeViewManagerPageRefresh();
			m_TVM.ImageAdded += new EventHandler(tvm_ImageAdded);

			lvTreeViewImages.Sorting = System.Windows.Forms.SortOrder.None;
			lvTreeViewImages.ListViewItemSorter = m_TVMComparer;

			// SocketDispatcher
			SocketDispatcherPageRefresh();
			// Both socket events rebuild the socket page, since the rebuild does not depend on
			// which socket changed.
			m_SD.SocketAttached += new EventHandler(m_SD_SocketAttached);
			m_SD.SocketDetached += new EventHandler(m_SD_SocketAttached);
			lvSelectedSockets.Sorting = System.Windows.Forms.SortOrder.None;
			lvSelectedSockets.ListViewItemSorter = m_SDComparer;
		}
		#endregion

		#region PageRefresh

		// DeviceManager
		private void DeviceManagerPageRefresh()
		{
			// Source events may be raised on other threads; BeginInvoke queues this same method on
			// the UI thread and returns without waiting, and the queued call then finds
			// InvokeRequired false.
			if (lvFoundDevices.InvokeRequired)
			{
				lvFoundDevices.BeginInvoke(new NoArgsEventHandler(DeviceManagerPageRefresh));
				return;
			}

			lock (lvFoundDevices)
			{
				// BeginUpdate suppresses redrawing while the rows are cleared and re-added, until
				// EndUpdate.
				lvFoundDevices.BeginUpdate();
				lvFoundDevices.Items.Clear();

				foreach (DeviceBase device in m_DM.FoundDevices)
				{
					ListViewItem item = lvFoundDevices.Items.Add(device.DeviceTypeName);
					item.SubItems.Add(device.DeviceName);

					// Adds one IP cell per Ethernet port, so a two-port device yields type, name,
					// IP 1, IP 2 to match the four columns; cells beyond the last column are not
					// shown.
					for (int i = 0; i < device.EthPortAmount; i++)
					{
						item.SubItems.Add(device.GetIPAddress(i));
					}
				}

				lvFoundDevices.EndUpdate();
			}
		}

		// DeviceFavoriteManager
		private void DeviceFavoriteManagerPageRefresh()
		{
			if (lvFavoriteDevices.InvokeRequired)
			{
				lvFavoriteDevices.BeginInvoke(new NoArgsEventHandler(DeviceFavoriteManagerPageRefresh));
				return;
			}

			lock (lvFavoriteDevices)
			{
				lvFavoriteDevices.BeginUpdate();
				lvFavoriteDevices.Items.Clear();

				foreach (DeviceBase device in m_DFM.DeviceList)
				{
					ListViewItem item = lvFavoriteDevices.Items.Add(device.DeviceTypeName);
					item.SubItems.Add(device.DeviceName);

					// The Group Name cell is the text of the device node's parent, or empty when
					// the device has no node or its node has no parent, which keeps the IP cells
					// under their headers.
					if (device.GetNode() == null || device.GetNode().Parent == null)
					{
						item.SubItems.Add(string.Empty);
					}
					else
					{
						item.SubItems.Add(device.GetNode().Parent.Text);
					}

					for (int i = 0; i < device.EthPortAmount; i++)
					{
						item.SubItems.Add(device.GetIPAddress(i));
					}
				}

				lvFavoriteDevices.EndUpdate();
			}
		}

		// DeviceTracker
		private void DeviceTrackerPageRefresh()
		{
			if (lvTrackingDevices.InvokeRequired)
			{
				lvTrackingDevices.BeginInvoke(new NoArgsEventHandler(DeviceTrackerPageRefresh));
				return;
			}

			lock (lvTrackingDevices)
			{
				lvTrackingDevices.BeginUpdate();
				lvTrackingDevices.Items.Clear();

				foreach (DeviceBase device in m_DT.TrackingDevices)
				{
					ListViewItem item = lvTrackingDevices.Items.Add(device.DeviceTypeName);
					item.SubItems.Add(device.DeviceName);
					// Status sits between name and IPs to follow the column order Type, Name,
					// Status, IP 1, IP 2.
					item.SubItems.Add(device.Status.ToString());

					for (int i = 0; i < device.EthPortAmount; i++)
					{
						item.SubItems.Add(device.GetIPAddress(i));
					}
				}

				lvTrackingDevices.EndUpdate();
			}
		}

		// SocketDispatcher
		private void SocketDispatcherPageRefresh()
		{
			if (lvSelectedSockets.InvokeRequired)
			{
				lvSelectedSockets.BeginInvoke(new NoArgsEventHandler(SocketDispatcherPageRefresh));
				return;
			}

			lock (lvSelectedSockets)
			{
				lvSelectedSockets.BeginUpdate();
				lvSelectedSockets.Items.Clear();

				// SocketList supplies the rows and SocketToDeviceHashtable maps each socket to the
				// ISocketDispatch handler that owns it.
				ArrayList socketList = m_SD.SocketList;
				Hashtable socketMap = m_SD.SocketToDeviceHashtable;
				
				foreach (Socket socket in socketList)
				{
					try
					{
						// The row is added before the socket properties are read, so if one of
						// them throws for a closed socket, the partly filled row stays in the
						// list.
						ListViewItem item = lvSelectedSockets.Items.Add(socket.Handle.ToString());
						item.SubItems.Add(socket.ProtocolType.ToString());

						// An unbound socket has no local end point; the empty cell keeps the later
						// cells in their columns.
						if (socket.LocalEndPoint == null)
						{
							item.SubItems.Add(string.Empty);
						}
						else
						{
							item.SubItems.Add(socket.LocalEndPoint.ToString());
						}

						// If the handler's Owner is a DeviceBase, its type, name and IPs fill the
						// row; otherwise the handler's own text goes in the Type Name column.
						ISocketDispatch ids = (ISocketDispatch)socketMap[socket];
						DeviceBase device = ids.Owner as DeviceBase;

						if (device == null)
						{
							item.SubItems.Add(ids.ToString());
						}
						else
						{
							item.SubItems.Add(device.DeviceTypeName);
							item.SubItems.Add(device.DeviceName);

							for (int i = 0; i < device.EthPortAmount; i++)
							{
								string ip = device.GetIPAddress(i);

								// Empty addresses are skipped here, so for a device whose first
								// port has no address and whose second has one, that address
								// appears under IP 1.
								if (ip != null && ip.Length != 0)
								{
									item.SubItems.Add(ip);
								}
							}
						}
					}
					catch (SocketException err)
					{
						// Each failure is logged and the loop goes on to the next socket.
						AdvLog.LogException(err, this.ToString());
					}
					catch (ObjectDisposedException err)
					{
						AdvLog.LogException(err, this.ToString());
					}
				}

				// Re-applies the comparer's current column and direction to the rebuilt rows.
				lvSelectedSockets.Sort();
				lvSelectedSockets.EndUpdate();
			}
		}

		// AdvTreeView
		private void TreeViewManagerPageRefresh()
		{
			// Rebuilds the list from the name-to-index table; Hashtable order is not defined, so
			// the Sort below applies the comparer's order.
			lvTreeViewImages.Items.Clear();
			Hashtable nameToIndexTable = m_TVM.NameToImageIndexTable;

			foreach (string key in nameToIndexTable.Keys)
			{
				// The image index is stored as text; lvTreeViewImages_SelectedIndexChanged parses
				// it back.
				lvTreeViewImages.Items.Add(key).
					SubItems.Add(nameToIndexTable[key].ToString());
			}

			lvTreeViewImages.Sort();
		}
		#endregion

		#region EventHandler

		// DeviceManager
		private void dm_DeviceAttached(object sender, EventArgs e)
		{
			DeviceManagerPageRefresh();
		}

		// DeviceFavoriteManager
		private void dfm_DeviceAttached(object sender, EventArgs e)
		{
			DeviceFavoriteManagerPageRefresh();
		}

		// DeviceTracker
		private void dt_DeviceAttached(object sender, EventArgs e)
		{
			DeviceTrackerPageRefresh();
		}

		// SocketDispatcher
		private void m_SD_SocketAttached(object sender, EventArgs e)
		{
			SocketDispatcherPageRefresh();
		}

		/// <summary>
		/// Lets the user rebuild the socket page on demand, for changes that raise no socket event.
		/// </summary>
		private void btSDPageRefresh_Click(object sender, EventArgs e)
		{
			SocketDispatcherPageRefresh();
		}

		// AdvTreeViewManager
		private void button1_Click(object sender, EventArgs e)
		{
			// Manual rebuild of the image page, the same as on ImageAdded.
			TreeViewManagerPageRefresh();
		}

		private void tvm_ImageAdded(object sender, EventArgs e)
		{
			TreeViewManagerPageRefresh();
		}
		#endregion

		#region ColumnClick (Sort)

		private void lvFoundDevices_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			if (m_DMComparer.Sorting == System.Windows.Forms.SortOrder.Ascending)
			{
				m_DMComparer.Sorting = SortOrder.Descending;
			}
			else
			{
				m_DMComparer.Sorting = SortOrder.Ascending;
			}

			// Set the ListViewItemSorter property to a new ListViewItemComparer 
			// object. Setting this property immediately sorts the 
			// ListView using the ListViewItemComparer object.
			m_DMComparer.Column = e.Column;
			lvFoundDevices.Sort();
		}

		private void lvFavoriteDevices_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			if (m_DFMComparer.Sorting == System.Windows.Forms.SortOrder.Ascending)
			{
				m_DFMComparer.Sorting = SortOrder.Descending;
			}
			else
			{
				m_DFMComparer.Sorting = SortOrder.Ascending;
			}

			// Set the ListViewItemSorter property to a new ListViewItemComparer 
			// object. Setting this property immediately sorts the 
			// ListView using the ListViewItemComparer object.
			m_DFMComparer.Column = e.Column;
			lvFavoriteDevices.Sort();
		}

		private void lvTrackingDevices_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			if (m_DTComparer.Sorting == System.Windows.Forms.SortOrder.Ascending)
			{
				m_DTComparer.Sorting = SortOrder.Descending;
			}
			else
			{
				m_DTComparer.Sorting = SortOrder.Ascending;
			}

			// Set the ListViewItemSorter property to a new ListViewItemComparer 
			// object. Setting this property immediately sorts the 
			// ListView using the ListViewItemComparer object.
			m_DTComparer.Column = e.Column;
			lvTrackingDevices.Sort();
		}

		private void lvSelectedSockets_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			if (m_SDComparer.Sorting == System.Windows.Forms.SortOrder.Ascending)
			{
				m_SDComparer.Sorting = SortOrder.Descending;
			}
			else
			{
				m_SDComparer.Sorting = SortOrder.Ascending;
			}

			// Set the ListViewItemSorter property to a new ListViewItemComparer 
			// object. Setting this property immediately sorts the 
			// ListView using the ListViewItemComparer object.
			m_SDComparer.Column = e.Column;
			lvSelectedSockets.Sort();
		}

		private void lvTreeViewImages_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			if (m_TVMComparer.Sorting == System.Windows.Forms.SortOrder.Ascending)
			{
				m_TVMComparer.Sorting = SortOrder.Descending;
			}
			else
			{
				m_TVMComparer.Sorting = SortOrder.Ascending;
			}

			// Set the ListViewItemSorter property to a new ListViewItemComparer 
			// object. Setting this property immediately sorts the 
			// ListView using the ListViewItemComparer object.
			m_TVMComparer.Column = e.Column;
			lvTreeViewImages.Sort();
		}

		private void lvTreeViewImages_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Returns when nothing is selected, which also happens when the old row is deselected
			// before a new one is selected.
			if (lvTreeViewImages.SelectedItems.Count == 0)
			{
				return;
			}
			// SubItems[1] is the Index column written by TreeViewManagerPageRefresh.
			int imageIndex = int.Parse(lvTreeViewImages.SelectedItems[0].SubItems[1].Text);

			// An index of zero or less is skipped, and pictureBox1 keeps the image it already had.
			if (imageIndex <= 0)
			{
				return;
			}
			pictureBox1.Image = m_TVM.GetImageByIndex(imageIndex);
		}
		#endregion
	}
}
