/*
 * Keeps the user's favourite devices in a tree under one root node, sorted into named groups, and
 * stores them in a settings node so they return on the next run. Initiate takes the main form's
 * controls, adds the root node and icons, then rebuilds groups and devices from the settings;
 * Refresh tears everything down and rebuilds it the same way. m_Devices, m_NodeToDevice,
 * m_DeviceToGroup and m_NodeGroups must stay in step, and each add, move or remove updates them
 * together. A device joins through its AddToFavorite event, which calls back into this class; a
 * drop from outside is first queued onto the UI thread through m_TargetNode and m_MovingDevice. A
 * device that resets or stops answering is watched by a background thread until it replies again.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using EDGCommon;
using EDGConfigBase;
using EDGDeviceBase;
using System.Collections.Generic;

namespace SelvoNix
{
	public class DeviceFavoriteManager : IDisposable
	{
		#region Variables
		/// <summary>
		/// Built-in English texts, replaced in the constructor by the language data. They are
		/// static, so each new instance overwrites them for every instance.
		/// </summary>
		private static string m_Message1 = "Favorites";
		private static string m_Message2 = "Save Device Data failed.";
		private static string m_Message3 = "Parsing Favorite Device Type failed. ";
		private static string m_Message4 = "Are you sure to clear all favorite devices and groups?";
		private static string m_Message5 = "Confirm";
		private static string m_Message6 = "You should not use number as first character of group name.";
		private static string m_Message7 = "A group with the same name already exists.";
		private static string m_Message8 = "%DeviceName% update success";
		private static string m_Message9 = "%DeviceName% update failed";
		private static string m_Message10 = "Device communication error, IP:%IPAddress1%, %IPAddress2%";
		private static string m_Message11 = "Please create a favorite group first.";
		private static string m_Message12 = "No favorite group exists";
		private static string m_Message13 = "Something was wrong when choosing favorite group";
		private static string m_Message15 = "Do you want to remove group '%GroupName%'?";
		private static string m_Message17 = "Confirm";
		private static string m_Message18 = "Do you want to clear the devices belong to group '%GroupName%'?";
		private static string m_Message20 = "Confirm";
		private static string m_Message21 = "Favorite Group: %GroupName%";
		private static string m_Message22 = "Do you want to remove this device from favorite?";
		private static string m_Message23 = "Confirm";
		private static string m_Message25 = "Please move device into a group.";
		private static string m_Message26 = "The device will be move from group '%FromGroupName%' to group '%ToGroupName%'";
		private static string m_Message29 = "Confirm";
		private static string m_Message30 = "Parse TreeView path failed.";
		/// <summary>
		/// Icon file names, joined to AdvResource.Path in AppendTreeView. Embedded icons are used
		/// if a file cannot be loaded.
		/// </summary>
		private static string m_Resource1 = "edgfavorite.ico";
		private static string m_Resource2 = "group.ico";

		/// <summary>
		/// Creates device instances for saved favourites, and is asked to broadcast again after
		/// devices leave favourites.
		/// </summary>
		private DeviceManager m_DeviceManager;
		/// <summary>
		/// This type's own settings node. It holds the FavoriteGrouping value and the
		/// FavoriteGroups subtree that SaveFavoriteGroups rewrites.
		/// </summary>
		private AdvDataNode m_DataNode;
		/// <summary>
		/// Root of the settings tree passed in; each restored device gets it through InitDevice.
		/// </summary>
		private AdvDataNode m_LogNode;
		protected Form m_MainForm;
		protected MainMenu m_MainMenu;
		protected ToolBar m_ToolBar;
		/// <summary>
		/// Set only by Initiate, so every method that touches the tree needs Initiate to have run
		/// first.
		/// </summary>
		private AdvTreeViewManager m_TreeViewManager;
		protected Panel m_MainPanel;
		protected RichTextBox m_HelpRichTextBox;

		/// <summary>
		/// Menu for the root node; m_GroupContextMenu below is the menu for group nodes.
		/// </summary>
		protected ContextMenu m_ContextMenu;
		protected ContextMenu m_GroupContextMenu;
		/// <summary>
		/// Group that the group menu or F2 acts on. GetContextMenuByNode and the F2 key set it, and
		/// most group handlers clear it after use.
		/// </summary>
		protected TreeNode m_ActiveGroupNode;
		/// <summary>
		/// Root "Favorites" node. Every group node is a direct child of it.
		/// </summary>
		private TreeNode m_Node;
		/// <summary>
		/// Returned by GetFormByNode when the root node is hit.
		/// </summary>
		private Control m_Form;
		/// <summary>
		/// Set by Dispose and read by WatchReconnect, whose loop stops once it is true.
		/// </summary>
		private bool m_Disposed;

		/// <summary>
		/// Every favourite device. Membership here is what ContainsDevice and the reconnect watcher
		/// test.
		/// </summary>
		private ArrayList m_Devices = new ArrayList();
		/// <summary>
		/// Maps each device's own tree node to its device, so clicks, keys and drags on a node can
		/// find the device.
		/// </summary>
		private Hashtable m_NodeToDevice = new Hashtable();
		/// <summary>
		/// Group tree nodes in the order they were added. Groups are saved in this order.
		/// </summary>
		private ArrayList m_NodeGroups = new ArrayList();
		/// <summary>
		/// Maps each device to its group node. ClearGroup uses it to find a group's devices.
		/// </summary>
		private Hashtable m_DeviceToGroup = new Hashtable();
		/// <summary>
		/// Device from the latest external drop, read later by AddDroppedDevice on the UI thread.
		/// </summary>
		private DeviceBase m_MovingDevice;
		/// <summary>
		/// Devices that already have a reconnect watcher running. Access is locked so a device
		/// never gets two watchers.
		/// </summary>
		private ArrayList m_LostDevices = new ArrayList();
		/// <summary>
		/// Pending drop target. While it is set, CanDragNode and IsDropAccept refuse new drags;
		/// AddExistDeviceToFavorite uses it when no group is given, and HandleDeviceAddToFavorite
		/// clears it.
		/// </summary>
		private TreeNode m_TargetNode;
		/// <summary>
		/// Loaded from the FavoriteGrouping setting in the constructor, with ByType as the default.
		/// </summary>
		private GroupingMethod m_FavoriteGrouping = GroupingMethod.ByType;

		/// <summary>
		/// Passed to the automatic and manual port-mapping forms.
		/// </summary>
		private bool m_AutomaticAnswerInstallation = true;

		#region Events
		/// <summary>
		/// Each of these events sends the affected device or group TreeNode as sender, not this
		/// manager, with EventArgs.Empty.
		/// </summary>
		public event EventHandler DeviceAttached;
		public event EventHandler DeviceDetached;
		public event EventHandler DeviceChanged;
		public event EventHandler GroupCreated;
		public event EventHandler GroupRemoved;
		public event EventHandler GroupCleared;
		/// <summary>
		/// Raised from the reconnect watcher thread, so handlers run off the UI thread.
		/// </summary>
		public event EventHandler DeviceReconnected;

		private void OnDeviceAttached(DeviceBase device)
		{
			if (DeviceAttached != null)
			{
				DeviceAttached(device, EventArgs.Empty);
			}
		}

		private void OnDeviceDetached(DeviceBase device)
		{
			if (DeviceDetached != null)
			{
				DeviceDetached(device, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Called from WatchReconnect on its background thread.
		/// </summary>
		private void OnDeviceReconnected(DeviceBase device)
		{
			if (DeviceReconnected != null)
			{
				DeviceReconnected(device, EventArgs.Empty);
			}
		}

		private void OnDeviceChanged(DeviceBase device)
		{
			if (DeviceChanged != null)
			{
				DeviceChanged(device, EventArgs.Empty);
			}
		}

		private void OnGroupCreated(TreeNode groupNode)
		{
			if (GroupCreated != null)
			{
				GroupCreated(groupNode, EventArgs.Empty);
			}
		}

		private void OnGroupRemoved(TreeNode groupNode)
		{
			if (GroupRemoved != null)
			{
				GroupRemoved(groupNode, EventArgs.Empty);
			}
		}

		private void OnGroupCleared(TreeNode groupNode)
		{
			if (GroupCleared != null)
			{
				GroupCleared(groupNode, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns a shallow copy. Callers may change the list without touching internal state, but
		/// the devices in it are the live objects.
		/// </summary>
		public ArrayList DeviceList
		{
			get { return (ArrayList)m_Devices.Clone(); }
		}

		public ArrayList GroupList
		{
			get { return (ArrayList)m_NodeGroups.Clone(); }
		}

		/// <summary>
		/// A shallow copy of the device-to-group map. Its keys and values are the live device and
		/// TreeNode objects.
		/// </summary>
		public Hashtable DeviceToGroupTable
		{
			get { return (Hashtable)m_DeviceToGroup.Clone(); }
		}
		#endregion
		#endregion

		#region clnts
		/// <summary>
		/// Needs a non-null dataNode. It loads the texts, reads settings and builds both menus; the
		/// tree is only touched later, by Initiate.
		/// </summary>
		public DeviceFavoriteManager(DeviceManager dm, AdvDataNode dataNode,bool automaticAnswerInstallation)
		{
			// apply the language
			AdvDataNode favoriteMgrLanguageDataNode = AdvLanguage.GetDataNode("DeviceFavoriteManager");
			// Each text is looked up by key in the language data, with the current English text
			// passed as the default.
			m_Message1 = favoriteMgrLanguageDataNode["Message1"].GetString(m_Message1);
			m_Message2 = favoriteMgrLanguageDataNode["Message2"].GetString(m_Message2);
			m_Message3 = favoriteMgrLanguageDataNode["Message3"].GetString(m_Message3);
			m_Message4 = favoriteMgrLanguageDataNode["Message4"].GetString(m_Message4);
			m_Message5 = favoriteMgrLanguageDataNode["Message5"].GetString(m_Message5);
			m_Message6 = favoriteMgrLanguageDataNode["Message6"].GetString(m_Message6);
			m_Message7 = favoriteMgrLanguageDataNode["Message7"].GetString(m_Message7);
			m_Message8 = favoriteMgrLanguageDataNode["Message8"].GetString(m_Message8);
			m_Message9 = favoriteMgrLanguageDataNode["Message9"].GetString(m_Message9);
			m_Message10 = favoriteMgrLanguageDataNode["Message10"].GetString(m_Message10);
			m_Message11 = favoriteMgrLanguageDataNode["Message11"].GetString(m_Message11);
			m_Message12 = favoriteMgrLanguageDataNode["Message12"].GetString(m_Message12);
			m_Message13 = favoriteMgrLanguageDataNode["Message13"].GetString(m_Message13);
			m_Message15 = favoriteMgrLanguageDataNode["Message15"].GetString(m_Message15);
			m_Message17 = favoriteMgrLanguageDataNode["Message17"].GetString(m_Message17);
			m_Message18 = favoriteMgrLanguageDataNode["Message18"].GetString(m_Message18);
			m_Message20 = favoriteMgrLanguageDataNode["Message20"].GetString(m_Message20);
			m_Message21 = favoriteMgrLanguageDataNode["Message21"].GetString(m_Message21);
			m_Message22 = favoriteMgrLanguageDataNode["Message22"].GetString(m_Message22);
			m_Message23 = favoriteMgrLanguageDataNode["Message23"].GetString(m_Message23);
			m_Message25 = favoriteMgrLanguageDataNode["Message25"].GetString(m_Message25);
			m_Message26 = favoriteMgrLanguageDataNode["Message26"].GetString(m_Message26);
			m_Message29 = favoriteMgrLanguageDataNode["Message29"].GetString(m_Message29);
			m_Message30 = favoriteMgrLanguageDataNode["Message30"].GetString(m_Message30);

			AdvDataNode favoriteMgrResourceDataNode = AdvResource.GetDataNode("DeviceFavoriteManager");
			m_Resource1 = favoriteMgrResourceDataNode["Resource1"].GetString(m_Resource1);
			m_Resource2 = favoriteMgrResourceDataNode["Resource2"].GetString(m_Resource2);

			m_DeviceManager = dm;
			m_AutomaticAnswerInstallation = automaticAnswerInstallation;

			// Settings are read from this class's own child node. The root is kept only to hand on
			// to devices and to save the whole document.
			m_LogNode = dataNode.Root;
			// The settings node is named after the runtime type name with dots turned into
			// underscores. For example, "SelvoNix.DeviceFavoriteManager" becomes
			// "SelvoNix_DeviceFavoriteManager", so a derived class gets its own node.
			m_DataNode = dataNode[ToString().Replace('.', '_')];

			// The stored grouping is read as text, defaulting to the current value's name, then
			// converted back with ByType as the fallback.
			string grouping = m_DataNode["FavoriteGrouping"].GetString(m_FavoriteGrouping.ToString());
			m_FavoriteGrouping = DeviceManager.GetGroupingFromString(grouping, m_FavoriteGrouping);

			// The root node's caption is the localized Message1.
			m_Node = new TreeNode(m_Message1);

			if (m_ContextMenu == null)
			{
				// The first item is disabled and acts as a title, followed by a separator, then
				// the command items.
				m_ContextMenu = new ContextMenu();
				MenuItem label = new MenuItem("Favorite Operation");
				label.Enabled = false;
				m_ContextMenu.MenuItems.Add(label);
				m_ContextMenu.MenuItems.Add("-");
				m_ContextMenu.MenuItems.Add("Create Group",
					new EventHandler(HandleContextMenuCreateGroup));
				m_ContextMenu.MenuItems.Add("Group Manager",
					new EventHandler(HandleContextMenuFavoriteGroupManager));
				m_ContextMenu.MenuItems.Add("Clear Favorites",
					new EventHandler(HandleContextMenuFavoriteClear));
				// The finished menu is passed under its menu name to AdvLangMenu.LoadMenuItem, as
				// is the group menu below.
				AdvLangMenu.LoadMenuItem("DeviceFavoriteMenu", m_ContextMenu);
			}

			if (m_GroupContextMenu == null)
			{
				m_GroupContextMenu = new ContextMenu();
				MenuItem label = new MenuItem("Favorite Group Operation");
				label.Enabled = false;
				m_GroupContextMenu.MenuItems.Add(label);
				m_GroupContextMenu.MenuItems.Add("-");
				m_GroupContextMenu.MenuItems.Add("Rename group",
					new EventHandler(HandleGroupContextMenuRenameGroup));
				m_GroupContextMenu.MenuItems.Add("Remove group",
					new EventHandler(HandleGroupContextMenuRemoveGroup));
				m_GroupContextMenu.MenuItems.Add("Clear group",
					new EventHandler(HandleGroupContextMenuClearGroup));
				AdvLangMenu.LoadMenuItem("DeviceFavoriteGroupMenu", m_GroupContextMenu);
			}
		}

		#endregion

		#region IDisposable methods
		/// <summary>
		/// IDisposable required method
		/// </summary>
		public virtual void Dispose()
		{
			// Runs the managed cleanup, then stops the finalizer from running it again.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// IDisposable required method
		/// </summary>
		/// <param name="disposing"></param>
		public virtual void Dispose(bool disposing)
		{
			// Only the first disposal does any work. Groups are saved before the devices are
			// disposed, because saving reads each device's data.
			if (!m_Disposed)
			{
				if (disposing)
				{
					SaveFavoriteGroups();
					foreach (DeviceBase device in m_Devices)
					{
						device.Dispose();
						device.AbortRefreshThread(this, EventArgs.Empty);
					}
				}
			}
			// Set on every path, so the finalizer path also marks the object and running reconnect
			// watchers stop.
			m_Disposed = true;
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~DeviceFavoriteManager()
		{
			Dispose(false);
		}
		#endregion

		#region event raising methods
		public event StringEventHandler ToolTipsMessage;
		/// <summary>
		/// This overload passes the original sender on unchanged, such as a device forwarding its
		/// own tooltip; the string overload sends this manager.
		/// </summary>
		protected virtual void OnToolTipsMessage(object sender, StringEventArgs e)
		{
			if (ToolTipsMessage != null)
			{
				ToolTipsMessage(sender, e);
			}
		}
		protected virtual void OnToolTipsMessage(string msg)
		{
			if (ToolTipsMessage != null)
			{
				ToolTipsMessage(this, new StringEventArgs(msg));
			}
		}

		public event StringEventHandler StatusMessage;
		protected virtual void OnStatusMessage(string msg)
		{
			if (StatusMessage != null)
			{
				StatusMessage(this, new StringEventArgs(msg));
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Must be called once, after construction and before any tree operation. The root node and
		/// images have to be in the tree before FavoriteGroupInit adds groups under them.
		/// </summary>
		public void Initiate(IMainForm iMainForm)
		{
			m_MainForm = iMainForm.Form;
			m_MainMenu = iMainForm.MainMenu;
			m_ToolBar = iMainForm.ToolBar;
			m_TreeViewManager = iMainForm.AdvTreeViewManager;
			m_MainPanel = iMainForm.MainPanel;
			m_HelpRichTextBox = iMainForm.HelpRichTextBox;
			// These two hooks do nothing here and are left for derived classes.
			AppendMainMenu();
			AppendToolbar();
			AppendTreeView();

			FavoriteGroupInit();
		}

		/// <summary>
		/// Removes every group, which disposes its devices and raises GroupCleared, GroupRemoved
		/// and DeviceDetached, then rebuilds everything from the saved settings as
		/// FavoriteGroupInit does.
		/// </summary>
		public virtual void Refresh()
		{
			// Loops over a copy because RemoveGroup takes each node out of m_NodeGroups.
			foreach (TreeNode groupNode in (ArrayList)m_NodeGroups.Clone())
			{
				RemoveGroup(groupNode);
			}
			m_TreeViewManager.ClearNode(m_Node);

			foreach (AdvDataNode groupDataNode in (ArrayList)m_DataNode["FavoriteGroups"].ChildNodes.Clone())
			{
				TreeNode groupNode = new TreeNode(groupDataNode.NodeName);
				m_TreeViewManager.AddNode(m_Node, groupNode, "group", true, true);

				m_NodeGroups.Add(groupNode);
				foreach (AdvDataNode deviceNode in groupDataNode.ChildNodes)
				{
					// Device entries are the child nodes SaveFavoriteGroups names Device0, Device1
					// and so on. Other child nodes are skipped.
					if (!deviceNode.NodeName.Contains("Device"))
					{
						continue;
					}

					// If any field fails to parse, a warning is logged and only that device is
					// skipped; the rest of the group still loads.
					ushort deviceTypeID = 0;
					int configServerPort = 0;
					ushort messageVersion = 0;
					try
					{
						deviceTypeID = deviceNode["TypeID"].GetUInt16InHex(0);
						configServerPort = deviceNode["ConfigServerPort"].GetInt32(0);
						messageVersion = deviceNode["MsgVersion"].GetUInt16InHex(0);
					}
					catch (Exception exception)
					{
						AdvLog.WriteLog(MsgLevel.Warn, m_Message3 + exception.Message, this.ToString());
						continue;
					}

					// A device whose port and type are not supported is left out of the tree. The
					// next save rebuilds FavoriteGroups from the tree, so its entry is lost then.
					if (m_DeviceManager.IsDeviceTypeSupport(configServerPort, deviceTypeID))
					{
						DeviceBase device = m_DeviceManager.CreateDeviceInstanceByType(configServerPort, deviceTypeID, null);
						device.CreatedBy = CreationFlag.UserInput;
						device.IsFavorite = true;
						device.InitDevice(m_MainForm, null, null, null, m_TreeViewManager, deviceNode, m_LogNode);
						// save is false because the data has just been read from the settings; the
						// device is then asked to refresh its data.
						AddExistDeviceToFavorite(device, groupNode, false);
						device.HandleContextMenuRefreshData(this, EventArgs.Empty);
					}
				}
			}
		}

		protected virtual void AppendMainMenu()
		{
			return;
		}

		protected virtual void AppendToolbar()
		{
			return;
		}

		/// <summary>
		/// Loads both icons from files under AdvResource.Path. On any failure the error is logged
		/// and embedded resources named relative to this type are used instead.
		/// </summary>
		protected virtual void AppendTreeView()
		{
			Bitmap bitmap_favorite = null;
			Bitmap bitmap_group = null;
			try
			{
				bitmap_favorite = new Bitmap(AdvResource.Path + m_Resource1);
				bitmap_group = new Bitmap(AdvResource.Path + m_Resource2);
			}
			catch (Exception exception)
			{
				AdvLog.WriteLog(MsgLevel.Error, exception.Message);
				bitmap_favorite = new Bitmap(GetType(), "images.edgfavorite.ico");
				bitmap_group = new Bitmap(GetType(), "images.group.ico");
			}

			// The favourite image is registered and the image list updated before the root node
			// that uses it is added; the group image is added afterwards.
			m_TreeViewManager.AddImage("favorite", bitmap_favorite);
			m_TreeViewManager.UpdateImageList();
			Thread.Sleep(0);
			m_TreeViewManager.AddNode(null, m_Node, "favorite", false, true);

			m_TreeViewManager.AddImage("group", bitmap_group);
			m_TreeViewManager.UpdateImageList();
		}

		public virtual void OnToolBarButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			return;
		}

		/// <summary>
		/// Save data to the dataNode passed in by DeviceManager
		/// </summary>
		protected virtual void SaveFavoriteGroups()
		{
			AdvDataNode favoriteGroups = m_DataNode["FavoriteGroups"];
			favoriteGroups.Clear();

			foreach (TreeNode groupNode in m_NodeGroups)
			{
				AdvDataNode favoriteGroup = favoriteGroups[groupNode.Text];
				int deviceCount = 0;
				foreach (TreeNode deviceNode in groupNode.Nodes)
				{
					DeviceBase device = (DeviceBase)m_NodeToDevice[deviceNode];
					// Child nodes with no device mapping are skipped without moving the counter,
					// so device numbers stay dense.
					if (device == null)
					{
						continue;
					}

					AdvDataNode savingDeviceCacheNode = favoriteGroup["Device" + deviceCount.ToString()];
					savingDeviceCacheNode["ConfigServerPort"].Text = device.ConfigServerPort.ToString();
					// Type and message version are written as four hex digits, for example 0x1A2
					// as "01A2". The loaders read them back with GetUInt16InHex.
					savingDeviceCacheNode["TypeID"].Text = device.DeviceType.ToString("X4");
					savingDeviceCacheNode["MsgVersion"].Text = device.MessageVersion.ToString("X4");

					// If a device fails to save its own data, the failure is only logged. Its
					// header fields are already written.
					if (!device.SaveDataToNode(savingDeviceCacheNode))
					{
						AdvLog.WriteLog(MsgLevel.Warn, m_Message2, ToString());
					}
					deviceCount++;
				}
			}
			m_DataNode.Root.Save();
		}

		/// <summary>
		/// parse the data and add all the groups that in dataNode.
		/// </summary>
		protected void FavoriteGroupInit()
		{
			foreach (AdvDataNode groupDataNode in (ArrayList)m_DataNode["FavoriteGroups"].ChildNodes.Clone())
			{
				string groupName = groupDataNode.NodeName;
				TreeNode groupNode = new TreeNode(groupName);
				m_TreeViewManager.AddNode(m_Node, groupNode, "group", true, true);

				m_NodeGroups.Add(groupNode);
				foreach (AdvDataNode deviceNode in groupDataNode.ChildNodes)
				{
					if (!deviceNode.NodeName.Contains("Device"))
					{
						continue;
					}

					ushort deviceTypeID = 0;
					int configServerPort = 0;
					ushort messageVersion = 0;
					try
					{
						deviceTypeID = deviceNode["TypeID"].GetUInt16InHex(0);
						configServerPort = deviceNode["ConfigServerPort"].GetInt32(0);
						messageVersion = deviceNode["MsgVersion"].GetUInt16InHex(0);
					}
					catch (Exception exception)
					{
						AdvLog.WriteLog(MsgLevel.Warn, m_Message3 + exception.Message, this.ToString());
						continue;
					}

					if (m_DeviceManager.IsDeviceTypeSupport(configServerPort, deviceTypeID))
					{
						DeviceBase device = m_DeviceManager.CreateDeviceInstanceByType(configServerPort, deviceTypeID, null);
						device.CreatedBy = CreationFlag.UserInput;
						device.IsFavorite = true;
						device.InitDevice(m_MainForm, null, null, null, m_TreeViewManager, deviceNode, m_LogNode);
						AddExistDeviceToFavorite(device, groupNode, false);
						device.HandleContextMenuRefreshData(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Determent whether the group exist.
		/// </summary>
		public virtual bool IsGroupExist(string groupName)
		{
			foreach (TreeNode groupNode in m_NodeGroups)
			{
				if (String.Compare(groupNode.Text, groupName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The root gets the favourites menu, a group gets the group menu and is remembered in
		/// m_ActiveGroupNode for the handlers, and a device's own node gets that device's menu. Any
		/// other node, including nodes inside a device, gets null.
		/// </summary>
		public virtual ContextMenu GetContextMenuByNode(TreeNode hitNode)
		{
			if (hitNode == m_Node)
			{
				return m_ContextMenu;
			}

			if (m_NodeGroups.Contains(hitNode))
			{
				m_ActiveGroupNode = hitNode;
				return m_GroupContextMenu;
			}

			if (m_NodeToDevice.ContainsKey(hitNode))
			{
				DeviceBase deviceBase = (DeviceBase)m_NodeToDevice[hitNode];
				if (deviceBase == null)
				{
					return null;
				}
				return deviceBase.PopMenu;
			}

			return null;
		}

		/// <summary>
		/// The dialog edits the FavoriteGroups settings directly. If it closes with OK, Refresh
		/// rebuilds the tree from those settings.
		/// </summary>
		protected virtual void HandleContextMenuFavoriteGroupManager(object sender, EventArgs e)
		{
			FavoriteGroupManagerForm fgsForm = new FavoriteGroupManagerForm(m_DataNode["FavoriteGroups"]);
			if (fgsForm.ShowDialog() == DialogResult.OK)
				Refresh();
		}

		/// <summary>
		/// After confirmation, removes all groups and their devices, saves the now empty set and
		/// asks for a new broadcast.
		/// </summary>
		protected virtual void HandleContextMenuFavoriteClear(object sender, EventArgs e)
		{
			if (MessageBox.Show(m_Message4, m_Message5, MessageBoxButtons.YesNo) == DialogResult.No)
			{
				return;
			}

			foreach (TreeNode groupNode in (ArrayList)m_NodeGroups.Clone())
			{
				RemoveGroup(groupNode);
			}
			m_TreeViewManager.ClearNode(m_Node);
			Thread.Sleep(100);
			SaveFavoriteGroups();
			m_DeviceManager.RequestBroadcast();
		}

		/// <summary>
		/// Spaces are not allowed in the name. Empty input is ignored, a leading digit is refused,
		/// and a name matching an existing group in any letter case is refused; a new group is
		/// saved at once, so it persists while still empty.
		/// </summary>
		protected virtual void HandleContextMenuCreateGroup(object sender, EventArgs e)
		{
			StringInputForm sif = new StringInputForm();
			sif.AllowSpace = false;
			if (sif.ShowDialog() == DialogResult.OK)
			{
				if (sif.InputString == null || sif.InputString.Length == 0)
				{
					return;
				}
				if (Char.IsNumber(sif.InputString, 0))
				{
					MessageBox.Show(m_Message6);
					sif.Dispose();
					return;
				}
				if (IsGroupExist(sif.InputString))
				{
					MessageBox.Show(m_Message7);
					sif.Dispose();
					return;
				}

				TreeNode groupNode = new TreeNode(sif.InputString);
				m_TreeViewManager.AddNode(m_Node, groupNode, "group", true, true);
				m_NodeGroups.Add(groupNode);
				SaveFavoriteGroups();
				OnGroupCreated(groupNode);
			}
			sif.Dispose();
		}

		/// <summary>
		/// Fills the device name into the success or failure text, for example "A update success"
		/// for a device named A. It then resets the device and saves.
		/// </summary>
		protected virtual void HandleDeviceUpdate(object sender, ResultEventArgs e)
		{
			DeviceBase device = sender as DeviceBase;
			if (e.Result)
			{
				OnStatusMessage(m_Message8.Replace("%DeviceName%", device.DeviceName));
			}
			else
			{
				OnStatusMessage(m_Message9.Replace("%DeviceName%", device.DeviceName));
			}
			device.HandleContextMenuResetDevice(this, EventArgs.Empty);
			SaveFavoriteGroups();
		}

		/// <summary>
		/// A reset is handled like a lost contact, so a reconnect watcher starts.
		/// </summary>
		protected virtual void HandleDeviceReseted(object sender, EventArgs e)
		{
			HandleDeviceLostContact(sender, e);
		}

		protected virtual void HandleDeviceFirmwareUpdateComplete(object sender, ResultEventArgs e)
		{
			return;
		}

		protected virtual void HandleDeviceNotifyMessage(object sender, StringEventArgs e)
		{
			DeviceBase device = sender as DeviceBase;

			OnStatusMessage(device.DeviceName + ": " + e.StringValue);
		}

		protected virtual void HandleToolTipsMessage(object sender, StringEventArgs e)
		{
			OnToolTipsMessage(sender, e);
		}

		/// <summary>
		/// Logs the device's addresses at Fatal level; the second address is filled in only when
		/// the device has more than one Ethernet port. It then starts the reconnect watch.
		/// </summary>
		protected virtual void HandleDeviceCommunicationError(object sender, EventArgs e)
		{
			DeviceBase device = sender as DeviceBase;

			string msg = m_Message10.Replace("%IPAddress1%", device.GetIPAddress(0));
			if (device.EthPortAmount > 1)
			{
				msg = msg.Replace("%IPAddress2%", device.GetIPAddress(1));
			}

			AdvLog.WriteLog(MsgLevel.Fatal, msg, this.ToString());
			HandleDeviceLostContact(device, EventArgs.Empty);
		}

		/// <summary>
		/// Registers a device in the tree and in all three collections and subscribes to its
		/// events. Hashtable.Add throws on a duplicate key, so callers must first check that the
		/// device is not already a favourite.
		/// </summary>
		private void AddExistDeviceToFavorite(DeviceBase device, TreeNode groupNode, bool save)
		{
			// With no groups, the user is prompted to create one and the device is not added.
			if (m_NodeGroups.Count == 0)
			{
				m_DeviceManager.RequestBroadcast();
				MessageBox.Show(m_Message11, m_Message12, MessageBoxButtons.OK);
				HandleContextMenuCreateGroup(this, EventArgs.Empty);
				return;
			}

			// When no group is given, a pending drop target is used and cleared.
			if (m_TargetNode != null && groupNode == null)
			{
				groupNode = m_TargetNode;
				m_TargetNode = null;
			}
			// A missing or unknown group falls back to the only group if there is one. Otherwise
			// the user picks from a list shown with the device's binding IP: Cancel abandons the
			// add, and a name that matches no group throws.
			if (groupNode == null || !m_NodeGroups.Contains(groupNode))
			{
				if (m_NodeGroups.Count == 1)
				{
					groupNode = (TreeNode)m_NodeGroups[0];
				}
				else
				{
					ArrayList groupList = new ArrayList();
					foreach (TreeNode group in m_NodeGroups)
					{
						groupList.Add(group.Text);
					}
					FavoriteGroupSelectForm selectForm = new FavoriteGroupSelectForm();
					selectForm.SetGroupIP(device.BindingIP.ToString());
					selectForm.SetGroupList(groupList);
					if (selectForm.ShowDialog(m_MainForm) == DialogResult.Cancel)
					{
						m_DeviceManager.RequestBroadcast();
						return;
					}
					groupNode = GetGroupNodeByName(selectForm.SelectedGroupName());
					if (groupNode == null)
					{
						throw new Exception(m_Message13);
					}
				}
			}

			TreeNode deviceNode = device.GetNode();
			device.IsFavorite = true;
			// The image key is the device type name followed by its status text.
			m_TreeViewManager.AddNode(groupNode, deviceNode, device.DeviceTypeName + device.Status, true, true);
			m_NodeToDevice.Add(deviceNode, device);
			m_DeviceToGroup.Add(device, groupNode);
			m_Devices.Add(device);

			device.DeviceReseted += new EventHandler(HandleDeviceReseted);
			device.UpdateComplete += new ResultEventHandler(HandleDeviceUpdate);
			device.FirmwareUpdateComplete += new ResultEventHandler(HandleDeviceFirmwareUpdateComplete);
			device.NotifyMessage += new StringEventHandler(HandleDeviceNotifyMessage);
			device.ToolTipsMessage += new StringEventHandler(HandleToolTipsMessage);
			device.AddToFavorite += new ResultEventHandler(HandleDeviceAddToFavorite);
			device.RemoveFromFavorite += new EventHandler(HandleDeviceRemoveFromFavorite);
			device.DeviceCommunicationError += new EventHandler(HandleDeviceCommunicationError);
			device.AutoMapping += new EventHandler(HandleAutoMapDevice);
			device.ManualMapping += new EventHandler(HandleManualMapDevice);

			// Only adds started by the user save right away; restores from settings pass false.
			if (save)
			{
				Thread.Sleep(500);
				this.SaveFavoriteGroups();
			}
			this.OnDeviceAttached(device);
		}

		/// <summary>
		/// Undoes AddExistDeviceToFavorite's registration. DeviceDetached is raised before Dispose,
		/// so handlers still see a live device.
		/// </summary>
		protected virtual void RemoveDeviceFromFavorite(DeviceBase device)
		{
			TreeNode deviceNode = device.GetNode();
			m_TreeViewManager.RemoveNodeSelf(deviceNode);
			m_NodeToDevice.Remove(deviceNode);
			m_DeviceToGroup.Remove(device);
			m_Devices.Remove(device);

			OnDeviceDetached(device);
			device.Dispose();
		}

		/// <summary>
		/// Receives a device's report on its add-to-favourites attempt. On success a device not yet
		/// present is added, with group choice and saving. On failure the device is disposed and a
		/// broadcast is requested. Either way the pending drop target is cleared.
		/// </summary>
		public virtual void HandleDeviceAddToFavorite(object sender, ResultEventArgs e)
		{
			DeviceBase device = sender as DeviceBase;
			if (e.Result)
			{
				if (!ContainsDevice(device))
				{
					AddExistDeviceToFavorite(device, null, true);
					m_DeviceManager.RefreshAfterAddToFavorite(device);
				}
			}
			else
			{
				device.Dispose();
				m_DeviceManager.RequestBroadcast();
			}

			m_TargetNode = null;
		}

		/// <summary>
		/// Does nothing unless the device is still a favourite. Otherwise it removes and disposes
		/// it, asks for a broadcast and saves.
		/// </summary>
		protected virtual void HandleDeviceRemoveFromFavorite(object sender, EventArgs e)
		{
			DeviceBase device = sender as DeviceBase;

			if (ContainsDevice(device))
			{
				RemoveDeviceFromFavorite(device);
				m_DeviceManager.RequestBroadcast();
				SaveFavoriteGroups();
			}
		}

		/// <summary>
		/// A reset or silent favourite is watched until it answers again; then it is refreshed and
		/// DeviceReconnected is raised with the device as sender.
		/// </summary>
		protected virtual void HandleDeviceLostContact(object sender, EventArgs e)
		{
			DeviceBase device = sender as DeviceBase;
			// The check and the add happen under one lock, so only one watcher thread starts per
			// device. A null sender is ignored.
			lock (m_LostDevices)
			{
				if (device == null || m_LostDevices.Contains(device))
				{
					return;
				}
				m_LostDevices.Add(device);
			}
			// A background thread, so it does not keep the process alive.
			new Thread(delegate () { WatchReconnect(device); }) { Name = "ThreadWatchReconnect", IsBackground = true }.Start();
		}

		/// <summary>
		/// Seeks the device at its address every few seconds, at most 40 times, while it is a
		/// favourite.
		/// </summary>
		private void WatchReconnect(DeviceBase device)
		{
			// Each try waits 3 s, then probes for up to 5 s, so 40 tries take about 320 s at most.
			// It stops early if the device leaves favourites, the manager is disposed, or the
			// first address does not parse.
			for (int i = 0; i < 40 && m_Devices.Contains(device) && !m_Disposed; i++)
			{
				Thread.Sleep(3000);
				IPAddress ip;
				if (!IPAddress.TryParse(device.GetIPAddress(0), out ip))
				{
					break;
				}
				ManualResetEvent answered = new ManualResetEvent(false);
				DeviceSeeker seeker = new DeviceSeeker(ip);
				// A reply counts only if it parses, meaning ParseDataBlob does not return -1, and
				// carries this device's node id.
				seeker.DeviceFound += delegate (ref byte[] replyData, IPEndPoint remoteIPEP, IPAddress bindIP)
				{
					ConfigDataBase reply = new ConfigDataBase();
					if (reply.ParseDataBlob(replyData, 0) != -1 && device.ContainNodeId(reply.NodeIdHigh, reply.NodeIdLow))
					{
						answered.Set();
					}
				};
				seeker.Start();
				bool back = answered.WaitOne(5000);
				seeker.Dispose();
				// The device is taken off the lost list before it is refreshed, so a later loss
				// can start a new watcher.
				if (back && m_Devices.Contains(device))
				{
					lock (m_LostDevices)
					{
						m_LostDevices.Remove(device);
					}
					device.HandleContextMenuRefreshData(this, EventArgs.Empty);
					OnDeviceReconnected(device);
					return;
				}
			}
			// Also frees the slot when all tries fail or the loop stops early.
			lock (m_LostDevices)
			{
				m_LostDevices.Remove(device);
			}
		}

		/// <summary>
		/// Shows the automatic port-mapping form for the device, modally. The manual handler below
		/// does the same with the manual form.
		/// </summary>
		protected virtual void HandleAutoMapDevice(object sender, EventArgs e)
		{
			DeviceBase device = sender as DeviceBase;

			EDGPortMapAutoForm autoMapForm = new EDGPortMapAutoForm(m_AutomaticAnswerInstallation);
			autoMapForm.SetFormData(device);
			autoMapForm.ShowDialog();
			return;
		}

		protected virtual void HandleManualMapDevice(object sender, EventArgs e)
		{
			DeviceBase device = sender as DeviceBase;

			EDGPortMapManualForm manualMapForm = new EDGPortMapManualForm(m_AutomaticAnswerInstallation);
			manualMapForm.SetFormData(device);
			manualMapForm.ShowDialog();
			return;
		}

		/// <summary>
		/// Acts on m_ActiveGroupNode, set earlier by the group menu or F2. Every exit clears it.
		/// After a rename the root's children are re-sorted and saved, so the settings key follows
		/// the new text.
		/// </summary>
		protected virtual void HandleGroupContextMenuRenameGroup(object sender, EventArgs e)
		{
			StringInputForm sif = new StringInputForm();
			sif.InputString = m_ActiveGroupNode.Text;
			if (sif.ShowDialog(m_MainForm) == DialogResult.Cancel)
			{
				m_ActiveGroupNode = null;
				sif.Dispose();
				return;
			}

			if (IsGroupExist(sif.InputString))
			{
				MessageBox.Show(m_Message7);
				m_ActiveGroupNode = null;
				sif.Dispose();
				return;
			}

			m_ActiveGroupNode.Text = sif.InputString;
			m_ActiveGroupNode = null;
			sif.Dispose();
			AdvTreeViewManager.SortTreeNode(m_Node);
			SaveFavoriteGroups();
		}

		/// <summary>
		/// Removes and disposes every device mapped to this group, looping over a copy because
		/// removal changes m_Devices. It then clears any remaining child nodes. It does not save;
		/// callers do.
		/// </summary>
		protected virtual void ClearGroup(TreeNode node)
		{
			if (node == null)
			{
				return;
			}

			foreach (DeviceBase device in (ArrayList)m_Devices.Clone())
			{
				if (node == (TreeNode)m_DeviceToGroup[device])
				{
					RemoveDeviceFromFavorite(device);
				}
			}
			node.Nodes.Clear();
			OnGroupCleared(node);
		}

		/// <summary>
		/// Clears the group, drops it from the list and the tree, and raises GroupRemoved. Saving
		/// and broadcasting are left to callers.
		/// </summary>
		protected virtual void RemoveGroup(TreeNode node)
		{
			ClearGroup(node);
			m_NodeGroups.Remove(node);
			m_TreeViewManager.RemoveNodeSelf(node);
			OnGroupRemoved(node);
		}

		protected virtual void HandleGroupContextMenuRemoveGroup(object sender, EventArgs e)
		{
			TreeNode node;
			// The Delete key passes the group node as sender; a menu click passes a MenuItem, so
			// the remembered active group is used instead.
			TreeNode targetNode = sender as TreeNode;
			if (targetNode == null)
			{
				node = m_ActiveGroupNode;
				m_ActiveGroupNode = null;
			}
			else
			{
				node = targetNode;
			}

			if (MessageBox.Show(m_Message15.Replace("%GroupName%", node.Text), m_Message17, MessageBoxButtons.YesNo) == DialogResult.No)
			{
				return;
			}

			RemoveGroup(node);
			m_DeviceManager.RequestBroadcast();
			SaveFavoriteGroups();
		}

		/// <summary>
		/// Acts on m_ActiveGroupNode, set when the group menu opened.
		/// </summary>
		protected virtual void HandleGroupContextMenuClearGroup(object sender, EventArgs e)
		{
			if (MessageBox.Show(m_Message18.Replace("%GroupName%", m_ActiveGroupNode.Text), m_Message20, MessageBoxButtons.YesNo) == DialogResult.No)
			{
				return;
			}

			ClearGroup(m_ActiveGroupNode);
			m_ActiveGroupNode = null;
			m_DeviceManager.RequestBroadcast();
			SaveFavoriteGroups();
		}

		/// <summary>
		/// A group node shows a tooltip with its name filled in. Any other node is passed to every
		/// device, and each device decides whether the node is one of its own.
		/// </summary>
		public void TreeViewMouseMove(TreeNode node)
		{
			if (m_NodeGroups.Contains(node))
			{
				string tooltips = m_Message21.Replace("%GroupName%", node.Text);
				OnToolTipsMessage(tooltips);
				return;
			}

			//Pass the mouse move event to the associated device.
			foreach (DeviceBase device in m_Devices)
			{
				device.TreeViewMouseMove(node);
			}
		}

		public void TreeViewKeyUp(object sender, KeyEventArgs e, TreeNode hitNode)
		{
			switch (e.KeyCode)
			{
				// Delete does nothing on the root, asks before removing a group, and asks before
				// removing a device through the same path as the device's own remove event.
				case Keys.Delete:
					{
						if (hitNode == m_Node)
						{
							return;
						}
						if (m_NodeGroups.Contains(hitNode))
						{
							HandleGroupContextMenuRemoveGroup(hitNode, EventArgs.Empty);
						}
						if (m_NodeToDevice.ContainsKey(hitNode))
						{
							if (MessageBox.Show(m_Message22, m_Message23, MessageBoxButtons.YesNo) == DialogResult.No)
							{
								return;
							}
							HandleDeviceRemoveFromFavorite((DeviceBase)m_NodeToDevice[hitNode], EventArgs.Empty);
						}
						return;
					}
				// F2 on a group sets it as the active group and starts a rename. Other keys are
				// ignored.
				case Keys.F2:
					{
						if (m_NodeGroups.Contains(hitNode))
						{
							m_ActiveGroupNode = hitNode;
							HandleGroupContextMenuRenameGroup(this, EventArgs.Empty);
						}
						return;
					}
			}
		}

		/// <summary>
		/// Unlike IsGroupExist, this match uses culture-sensitive CompareTo and is case-sensitive.
		/// It returns the first match or null.
		/// </summary>
		private TreeNode GetGroupNodeByName(string name)
		{
			foreach (TreeNode node in m_NodeGroups)
			{
				if (node.Text.CompareTo(name) == 0)
				{
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// The root returns m_Form. Any other node goes to the first device that owns it; unowned
		/// nodes give null.
		/// </summary>
		public virtual Control GetFormByNode(TreeNode hitNode)
		{
			if (hitNode == m_Node)
			{
				return m_Form;
			}

			foreach (DeviceBase device in m_Devices)
			{
				if (device.ContainsNode(hitNode))
				{
					return device.GetFormByNode(hitNode);
				}
			}
			return null;
		}

		/// <summary>
		/// True for the root, a group, a device node, or any node inside a device.
		/// </summary>
		public virtual bool ContainsNode(TreeNode hitNode)
		{
			if (hitNode == m_Node)
			{
				return true;
			}
			if (m_NodeGroups.Contains(hitNode))
			{
				return true;
			}
			if (m_NodeToDevice.ContainsKey(hitNode))
			{
				return true;
			}

			foreach (DeviceBase device in m_Devices)
			{
				if (device.ContainsNode(hitNode))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Compares the text form of ip with the first address and, for multi-port devices, the
		/// second.
		/// </summary>
		public virtual bool ContainsDevice(IPAddress ip)
		{
			foreach (DeviceBase device in m_Devices)
			{
				if (device.GetIPAddress(0).Equals(ip.ToString()))
				{
					return true;
				}
				if (device.EthPortAmount > 1 && device.GetIPAddress(1).Equals(ip.ToString()))
				{
					return true;
				}
			}
			return false;
		}

		public virtual bool ContainsDevice(DeviceBase device)
		{
			return m_Devices.Contains(device);
		}

		/// <summary>
		/// Linear scan; true as soon as any device carries this node id.
		/// </summary>
		public virtual bool ContainsDevice(uint NodeIdHigh, uint NodeIdLow)
		{
			foreach (DeviceBase device in m_Devices)
			{
				if (device.ContainNodeId(NodeIdHigh, NodeIdLow))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first device with this node id, or null.
		/// </summary>
		public virtual DeviceBase GetDeviceByNodeId(uint NodeIdHigh, uint NodeIdLow)
		{
			foreach (DeviceBase device in m_Devices)
			{
				if (device.ContainNodeId(NodeIdHigh, NodeIdLow))
				{
					return device;
				}
			}
			return null;
		}

		/// <summary>
		/// Only a device's own node may be dragged, and not while an earlier drop is still pending.
		/// </summary>
		public virtual bool CanDragNode(TreeNode dragNode)
		{
			if (m_TargetNode != null)
			{
				return false;
			}
			if (m_NodeToDevice.ContainsKey(dragNode))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts any target inside this tree while no drop is pending. The source is not checked
		/// here.
		/// </summary>
		public virtual bool IsDropAccept(TreeNode sourceNode, TreeNode targetNode)
		{
			if (m_TargetNode != null)
			{
				return false;
			}
			if (!ContainsNode(targetNode))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Handles a device dropped from outside favourites. Null arguments are ignored, with no
		/// groups the user is asked to create one, and a drop on the root is refused.
		/// </summary>
		public virtual void DragNDropNode(DeviceBase device, TreeNode targetNode)
		{
			if (device == null || targetNode == null)
			{
				return;
			}

			if (m_NodeGroups.Count == 0)
			{
				MessageBox.Show(m_Message11);
				HandleContextMenuCreateGroup(this, EventArgs.Empty);
				return;
			}

			if (targetNode == m_Node)
			{
				MessageBox.Show(m_Message25);
				return;
			}

			if (targetNode != m_Node && !m_NodeGroups.Contains(targetNode))
			{
				// For a node below a group, the second path element is the group name:
				// "Favorites\Lab\Dev1" splits to ["Favorites", "Lab", "Dev1"], giving "Lab".
				string[] paths = targetNode.FullPath.Split(m_TreeViewManager.treeView.PathSeparator.ToCharArray());
				if (paths.Length < 2 || m_TreeViewManager.FindNodeByText(null, paths[1]) == null)
				{
					return;
				}
			}

			// Both values are read later by AddDroppedDevice. m_TargetNode also blocks new drags
			// until the add finishes.
			m_TargetNode = targetNode;
			m_MovingDevice = device;
			// The main window calls this on the UI thread. The add touches the tree, may show a
			// dialog and uses the drop target, so it runs there too, queued after the drop returns.
			m_MainForm.BeginInvoke(new ThreadStart(this.AddDroppedDevice));
		}

		/// <summary>
		/// Moves a favourite device to another group after confirmation. The device keeps the same
		/// node, so only the tree position and m_DeviceToGroup change.
		/// </summary>
		public virtual void DragNDropNode(TreeNode sourceNode, TreeNode targetNode)
		{
			DeviceBase device = m_NodeToDevice[sourceNode] as DeviceBase;
			if (device == null)
			{
				return;
			}

			TreeNode groupNode = targetNode;
			// A drop on a node inside a group is resolved to that group through the second path
			// element. A path that is too short is logged, and a name that is not a group is
			// ignored.
			if (!m_NodeGroups.Contains(groupNode))
			{
				string[] paths = groupNode.FullPath.Split(m_TreeViewManager.treeView.PathSeparator.ToCharArray());
				if (paths.Length < 2)
				{
					AdvLog.WriteLog(MsgLevel.Error, m_Message30, this.ToString());
					return;
				}
				groupNode = m_TreeViewManager.FindNodeByText(null, paths[1]);
				if (groupNode == null || !m_NodeGroups.Contains(groupNode))
				{
					return;
				}
			}

			// The source node's parent is the device's current group.
			string message = m_Message26.Replace("%FromGroupName%", sourceNode.Parent.Text).Replace("%ToGroupName%", groupNode.Text);
			if (MessageBox.Show(message, m_Message29, MessageBoxButtons.YesNo) == DialogResult.No)
			{
				return;
			}

			TreeNode deviceNode = device.GetNode();
			m_TreeViewManager.RemoveNodeSelf(deviceNode);
			// Removed before being added again, because Hashtable.Add throws on a key that is
			// already present.
			m_DeviceToGroup.Remove(device);
			m_DeviceToGroup.Add(device, groupNode);
			m_TreeViewManager.AddNode(groupNode, deviceNode, device.DeviceTypeName + device.Status, true, false);
			m_TreeViewManager.ExpandNode(groupNode);
			SaveFavoriteGroups();
			OnDeviceChanged(device);
		}

		/// <summary>
		/// Runs on the UI thread, queued by a drop. It turns a drop on a node inside a group into
		/// that group's node, then asks the device to add itself to favourites.
		/// </summary>
		private void AddDroppedDevice()
		{
			// A path that is too short throws. If no node is found, the add is abandoned.
			if (!m_NodeGroups.Contains(m_TargetNode))
			{
				string[] paths = m_TargetNode.FullPath.Split(m_TreeViewManager.treeView.PathSeparator.ToCharArray());
				if (paths.Length < 2)
				{
					throw new Exception(m_Message30);
				}
				TreeNode groupNode = m_TreeViewManager.FindNodeByText(null, paths[1]);
				if (groupNode == null)
				{
					return;
				}
				m_TargetNode = groupNode;
			}

			// When AddExistDeviceToFavorite is later called without a group, it takes m_TargetNode
			// as the group.
			m_MovingDevice.HandleContextMenuAddFavorite(this, EventArgs.Empty);
		}
		#endregion
	}
}
