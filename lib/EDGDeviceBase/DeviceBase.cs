/*
 * A device is set up by InitDevice from a discovery reply or from saved data, and a working setup
 * opens a private UDP socket that is registered with SocketDispatcher. Each command gets a random
 * message id and an entry in m_PendingCommands before it is sent. The dispatcher thread calls
 * OnDataArrive, which finds the entry by the reply's id and hands it the reply, and the waiting
 * thread in WaitForReply wakes up, removes the entry and applies the reply through ApplyReply.
 * Menu actions run on background threads and report through events and NotifyMessage, so
 * subscribers are called from those threads. Dispose marks the device, detaches it and closes the
 * socket.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

using EDGCommon;
using EDGConfigBase;

namespace EDGDeviceBase
{
	/// <summary>
	/// Base class of every device plugin. One sample instance per type (loaded by DeviceManager) owns
	/// the type node and makes the real devices with FactoryMethod. A device knows what its last
	/// discovery reply said, talks to the device with unicast commands (SendAdvCommand /
	/// WaitForReply) and offers its page and menus for the tree.
	/// </summary>
	public abstract partial class DeviceBase : IDisposable, ISocketDispatch
	{
		#region Messages
		/// <summary>
		/// The texts are static and shared by every plugin, so the language data is read only by
		/// the first constructor.
		/// </summary>
		private static bool m_LanguageLoaded;
		protected static string m_MenuRefresh = "Refresh data";
		protected static string m_MenuReset = "Reset device";
		protected static string m_MenuLocate = "Locate";
		protected static string m_MenuStopLocate = "Stop locate";
		protected static string m_MenuAddFavorite = "Add to favorites";
		protected static string m_MenuRemoveFavorite = "Remove from favorites";
		protected static string m_MenuAutoMapping = "Auto mapping";
		protected static string m_MenuManualMapping = "Manual mapping";
		protected static string m_MenuUpdateFirmware = "Update firmware";
		protected static string m_MenuLocateAll = "Locate all";
		protected static string m_MenuStopLocateAll = "Stop locate all";
		protected static string m_StatusLocked = " (Locked)";
		protected static string m_StatusLocating = " (Locating)";
		protected static string m_Message1 = "Data refreshed";
		protected static string m_Message2 = "No answer from the device";
		protected static string m_Message3 = "Device is resetting";
		protected static string m_Message4 = "Reset failed";
		protected static string m_Message5 = "Locating";
		protected static string m_Message6 = "Stop locating";
		protected static string m_Message7 = "Unlocked with the saved password";
		protected static string m_Message8 = "Wrong password";
		protected static string m_Message9 = "Device is locked";
		protected static string m_Message10 = "Device image written to %FileName%";
		protected static string m_Message11 = "Writing the device image failed: %Error%";
		#endregion

		#region Member Variables
		protected Form m_MainForm;
		protected AdvTreeViewManager m_TreeViewManager;
		protected AdvDataNode m_LogNode;
		protected TreeNode m_Node;
		protected TreeNode m_TypeNode;

		protected DeviceInfoData m_Info = new DeviceInfoData();
		protected uint m_NodeIdHigh;
		protected uint m_NodeIdLow;
		/// <summary>
		/// Copied into every command. It is replaced by each accepted reply, or by saved data.
		/// </summary>
		protected ushort m_MessageVersion = ConfigMessageVersion.MESSAGE_VERSION_3;
		/// <summary>
		/// The last reply packet as received (header and payload).
		/// </summary>
		protected byte[] m_LastReply;

		protected IPEndPoint m_RemoteEndPoint;
		protected IPAddress m_BindingIP;
		protected IPAddress m_WebV6IP;
		protected Socket m_Socket;
		/// <summary>
		/// Written by sending threads and read by the dispatcher thread, so every access locks the
		/// dictionary itself; WaitForReply, or a failed send, removes the entry.
		/// </summary>
		protected Dictionary<uint, AdvCommandInfo> m_PendingCommands = new Dictionary<uint, AdvCommandInfo>();
		/// <summary>
		/// Milliseconds WaitForReply waits before throwing TimeoutException.
		/// </summary>
		protected int m_ReplyTimeout = 3000;

		protected bool m_LoggedIn;
		protected bool m_Locating;
		protected CreationFlag m_CreatedBy = CreationFlag.byAuto;
		protected bool m_IsFavorite;
		/// <summary>
		/// The thread of the last refresh, kept so AbortRefreshThread can stop it.
		/// </summary>
		protected Thread m_RefreshThread;
		protected bool m_Disposed;

		protected ContextMenu m_PopMenu;
		protected ContextMenu m_TypePopMenu;
		protected MenuItem m_MenuItemAddFavorite;
		protected MenuItem m_MenuItemRemoveFavorite;
		#endregion

		protected DeviceBase()
		{
			LoadLanguage();
		}

		private static void LoadLanguage()
		{
			if (m_LanguageLoaded)
				return;
			m_LanguageLoaded = true;
			AdvDataNode node = AdvLanguage.GetDataNode("DeviceBase");
			m_MenuRefresh = node["m_MenuRefresh"].GetString(m_MenuRefresh);
			m_MenuReset = node["m_MenuReset"].GetString(m_MenuReset);
			m_MenuLocate = node["m_MenuLocate"].GetString(m_MenuLocate);
			m_MenuStopLocate = node["m_MenuStopLocate"].GetString(m_MenuStopLocate);
			m_MenuAddFavorite = node["m_MenuAddFavorite"].GetString(m_MenuAddFavorite);
			m_MenuRemoveFavorite = node["m_MenuRemoveFavorite"].GetString(m_MenuRemoveFavorite);
			m_MenuAutoMapping = node["m_MenuAutoMapping"].GetString(m_MenuAutoMapping);
			m_MenuManualMapping = node["m_MenuManualMapping"].GetString(m_MenuManualMapping);
			m_MenuUpdateFirmware = node["m_MenuUpdateFirmware"].GetString(m_MenuUpdateFirmware);
			m_MenuLocateAll = node["m_MenuLocateAll"].GetString(m_MenuLocateAll);
			m_MenuStopLocateAll = node["m_MenuStopLocateAll"].GetString(m_MenuStopLocateAll);
			m_StatusLocked = node["m_StatusLocked"].GetString(m_StatusLocked);
			m_StatusLocating = node["m_StatusLocating"].GetString(m_StatusLocating);
			// The message texts are read from keys without the "m_" prefix, unlike the menu and
			// status texts above.
			m_Message1 = node["Message1"].GetString(m_Message1);
			m_Message2 = node["Message2"].GetString(m_Message2);
			m_Message3 = node["Message3"].GetString(m_Message3);
			m_Message4 = node["Message4"].GetString(m_Message4);
			m_Message5 = node["Message5"].GetString(m_Message5);
			m_Message6 = node["Message6"].GetString(m_Message6);
			m_Message7 = node["Message7"].GetString(m_Message7);
			m_Message8 = node["Message8"].GetString(m_Message8);
			m_Message9 = node["Message9"].GetString(m_Message9);
			m_Message10 = node["Message10"].GetString(m_Message10);
			m_Message11 = node["Message11"].GetString(m_Message11);
			LoadPageLanguage(node);
		}

		#region Events
		/// <summary>
		/// These events are raised on the thread that raises them, often a worker thread, so
		/// handlers that touch the UI must marshal.
		/// </summary>
		public event ResultEventHandler InitialComplete;
		public event ResultEventHandler UpdateComplete;
		public event ResultEventHandler FirmwareUpdateComplete;
		public event ResultEventHandler AddToFavorite;
		public event EventHandler RemoveFromFavorite;
		public event EventHandler DeviceReseted;
		public event EventHandler DeviceCommunicationError;
		public event EventHandler LostContact;
		public event EventHandler AutoMapping;
		public event EventHandler ManualMapping;
		public event EventHandler GroupLocate;
		public event EventHandler GroupStopLocate;
		public event StringEventHandler NotifyMessage;
		public event StringEventHandler ToolTipsMessage;

		protected virtual void OnInitialComplete(bool result)
		{
			if (InitialComplete != null)
				InitialComplete(this, new ResultEventArgs(result));
		}

		protected virtual void OnUpdateComplete(bool result)
		{
			if (UpdateComplete != null)
				UpdateComplete(this, new ResultEventArgs(result));
		}

		protected virtual void OnFirmwareUpdateComplete(bool result)
		{
			if (FirmwareUpdateComplete != null)
				FirmwareUpdateComplete(this, new ResultEventArgs(result));
		}

		protected virtual void OnAddToFavorite(bool result)
		{
			if (AddToFavorite != null)
				AddToFavorite(this, new ResultEventArgs(result));
		}

		protected virtual void OnRemoveFromFavorite()
		{
			if (RemoveFromFavorite != null)
				RemoveFromFavorite(this, EventArgs.Empty);
		}

		protected virtual void OnDeviceReseted()
		{
			if (DeviceReseted != null)
				DeviceReseted(this, EventArgs.Empty);
		}

		protected virtual void OnDeviceCommunicationError()
		{
			if (DeviceCommunicationError != null)
				DeviceCommunicationError(this, EventArgs.Empty);
		}

		protected internal virtual void OnLostContact()
		{
			if (LostContact != null)
				LostContact(this, EventArgs.Empty);
		}

		protected virtual void OnNotifyMessage(string message)
		{
			if (NotifyMessage != null)
				NotifyMessage(this, new StringEventArgs(message));
		}

		protected virtual void OnToolTipsMessage(string message)
		{
			if (ToolTipsMessage != null)
				ToolTipsMessage(this, new StringEventArgs(message));
		}
		#endregion

		#region Model properties (given by each plugin)
		public abstract ushort DeviceType { get; }
		public abstract string DeviceTypeName { get; }
		public abstract int DeviceGroup { get; }
		public abstract int ConfigServerPort { get; }
		public abstract int EthPortAmount { get; }
		public abstract int ComPortAmount { get; }

		public virtual bool IsUnmanagedSwitch { get { return false; } }
		public virtual int EthRealAmount { get { return EthPortAmount; } }
		public virtual int LanPortAmount { get { return 0; } }
		public virtual int SFPPortAmount { get { return 0; } }
		public virtual int ComboPortAmount { get { return 0; } }
		public virtual int FiberPortAmount { get { return 0; } }

		public virtual uint TcpRecvTimeout { get { return 0; } }
		public virtual uint ConnDelay { get { return 0; } }
		public virtual uint ConnTimeout { get { return 3000; } }
		public virtual uint InitDelay { get { return 0; } }
		public virtual uint CloseDelay { get { return 0; } }
		public virtual uint DefBaudrate { get { return 9600; } }
		public virtual uint DefParity { get { return 0; } }
		public virtual uint DefDataBits { get { return 8; } }
		public virtual uint DefStopBits { get { return 1; } }
		public virtual uint DefFlowControl { get { return 0; } }

		public virtual bool SupportVirtualCOM { get { return false; } }
		public virtual bool SupportRVCOM { get { return false; } }
		public virtual bool SupportFirmwareUpdate { get { return false; } }
		public virtual bool SupportConfigSync { get { return false; } }
		public virtual bool SupportMultiWirelessAPAutoChannel { get { return false; } }
		public virtual bool SupportApSignalStrengthMonitor { get { return false; } }
		public virtual bool SupportGroupBackupRestoreConfiguration { get { return false; } }

		/// <summary>
		/// Icon of the type and its devices in the tree.
		/// </summary>
		protected virtual Bitmap TypeIcon
		{
			get
			{
				// A new bitmap is drawn on every read; InitDeviceType stores it in the tree's
				// image list under the type name.
				Bitmap bitmap = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.Transparent);
					g.FillRectangle(Brushes.SteelBlue, 2, 5, 12, 8);
					g.DrawLine(Pens.SteelBlue, 8, 1, 8, 5);
				}
				return bitmap;
			}
		}
		#endregion

		#region Device properties
		public string DeviceName
		{
			get { return m_Info.Name; }
		}

		public int MajorVersion
		{
			get { return m_Info.FirmwareMajor; }
		}

		public int MinorVersion
		{
			get { return m_Info.FirmwareMinor; }
		}

		public ushort MessageVersion
		{
			get { return m_MessageVersion; }
		}

		public uint NodeIdHigh
		{
			get { return m_NodeIdHigh; }
		}

		public uint NodeIdLow
		{
			get { return m_NodeIdLow; }
		}

		/// <summary>
		/// True while the device asks for a password and this program has not logged in.
		/// </summary>
		public bool IsLocked
		{
			// The password flag comes from the last reply or from saved data.
			get { return m_Info.PasswordProtected && !m_LoggedIn; }
		}

		/// <summary>
		/// Suffix of the tree text: the device name and its state.
		/// </summary>
		public string Status
		{
			get
			{
				// Name "Gate" on a locked device gives " - Gate (Locked)"; with no name, only the
				// state suffixes remain.
				string status = string.IsNullOrEmpty(m_Info.Name) ? string.Empty : " - " + m_Info.Name;
				if (IsLocked)
					status += m_StatusLocked;
				if (m_Locating)
					status += m_StatusLocating;
				return status;
			}
		}

		public CreationFlag CreatedBy
		{
			get { return m_CreatedBy; }
			set { m_CreatedBy = value; }
		}

		public bool IsFavorite
		{
			get { return m_IsFavorite; }
			set { m_IsFavorite = value; }
		}

		public IPAddress BindingIP
		{
			get { return m_BindingIP; }
			set { m_BindingIP = value; }
		}

		public IPAddress WebV6IP
		{
			get { return m_WebV6IP; }
			set { m_WebV6IP = value; }
		}

		/// <summary>
		/// The local address this host reaches the device from.
		/// </summary>
		public IPAddress LocalIP
		{
			get
			{
				if (m_RemoteEndPoint == null)
					return m_BindingIP;
				try
				{
					// Connecting a UDP socket sends nothing, but it makes the system pick the
					// route and the local address used to reach the device; any socket error falls
					// back to BindingIP.
					using (Socket s = new Socket(m_RemoteEndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
					{
						s.Connect(m_RemoteEndPoint);
						return ((IPEndPoint)s.LocalEndPoint).Address;
					}
				}
				catch (SocketException)
				{
					return m_BindingIP;
				}
			}
		}

		public string GetIPAddress(int index = 0)
		{
			if (index >= 0 && index < m_Info.Ports.Count)
				return m_Info.Ports[index].IP.ToString();
			return IPAddress.Any.ToString();
		}

		public IPAddress GetSubnetMask(int index = 0)
		{
			if (index >= 0 && index < m_Info.Ports.Count)
				return m_Info.Ports[index].Mask;
			return IPAddress.Any;
		}

		protected IPAddress GetGateway(int index)
		{
			if (index >= 0 && index < m_Info.Ports.Count)
				return m_Info.Ports[index].Gateway;
			return IPAddress.Any;
		}

		public MACAddress GetMACAddress(int index)
		{
			if (index >= 0 && index < m_Info.Ports.Count)
				return m_Info.Ports[index].MAC;
			return new MACAddress();
		}

		public bool ContainMac(MACAddress mac)
		{
			foreach (DevicePortInfo port in m_Info.Ports)
			{
				// Empty MACs are skipped, so a port without a MAC never matches.
				if (!port.MAC.IsEmpty && port.MAC.Equals(mac))
					return true;
			}
			return false;
		}

		public bool ContainNodeId(uint nodeIdHigh, uint nodeIdLow)
		{
			return m_NodeIdHigh == nodeIdHigh && m_NodeIdLow == nodeIdLow;
		}

		public bool ContainsIP(IPAddress ip)
		{
			foreach (DevicePortInfo port in m_Info.Ports)
			{
				if (port.IP.Equals(ip))
					return true;
			}
			return false;
		}
		#endregion

		#region Tree
		/// <summary>
		/// Shared by the sample and every device made from it.
		/// </summary>
		public TreeNode TypeNode
		{
			get
			{
				// FactoryMethod hands this node to every device it makes, so all devices of a type
				// share one type node.
				if (m_TypeNode == null)
					m_TypeNode = new TreeNode(DeviceTypeName);
				return m_TypeNode;
			}
		}

		public TreeNode GetNode()
		{
			// Created once with the text of that moment; later changes go through UpdateNodeText.
			if (m_Node == null)
				m_Node = new TreeNode(DeviceTypeName + Status);
			return m_Node;
		}

		public bool ContainsNode(TreeNode node)
		{
			return node != null && node == m_Node;
		}

		protected void UpdateNodeText()
		{
			TreeNode node = GetNode();
			// Uses the tree view manager when one is set; otherwise the node text is set directly.
			if (m_TreeViewManager != null)
				m_TreeViewManager.SetNodeText(node, DeviceTypeName + Status);
			else
				node.Text = DeviceTypeName + Status;
		}

		public void InitDeviceType(AdvTreeViewManager treeViewManager)
		{
			m_TreeViewManager = treeViewManager;
			m_TreeViewManager.AddImage(DeviceTypeName, TypeIcon);
		}

		public virtual DeviceBase FactoryMethod()
		{
			// Needs a public parameterless constructor on the plugin type. The new device shares
			// the type node, while everything else is set later by InitDevice.
			DeviceBase device = (DeviceBase)Activator.CreateInstance(GetType());
			device.m_TypeNode = this.TypeNode;
			return device;
		}

		public void TreeViewMouseMove(TreeNode node)
		{
			if (!ContainsNode(node))
				return;
			string tip = DeviceTypeName + Status;
			// One line per port, up to the smaller of EthPortAmount and the reported ports: two
			// ports give the type line plus two "IP (MAC)" lines.
			for (int i = 0; i < Math.Min(EthPortAmount, m_Info.Ports.Count); i++)
				tip += "\n" + GetIPAddress(i) + " (" + GetMACAddress(i).ToString() + ")";
			OnToolTipsMessage(tip);
		}

		public ContextMenu PopMenu
		{
			get
			{
				if (m_PopMenu == null)
				{
					m_PopMenu = new ContextMenu();
					m_PopMenu.MenuItems.Add(m_MenuRefresh, new EventHandler(HandleContextMenuRefreshData));
					m_PopMenu.MenuItems.Add(m_MenuReset, new EventHandler(HandleContextMenuResetDevice));
					m_PopMenu.MenuItems.Add("-");
					m_PopMenu.MenuItems.Add(m_MenuLocate, new EventHandler(HandleContextMenuLocate));
					m_PopMenu.MenuItems.Add(m_MenuStopLocate, new EventHandler(HandleContextMenuStopLocate));
					m_PopMenu.MenuItems.Add("-");
					m_MenuItemAddFavorite = m_PopMenu.MenuItems.Add(m_MenuAddFavorite, new EventHandler(HandleContextMenuAddFavorite));
					m_MenuItemRemoveFavorite = m_PopMenu.MenuItems.Add(m_MenuRemoveFavorite, new EventHandler(HandleContextMenuRemoveFavorite));
					// The mapping items appear only for devices that have COM ports and support
					// virtual COM.
					if (ComPortAmount > 0 && SupportVirtualCOM)
					{
						m_PopMenu.MenuItems.Add("-");
						m_PopMenu.MenuItems.Add(m_MenuAutoMapping, new EventHandler(HandleContextMenuAutoMapping));
						m_PopMenu.MenuItems.Add(m_MenuManualMapping, new EventHandler(HandleContextMenuManualMapping));
					}
					if (SupportFirmwareUpdate)
					{
						m_PopMenu.MenuItems.Add("-");
						m_PopMenu.MenuItems.Add(m_MenuUpdateFirmware, new EventHandler(HandleContextMenuUpdateFirmware));
					}
					m_PopMenu.Popup += new EventHandler(HandlePopMenuPopup);
				}
				// Also run on every read, not only on Popup, so a menu shown by the caller starts
				// with the right favourite item.
				HandlePopMenuPopup(m_PopMenu, EventArgs.Empty);
				return m_PopMenu;
			}
		}

		private void HandlePopMenuPopup(object sender, EventArgs e)
		{
			// Exactly one of the two favourite items is visible.
			m_MenuItemAddFavorite.Visible = !m_IsFavorite;
			m_MenuItemRemoveFavorite.Visible = m_IsFavorite;
		}

		public ContextMenu TypePopMenu
		{
			get
			{
				if (m_TypePopMenu == null)
				{
					m_TypePopMenu = new ContextMenu();
					m_TypePopMenu.MenuItems.Add(m_MenuLocateAll, new EventHandler(HandleContextMenuLocateAll));
					m_TypePopMenu.MenuItems.Add(m_MenuStopLocateAll, new EventHandler(HandleContextMenuStopLocateAll));
				}
				return m_TypePopMenu;
			}
		}
		#endregion

		#region Initialisation and saved data
		/// <summary>
		/// From a discovery reply (replyData, remoteEndPoint, bindingIP) or from saved favourite data
		/// (deviceNode). Raises InitialComplete from another thread when done.
		/// </summary>
		public void InitDevice(Form mainForm, byte[] replyData, IPEndPoint remoteEndPoint, IPAddress bindingIP,
			AdvTreeViewManager treeViewManager, AdvDataNode deviceNode, AdvDataNode logNode)
		{
			m_MainForm = mainForm;
			m_TreeViewManager = treeViewManager;
			m_LogNode = logNode;
			// A null binding address keeps the earlier one.
			if (bindingIP != null)
				m_BindingIP = bindingIP;

			bool result;
			if (replyData != null)
			{
				m_RemoteEndPoint = remoteEndPoint;
				ConfigDataBase reply = new ConfigDataBase();
				int length = reply.ParseDataBlob(replyData, 0);
				// A reply counts only if its header parses and its payload gives device data; the
				// endpoint is taken from the reply path either way.
				result = length > 0 && ApplyInfoPacket(reply, replyData, length);
			}
			else
			{
				// Saved data has no endpoint; InitDataFromNode builds one from the first port.
				result = deviceNode != null && InitDataFromNode(deviceNode);
			}
			GetNode().Text = DeviceTypeName + Status;
			// The socket is opened only on success, so SendAdvCommand returns null for a device
			// that failed to initialize.
			if (result)
				OpenSocket();

			RunInBackground(delegate
			{
				// Only devices found live are attached to DeviceTracker; devices rebuilt from
				// saved data are not. InitialComplete is raised on this worker thread.
				if (result && replyData != null)
					DeviceTracker.Instance.Attach(this);
				OnInitialComplete(result);
			}, "Init " + DeviceTypeName);
		}

		/// <summary>
		/// Takes identity and device data from a query reply.
		/// </summary>
		protected bool ApplyInfoPacket(ConfigDataBase reply, byte[] packet, int length)
		{
			// The device data is read from the payload. When it gives nothing, no field is
			// changed, so the earlier data stays.
			DeviceInfoData info = DeviceInfoData.Read(reply.ExtraData);
			if (info == null)
				return false;
			m_NodeIdHigh = reply.NodeIdHigh;
			m_NodeIdLow = reply.NodeIdLow;
			m_MessageVersion = reply.MessageVersion;
			m_Info = info;
			m_LastReply = new byte[length];
			// Only the first length bytes are kept, so anything received after the packet is
			// dropped.
			Array.Copy(packet, m_LastReply, length);
			return true;
		}

		private static string PortKey(int index)
		{
			// The ports are stored as "Port0", "Port1" and so on.
			return "Port" + index.ToString();
		}

		/// <summary>
		/// Writes what InitDevice needs to recreate the device.
		/// </summary>
		public bool SaveDataToNode(AdvDataNode node)
		{
			try
			{
				// Node ids are saved as eight hex digits (0x1A becomes "0000001A") and read back
				// with base 16 in InitDataFromNode.
				node["NodeIdHigh"].Text = m_NodeIdHigh.ToString("X8");
				node["NodeIdLow"].Text = m_NodeIdLow.ToString("X8");
				node["DeviceName"].Text = m_Info.Name;
				node["FirmwareMajor"].Text = m_Info.FirmwareMajor.ToString();
				node["FirmwareMinor"].Text = m_Info.FirmwareMinor.ToString();
				node["PasswordProtected"].Text = m_Info.PasswordProtected.ToString();
				// MsgVersion is not written here; InitDataFromNode falls back to the current
				// m_MessageVersion when the node lacks it.
				node["RemotePort"].Text = (m_RemoteEndPoint == null ? ConfigServerPort : m_RemoteEndPoint.Port).ToString();
				node["PortCount"].Text = m_Info.Ports.Count.ToString();
				for (int i = 0; i < m_Info.Ports.Count; i++)
				{
					AdvDataNode portNode = node[PortKey(i)];
					portNode["IPAddress"].Text = m_Info.Ports[i].IP.ToString();
					portNode["SubnetMask"].Text = m_Info.Ports[i].Mask.ToString();
					portNode["Gateway"].Text = m_Info.Ports[i].Gateway.ToString();
					portNode["MACAddress"].Text = m_Info.Ports[i].MAC.ToString();
				}
				return true;
			}
			catch (Exception ex)
			{
				AdvLog.LogException(ex, this.ToString());
				return false;
			}
		}

		protected bool InitDataFromNode(AdvDataNode node)
		{
			try
			{
				DeviceInfoData info = new DeviceInfoData();
				// Bad hex text throws and ends in the catch below. The node ids and the message
				// version may already be set by then, while m_Info and the endpoint are set only
				// on success.
				m_NodeIdHigh = Convert.ToUInt32(node["NodeIdHigh"].GetString("0"), 16);
				m_NodeIdLow = Convert.ToUInt32(node["NodeIdLow"].GetString("0"), 16);
				m_MessageVersion = node["MsgVersion"].GetUInt16InHex(m_MessageVersion);
				info.Name = node["DeviceName"].GetString(string.Empty);
				// The cast keeps the low byte: a saved 300 reads back as 44.
				info.FirmwareMajor = (byte)node["FirmwareMajor"].GetInt32(0);
				info.FirmwareMinor = (byte)node["FirmwareMinor"].GetInt32(0);
				info.PasswordProtected = node["PasswordProtected"].GetBoolean(false);
				int portCount = node["PortCount"].GetInt32(0);
				for (int i = 0; i < portCount; i++)
				{
					AdvDataNode portNode = node[PortKey(i)];
					DevicePortInfo port = new DevicePortInfo();
					port.IP = IPAddress.Parse(portNode["IPAddress"].GetString("0.0.0.0"));
					port.Mask = IPAddress.Parse(portNode["SubnetMask"].GetString("0.0.0.0"));
					port.Gateway = IPAddress.Parse(portNode["Gateway"].GetString("0.0.0.0"));
					MACAddress.TryParse(portNode["MACAddress"].GetString(string.Empty), out port.MAC);
					// A null MAC is replaced by an empty one, so ContainMac, PasswordKey and
					// ToString can use it.
					if (port.MAC == null)
						port.MAC = new MACAddress();
					info.Ports.Add(port);
				}
				// Without a port there is no address to reach the device.
				if (info.Ports.Count == 0)
					return false;
				m_Info = info;
				m_RemoteEndPoint = new IPEndPoint(info.Ports[0].IP, node["RemotePort"].GetInt32(ConfigServerPort));
				return true;
			}
			catch (Exception ex)
			{
				AdvLog.LogException(ex, this.ToString());
				return false;
			}
		}
		#endregion

		#region Communication
		protected void OpenSocket()
		{
			// Opens the socket once. A device without an endpoint gets no socket.
			if (m_Socket != null || m_RemoteEndPoint == null)
				return;
			try
			{
				m_Socket = new Socket(m_RemoteEndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
				// a port of its own: replies to a shared port may reach the other socket
				m_Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
				// Port 0 makes the system choose a free local port.
				m_Socket.Bind(new IPEndPoint(m_RemoteEndPoint.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0));
				// the dispatcher thread receives on it: never let one read hold that thread
				m_Socket.ReceiveTimeout = 1000;
				SocketDispatcher.Instance.AddSocket(m_Socket, this);
			}
			catch (Exception ex)
			{
				AdvLog.LogException(ex, this.ToString());
				// On failure the socket stays null, so later commands fail at once instead of
				// throwing.
				m_Socket = null;
			}
		}

		/// <summary>
		/// Sends a command with a fresh message id; null when it could not be sent.
		/// </summary>
		protected AdvCommandInfo SendAdvCommand(ushort commandCode, byte[] payload)
		{
			// Copied to locals because Dispose may set m_Socket to null on another thread.
			Socket socket = m_Socket;
			IPEndPoint remote = m_RemoteEndPoint;
			if (socket == null || remote == null || m_Disposed)
				return null;

			ConfigDataBase packet = new ConfigDataBase();
			packet.Command = commandCode;
			packet.MessageVersion = m_MessageVersion;
			packet.DeviceType = DeviceType;
			packet.NodeIdHigh = m_NodeIdHigh;
			packet.NodeIdLow = m_NodeIdLow;
			// The message id is both the key of the pending entry and how OnDataArrive matches the
			// reply.
			packet.GenRandomMessageID();
			packet.ExtraData = payload;

			// a search clears the dispatcher's sockets (DeviceDetector.ReInitDeviceDetector): register again
			SocketDispatcher.Instance.AddSocket(socket, this);
			AdvCommandInfo info = new AdvCommandInfo(commandCode, packet.MessageId);
			// The entry is registered before sending, so a reply that comes back at once still
			// finds it.
			lock (m_PendingCommands)
			{
				m_PendingCommands[packet.MessageId] = info;
			}
			try
			{
				socket.SendTo(packet.ToArray(), remote);
				return info;
			}
			catch (Exception ex)
			{
				AdvLog.LogException(ex, this.ToString());
				lock (m_PendingCommands)
				{
					m_PendingCommands.Remove(packet.MessageId);
				}
				return null;
			}
		}

		internal AdvCommandInfo SendQuery()
		{
			// A query carries no payload; its reply is processed in ApplyReply.
			return SendAdvCommand((ushort)EDGConfigBase.Command.CFG_QRY_CMD, null);
		}

		/// <summary>
		/// Waits for the reply to command. True when the reply has replyCode (and the reply handlers
		/// agree); throws TimeoutException when no reply comes in time.
		/// </summary>
		public bool WaitForReply(AdvCommandInfo command, ushort replyCode)
		{
			if (command == null)
				return false;
			// The entry is removed whether or not a reply came, so a late reply finds nothing and
			// OnDataArrive ignores it.
			bool replied = command.Wait(m_ReplyTimeout);
			lock (m_PendingCommands)
			{
				m_PendingCommands.Remove(command.MessageId);
			}
			if (!replied)
				throw new TimeoutException(DeviceTypeName + ": no reply to command 0x" + command.CommandCode.ToString("X4"));

			// ApplyReply may turn this to false, for example when a query reply cannot be parsed.
			bool result = command.ReplyCode == replyCode;
			ApplyReply(command.ReplyCode, command.ReplyData, command.ReplyPacket, ref result);
			return result;
		}

		/// <summary>
		/// Takes the data a reply carries. A query reply refreshes the device data, and the page only
		/// when that data changed, so a periodic check keeps what the user typed.
		/// </summary>
		protected virtual void ApplyReply(ushort replyCode, byte[] payload, byte[] packet, ref bool result)
		{
			if (replyCode == (ushort)EDGConfigBase.Command.CFG_QRY_RESP)
			{
				ConfigDataBase reply = new ConfigDataBase();
				int length = reply.ParseDataBlob(packet, 0);
				// The device data is serialized before and after the reply and the bytes are
				// compared; the page is refilled only when they differ, so unchanged data never
				// overwrites the user's typing.
				byte[] before = m_Info.Write();
				if (length > 0 && ApplyInfoPacket(reply, packet, length))
				{
					UpdateNodeText();
					if (!m_Info.Write().SequenceEqual(before))
						RefreshPage();
				}
				else
				{
					result = false;
				}
			}
		}

		/// <summary>
		/// Sends a command and waits for its reply; true when the reply has replyCode and status OK.
		/// </summary>
		protected bool ExecuteCommand(ushort commandCode, byte[] payload, ushort replyCode)
		{
			AdvCommandInfo command = SendAdvCommand(commandCode, payload);
			if (command == null)
				return false;
			if (!WaitForReply(command, replyCode))
				return false;
			// The first byte of the reply payload is the status; a missing payload counts as
			// failure. A timeout is not caught here and reaches the caller.
			return command.ReplyData != null && command.ReplyData.Length > 0 && command.ReplyData[0] == (byte)ReplyStatus.OK;
		}

		/// <summary>
		/// Runs work on its own background thread.
		/// </summary>
		protected Thread RunInBackground(ThreadStart work, string name)
		{
			Thread thread = new Thread(delegate ()
			{
				// Exceptions are logged instead of escaping, since an unhandled exception on a
				// thread ends the process. An abort from AbortRefreshThread ends the thread
				// without a log entry.
				try
				{
					work();
				}
				catch (ThreadAbortException)
				{
				}
				catch (Exception ex)
				{
					AdvLog.LogException(ex, this.ToString());
				}
			});
			thread.Name = name;
			// A background thread does not keep the process alive on exit.
			thread.IsBackground = true;
			thread.Start();
			return thread;
		}

		#region ISocketDispatch Member
		public object Owner
		{
			get { return this; }
		}

		public void OnSocketSelectError()
		{
		}

		public void OnSocketInitError()
		{
		}

		public bool OnDataArrive(Socket s)
		{
			// Returns false after Dispose or when the socket is already closed; every other case
			// returns true, including packets that are ignored.
			if (m_Disposed)
				return false;
			byte[] buffer = new byte[8192];
			int length;
			try
			{
				EndPoint from = new IPEndPoint(s.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
				length = s.ReceiveFrom(buffer, ref from);
			}
			catch (SocketException)
			{
				// Receive errors, including the one-second receive timeout, leave the socket
				// registered.
				return true;
			}
			catch (ObjectDisposedException)
			{
				return false;
			}

			ConfigDataBase reply = new ConfigDataBase();
			if (reply.ParseDataBlob(buffer, 0) == -1 || reply.HeaderMagic != ConfigDataBase.MAGIC)
				return true;
			// The kept packet is the smaller of the received length and the header plus the
			// declared payload: 100 received with 16 + 64 declared keeps 80.
			byte[] packet = new byte[Math.Min(length, ConfigDataBase.HeaderLength + reply.ExtraDataLength)];
			Array.Copy(buffer, packet, packet.Length);

			AdvCommandInfo command;
			lock (m_PendingCommands)
			{
				m_PendingCommands.TryGetValue(reply.MessageId, out command);
			}
			// A reply with an unknown id, whether late or meant for someone else, is dropped.
			if (command != null)
				command.SetReply(reply.Command, reply.ExtraData, packet);
			return true;
		}
		#endregion
		#endregion

		#region Device actions
		/// <summary>
		/// Logs in with password; true when the device accepted it.
		/// </summary>
		protected bool Login(string password)
		{
			// The password goes in a 32-byte NUL-padded field; longer passwords are cut.
			byte[] payload = new PacketWriter().Str(password, 32).ToArray();
			bool ok = ExecuteCommand((ushort)AdvWirelessProtocol.LOGIN, payload, (ushort)AdvWirelessProtocol.LOGINRES);
			if (ok)
			{
				m_LoggedIn = true;
				// A successful login clears IsLocked, which changes Status, so the node and the
				// page are updated.
				UpdateNodeText();
				RefreshPage();
			}
			return ok;
		}

		private string PasswordKey
		{
			// The MAC text without colons: 00:11:22:33:44:55 gives "MAC001122334455".
			get { return "MAC" + GetMACAddress(0).ToString().Replace(":", string.Empty); }
		}

		/// <summary>
		/// The password saved for this device in the log node, or null.
		/// </summary>
		protected string SavedPassword
		{
			get
			{
				if (m_LogNode == null || !m_LogNode["DevicePasswords"].IsNodeExists(PasswordKey))
					return null;
				return m_LogNode["DevicePasswords"][PasswordKey].Text;
			}
			set
			{
				if (m_LogNode == null)
					return;
				m_LogNode["DevicePasswords"][PasswordKey].Text = value;
				// The whole data tree is written out at once, so the password is kept even if the
				// program ends abruptly.
				m_LogNode.Root.Save();
			}
		}

		public void TryToUnlockWithSavedPassword(object sender, EventArgs e)
		{
			// Does nothing when the device is not locked or no password was saved; the login runs
			// on a worker thread.
			if (!IsLocked)
				return;
			string password = SavedPassword;
			if (password == null)
				return;
			RunInBackground(delegate
			{
				try
				{
					OnNotifyMessage(Login(password) ? m_Message7 : m_Message8);
				}
				catch (TimeoutException)
				{
					OnNotifyMessage(m_Message2);
				}
			}, "Unlock " + DeviceTypeName);
		}

		public void HandleContextMenuRefreshData(object sender, EventArgs e)
		{
			m_RefreshThread = RunInBackground(delegate
			{
				try
				{
					// If the query cannot be sent, SendQuery returns null and WaitForReply returns
					// false, so no message is shown.
					if (WaitForReply(SendQuery(), (ushort)EDGConfigBase.Command.CFG_QRY_RESP))
						OnNotifyMessage(m_Message1);
				}
				catch (TimeoutException)
				{
					OnNotifyMessage(m_Message2);
					OnDeviceCommunicationError();
				}
			}, "Refresh " + DeviceTypeName);
		}

		public void AbortRefreshThread(object sender, EventArgs e)
		{
			Thread thread = m_RefreshThread;
			if (thread != null && thread.IsAlive)
			{
				try
				{
					// Any exception from Abort is swallowed, including on runtimes that do not
					// support it.
					thread.Abort();
				}
				catch (Exception)
				{
				}
			}
		}

		public void HandleContextMenuResetDevice(object sender, EventArgs e)
		{
			RunInBackground(delegate
			{
				// The lock state is checked on the worker; a locked device is refused before
				// anything is sent.
				if (IsLocked)
				{
					OnNotifyMessage(m_Message9);
					return;
				}
				bool ok = false;
				try
				{
					ok = ExecuteCommand((ushort)AdvWirelessProtocol.RESETDEVICE, null, (ushort)AdvWirelessProtocol.RESETDEVICERES);
				}
				catch (TimeoutException)
				{
				}
				OnNotifyMessage(ok ? m_Message3 : m_Message4);
				if (ok)
					OnDeviceReseted();
			}, "Reset " + DeviceTypeName);
		}

		public void LocateDevice()
		{
			SetLocating(true);
		}

		public void StopLocateDevice()
		{
			SetLocating(false);
		}

		private void SetLocating(bool locate)
		{
			RunInBackground(delegate
			{
				bool ok = false;
				try
				{
					ok = locate
						? ExecuteCommand((ushort)AdvWirelessProtocol.LOCATEDEVICE, null, (ushort)AdvWirelessProtocol.LOCATEDEVICERES)
						: ExecuteCommand((ushort)AdvWirelessProtocol.STOPLOCATEDEVICE, null, (ushort)AdvWirelessProtocol.STOPLOCATEDEVICERES);
				}
				catch (TimeoutException)
				{
				}
				// A timeout and a refusal give the same "no answer" message, and m_Locating keeps
				// its old value.
				if (!ok)
				{
					OnNotifyMessage(m_Message2);
					return;
				}
				m_Locating = locate;
				UpdateNodeText();
				OnNotifyMessage(locate ? m_Message5 : m_Message6);
			}, "Locate " + DeviceTypeName);
		}

		/// <summary>
		/// Developer mode: writes the last reply as received to &lt;MAC&gt;.img in the current folder.
		/// </summary>
		public void DumpImage()
		{
			// The file is named after the first port's MAC, with dashes: 00-11-22-33-44-55.img.
			string fileName = Path.Combine(Directory.GetCurrentDirectory(), GetMACAddress(0).ToString().Replace(':', '-') + ".img");
			try
			{
				// A device rebuilt from saved data has no reply yet, so an empty file is written.
				File.WriteAllBytes(fileName, m_LastReply ?? new byte[0]);
				OnNotifyMessage(m_Message10.Replace("%FileName%", fileName));
			}
			catch (Exception ex)
			{
				OnNotifyMessage(m_Message11.Replace("%Error%", ex.Message));
			}
		}
		#endregion

		#region Menu handlers
		protected void HandleContextMenuLocate(object sender, EventArgs e)
		{
			LocateDevice();
		}

		protected void HandleContextMenuStopLocate(object sender, EventArgs e)
		{
			StopLocateDevice();
		}

		public void HandleContextMenuAddFavorite(object sender, EventArgs e)
		{
			OnAddToFavorite(true);
		}

		protected void HandleContextMenuRemoveFavorite(object sender, EventArgs e)
		{
			OnRemoveFromFavorite();
		}

		protected void HandleContextMenuAutoMapping(object sender, EventArgs e)
		{
			// These handlers only raise events; whoever subscribes does the work.
			if (AutoMapping != null)
				AutoMapping(this, EventArgs.Empty);
		}

		protected void HandleContextMenuManualMapping(object sender, EventArgs e)
		{
			if (ManualMapping != null)
				ManualMapping(this, EventArgs.Empty);
		}

		protected void HandleContextMenuLocateAll(object sender, EventArgs e)
		{
			if (GroupLocate != null)
				GroupLocate(this, EventArgs.Empty);
		}

		protected void HandleContextMenuStopLocateAll(object sender, EventArgs e)
		{
			if (GroupStopLocate != null)
				GroupStopLocate(this, EventArgs.Empty);
		}
		#endregion

		#region IDisposable
		public void Dispose()
		{
			if (m_Disposed)
				return;
			// Set first, so SendAdvCommand and OnDataArrive stop using the device while it is torn
			// down.
			m_Disposed = true;
			DeviceTracker.DetachDevice(this);
			Socket socket = m_Socket;
			m_Socket = null;
			if (socket != null)
			{
				try
				{
					// The socket is removed from the dispatcher before it is closed, so the
					// dispatcher does not read from a closed socket.
					SocketDispatcher.Instance.DelSocket(socket);
					socket.Close();
				}
				catch (Exception ex)
				{
					AdvLog.LogException(ex, this.ToString());
				}
			}
		}
		#endregion
	}
}
