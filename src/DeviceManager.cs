/*
 * Loads device-type plugins from a folder, keeps one sample instance per device type, and builds a
 * device tree from replies to discovery broadcasts and per-address probes. Initiate hooks into the
 * main window's menu, toolbar and tree. InitThread then registers each plugin sample in the old or
 * new type table by its ConfigServerPort, and only afterwards starts the DeviceDetector, so every
 * reply can be matched to a type. HandleDeviceFound parses a reply and creates a device from its
 * sample; HandleDeviceInitialComplete then lists that device or passes it to the favourites
 * manager. Virtual COM mapping import, export and restore run on worker threads behind a modal
 * progress form.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using EDGCommon;
using EDGConfigBase;
using EDGDeviceBase;

namespace SelvoNix
{
	/////////////////////////////////////////////////
	// class DeviceManager
	/////////////////////////////////////////////////
	public class DeviceManager : IDisposable, ISerialManagerQuery
	{
		#region Member Variables

		#region Messages

		/// <summary>
		/// Built-in English texts, each with %Name% placeholders that callers fill with
		/// string.Replace. The constructor overwrites every one with the text found under its name
		/// in the language data, passing the current value as the default. They are static, so all
		/// instances share them and hold whatever the last constructed manager loaded.
		/// </summary>
		private static string m_Message1 = "Loading plugins in folder %SearchPath%";
		private static string m_Message2 = "%FileName% version doesn't match. This file not load.";
		private static string m_Message3 = "Loading %DeviceTypeName% support in %FileName% ...";
		private static string m_Message4 = "Duplicate device type was found. type:0x%DeviceType%, port:%ConfigServerPort%";
		private static string m_Message5 = "Please do not refresh so frequently.";
		private static string m_Message6 = "Checking IP %IPAddress%";
		private static string m_Message7 = "Search complete";
		private static string m_Message8 = "Load mapping file failed!";
		private static string m_Message9 = "Mapping file version is not acceptable.";
		private static string m_Message10 = "Mapping file has been loaded and parsed.\nPlease wait while program mapping Virtual Com Ports.\nProgram may not response while mapping.";
		private static string m_Message11 = "Parsing %NodeName% parameters failed!";
		private static string m_Message12 = "Mapping failed";
		private static string m_Message13 = "Update mapping failed";
		private static string m_Message14 = "Please reboot before using any COM port just mapped.";
		private static string m_Message15 = "Import mapping file is done.";
		private static string m_Message16 = "Export mapping file is done.";
		private static string m_Message17 = "Export mapping file failed.";
		private static string m_Message18 = "Device type 0x%DeviceType% is not support.";
		private static string m_Message19 = "Create Device Instance By Type Failed, type:0x%DeviceType%";
		private static string m_Message20 = "%DeviceName% update success";
		private static string m_Message21 = "%DeviceName% update failed";
		private static string m_Message22 = "Device communication error, IP:%IPAddress1%, %IPAddress2%";
		private static string m_Message23 = "EKI Device";
		private static string m_Message24 = "Device Manager";
		private static string m_Message25 = "Unknow Device";
		private static string m_Message26 = "Device 0x%DeviceType% version is not supported.";
		private static string m_Message27 = "ProView Switch (%Count%)";
		private static string m_Message28 = "Wireless AP Client (%Count%)";
		private static string m_Message29 = "Protocol Switch (%Count%)";
		private static string m_Message31 = "Please restart the Utility to make effect.";
		private static string m_Message32 = "Import mapping file is cancel.";
		private static string m_Message33 = "Export mapping file is cancel.";

		#endregion Messages

		#region Settings
		/// <summary>
		/// Display switches kept as the strings "1" and "0" and tested only with Equals("1"), so
		/// any other text counts as off. They decide whether the switch, protocol-switch and
		/// other-device group nodes are created and used, whether the unknown-device node is added
		/// for unsupported types, and whether the root picture is loaded. They come from the
		/// language data, not from m_DataNode.
		/// </summary>
		private static string m_MsgShowDevNode = "1";
		private static string m_MsgShowSWNode = "0";
		private static string m_MsgShowPSWNode = "0";
		private static string m_MsgShowUnknowNode = "0";
		private static string m_MsgShowIcomArchitecture = "1";
		private static string m_MsgRestoreInfo = "Vitrual COM Port restore to default settings";
		/// <summary>
		/// Progress line for import and restore; %Current% and %Total% are replaced, so the third
		/// of five ports reads "Wait a minute. (3 / 5)".
		/// </summary>
		private static string m_MsgRestoreMessage = "Wait a minute. (%Current% / %Total%)";
		private static string m_MsgServiceRestartFailed = "Restart Service failed, Please restart system before using any Virtual COM Port.";
		#endregion

		#region Icon Path

		/// <summary>
		/// File names appended to AdvResource.Path. LoadResourceBitmap falls back to the embedded
		/// resource "images." plus the same name. NodeIcon and Form fall back to fixed embedded
		/// names instead, so renaming these files in the resource data does not change those two
		/// fallbacks.
		/// </summary>
		private static string m_IconPathClear = "clear.ico";
		private static string m_IconPathRefresh = "refresh.ico";
		private static string m_IconPathSearchNear = "search_near.ico";
		private static string m_IconPathSearchFar = "search_far.ico";
		private static string m_IconPathEki = "EKI.ico";
		private static string m_IconPathIcomArchitecture = "diagram_1_out-1216.jpg";
		private static string m_IconPathRoot = "edgroot.ico";
		private static string m_IconPathWizard = "wizard.ico";
		#endregion

		//Alert
		private static string m_MsgVcomWarning = "Please stop all handing to Virtual COM Port";
		private static string m_MsgEvaluationTip = "This is evaluation version";
		private static string m_MsgEvaluationTitle = "Be careful";

		/// <summary>
		/// Suffixes that TreeViewMouseMove appends to a port count; the leading space separates
		/// number and word, so 2 and the serial suffix give "2 Serial Port".
		/// </summary>
		private static string m_HpLanPort = " LAN Port";
		private static string m_HpEthPort = " Ethernet Port";
		private static string m_HpSerialPort = " Serial Port";
		private static string m_HpSFPPort = " SFP Port";
		private static string m_HpComboPort = " Combo Port";
		private static string m_HpFiberPort = " Fiber Port";

		/// <summary>
		/// These decide which type table a plugin sample joins. A sample whose ConfigServerPort
		/// equals OldConfigServerPort goes into m_SupportDeviceTypeOld, and any other value goes
		/// into m_SupportDeviceTypeNew; lookups by port follow the same split.
		/// </summary>
		public const int NewConfigServerPort = ConfigMessageVersion.MESSAGE_PORT_ADVANCE;
		public const int OldConfigServerPort = ConfigMessageVersion.MESSAGE_PORT_NORMAL;

		protected DeviceDetector		m_DeviceDetector;
		protected DeviceFavoriteManager	m_DeviceFavoriteManager;
		/// <summary>
		/// m_Node is the root of this manager's tree. m_SDNode, m_SWNode and m_PSWNode are its
		/// group children, for devices whose DeviceGroup is neither 1 nor 2, is 1, and is 2. A
		/// group node exists only if its show flag was "1" when the constructor ran, and stays null
		/// otherwise.
		/// </summary>
		protected TreeNode				m_Node;
		protected TreeNode				m_SDNode;
		protected TreeNode				m_SWNode;
		protected TreeNode				m_PSWNode;		//Protocol Switch
		/// <summary>
		/// Picture shown for the root and group nodes; the Form property makes it on first use and
		/// reuses it afterwards.
		/// </summary>
		protected PictureBox			m_Form;
		protected Thread				m_InitThread;

		/// <summary>
		/// The found device or type sample whose context menu GetContextMenuByNode returned last.
		/// </summary>
		protected DeviceBase			m_ActiveDevice;
		/// <summary>
		/// Reset to false on every ApplySettings call and set true only when that call switches the
		/// grouping to None; InitThread adds empty type nodes only while it is false.
		/// </summary>
		protected bool					m_NonGroupNode;
		/// <summary>
		/// Whether type nodes stay in the tree with no devices under them; read from the
		/// "ShowEmptyTypeNode" setting.
		/// </summary>
		protected bool					m_ShowEmptyTypeNode;

		/// <summary>
		/// Where found devices go in the tree. None puts each device node straight under its group
		/// node; ByType puts it under its type node, which sits under the group node. AddDeviceNode
		/// places devices only for these two values.
		/// </summary>
		private GroupingMethod m_FoundGrouping = GroupingMethod.ByType;
		/// <summary>
		/// Shared local serial port manager; Initiate subscribes to its RestoreVCOM event, which is
		/// then handled here.
		/// </summary>
		protected LocalSerialPortManager m_LSPM = LocalSerialPortManager.GetInstance();	//Singleton

		/// <summary>
		/// Type tables keyed by the ushort DeviceType, each value the single sample DeviceBase
		/// loaded from a plugin. A type ID can be in both tables but only once in each:
		/// Hashtable.Add throws on a repeated key, and InitThread checks IsDeviceTypeSupport before
		/// adding.
		/// </summary>
		protected Hashtable			m_SupportDeviceTypeNew = new Hashtable();
		protected Hashtable			m_SupportDeviceTypeOld = new Hashtable();
		/// <summary>
		/// Held by HandleDeviceInitialComplete while it checks whether a device is already listed
		/// and adds it, so two completions for one node cannot both be listed.
		/// </summary>
		protected object			m_FoundDevicesListLock = new object();
		/// <summary>
		/// Config data of devices whose InitDevice has started but not yet completed.
		/// HandleDeviceFound drops a reply whose node ID pair is already here, and
		/// HandleDeviceInitialComplete removes the entry. Both work on it under lock(this).
		/// </summary>
		protected ArrayList			m_FindingDevices = new ArrayList();
		/// <summary>
		/// Devices that finished initialising and are shown in the tree. Most readers loop over the
		/// copy from FoundDevices, so a device removed during the loop does not break the
		/// enumeration.
		/// </summary>
		protected ArrayList			m_FoundDevices = new ArrayList();
		/// <summary>
		/// Each found device's own tree node mapped to the device; every add or remove in
		/// m_FoundDevices is paired with one here.
		/// </summary>
		protected Hashtable			m_NodeToDevice = new Hashtable();
		/// <summary>
		/// Each type sample's TypeNode mapped to the sample. InitThread fills it once, and it is
		/// used to tell type nodes from device nodes.
		/// </summary>
		protected Hashtable			m_NodeToType = new Hashtable();
		/// <summary>
		/// Toolbar button mapped to its click handler. OnToolBarButtonClick dispatches through this
		/// table, so a button needs an entry here to do anything.
		/// </summary>
		protected Hashtable			m_ToolBarButtonEvents = new Hashtable();

		/// <summary>
		/// This manager's own settings section, chosen in the constructor; ApplySettings, Initiate
		/// and the detector read from it.
		/// </summary>
		protected AdvDataNode		m_DataNode;
		/// <summary>
		/// Starts at construction time, so a manual search in the first
		/// m_ManualDetectionMinimumPeriod seconds after start-up is refused too.
		/// </summary>
		protected DateTime			m_LatestManualDetection = DateTime.Now;
		protected bool				m_ExpandFoundDevice = true;		//It may take some time for thread to update treenode, so set to true to avoid failure of search
		/// <summary>
		/// Seconds that must pass between manual searches; with 3, a click 2.5 s after the previous
		/// search is refused.
		/// </summary>
		protected int				m_ManualDetectionMinimumPeriod = 3;
		/// <summary>
		/// Passed to the wizard and mapping forms. During import, when true, an AdvInstallDriver is
		/// started before each MapComPort call and stopped after it.
		/// </summary>
		protected bool				m_AutomaticAnswerInstallation = true;

		//Range Search
		private bool				m_StopRangeSearch;
		/// <summary>
		/// First and last address of the range search in host byte order, both inclusive. They are
		/// written on the UI thread before the search thread starts, and that thread copies them
		/// into locals.
		/// </summary>
		private uint				m_StartAddress;
		private uint				m_EndAddress;

		//IPSearch
		private ArrayList			m_AddToFavoriteAfterSearch = new ArrayList();

		/// <summary>
		/// Parts of the main window taken from IMainForm in Initiate. They are null until then, so
		/// menu, toolbar and tree work must wait for Initiate.
		/// </summary>
		protected IMainForm			m_IMainForm;
		protected Form				m_MainForm;
		protected MainMenu			m_MainMenu;
		protected ToolBar			m_ToolBar;
		protected AdvTreeViewManager	m_TreeViewManager;
		protected Panel				m_MainPanel;
		protected RichTextBox		m_HelpRichTextBox;

		/// <summary>
		/// Static, so once any instance's InitThread has finished it reads true for every instance.
		/// </summary>
		protected static bool			m_Initiated;

		//Mapping
		protected ProgressCountingForm	m_ProgressForm;
		/// <summary>
		/// File chosen by the last import or export, read by the worker thread that the same
		/// handler starts.
		/// </summary>
		private String					m_MappingFileName = String.Empty;

		//Secret Mode
		private string				m_Secret = "QWERT";
		/// <summary>
		/// Index in m_Secret of the next key TreeViewKeyUp expects; it goes back to 0 after a wrong
		/// key or after the last one.
		/// </summary>
		private uint				m_SecretIndex;
		/// <summary>
		/// Once true, TreeViewKeyUp ignores all further keys, so the debug buttons are added a
		/// single time.
		/// </summary>
		private bool				m_EnableSecretMode;

		/// <summary>
		/// Made on the first read of SettingsNode; ContainsSettingsNode compares against this very
		/// object.
		/// </summary>
		private TreeNode			m_SettingsNode;
		/// <summary>
		/// Created on the first GetSettingsFormByNode call and returned for every later one.
		/// </summary>
		private DeviceManagerSettingForm	m_SettingForm;
		/// <summary>
		/// The seeker made by the latest AddSpecificIP call. Each new probe overwrites it, and a
		/// stopped range search disposes only this one.
		/// </summary>
		private DeviceSeeker		m_ActiveSeeker;

		//IDisposable
		private bool				m_Disposed;
		#endregion Member Variables

		#region Events

		/// <summary>
		/// AfterInit is raised at the end of InitThread, on that worker thread. DeviceAttached and
		/// DeviceDetached pass the device, not this manager, as sender.
		/// </summary>
		public event EventHandler AfterInit;
		public event StringEventHandler SplashMessage;
		public event StringEventHandler StatusMessage;
		public event StringEventHandler ToolTipsMessage;
		public event NoArgsEventHandler SystemHardwareChanged;
		public event EventHandler DeviceFound;
		public event EventHandler DeviceAttached;
		public event EventHandler DeviceDetached;

		private void	OnDeviceFound()
		{
			if(DeviceFound != null)
				DeviceFound(this,EventArgs.Empty);
		}

		/// <summary>
		/// The saved-password attempt is made on the device before any DeviceAttached listener
		/// runs.
		/// </summary>
		private void	OnDeviceAttached(DeviceBase device)
		{
			device.TryToUnlockWithSavedPassword(this,EventArgs.Empty);
			if(DeviceAttached != null)
				DeviceAttached(device,EventArgs.Empty);
		}

		private void	OnDeviceDetached(DeviceBase device)
		{
			if(DeviceDetached != null)
				DeviceDetached(device,EventArgs.Empty);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns a shallow copy made by ArrayList.Clone. Callers can loop over it while handlers
		/// add or remove devices in the live list, but the device objects themselves are shared.
		/// </summary>
		public ArrayList FoundDevices 
		{
			get
			{
				return (ArrayList)m_FoundDevices.Clone();
			}
		}

		/// <summary>
		/// Merges the keys of both type tables without repeats, adding new-table keys first.
		/// Example: new {0x10, 0x20} and old {0x20, 0x30} give three IDs, with 0x20 once.
		/// </summary>
		public ArrayList GetSupportDeviceType
		{
            get
            {
                ArrayList typeList = new ArrayList();

				foreach (ushort key in m_SupportDeviceTypeNew.Keys)
				{
					if (!typeList.Contains(key)) typeList.Add(key);
				}

                foreach (ushort key in m_SupportDeviceTypeOld.Keys)
                {
                    if (!typeList.Contains(key)) typeList.Add(key);
                }

                return typeList;
            }
		}

		#endregion

		public DeviceManager(AdvDataNode dataNode)
		{
			// Each field is looked up in the language data by its own name (MessageN for the
			// numbered texts), with the current value passed as the default. The icon names below
			// come from the resource data the same way.
			AdvDataNode langMessageNode = AdvLanguage.GetDataNode("DeviceManager");
			m_Message1 = langMessageNode["Message1"].GetString(m_Message1);
			m_Message2 = langMessageNode["Message2"].GetString(m_Message2);
			m_Message3 = langMessageNode["Message3"].GetString(m_Message3);
			m_Message4 = langMessageNode["Message4"].GetString(m_Message4);
			m_Message5 = langMessageNode["Message5"].GetString(m_Message5);
			m_Message6 = langMessageNode["Message6"].GetString(m_Message6);
			m_Message7 = langMessageNode["Message7"].GetString(m_Message7);
			m_Message8 = langMessageNode["Message8"].GetString(m_Message8);
			m_Message9 = langMessageNode["Message9"].GetString(m_Message9);
			m_Message10 = langMessageNode["Message10"].GetString(m_Message10);
			m_Message11 = langMessageNode["Message11"].GetString(m_Message11);
			m_Message12 = langMessageNode["Message12"].GetString(m_Message12);
			m_Message13 = langMessageNode["Message13"].GetString(m_Message13);
			m_Message14 = langMessageNode["Message14"].GetString(m_Message14);
			m_Message15 = langMessageNode["Message15"].GetString(m_Message15);
			m_Message16 = langMessageNode["Message16"].GetString(m_Message16);
			m_Message17 = langMessageNode["Message17"].GetString(m_Message17);
			m_Message18 = langMessageNode["Message18"].GetString(m_Message18);
			m_Message19 = langMessageNode["Message19"].GetString(m_Message19);
			m_Message20 = langMessageNode["Message20"].GetString(m_Message20);
			m_Message21 = langMessageNode["Message21"].GetString(m_Message21);
			m_Message22 = langMessageNode["Message22"].GetString(m_Message22);
			m_Message23 = langMessageNode["Message23"].GetString(m_Message23);
			m_Message24 = langMessageNode["Message24"].GetString(m_Message24);
			m_Message25 = langMessageNode["Message25"].GetString(m_Message25);
			m_Message26 = langMessageNode["Message26"].GetString(m_Message26);
			m_Message27 = langMessageNode["Message27"].GetString(m_Message27);
			m_Message28 = langMessageNode["Message28"].GetString(m_Message28);
			m_Message29 = langMessageNode["Message29"].GetString(m_Message29);
			m_Message31 = langMessageNode["Message31"].GetString(m_Message31);
			m_Message32 = langMessageNode["Message32"].GetString(m_Message32);
			m_Message33 = langMessageNode["Message33"].GetString(m_Message33);

			m_MsgShowDevNode = langMessageNode["m_MsgShowDevNode"].GetString(m_MsgShowDevNode);
			m_MsgShowSWNode = langMessageNode["m_MsgShowSWNode"].GetString(m_MsgShowSWNode);
			m_MsgShowPSWNode = langMessageNode["m_MsgShowPSWNode"].GetString(m_MsgShowPSWNode);
			m_MsgShowUnknowNode = langMessageNode["m_MsgShowUnknowNode"].GetString(m_MsgShowUnknowNode);
			m_MsgShowIcomArchitecture = langMessageNode["m_MsgShowIcomArchitecture"].GetString(m_MsgShowIcomArchitecture);
			m_MsgRestoreInfo = langMessageNode["m_MsgRestoreInfo"].GetString(m_MsgRestoreInfo);
			m_MsgRestoreMessage = langMessageNode["m_MsgRestoreMessage"].GetString(m_MsgRestoreMessage);
			m_MsgServiceRestartFailed = langMessageNode["m_MsgServiceRestartFailed"].GetString(m_MsgServiceRestartFailed);
			m_MsgVcomWarning = langMessageNode["m_MsgVcomWarning"].GetString(m_MsgVcomWarning);
			m_MsgEvaluationTip = langMessageNode["m_MsgEvaluationTip"].GetString(m_MsgEvaluationTip);
			m_MsgEvaluationTitle = langMessageNode["m_MsgEvaluationTitle"].GetString(m_MsgEvaluationTitle);

			m_HpEthPort = langMessageNode["m_HpEthPort"].GetString(m_HpEthPort);
			m_HpSerialPort = langMessageNode["m_HpSerialPort"].GetString(m_HpSerialPort);
			m_HpSFPPort = langMessageNode["m_HpSFPPort"].GetString(m_HpSFPPort);
			m_HpComboPort = langMessageNode["m_HpComboPort"].GetString(m_HpComboPort);
			m_HpFiberPort = langMessageNode["m_HpFiberPort"].GetString(m_HpFiberPort);
			m_HpLanPort = langMessageNode["m_HpLanPort"].GetString(m_HpLanPort);

			AdvDataNode resourceDataNode = AdvResource.GetDataNode("DeviceManager");
			m_IconPathClear = resourceDataNode["m_IconPathClear"].GetString(m_IconPathClear);
			m_IconPathRefresh = resourceDataNode["m_IconPathRefresh"].GetString(m_IconPathRefresh);
			m_IconPathSearchNear = resourceDataNode["m_IconPathSearchNear"].GetString(m_IconPathSearchNear);
			m_IconPathSearchFar = resourceDataNode["m_IconPathSearchFar"].GetString(m_IconPathSearchFar);
			m_IconPathEki = resourceDataNode["m_IconPathEki"].GetString(m_IconPathEki);
			m_IconPathIcomArchitecture = resourceDataNode["m_IconPathIcomArchitecture"].GetString(m_IconPathIcomArchitecture);
			m_IconPathRoot = resourceDataNode["m_IconPathRoot"].GetString(m_IconPathRoot);
			m_IconPathWizard = resourceDataNode["m_IconPathWizard"].GetString(m_IconPathWizard);

			// The settings key is the full type name with dots as underscores, e.g.
			// "SelvoNix.DeviceManager" becomes "SelvoNix_DeviceManager". A derived
			// class gets its own key.
			m_DataNode = dataNode[this.ToString().Replace('.','_')];
			// Called before any tree node or UI reference exists. The type tables and found list
			// are still empty, and the group nodes and detector are null, so every tree-manager
			// and detector step inside is skipped and only the settings values are read.
			ApplySettings();

			// The root and group nodes are made here, but only AppendTreeView puts them in the
			// tree; each group title starts with "(0)" as its count.
			m_Node = new TreeNode(m_Message23);

			int resultCount = 0;

            if (m_MsgShowSWNode.Equals("1"))
            {
                m_SWNode = new TreeNode(m_Message27.Replace("%Count%", resultCount.ToString()));
            }

			if (m_MsgShowDevNode.Equals("1"))
			{
			    m_SDNode = new TreeNode(m_Message28.Replace("%Count%", resultCount.ToString()));
			}

			if (m_MsgShowPSWNode.Equals("1"))
			{
			    m_PSWNode = new TreeNode(m_Message29.Replace("%Count%", resultCount.ToString()));
			}
		}

		#region IDisposable实现
		public virtual void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		//防止意外没被关闭的连接给释放了
		public virtual void Dispose(bool disposing)
		{
			// Only an explicit Dispose touches managed objects: each listed device is disposed,
			// then the DeviceTracker and SocketDispatcher singletons are shut down for the whole
			// process. The finalizer path only sets m_Disposed, and once it is set any later call
			// does nothing.
			if (!m_Disposed)
            {
                if (disposing)
				{
					foreach(DeviceBase device in this.FoundDevices)
						device.Dispose();

					DeviceTracker.Instance.Dispose();
					SocketDispatcher.Instance.EndOfService();
				}
			}
			m_Disposed = true;
		}

        /// <summary>
        /// Runs only if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~DeviceManager()
		{
			Dispose(false);
		}
		#endregion IDisposable实现

		#region Protected Methods
		protected virtual void OnAfterInit()
		{
			if(this.AfterInit != null)
				this.AfterInit(this, EventArgs.Empty);
		}

		protected virtual void OnSplashMessage(string msg)
		{
			if(this.SplashMessage != null)
				this.SplashMessage(this, new StringEventArgs(msg));
		}

		protected virtual void OnStatusMessage(string msg)
		{
			if(this.StatusMessage != null)
				this.StatusMessage(this, new StringEventArgs(msg));
		}

		/// <summary>
		/// Raises ToolTipsMessage with this manager as sender; the two-argument overload below
		/// keeps the original sender, such as a device.
		/// </summary>
		protected virtual void OnToolTipsMessage(string msg)
		{
			this.OnToolTipsMessage(this, new StringEventArgs(msg));
		}

		protected virtual void OnToolTipsMessage(object sender,StringEventArgs e)
		{
			if (this.ToolTipsMessage != null)
                this.ToolTipsMessage(sender, e);
		}

		/// <summary>
		/// The message itself is not examined; SystemHardwareChanged is raised and true is returned
		/// every time.
		/// </summary>
		public virtual bool OnSystemHardwareChanged(ref Message msg)
		{
			if(this.SystemHardwareChanged != null)
				this.SystemHardwareChanged();
			return true;
		}

		/// <summary>
		/// Must run once before anything that uses the menu, toolbar or tree. It stores the main
		/// window's parts, applies the tracker settings with defaults 10 and 3, and subscribes to
		/// m_LSPM's restore request. It then builds the UI and loads the plugins through the
		/// overload below.
		/// </summary>
		public void Initiate(IMainForm iMainForm)
		{
			m_IMainForm			= iMainForm;
			m_MainForm			= m_IMainForm.Form;
			m_MainMenu			= m_IMainForm.MainMenu;
			m_ToolBar			= m_IMainForm.ToolBar;
			m_TreeViewManager	= m_IMainForm.AdvTreeViewManager;
			m_MainPanel			= m_IMainForm.MainPanel;
			m_HelpRichTextBox	= m_IMainForm.HelpRichTextBox;

			DeviceTracker.Instance.TrackPeriod = m_DataNode["DeviceTrackerPeriod"].GetInt32(10);
			DeviceTracker.Instance.MaxFailCount = m_DataNode["DeviceTrackerMaxFailCount"].GetInt32(3);

			m_LSPM.RestoreVCOM += new StringEventHandler(HandleRestoreVCOM);

			Initiate();
		}

		/// <summary>
		/// AppendMainMenu and AppendToolbar re-post themselves with BeginInvoke when called off the
		/// UI thread and return at once, so their work may run after the calls that follow. Join
		/// blocks the caller until InitThread has loaded every plugin, started the detector and
		/// raised AfterInit.
		/// </summary>
		protected virtual void Initiate()
		{
			AppendMainMenu();
			System.Threading.Thread.Sleep(200);
			AppendToolbar();
			System.Threading.Thread.Sleep(200);
			AppendTreeView();
			System.Threading.Thread.Sleep(200);

			m_InitThread = new Thread(new ThreadStart(InitThread));
			m_InitThread.Name = "DeviceManagerInitThread";
			m_InitThread.Start();
			m_InitThread.Join();
		}

		//只能被编辑器中的InitThread调用
		public void	ExtraInit()
		{
			//search process最好再设计得在主介面層，而不是在Plugin層，否則這層不能讓外部呼叫
			m_DeviceDetector = new DeviceDetector(m_DataNode);
			// Replies from the broadcast detector go to HandleDeviceFound. The detector is only
			// made here; InitThread starts it after this returns.
			m_DeviceDetector.DeviceFound += new DeviceFoundEventHandler(HandleDeviceFound);
		}

        /// <summary>
        /// Walks up BaseType until it meets DeviceBase, returning true only for proper descendants.
        /// DeviceBase itself, object, direct children of object and interfaces (whose BaseType is
        /// null) give false. Example: C derives from B, which derives from DeviceBase; C recurses
        /// once onto B, whose base is DeviceBase, so the result is true.
        /// </summary>
        protected virtual bool IsInheritedFromDeviceBase(Type type)
		{
			if(type == null)
				return false;

			if( type == typeof(object) || 
				type.BaseType == typeof(object) ||
				type == typeof(DeviceBase))
				return false;

			if( type.BaseType == typeof(DeviceBase) )
				return true;

			return IsInheritedFromDeviceBase(type.BaseType);
		}

        /// <summary>
        /// Loads each plugin DLL from ManageFolderName under the startup folder and creates one
        /// sample for every DeviceBase descendant. Each sample is logged, shown on the splash, and
        /// rejected if its type ID is already registered for its port. Accepted samples get the
        /// group locate events hooked, are stored in the old or new table and under their TypeNode,
        /// and then set up their own type node. Only after the folder is done is the detector
        /// created and started, so no reply can arrive before the type tables are complete.
        /// </summary>
        virtual protected void InitThread()
		{
			//tell CLR where to find dlls about plugins
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = Application.StartupPath;
			setup.PrivateBinPath = Application.StartupPath + "//" + this.ManageFolderName;
			
			Evidence evidence = AppDomain.CurrentDomain.Evidence;
			AppDomain domain = AppDomain.CreateDomain("MyDomain", evidence, setup);

			System.Version exeVersion = AssemblyName.GetAssemblyName(Application.ExecutablePath).Version;

			string searchPath = Path.Combine(Application.StartupPath, this.ManageFolderName);

			AdvLog.WriteLog(MsgLevel.High,m_Message1.Replace("%SearchPath%",searchPath),this.ToString());

			//search plugins in folder
			
			DirectoryInfo searchFolder = new DirectoryInfo(searchPath);
			// Files are taken in the order the file system returns them. If two files define the
			// same type ID for the same port, the one read first is kept and the other is logged
			// as a duplicate.
			foreach(FileInfo fileInfo in searchFolder.GetFiles("*.dll"))
			{
				Assembly assembly = null;
				Type[] types = null;
				try
				{
					assembly = Assembly.LoadFrom(fileInfo.FullName);
					// GetTypes throws ReflectionTypeLoadException when any type in the file cannot
					// be loaded; that skips the whole file, not just the failing type.
					types = assembly.GetTypes();
					System.Version dllVersion = assembly.GetName().Version;
					if(dllVersion.Minor != exeVersion.Minor || dllVersion.Major != exeVersion.Major)
					{
                        AdvLog.WriteLog(MsgLevel.Hi, m_Message2.Replace("%FileName%", fileInfo.FullName), this.ToString());
						continue;
					}
				}
				catch(ReflectionTypeLoadException ex)
				{
					AdvLog.LogException(ex,this.ToString());
					continue;
				}
				catch(Exception ex)
				{
					AdvLog.WriteLog(MsgLevel.Error,ex.Message,this.ToString());
					continue;
				}

				foreach(Type t in types)
				{
					if(IsInheritedFromDeviceBase(t))
					{
						try
						{
							DeviceBase sampleDevice = (DeviceBase)assembly.CreateInstance(t.ToString());
							
							string sMsg = m_Message3.Replace("%DeviceTypeName%",sampleDevice.DeviceTypeName);
							sMsg = sMsg.Replace("%FileName%",fileInfo.Name);
							AdvLog.WriteLog(MsgLevel.High,sMsg,this.ToString());
							OnSplashMessage(sMsg);

							// The check uses the sample's own port, so the same type ID can be
							// registered once in each table.
							if(IsDeviceTypeSupport(sampleDevice.ConfigServerPort,sampleDevice.DeviceType))
							{
								string sDeviceTypeMsg = m_Message4.Replace("%DeviceType%",sampleDevice.DeviceType.ToString("X4"));
								sDeviceTypeMsg = sDeviceTypeMsg.Replace("%ConfigServerPort%",sampleDevice.ConfigServerPort.ToString());
                                AdvLog.WriteLog(MsgLevel.Error, sDeviceTypeMsg, this.ToString());
								continue;
							}
							//Locate group
							sampleDevice.GroupLocate += new EventHandler(HandleGroupLocate);
							sampleDevice.GroupStopLocate += new EventHandler(HandleGroupStopLocate);
							if(sampleDevice.ConfigServerPort == DeviceManager.OldConfigServerPort)
							{
								m_SupportDeviceTypeOld.Add(sampleDevice.DeviceType, sampleDevice);
							}
							else
							{
								m_SupportDeviceTypeNew.Add(sampleDevice.DeviceType, sampleDevice);
							}
							m_NodeToType.Add(sampleDevice.TypeNode, sampleDevice);
							// Runs after the sample has been added to both maps.
							sampleDevice.InitDeviceType(m_TreeViewManager);
						}
						catch(Exception ex)
						{
							AdvLog.LogException(ex,this.ToString());
						}
					}
				}
	
			}

			//Must register UDP ConfigServerPort before manageing devices.
			ExtraInit();
			bool lightMode = AdvWork.GetInstance().LiteMode;

			m_DeviceDetector.Start();

			// Called once after every sample has run InitDeviceType, so images the samples added
			// are in the tree's list.
			m_TreeViewManager.UpdateImageList();

			m_Initiated = true;

			//If configured as show empty type node ,then create them when complete initiating.
			if( (!m_NonGroupNode) && m_ShowEmptyTypeNode )
			{
				// Each sample's type node goes under a group node by DeviceGroup: 1 to switches, 2
				// to protocol switches, and any other value to the other-device node. A group
				// whose flag is not "1" gets no type nodes.
				foreach(DeviceBase deviceSample in m_NodeToType.Values)
				{
					if (deviceSample.DeviceGroup == 1)
					{
						if (m_MsgShowSWNode.Equals("1"))
						{
						    m_TreeViewManager.AddNode(m_SWNode, deviceSample.TypeNode, deviceSample.DeviceTypeName, true, true);
						}
					}
                    else if (deviceSample.DeviceGroup == 2)
                    {
                        if (m_MsgShowPSWNode.Equals("1"))
                        {
                            m_TreeViewManager.AddNode(m_PSWNode, deviceSample.TypeNode, deviceSample.DeviceTypeName, true, true);
                        }
                    }
                    else
					{
					    if (m_MsgShowDevNode.Equals("1"))
					    {
					        m_TreeViewManager.AddNode(m_SDNode, deviceSample.TypeNode, deviceSample.DeviceTypeName, true, true);
					    }
					}
				}
			}

			// Raised on this worker thread, before Join in Initiate returns.
			OnAfterInit();			
        }

		///////////////////////////////
		// Menu and ToolBar handling

		protected virtual void AppendMainMenu()
		{
			// Off the UI thread the method posts itself with BeginInvoke and returns, so the menu
			// is built on the UI thread.
			if (this.m_MainForm.InvokeRequired)
			{
				this.m_MainForm.BeginInvoke(new NoArgsEventHandler(AppendMainMenu));
				return;
			}


			MenuItem mi;
			// Lite mode offers only the two search commands, and no item named miImportVCOM exists
			// there.
			if (AdvWork.GetInstance().LiteMode)
			{
				mi = new MenuItem("Management");
				mi.MenuItems.Add("Clear Device List and Search Again", new EventHandler(HandleClearAndSearch));
				mi.MenuItems.Add("Search Again", new EventHandler(HandleSearchAgain));
				
				// Inserted at index Count - 1, just before the last top-level menu; with three
				// menus it lands at index 2.
				m_MainMenu.MenuItems.Add(m_MainMenu.MenuItems.Count -1, mi);

				return;
			}

			MenuItem about = m_MainMenu.MenuItems[0];

			mi = new MenuItem("Management");
			mi.MenuItems.Add("Clear Device List and Search Again", new EventHandler(HandleClearAndSearch));
			mi.MenuItems.Add("Search Again", new EventHandler(HandleSearchAgain));
			mi.MenuItems.Add("Search IP", new EventHandler(HandleSearchIP));
			mi.MenuItems.Add("Search IP Range", new EventHandler(HandleSearchRange));
			mi.MenuItems.Add("Firmware Wizard", new EventHandler(HandleFirmwareWizard));
			mi.MenuItems.Add("Configuration Wizard", new EventHandler(HandleConfigurationWizard));
			mi.MenuItems.Add("Direct Manual Mapping", new EventHandler(HandleManualDirectMapping));
			// The Name lets HandleMenuImportMapping find this item and use its text as the
			// progress caption.
			mi.MenuItems.Add(new MenuItem("Import Virtual COM Mapping", new EventHandler(HandleMenuImportMapping)) { Name = "miImportVCOM" });
			mi.MenuItems.Add("Export Virtual COM Mapping", new EventHandler(HandleMenuExportMapping));
			mi.MenuItems.Add("Import Device", new EventHandler(HandleMenuImportDevice));
			mi.MenuItems.Add("Simple Serial Test", new EventHandler(HandleMenuSimpleSerialTest));

            m_MainMenu.MenuItems.Add(m_MainMenu.MenuItems.Count - 1, mi);
		}

		protected virtual Bitmap LoadResourceBitmap(string filename)
		{
			try { return new Bitmap(AdvResource.Path + filename); } 
			catch (Exception ex)
			{
				AdvLog.WriteLog(MsgLevel.High, ex.Message + ", filename:" + filename);
				// Type.GetType with a bare name resolves against the calling assembly. This
				// fallback therefore reads the embedded image from DeviceManager's assembly, even
				// when a subclass in another assembly calls the method.
				return new Bitmap(Type.GetType("SelvoNix.DeviceManager"), "images." + filename);
			}
		}

		/// <summary>
		/// The bitmap is appended to the toolbar's ImageList and the button takes the last index,
		/// so images and buttons must be added in step. With four images already present, the new
		/// button uses index 4.
		/// </summary>
		protected virtual ToolBarButton AddToolBarButton(string buttonName, string imageFileName, string toolTipText)
		{
			ToolBarButton tbb = new ToolBarButton();
			m_ToolBar.ImageList.Images.Add(this.LoadResourceBitmap(imageFileName));
			tbb.ImageIndex	= m_ToolBar.ImageList.Images.Count-1;
			tbb.ToolTipText	= toolTipText;
			tbb.Name		= buttonName;

			m_ToolBar.Buttons.Add(tbb);
			return tbb;
		}

		/// <summary>
		/// Each button added here is entered in m_ToolBarButtonEvents; clicks reach a handler only
		/// through that table.
		/// </summary>
		protected virtual void AppendToolbar()
		{
			if (m_ToolBar.InvokeRequired)
			{
				m_ToolBar.BeginInvoke(new NoArgsEventHandler(AppendToolbar));
				return;
			}


			bool liteMode = AdvWork.GetInstance().LiteMode;

			//toolBarButtonClear with icon placed in development area
			ToolBarButton tbbClear = this.AddToolBarButton("tbbClearButton", m_IconPathClear, "Clear Device List and Search Again");
			m_ToolBarButtonEvents.Add(tbbClear, new ToolBarButtonClickEventHandler(this.HandleClearAndSearch));

			//toolBarButtonRefresh with icon in development area
			ToolBarButton tbbRefresh = this.AddToolBarButton("tbbRefreshButton", m_IconPathRefresh, "Search Again");
			m_ToolBarButtonEvents.Add(tbbRefresh, new ToolBarButtonClickEventHandler(this.HandleSearchAgain));
			m_ToolBarButtonEvents.Add(this.AddToolBarButton("tbbSearchNearButton", m_IconPathSearchNear, "Search IP"), new ToolBarButtonClickEventHandler(this.HandleSearchIP));
			m_ToolBarButtonEvents.Add(this.AddToolBarButton("tbbSearchFarButton", m_IconPathSearchFar, "Search IP Range"), new ToolBarButtonClickEventHandler(this.HandleSearchRange));
			m_ToolBarButtonEvents.Add(this.AddToolBarButton("tbbWizardButton", m_IconPathWizard, "Configuration Wizard"), new ToolBarButtonClickEventHandler(this.HandleConfigurationWizard));
		}

		/// <summary>
		/// The root icon is registered under the root's legal text, and that same text is passed
		/// when adding the root with no parent and each enabled group node under it.
		/// </summary>
		protected virtual void AppendTreeView()
		{
			m_TreeViewManager.AddImage(AdvString.GetLegalString(m_Node.Text), this.NodeIcon);
			m_TreeViewManager.UpdateImageList();
			m_TreeViewManager.AddNode(null,m_Node,AdvString.GetLegalString(m_Node.Text),false,false);
			if (m_MsgShowDevNode.Equals("1"))
			{
			    m_TreeViewManager.AddNode(m_Node, m_SDNode, AdvString.GetLegalString(m_Node.Text), false, false);
			}
			if (m_MsgShowSWNode.Equals("1"))
			{
			    m_TreeViewManager.AddNode(m_Node, m_SWNode, AdvString.GetLegalString(m_Node.Text), false, false);
			}
			if (m_MsgShowPSWNode.Equals("1"))
			{
			    m_TreeViewManager.AddNode(m_Node, m_PSWNode, AdvString.GetLegalString(m_Node.Text), false, false);
			}
		}

		/// <summary>
		/// Scans every entry and calls the handler whose key is the clicked button. Keys in a
		/// Hashtable are unique, so at most one handler runs per click.
		/// </summary>
		public virtual void OnToolBarButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			IDictionaryEnumerator myEnumerator = m_ToolBarButtonEvents.GetEnumerator();
			while(myEnumerator.MoveNext())
				if(e.Button == (ToolBarButton)myEnumerator.Key)
					((ToolBarButtonClickEventHandler)myEnumerator.Value)(sender, e);
		}
		

		/// <summary>
		/// Both wizards are modal and receive this manager and the favourites manager.
		/// </summary>
		protected virtual void HandleConfigurationWizard(object sender, EventArgs e)
		{
			ConfigurationWizardForm cwForm = new ConfigurationWizardForm(m_AutomaticAnswerInstallation);
			cwForm.SetFormData(this,m_DeviceFavoriteManager);
			cwForm.ShowDialog();
		}

		protected virtual void HandleFirmwareWizard(object sender, EventArgs e)
		{
			FirmwareWizardForm fwForm = new FirmwareWizardForm(m_AutomaticAnswerInstallation);
			fwForm.SetFormData(this,m_DeviceFavoriteManager);
			fwForm.ShowDialog();
		}


		/// <summary>
		/// Runs on its own thread. Each listed device loses its type and device nodes and is
		/// disposed, and the list and node map are emptied. The group nodes are cleared when empty
		/// type nodes are hidden, and the unknown-device node is removed. After 100 ms a new
		/// broadcast goes out through ManualDetect.
		/// </summary>
		private void ThreadClearAndSearch()
		{
			foreach(DeviceBase device in this.FoundDevices)
			{
				m_TreeViewManager.RemoveNodeSelf(device.TypeNode);
				m_TreeViewManager.RemoveNodeSelf(device.GetNode());
                device.Dispose();
			}

			m_FoundDevices.Clear();
			m_NodeToDevice.Clear();

			//還沒初始化抵東西
			if(!m_ShowEmptyTypeNode)
			{
				if (m_MsgShowDevNode.Equals("1"))
				{
				    m_TreeViewManager.ClearNode(m_SDNode);
				}
				if (m_MsgShowSWNode.Equals("1"))
				{
				    m_TreeViewManager.ClearNode(m_SWNode);
				}
				if (m_MsgShowPSWNode.Equals("1"))
				{
					m_TreeViewManager.ClearNode(m_PSWNode);
				}
			}

			TreeNode tn = m_TreeViewManager.FindNodeByText(null,m_Message25);
			if( tn != null )
				m_TreeViewManager.RemoveNodeSelf(tn);

			System.Threading.Thread.Sleep(100);
			ManualDetect();
		}

		/// <summary>
		/// A request within m_ManualDetectionMinimumPeriod seconds of the last one shows m_Message5
		/// and does nothing else. Example: with a period of 3 and the last search at 10:00:00, a
		/// click at 10:00:02 is refused, while one at 10:00:03 passes and resets the clock. The
		/// main panel is emptied on the caller's thread before the worker starts.
		/// </summary>
		protected virtual void HandleClearAndSearch(object sender, EventArgs e)
		{
			TimeSpan pastTime = DateTime.Now.Subtract(m_LatestManualDetection);
			if(pastTime.TotalSeconds < m_ManualDetectionMinimumPeriod )
			{
				MessageBox.Show(m_Message5);
				return;
			}
			m_LatestManualDetection = DateTime.Now;

			m_MainPanel.Controls.Clear();
			new Thread(new ThreadStart(ThreadClearAndSearch)){Name = "ThreadClearAndSearch"}.Start();
		}

		/// <summary>
		/// Uses the same time limit but refuses silently. The found list is kept; only the
		/// unknown-device node is removed before a new broadcast.
		/// </summary>
		protected virtual void HandleSearchAgain(object sender, EventArgs e)
		{
			TimeSpan pastTime = DateTime.Now.Subtract(m_LatestManualDetection);
			if(pastTime.TotalSeconds < this.m_ManualDetectionMinimumPeriod )
				return;

			TreeNode tn = m_TreeViewManager.FindNodeByText(null,m_Message25);
			if( tn != null )
				m_TreeViewManager.RemoveNodeSelf(tn);

			m_LatestManualDetection = DateTime.Now;
			ManualDetect();
		}

		/// <summary>
		/// The entered address is probed at once. If the favourites manager does not already hold
		/// it, the address is remembered in m_AddToFavoriteAfterSearch. A device answering from it
		/// is then handed to the favourites when its initialisation completes.
		/// </summary>
		protected virtual void ShowAddSpecificIPForm()
		{
			if (m_MainForm.InvokeRequired)
			{
				m_MainForm.BeginInvoke(new NoArgsEventHandler(ShowAddSpecificIPForm));
				return;
			}


			IPInputForm ipInputForm = new IPInputForm();
			if (ipInputForm.ShowDialog() == DialogResult.OK)
			{
				AddSpecificIP(ipInputForm.IP);
				if(m_DeviceFavoriteManager.ContainsDevice(ipInputForm.IP))
					return;

				m_AddToFavoriteAfterSearch.Add(ipInputForm.IP);
			}
		}
	
		protected virtual void HandleSearchIP(object sender,EventArgs e)
		{
			this.ShowAddSpecificIPForm();
		}

		/// <summary>
		/// Probes every address from m_StartAddress to m_EndAddress in order, one seeker each, with
		/// a 4 s pause between probes, reporting progress and the current address to the main
		/// window. Addresses the favourites manager does not hold are queued for the favourites, as
		/// in the single-IP search. An exception for one address is logged and the loop goes on.
		/// </summary>
		protected virtual void ThreadRangeSearch()
		{
			uint startAddress = m_StartAddress;
			uint endAddress = m_EndAddress;
			if(endAddress - startAddress > 0x7fffffff)
			{
				for(uint i=startAddress;i<=endAddress;i++)
				{
					if(m_StopRangeSearch)
					{
						if(m_ActiveSeeker != null)
							m_ActiveSeeker.Dispose();
						return;
					}
					try
					{
						// Converts the host-order counter back for IPAddress. HostToNetworkOrder
						// swaps the bytes on a little-endian machine, and the cast through uint
						// keeps the long non-negative, which IPAddress(long) requires. Example:
						// 0xC0A80001 becomes 0x0100A8C0, read as 192.168.0.1.
						IPAddress ip = new IPAddress( (long)(uint)IPAddress.HostToNetworkOrder((int)i) );
						// The position is the 1-based offset from the start, held at 0x7fffffff
						// once the offset passes that value.
						int progress = i - startAddress > 0x7fffffff ? 0x7fffffff : (int)(i - startAddress + 1);
						m_IMainForm.UpdateProgressBar(this,new UpdateProgressBarEventArgs(0x7fffffff,0,1,progress));
                        m_IMainForm.UpdateStatusBarMessage(this, new StringEventArgs(m_Message6.Replace("%IPAddress%", ip.ToString())));
						AddSpecificIP(ip);
						//To determine whether any unknow devices can be added to favorites.
						if(m_DeviceFavoriteManager.ContainsDevice(ip))
							continue;
						m_AddToFavoriteAfterSearch.Add(ip);
					}
					catch(Exception ex)
					{
						AdvLog.WriteLog(MsgLevel.High,ex.Message);
					}

					// m_StopRangeSearch is checked only at the top of each iteration, so a stop
					// request can take up to this 4 s pause to be noticed. Only the seeker in
					// m_ActiveSeeker, the latest one, is disposed then.
					Thread.Sleep(4000);
				}
			}
			else
			{
				for(uint i=startAddress;i<=endAddress;i++)
				{
					if(m_StopRangeSearch)
					{
						if(m_ActiveSeeker != null)
							m_ActiveSeeker.Dispose();
						return;
					}
					try
					{
						IPAddress ip = new IPAddress( (long)(uint)IPAddress.HostToNetworkOrder((int)i) );
						// The maximum is the address count and the position is the 1-based offset,
						// so the fifth address of ten shows 5 of 10.
						m_IMainForm.UpdateProgressBar(this,new UpdateProgressBarEventArgs((int)(endAddress-startAddress+1),0,1,(int)(i-startAddress+1)));
                        m_IMainForm.UpdateStatusBarMessage(this, new StringEventArgs(m_Message6.Replace("%IPAddress%", ip.ToString())));
						AddSpecificIP(ip);
						//To determine whether any unknow devices can be added to favorites.
						if(m_DeviceFavoriteManager.ContainsDevice(ip))
							continue;
						m_AddToFavoriteAfterSearch.Add(ip);
					}
					catch(Exception ex)
					{
						AdvLog.WriteLog(MsgLevel.High,ex.Message);
					}

					// At four seconds per address, a range of 254 addresses takes about 17
					// minutes, plus the final 20 s wait.
					Thread.Sleep(4000);
				}
			}
			//To wait last device search complete.
			Thread.Sleep(20000);
			// Reached only when the loop ends on its own; a stop request returns earlier without
			// resetting the bar or the status text.
			m_IMainForm.UpdateProgressBar(this,new UpdateProgressBarEventArgs(100,0,1,0));
            m_IMainForm.UpdateStatusBarMessage(this, new StringEventArgs(m_Message7));
		}

		/// <summary>
		/// Nothing happens unless the dialog returns OK. Each confirmed range starts another
		/// thread, which copies the two addresses when it begins.
		/// </summary>
		protected virtual void HandleSearchRange(object sender,EventArgs e)
		{
			IPRangeInputForm ipInputForm = new IPRangeInputForm();
			if (ipInputForm.ShowDialog() == DialogResult.OK)
			{
				// Converted to host byte order so that consecutive addresses are consecutive
				// uints; ThreadRangeSearch counts upward and converts each value back.
				m_StartAddress = (uint)IPAddress.NetworkToHostOrder(
									(int)AdvNetUtil.IPAddressToAddress(ipInputForm.StartIP));
				m_EndAddress = (uint)IPAddress.NetworkToHostOrder(
									(int)AdvNetUtil.IPAddressToAddress(ipInputForm.EndIP));
				// A new search is not stopped by the stop of an earlier one.
				m_StopRangeSearch = false;
				Thread tNetRange = new Thread(new ThreadStart(ThreadRangeSearch)){Name = "RangeSearchThread"};
				tNetRange.Start();
			}
		}

		/// <summary>
		/// Modal, with the main window as owner; the method re-posts itself to the UI thread when
		/// needed.
		/// </summary>
		protected virtual void ShowDirectManualMapForm()
		{
			if (m_MainForm.InvokeRequired)
			{
				m_MainForm.BeginInvoke(new NoArgsEventHandler(ShowDirectManualMapForm));
				return;
			}


			EDGPortMapDirectManualForm dmForm = new EDGPortMapDirectManualForm(m_AutomaticAnswerInstallation);
			dmForm.SetFormData(this);
			dmForm.ShowDialog(m_MainForm);
		}
	
		protected virtual void HandleManualDirectMapping(object sender,EventArgs e)
		{
			this.ShowDirectManualMapForm();
		}

		/// <summary>
		/// Modeless: each call opens another statistics window owned by the main window.
		/// </summary>
		protected virtual void ShowStatisticsForm()
		{
			if (m_MainForm.InvokeRequired)
			{
				m_MainForm.BeginInvoke(new NoArgsEventHandler(ShowStatisticsForm));
				return;
			}


			DebugRuntimeStatisticsForm drsForm = new DebugRuntimeStatisticsForm();
			drsForm.SetFormData(this,this.m_DeviceFavoriteManager,this.m_TreeViewManager);
			drsForm.Show(this.m_MainForm);
		}
		
		protected virtual void OnToolBarButtonStatisticsClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			this.ShowStatisticsForm();
		}

		/// <summary>
		/// Here's a trick. Depending on reflection to initiate all forms and works.
		/// Works only with build configuration of .Net framework version 2.0.50727.42
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		virtual protected bool IsInheritedFromAdvUserControl(Type type)
		{
			// Same walk as IsInheritedFromDeviceBase, with AdvUserControlBase as the target.
			if(type == null)
				return false;

			if( type == typeof(object) || 
				type.BaseType == typeof(object) ||
				type == typeof(AdvUserControlBase))
				return false;

			if( type.BaseType == typeof(AdvUserControlBase) )
				return true;

			return IsInheritedFromAdvUserControl(type.BaseType);
		}
		
		virtual protected bool IsInheritedFromAdvForm(Type type)
		{
			// Same walk, with AdvFormBase as the target.
			if(type == null)
				return false;

			if( type == typeof(object) || 
				type.BaseType == typeof(object) ||
				type == typeof(AdvFormBase))
				return false;

			if( type.BaseType == typeof(AdvFormBase) )
				return true;

			return IsInheritedFromAdvForm(type.BaseType);
		}
		
		virtual protected bool IsInheritedFromConfigDataBaseForm(Type type)
		{
			// Same walk, with ConfigDataBaseForm as the target; the result picks the one-argument
			// CreateInstance call below.
			if(type == null)
				return false;

			if( type == typeof(object) || 
				type.BaseType == typeof(object) ||
				type == typeof(ConfigDataBaseForm))
				return false;

			if( type.BaseType == typeof(ConfigDataBaseForm) )
				return true;

			return IsInheritedFromConfigDataBaseForm(type.BaseType);
		}

		/// <summary>
		/// This method is just useful for developer. Not useful for users.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		virtual protected void OnToolBarButtonDumpLanguageClick(object sender, System.EventArgs e)
		{
			// Scans the startup folder itself, not the plugin folder. Every DLL and then every EXE
			// is loaded and version-checked as in InitThread, and one instance is created of each
			// AdvUserControlBase or AdvFormBase descendant. The two firmware handlers are created
			// at the end. A failure for one type is logged and the scan goes on.
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = Application.StartupPath;
			setup.PrivateBinPath = Application.StartupPath;
			
			Evidence evidence = AppDomain.CurrentDomain.Evidence;
			AppDomain domain = AppDomain.CreateDomain("MyDomain", evidence, setup);

			System.Version exeVersion = AssemblyName.GetAssemblyName(Application.ExecutablePath).Version;
			
			string searchPath = Application.StartupPath;

			AdvLog.WriteLog(MsgLevel.High,m_Message1.Replace("%SearchPath%",searchPath),this.ToString());

			//search plugins in folder			
			DirectoryInfo searchFolder = new DirectoryInfo(searchPath);
			foreach(FileInfo fileInfo in searchFolder.GetFiles("*.dll"))
			{
				Assembly assembly = null;
				Type[] types = null;
				try
				{
					assembly = Assembly.LoadFrom(fileInfo.FullName);
					types = assembly.GetTypes();
					System.Version dllVersion = assembly.GetName().Version;
					if(dllVersion.Minor != exeVersion.Minor || dllVersion.Major != exeVersion.Major)
					{
						AdvLog.WriteLog(MsgLevel.Hi,m_Message2.Replace("%FileName%",fileInfo.FullName),this.ToString());
						continue;
					}
				}
				catch(ReflectionTypeLoadException ex)
				{
					AdvLog.LogException(ex,this.ToString());
					continue;
				}
				catch(Exception ex)
				{
					AdvLog.WriteLog(MsgLevel.Error,ex.Message,this.ToString());
					continue;
				}

				foreach(Type t in types)
				{
					if(IsInheritedFromAdvUserControl(t) || IsInheritedFromAdvForm(t))
					{
						try
						{
							if(IsInheritedFromConfigDataBaseForm(t))
							{
								//Here's a trick. Depending on reflection to initiate all forms and works.
								//Works only with build configuration of .Net framework version 2.0.50727.42
								//Reflection only support default constructor, need assign dummy variable
								assembly.CreateInstance(t.ToString(), false, BindingFlags.CreateInstance, null, new Object[]{null}, null, null);
							}
							else
							{
								assembly.CreateInstance(t.ToString());
							}
						}
						catch(Exception ex)
						{
							AdvLog.LogException(ex,this.ToString());
						}
					}
				}
			}

			//search utilities in folder
			foreach(FileInfo fileInfo in searchFolder.GetFiles("*.exe"))
			{
				// Same load, version check and instance creation as the DLL loop above.
				Assembly assembly = null;
				Type[] types = null;
				try
				{
					assembly = Assembly.LoadFrom(fileInfo.FullName);
					types = assembly.GetTypes();
					System.Version dllVersion = assembly.GetName().Version;
					if(dllVersion.Minor != exeVersion.Minor || dllVersion.Major != exeVersion.Major)
					{
						AdvLog.WriteLog(MsgLevel.Hi,m_Message2.Replace("%FileName%",fileInfo.FullName),this.ToString());
						continue;
					}
				}
				catch(ReflectionTypeLoadException ex)
				{
					AdvLog.LogException(ex,this.ToString());
					continue;
				}
				catch(Exception ex)
				{
					AdvLog.WriteLog(MsgLevel.Error,ex.Message,this.ToString());
					continue;
				}

				foreach(Type t in types)
				{
					if(IsInheritedFromAdvUserControl(t) || IsInheritedFromAdvForm(t))
					{
						try
						{
							if(IsInheritedFromConfigDataBaseForm(t))
							{
								//Here's a trick. Depending on reflection to initiate all forms and works.
								//Works only with build configuration of .Net framework version 2.0.50727.42
								//Reflection only support default constructor, need assign dummy variable
								assembly.CreateInstance(t.ToString(), false, BindingFlags.CreateInstance, null, new Object[]{null}, null, null);
							}
							else
							{
								assembly.CreateInstance(t.ToString());
							}
						}
						catch(Exception ex)
						{
							AdvLog.LogException(ex,this.ToString());
						}
					}
				}
			}

			FirmwareUpdateHandler handler = new FirmwareUpdateHandler();
			FirmwareUpdateHandlerV2 handlerV2 = new FirmwareUpdateHandlerV2();
		}
	
		/// <summary>
		/// This method is just useful for developer. Not useful for users.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		virtual protected void OnToolBarButtonDumpImageClick(object sender, System.EventArgs e)
		{
			// Acts only when the selected node is a found device's own node; type, group and other
			// nodes are ignored.
			TreeNode hitNode = m_TreeViewManager.treeView.SelectedNode;

			if(hitNode == null)
				return;

			DeviceBase device = GetDeviceByNode(hitNode);
			if(device == null)
				return;
			
			device.DumpImage();
		}

		#endregion Protected Methods

		#region Restore/Mapping Methods
		
		//Import
		private void HandleMenuImportMapping(object sender, EventArgs e)
		{
			// Refused while m_LSPM reports a virtual port in use. Otherwise the chosen file is
			// read on a worker thread while the progress form below is shown modally. Cancel and
			// close are off, so the form can close only after the worker sets CanClose.
			if(m_LSPM.IsEdgPortUsed)	
			{
				MessageBox.Show(m_MsgVcomWarning);
				return;
			}

			OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = "All files (*.*)|*.*";
			openFile.Filter += "|Virtual COM Port Mapping File (*.cpm)|*.cpm";
			// FilterIndex is 1-based, so 2 selects the mapping-file filter rather than "All
			// files".
			openFile.FilterIndex = 2;

			if (openFile.ShowDialog() == DialogResult.Cancel)
					return;

			m_MappingFileName = openFile.FileName;

			MenuItem[] menuItems = m_MainMenu.MenuItems.Find("miImportVCOM",true);
			// The restore path also assigns this field; the worker started next reports through
			// it.
			m_ProgressForm = new ProgressCountingForm();
			m_ProgressForm.Caption = menuItems[0].Text;
			m_ProgressForm.Info = m_Message10;
			m_ProgressForm.CanCancel = false;
			m_ProgressForm.CanClose = false;

			// The worker starts before ShowDialog and waits 5 s before reading the file.
			new Thread(new ThreadStart(ThreadImportMapping)){Name = "ThreadImportMapping"}.Start();

			m_ProgressForm.ShowDialog(m_MainForm);
		}

		//Import
		private void HandleMenuImportDevice(object sender, EventArgs e)
		{
			// The target is the plugin folder beside the program, the one searched at start. The
			// copied plugin is only loaded at the next start, hence the restart message.
			string filePath = Application.StartupPath + @"\DeviceNew";
			OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = "All files (*.*)|*.*";
			openFile.Filter += "|Device File (*.dll)|*.dll";
			openFile.FilterIndex = 2;

			if (openFile.ShowDialog() == DialogResult.Cancel)
				return;

			FileInfo sourceFileInfo = new FileInfo(openFile.FileName);
			try
			{
				// CopyTo does not overwrite. An existing file with the same name throws
				// IOException, a SystemException, whose message is shown.
				sourceFileInfo.CopyTo(filePath + @"\" + sourceFileInfo.Name);
				MessageBox.Show(m_Message31);
			}
			catch(SystemException ex)
			{
				MessageBox.Show(ex.Message);
				return;
			}	
		}

		/// <summary>
		/// Reads the mapping file, checks its version and parses every COM entry into a
		/// HostComPortInfo. It then shows EDGPortImportForm with that list on the UI thread. For
		/// each port in the list, it maps the port when the port is free, and otherwise updates the
		/// existing virtual port. Progress, failures and the reboot notice go to m_ProgressForm,
		/// and m_LSPM is reloaded at the end.
		/// </summary>
		private void ThreadImportMapping()
		{
			//在main thread把menu disable，表示現在正在import的過程
			//但是由於我們正在enum com port(實際上使用到WMI)，所以他會hang在那裡。
			Thread.Sleep(5000);
			AdvXmlDataNode mappings = new AdvXmlDataNode();
			mappings.NodeName = "EDGUtility";
			// XML is tried first and INI second; only when both fail is m_Message8 shown and the
			// form made closable.
			if((!mappings.LoadFromXMLFile(m_MappingFileName)) && (!mappings.LoadFromINIFile(m_MappingFileName)))
			{
				m_ProgressForm.SetMessage(m_Message8);
				m_ProgressForm.CanClose = true;
				return;
			}

			// A file is rejected only when a known section is present with another version: one
			// section must say 1.00, the other, "Virtual Com Port Mapping", 1.02. A file with
			// neither section goes on to parsing.
			if((mappings.IsNodeExists(AdvString.GetLegalString("EDG COMPORT MAPPING")) && mappings[AdvString.GetLegalString("EDG COMPORT MAPPING")]["Version"].Text != "1.00")||
				(mappings.IsNodeExists(AdvString.GetLegalString("Virtual Com Port Mapping")) && mappings[AdvString.GetLegalString("Virtual Com Port Mapping")]["Version"].Text != "1.02") )
			{
				m_ProgressForm.SetMessage(m_Message9);
				m_ProgressForm.CanClose = true;
				return;
			}

			bool rebootRequired=false;
			bool needReboot=false;
			int mappedCount = 0;

			StringBuilder progressMessage = new StringBuilder();
			ArrayList hostComPorts = new ArrayList();

			hostComPorts.Clear();
			// Each top-level child named COM followed by a number becomes one entry; other
			// children are skipped.
			ParseNodesList(hostComPorts, mappings.ChildNodes);

			// Windows are made and shown on the UI thread only (Mono draws from one thread); this
			// thread waits for the dialog.
			m_MainForm.Invoke(new MethodInvoker(delegate
			{
				EDGPortImportForm portImportForm = new EDGPortImportForm(m_AutomaticAnswerInstallation);
				portImportForm.SetFormData(hostComPorts);
				portImportForm.ShowDialog();
			}));

			// The range is the port count plus 2: step 1 marks the start, steps 2 to count+1 the
			// ports, and count+2 the end. Example: 3 ports give a maximum of 5, and the second
			// port sets 3.
			m_ProgressForm.UpdateProgressBar(0);
			m_ProgressForm.ConfigProgressBar(hostComPorts.Count+2,0,1,ProgressBarStyle.Continuous);
			m_ProgressForm.UpdateProgressBar(1);

			if(hostComPorts.Count > 0)
			{
                //還原視窗訊息
				foreach(HostComPortInfo portInfo in hostComPorts)
				{
					mappedCount++;					
					// The builder is emptied and refilled for every port.
					progressMessage.Remove(0,progressMessage.Length);
					progressMessage.Append(m_MsgRestoreMessage);
					progressMessage.Replace("%Current%",mappedCount.ToString());
					progressMessage.Replace("%Total%",hostComPorts.Count.ToString());

                    //Edit window info 
                    m_ProgressForm.SetMessage(progressMessage.ToString());
					m_ProgressForm.UpdateProgressBar(1+mappedCount);

                    // Restore EDG PORT // 
                    // If com port is not be used and then use the manual_map method
					if(m_LSPM.IsComPortFree(portInfo.PortIndex))
					{//not used
						// The driver helper runs only around MapComPort and is stopped right
						// after, whether or not the mapping succeeds.
						AdvInstallDriver advInstallDriver = null;
						if(m_AutomaticAnswerInstallation)
						{
							advInstallDriver = new AdvInstallDriver();
							advInstallDriver.Start();
						}
                        //Add comports
						bool mapped = m_LSPM.MapComPort(portInfo,out needReboot);
						if(m_AutomaticAnswerInstallation)
						{
							advInstallDriver.Stop();
						}
						// A failed port shows m_Message12 and the loop moves on, skipping the
						// reboot flag and the 100 ms pause for that port.
						if(!mapped)
						{
							m_ProgressForm.SetMessage(m_Message12);
							continue;
						}
					}
					else
					{//used && EDG PORT
						// For a port already in use, the existing virtual port is updated in place
						// with the imported settings.
						HostComPortEnumerator hostComPortEnum = m_LSPM.GetComPortEnumerator();
						foreach(HostComPortInfo info in hostComPortEnum)
						{
							if(info.PortIndex == portInfo.PortIndex)
							{
								break;
							}
						}
                        // Update com ports
						if(!hostComPortEnum.UpdateEDGComPort(portInfo))
						{
							m_ProgressForm.SetMessage(m_Message13);
							continue;
						}
					}//End EDG Port

					// Any port that needed a reboot makes m_Message14 appear before the done
					// message.
					rebootRequired |= needReboot;

					System.Threading.Thread.Sleep(100);
				}
				if(rebootRequired)
				{
					m_ProgressForm.SetMessage(m_Message14);
				}
				// Two seconds pass before m_LSPM reloads.
				System.Threading.Thread.Sleep(2000);
				m_LSPM.Reload();	//To make sure UI be updated after import mapping.
				m_ProgressForm.SetMessage(m_Message15);
			}
			else
			{
				// An empty list ends with m_Message32.
				m_ProgressForm.SetMessage(m_Message32);
			}

			// The bar is set to its maximum in both cases before the form is made closable.
			m_ProgressForm.UpdateProgressBar(hostComPorts.Count+2);
			m_ProgressForm.CanClose = true;
		}

		//Export
		private void HandleMenuExportMapping(object sender, EventArgs e)
		{
			// The file name is chosen on the UI thread; the export itself, including its dialog,
			// runs on a worker.
			SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = "All files (*.*)|*.*";
			saveFile.Filter += "|Virtual COM Port Mapping File (*.cpm)|*.cpm";
			saveFile.FilterIndex = 2;

			if (saveFile.ShowDialog() == DialogResult.Cancel)
				return;

			m_MappingFileName = saveFile.FileName;

			new Thread(new ThreadStart(ThreadExportMapping)){Name = "ThreadExportMapping"}.Start();
		}

		
		/// <summary>
		/// Builds one HostComPortInfo per child whose name starts with COM. A FormatException or
		/// ArgumentNullException while reading a node shows m_Message11 on the UI thread, is
		/// logged, and skips that node; other exceptions leave the method. Timing and line settings
		/// come from the node when present, otherwise from the defaults of the plugin sample for
		/// the node's model.
		/// </summary>
		private void ParseNodesList(ArrayList portList,ArrayList xmlNodeList)
		{
			DeviceBase sampleDevice = null;
			int com = 0;
			int port = 0;
			ushort model = 0x0000;

			string addr1 = string.Empty;
			string addr2 = string.Empty;
			uint auto = 1;
			uint mode = 0;
			MACAddress mac1 = new MACAddress();
			MACAddress mac2 = new MACAddress();

			uint tcpTimeout = 3000;
			uint connDelay = 0;
			uint connTimeout = 1000;
			uint initDelay = 2;
			uint closeDelay = 0;

			uint baudRate = 9600;
			uint parity = 0;
			uint dataBits = 8;
			uint stopBits = 0;
			uint flowCtrl = 0;

			uint ignorePurge = 0;
			uint enableReadTimout = 0;
			uint readTimeout = 0;
			uint enableSSL = 0;

			foreach(AdvDataNode node in xmlNodeList)
			{	
				if(node.NodeName.StartsWith("COM"))
				{
					try
					{
						string comName = node.NodeName;
						// The text after COM is the port index, so "COM12" gives 12; a name such
						// as "COMX" throws FormatException and the node is skipped.
						com = Int32.Parse(comName.Remove(comName.IndexOf("COM"),3));
						port = Int32.Parse(node["Port"].Text);
						addr1 = string.Empty;
						addr2 = string.Empty;

						// Addr1 and Addr2 are taken as plain text. Without them, the "IP Address"
						// and "IP2 Address" keys are parsed with IPAddress.Parse and stored as
						// strings. With neither, the address stays empty.
						if(node["Addr1"].Text == null)
						{
							if(node[AdvString.GetLegalString("IP Address")].Text != null)
								addr1 = IPAddress.Parse(node[AdvString.GetLegalString("IP Address")].Text).ToString();
						}
						else
						{
							addr1 = node["Addr1"].Text.ToString();
						}
						if(node["Addr2"].Text == null)
						{
							if(node[AdvString.GetLegalString("IP2 Address")].Text != null) 
								addr2 = IPAddress.Parse(node[AdvString.GetLegalString("IP2 Address")].Text).ToString();
						}
						else
						{
							addr2 = node["Addr2"].Text.ToString();
						}
						// A node without Mac1 or Mac2 gets an empty MACAddress.
						if(node.IsNodeExists("Mac1"))
						{
							MACAddress.TryParse(node["Mac1"].Text, out mac1);
						}
						else
						{
							mac1 = new MACAddress();
						}

						if(node.IsNodeExists("Mac2"))
						{
							MACAddress.TryParse(node["Mac2"].Text, out mac2);
						}
						else
						{
							mac2 = new MACAddress();
						}
						// Model is hexadecimal without a prefix, so "1A2B" gives 0x1A2B;
						// AllowHexSpecifier does not accept a leading "0x", which fails with
						// FormatException.
						model = UInt16.Parse(node["Model"].Text,System.Globalization.NumberStyles.AllowHexSpecifier);
						// Zero turns reconnection off and any other number turns it on, so "5"
						// stores 1.
						if(UInt32.Parse(node["AutoReconn"].Text) == 0x00)
							auto = 0;
						else
							auto = 1;
						// These optional fields are 0 when absent, and GetUInt32(0) also yields 0
						// when a present value cannot be read.
						if(node.IsNodeExists("VComType"))
						{
							mode = node["VComType"].GetUInt32(0);
						}
						else
						{
							mode = 0;
						}
						//true for ignore and false for not
						if(node.IsNodeExists("IgnorePurge"))
						{
							ignorePurge = node["IgnorePurge"].GetUInt32(0);
						}
						else
						{
							ignorePurge = 0;
						}
						//true for enable and false for not
						if(node.IsNodeExists("EnableReadTimout"))
						{
							enableReadTimout = node["EnableReadTimout"].GetUInt32(0);
						}
						else
						{
							enableReadTimout = 0;
						}

						if(node.IsNodeExists("ReadTimeout"))
						{
							readTimeout = node["ReadTimeout"].GetUInt32(0);
						}
						else
						{
							readTimeout = 0;
						}

						if(node.IsNodeExists ("EnableSSL"))
						{
							enableSSL = node["EnableSSL"].GetUInt32(0);
						}
						else
						{
							enableSSL = 0;
						}
					}
					catch(FormatException ex)
					{				
						ShowMessageOnUiThread(m_Message11.Replace("%NodeName%",node.NodeName));
						AdvLog.LogException(ex,this.ToString());
						continue;
					}
					catch(ArgumentNullException ex)
					{				
						ShowMessageOnUiThread(m_Message11.Replace("%NodeName%",node.NodeName));
						AdvLog.LogException(ex,this.ToString());
						continue;
					}

					//根據model在resource中的得到device support type
					sampleDevice = GetTypeByID(model);
					// With a sample, each optional field falls back to that sample's own default,
					// both when the key is missing and as the GetUInt32 default.
					if(sampleDevice != null)
					{
						if(node.IsNodeExists("TcpRecvTimeout"))
						{
							tcpTimeout = node["TcpRecvTimeout"].GetUInt32(sampleDevice.TcpRecvTimeout);
						}
						else
						{
							tcpTimeout = sampleDevice.TcpRecvTimeout;
						}
						if(node.IsNodeExists("ConnDelay"))
						{
							connDelay = node["ConnDelay"].GetUInt32(sampleDevice.ConnDelay);
						}
						else
						{
							connDelay = sampleDevice.ConnDelay;
						}
						if(node.IsNodeExists("ConnTimeout"))
						{
							connTimeout = node["ConnTimeout"].GetUInt32(sampleDevice.ConnTimeout);
						}
						else
						{
							connTimeout = sampleDevice.ConnTimeout;
						}
						if(node.IsNodeExists("InitDelay"))
						{
							initDelay = node["InitDelay"].GetUInt32(sampleDevice.InitDelay);
						}
						else
						{
							initDelay = sampleDevice.InitDelay;
						}
						if(node.IsNodeExists("CloseDelay"))
						{
							closeDelay = node["CloseDelay"].GetUInt32(sampleDevice.CloseDelay);
						}
						else
						{
							closeDelay = sampleDevice.CloseDelay;
						}
						if(node.IsNodeExists("BaudRate"))
						{
							baudRate = node["BaudRate"].GetUInt32(sampleDevice.DefBaudrate);
						}
						else
						{
							baudRate = sampleDevice.DefBaudrate;
						}
						if(node.IsNodeExists("Parity"))
						{
							parity = node["Parity"].GetUInt32(sampleDevice.DefParity);
						}
						else
						{
							parity = sampleDevice.DefParity;
						}
						if(node.IsNodeExists("DataBits"))
						{
							dataBits = node["DataBits"].GetUInt32(sampleDevice.DefDataBits);
						}
						else
						{
							dataBits = sampleDevice.DefDataBits;
						}
						if(node.IsNodeExists("StopBits"))
						{
							stopBits = node["StopBits"].GetUInt32(sampleDevice.DefStopBits);
						}
						else
						{
							stopBits = sampleDevice.DefStopBits;

						}
						if(node.IsNodeExists("FlowControl"))
						{
							flowCtrl = node["FlowControl"].GetUInt32(sampleDevice.DefFlowControl);
						}
						else
						{
							flowCtrl = sampleDevice.DefFlowControl;
						}
					}
                    //table set the value into resource dll
                    HostComPortInfo hostPort = new HostComPortInfo("COM" + com.ToString(), (uint)com);
					// The port name and the index both come from the number parsed out of the node
					// name.
					hostPort.Port = (uint)port;
					hostPort.Addr1 = addr1;
					hostPort.Addr2 = addr2;
					hostPort.Mac1 = mac1;
					hostPort.Mac2 = mac2;
					hostPort.Model = model;
					hostPort.AutoConnect = auto;
					hostPort.Mode = mode;
					
					hostPort.TcpRecvTimeout = tcpTimeout;
					hostPort.ConnDelay = connDelay;
					hostPort.ConnTimeout = connTimeout;
					hostPort.InitDelay = initDelay;
					hostPort.CloseDelay = closeDelay;

					hostPort.BaudRate = baudRate;
					hostPort.Parity = parity;
					hostPort.DataBits = dataBits;
					hostPort.StopBits = stopBits;
					hostPort.FlowControl = flowCtrl;
					hostPort.IgnorePurge = ignorePurge;
					hostPort.EnableReadTimout = enableReadTimout;
					hostPort.EnableSSL = enableSSL;
					hostPort.ReadTimeout = readTimeout;
					portList.Add(hostPort);
				}
			}
		}

		/// <summary>
		/// MessageBox.Show for the mapping workers: the box is shown on the UI thread, and the
		/// worker waits until it is closed.
		/// </summary>
		private void ShowMessageOnUiThread(string text)
		{
			m_MainForm.Invoke(new MethodInvoker(delegate { MessageBox.Show(text); }));
		}

		/// <summary>
		/// Shows EDGPortExportForm on the UI thread to fill portList. It then writes one node per
		/// port whose IsEDGVComPort is true, under a "Virtual Com Port Mapping" section of version
		/// 1.02, which ThreadImportMapping accepts. The result is saved as XML and reported in
		/// message boxes on the UI thread.
		/// </summary>
		private void ThreadExportMapping()
		{
			AdvXmlDataNode mappings = new AdvXmlDataNode();
			mappings.NodeName = "EDGUtiltiy";
			mappings[AdvString.GetLegalString("Virtual Com Port Mapping")]["Version"].Text = "1.02";
		
			// The list reaches the export dialog empty; whatever it holds when the dialog closes
			// is written.
			ArrayList portList = new ArrayList();
			portList.Clear();
			// The dialog and the message boxes are shown on the UI thread, as in ThreadImportMapping.
			m_MainForm.Invoke(new MethodInvoker(delegate
			{
				EDGPortExportForm portExportForm = new EDGPortExportForm(m_AutomaticAnswerInstallation);
				portExportForm.SetFormData(portList);
				portExportForm.ShowDialog();
			}));

			// An empty list means nothing to write: m_Message33 is shown and no file is created.
			if(portList.Count <= 0)
			{
				ShowMessageOnUiThread(m_Message33);
				return;	
			}

			foreach(HostComPortInfo port in portList)
			{	
				if(port.IsEDGVComPort)
				{
					// Each port becomes a node named by its PortName, such as COM7, which is the
					// name form ParseNodesList reads back.
					AdvDataNode node = mappings[port.PortName];
					// Four hex digits without a prefix, so 0x1A gives "001A", matching the
					// AllowHexSpecifier parse on import.
					node["Model"].Text = port.Model.ToString("X4");
					node["Mac1"].Text = port.Mac1.ToString();
					node["Mac2"].Text = port.Mac2.ToString();
					node["Addr1"].Text = port.Addr1;
					node["Addr2"].Text = port.Addr2;
					node["Port"].Text = port.Port.ToString();
					node["AutoReconn"].Text = port.AutoConnect.ToString();

					// Without ValidExtention1 only the basic fields are written; a later import
					// fills the rest from plugin defaults and zeros.
					if(port.ValidExtention1)
					{
						node["VComType"].Text = port.Mode.ToString();
						node["TcpRecvTimeout"].Text = port.TcpRecvTimeout.ToString();
						node["ConnDelay"].Text = port.ConnDelay.ToString();
						node["ConnTimeout"].Text = port.ConnTimeout.ToString();
						node["InitDelay"].Text = port.InitDelay.ToString();
						node["CloseDelay"].Text = port.CloseDelay.ToString();

						node["BaudRate"].Text = port.BaudRate.ToString();
						node["Parity"].Text = port.Parity.ToString();
						node["DataBits"].Text = port.DataBits.ToString();
						node["StopBits"].Text = port.StopBits.ToString();
						node["FlowControl"].Text = port.FlowControl.ToString();
						node["IgnorePurge"].Text = port.IgnorePurge.ToString();
						node["EnableReadTimout"].Text = port.EnableReadTimout.ToString();
						node["ReadTimeout"].Text = port.ReadTimeout.ToString();
						node["EnableSSL"].Text = port.EnableSSL.ToString();						
					}
				}

			}

			// Written as XML, the format ThreadImportMapping tries first.
			if(mappings.SaveToXMLFile(m_MappingFileName))
			{
				ShowMessageOnUiThread(m_Message16);
			}
			else
			{
				ShowMessageOnUiThread(m_Message17);
			}
  	
		}
		#endregion Restore/Mapping
		
		#region Serial Test
		private void HandleMenuSimpleSerialTest(object sender, EventArgs e)
		{
            EDGToolUtility.SimpleSerialTestForm serialTestForm = new EDGToolUtility.SimpleSerialTestForm();
			serialTestForm.ShowDialog();
		}

		#endregion Serial Test
		
		/// <summary>
		/// String.CompareTo is case-sensitive, so "bytype" does not match ByType; null never
		/// matches.
		/// </summary>
		private static bool IsGroupingMethodString(string str, GroupingMethod gm)
		{
			if( str != null && str.CompareTo(gm.ToString()) == 0)
				return true;
			else
				return false;
		}
		/// <summary>
		/// Maps a stored name to its GroupingMethod, returning defaultMethod for null or an unknown
		/// name. Example: ("ByIPAddress", ByType) gives ByIPAddress, while ("Flat", ByType) gives
		/// ByType.
		/// </summary>
		public static GroupingMethod	GetGroupingFromString(string str,GroupingMethod defaultMethod)
		{
			if( DeviceManager.IsGroupingMethodString(str,GroupingMethod.None) )
				return GroupingMethod.None;
			if( DeviceManager.IsGroupingMethodString(str,GroupingMethod.ByType) )
				return GroupingMethod.ByType;
			if( DeviceManager.IsGroupingMethodString(str,GroupingMethod.ByIPAddress) )
				return GroupingMethod.ByIPAddress;
			if( DeviceManager.IsGroupingMethodString(str,GroupingMethod.BySubDomain) )
				return GroupingMethod.BySubDomain;
			if( DeviceManager.IsGroupingMethodString(str,GroupingMethod.ByCustomized) )
				return GroupingMethod.ByCustomized;
			return defaultMethod;
		}

		#region Public Methods
		/// <summary>
		/// Linear search over a copy of the found list; returns the first device holding the node
		/// ID pair, or null if none does.
		/// </summary>
		public virtual DeviceBase GetDeviceByNodeId(uint NodeIdHigh,uint NodeIdLow)
		{
			foreach(DeviceBase device in this.FoundDevices)
			{
				if(device.ContainNodeId(NodeIdHigh,NodeIdLow))
					return device;
			}
			return null;
		}

		/// <summary>
		/// Mac Address may not unique on the network.
		/// </summary>
		/// <param name="mac"></param>
		/// <returns></returns>
		public virtual DeviceBase GetDeviceByMac(MACAddress mac)
		{
			// Returns the first found device that reports the MAC, or null if none does.
			foreach(DeviceBase device in this.FoundDevices)
			{
				if(device.ContainMac(mac))
					return device;
			}
			return null;
		}

		public virtual bool ContainsDevice(uint NodeIdHigh,uint NodeIdLow)
		{
			foreach(DeviceBase device in this.FoundDevices)
			{
				if(device.ContainNodeId(NodeIdHigh,NodeIdLow))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The sample matching the reply builds a fresh device through FactoryMethod; the sample
		/// itself is never listed. Returns null when no sample fits the port and reply.
		/// </summary>
		public virtual DeviceBase CreateDeviceInstanceByConfigData(int configServerPort,ConfigDataBase configData,IPAddress bindingIP)
		{
			DeviceBase deviceSample = this.GetTypeByConfigData(configServerPort,configData);
			if(deviceSample == null)
				return null;

			DeviceBase newDevice = deviceSample.FactoryMethod();
            newDevice.BindingIP = bindingIP;
			
			return newDevice;
		}

		/// <summary>
		/// Uses the port-aware GetTypeByID, which may return a new-table sample whose port differs
		/// from configServerPort.
		/// </summary>
		public virtual DeviceBase CreateDeviceInstanceByType(int configServerPort,ushort deviceTypeID,IPAddress bindingIP)
		{
			DeviceBase deviceSample = this.GetTypeByID(configServerPort,deviceTypeID);
			if(deviceSample == null)
				return null;

			DeviceBase newDevice = deviceSample.FactoryMethod();
			newDevice.BindingIP = bindingIP;
			
			return newDevice;
		}

		/// <summary>
		/// Checked in order. The root gets no menu. A found device's node gives its PopMenu and
		/// makes it m_ActiveDevice. A type node gives its TypePopMenu outside lite mode, unless the
		/// sample is an unmanaged switch or in group 2. Otherwise m_LSPM is asked. Group nodes fall
		/// through to null unless m_LSPM claims them.
		/// </summary>
		public virtual ContextMenu GetContextMenuByNode(TreeNode hitNode)
		{
			if(hitNode == m_Node)
			{
				return null;
			}
				
			if(m_NodeToDevice.ContainsKey(hitNode))
			{
                m_ActiveDevice = GetDeviceByNode(hitNode);
                return m_ActiveDevice.PopMenu;
			}

			if(m_NodeToType.ContainsKey(hitNode))
			{
				if(!AdvWork.GetInstance().LiteMode)
				{
					DeviceBase device = GetTypeByNode(hitNode);
					m_ActiveDevice = device;
					if (!device.IsUnmanagedSwitch && (device.DeviceGroup != 2))
					{
					    return device.TypePopMenu;
					}
				}
				return null;
			}
			if(m_LSPM.ContainsNode(hitNode))
			{
				return m_LSPM.GetContextMenuByNode(hitNode);
			}
			return null;
		}

		/// <summary>
		/// Root and group nodes share the picture from Form. A type node or a found device's node
		/// gets the form its owner returns for it, and after that m_LSPM is tried.
		/// </summary>
		public virtual System.Windows.Forms.Control GetFormByNode(TreeNode hitNode)
		{
			if(hitNode == m_Node || hitNode == m_SWNode || hitNode == m_SDNode || hitNode == m_PSWNode)
			{
				return this.Form;
			}

			DeviceBase typeDevice = GetTypeByNode(hitNode);
			if(typeDevice != null)
			{
				return typeDevice.GetFormByNode(hitNode);
			}

			foreach(DeviceBase dev in this.FoundDevices)
			{
				if(dev.ContainsNode(hitNode))
				{
					return dev.GetFormByNode(hitNode);						
				}
			}

			if(m_LSPM.ContainsNode(hitNode))
			{
				return m_LSPM.GetFormByNode(hitNode);
			}
			return null;
		}

		/// <summary>
		/// A Hashtable returns null for a missing key, so a node that is not a found device's own
		/// node gives null.
		/// </summary>
		public virtual DeviceBase GetDeviceByNode(TreeNode node)
		{
			return (DeviceBase)m_NodeToDevice[node];
		}

		/// <summary>
		/// Only the exact old port selects the old table; any other port, including 0, selects the
		/// new one.
		/// </summary>
		public virtual bool IsDeviceTypeSupport(int configServerPort,ushort deviceType)
		{
			if(configServerPort == OldConfigServerPort)
				//根據產生的device列表得到device type
				return m_SupportDeviceTypeOld.ContainsKey(deviceType);
			else
				return m_SupportDeviceTypeNew.ContainsKey(deviceType);
		}
		
		public virtual DeviceBase GetTypeByNode(TreeNode node)
		{
			return (DeviceBase)m_NodeToType[node];
		}

		/// <summary>
		/// Looks in the new table first, the reverse of GetTypeByID(ushort), which prefers the old
		/// table when an ID is in both.
		/// </summary>
		public virtual string GetTypeNameByID(ushort TypeID)
		{
			DeviceBase typeBase = m_SupportDeviceTypeNew[TypeID] as DeviceBase;
			if(typeBase != null)
				return typeBase.DeviceTypeName;

            typeBase = m_SupportDeviceTypeOld[TypeID] as DeviceBase;
            if (typeBase != null)
                return typeBase.DeviceTypeName;

            return null;
		}

		/// <summary>
		/// Search by "Type Name".
		/// </summary>
		/// <param name="deviceName"></param>
		/// <returns></returns>
		public virtual DeviceBase	GetTypeByName(string deviceName)
		{
			// Exact, case-sensitive name match, new table first; returns null when no sample has
			// that name.
			foreach(DeviceBase d in m_SupportDeviceTypeNew.Values)
			{
				if(d.DeviceTypeName == deviceName)
					return d;
			}

			foreach(DeviceBase d in m_SupportDeviceTypeOld.Values)
			{
				if(d.DeviceTypeName == deviceName)
					return d;
			}
			
			return null;
		}

		/// <summary>
		/// Actually configServerPort doesn't mean BIND port after 3.4000.
		/// Instead it means DeviceNew or DeviceOld.
		/// </summary>
		/// <param name="configServerPort"></param>
		/// <param name="configData"></param>
		/// <returns></returns>
		public virtual DeviceBase	GetTypeByConfigData(int configServerPort,ConfigDataBase configData)
		{
			// First looks for a sample of the reply's type whose own port equals configServerPort,
			// in the old table and then the new. Failing that, the message version picks the table
			// whatever the port: above MESSAGE_VERSION means new, otherwise old.
			DeviceBase device = (DeviceBase)m_SupportDeviceTypeOld[configData.DeviceType];
			if( device != null && device.ConfigServerPort == configServerPort)
				return device;

			device = (DeviceBase)m_SupportDeviceTypeNew[configData.DeviceType];
			if( device != null && device.ConfigServerPort == configServerPort)
				return device;

			if(configData.MessageVersion > ConfigMessageVersion.MESSAGE_VERSION)
			{
				device = (DeviceBase)m_SupportDeviceTypeNew[configData.DeviceType];
				if(device != null)
					return device;
			}
			else
			{
				device = (DeviceBase)m_SupportDeviceTypeOld[configData.DeviceType];
				if(device != null)
					return device;
			}
			return null;
		}

		/// <summary>
		/// Actually configServerPort doesn't mean BIND port after 3.4000.
		/// Instead it means DeviceNew or DeviceOld.
		/// </summary>
		/// <param name="deviceTypeID"></param>
		/// <returns></returns>
		public virtual DeviceBase GetTypeByID(int configServerPort,ushort typeID)
		{
			// A sample is returned directly only when its port matches, checking the old table
			// first.
			DeviceBase device = (DeviceBase)m_SupportDeviceTypeOld[typeID];
			if( device != null && device.ConfigServerPort == configServerPort)
				return device;

			//configServerPort no meaning in typeID.
			device = (DeviceBase)m_SupportDeviceTypeNew[typeID];
			if( device != null && device.ConfigServerPort == configServerPort)
				return device;

			// When neither port matched, the new-table sample is returned anyway, or null if the
			// ID is not in the new table.
			return device;
		}

        /// <summary>
        /// Get configuration by device type.
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public virtual DeviceBase GetTypeByID(ushort typeID)
        {
            // Old table first, then new; returns null when the ID is in neither.
            DeviceBase device = null;

            device = m_SupportDeviceTypeOld[typeID] as DeviceBase;
            if (device != null) return device;

            device = m_SupportDeviceTypeNew[typeID] as DeviceBase;
            if (device != null) return device;

            return null;
        }

		#endregion Public Methods

		#region EventHandlers
		/// <summary>
		/// This method is just useful for constructing thread only. Not useful for users.
		/// </summary>
		/// <param name="replyData"></param>
		/// <param name="remoteIPEP"></param>
		/// <param name="bindIP"></param>

		protected virtual void HandleDeviceFound(ref byte[] replyData, IPEndPoint remoteIPEP,IPAddress bindIP)
		{
			// Handles each reply from the detector or a seeker. Under lock(this) it parses the
			// reply, drops unsupported types and newer message versions, and records an IPv6
			// address for a device already listed. It also ignores favourites and nodes already
			// being set up, then records the node in m_FindingDevices and creates the device.
			// InitDevice runs after the lock is released, so other replies are not held up while
			// it works; the result comes back through HandleDeviceInitialComplete.
			DeviceBase device = null;
			lock(this)
			{
				ConfigDataBase configData = new ConfigDataBase();
				// A reply that ParseDataBlob rejects with -1 is dropped without a log entry.
				if (configData.ParseDataBlob(replyData,0) == -1)
					return;

				if(!this.IsDeviceTypeSupport(remoteIPEP.Port,configData.DeviceType))
				{
					AdvLog.WriteLog(MsgLevel.Error,m_Message18.Replace("%DeviceType%",configData.DeviceType.ToString("X")),this.ToString());
					// For an unsupported type, the unknown-device node is added only when it is
					// not already present, the reply is not from the old port, and
					// m_MsgShowUnknowNode is "1". The version check below adds it without looking
					// at that flag.
					if(remoteIPEP.Port != DeviceManager.OldConfigServerPort && m_TreeViewManager.FindNodeByText(null,m_Message25) == null && m_MsgShowUnknowNode.Equals("1"))
					{
						TreeNode tn = new TreeNode(m_Message25);
						m_TreeViewManager.AddNode(null,tn,null,false,false);
					}
					return;
				}

				if(configData.MessageVersion > ConfigMessageVersion.MESSAGE_VERSION_3)
				{
					AdvLog.WriteLog(MsgLevel.Error,m_Message26.Replace("%DeviceType%",configData.DeviceType.ToString("X")),this.ToString());
					if(m_TreeViewManager.FindNodeByText(null,m_Message25) == null)
					{
						TreeNode tn = new TreeNode(m_Message25);
						m_TreeViewManager.AddNode(null,tn,null,false,false);
					}
					return;
				}
			
				// A reply that comes before the favourites are joined, or from a favourite, lists nothing.
				if(m_DeviceFavoriteManager == null || this.ContainsDevice(configData.NodeIdHigh,configData.NodeIdLow) || m_DeviceFavoriteManager.ContainsDevice(configData.NodeIdHigh,configData.NodeIdLow))
				{
					// An IPv6 reply from a listed device only fills in its WebV6IP, keeping any
					// address already set; other repeats change nothing.
					if(remoteIPEP.AddressFamily == AddressFamily.InterNetworkV6)
					{
						foreach(DeviceBase foundDevice in this.FoundDevices)
						{
							if(foundDevice.ContainNodeId(configData.NodeIdHigh,configData.NodeIdLow) && foundDevice.WebV6IP == null)
							{
								foundDevice.WebV6IP = remoteIPEP.Address;
							}
						}//for
					}
					return;
				}//if

				// Entries are matched by the NodeIdHigh and NodeIdLow pair, so a second reply from
				// a device still initialising is dropped.
				foreach(ConfigDataBase tempConfigData in (ArrayList)m_FindingDevices.Clone())
				{
					if(tempConfigData.NodeIdHigh == configData.NodeIdHigh && tempConfigData.NodeIdLow == configData.NodeIdLow)
						return;
				}
				m_FindingDevices.Add(configData);

				device = this.CreateDeviceInstanceByConfigData(remoteIPEP.Port,configData,bindIP);
				if(device == null)
				{
					AdvLog.WriteLog(MsgLevel.Error,m_Message19.Replace("%DeviceType%",configData.DeviceType.ToString("X4")),this.ToString());
					// The entry is removed so a later reply from the same node can try again.
					m_FindingDevices.Remove(configData);
					return;
				}
				device.InitialComplete += new ResultEventHandler(HandleDeviceInitialComplete);

				// A device answering from an address the user probed by IP or range is marked as
				// created by the user; all others are marked automatic. ArrayList.Contains
				// compares the addresses by value.
				if(m_AddToFavoriteAfterSearch.Contains(remoteIPEP.Address))
				{
					device.CreatedBy = CreationFlag.byUser;
				}
				else
				{
					device.CreatedBy = CreationFlag.byAuto;
				}
			}
			// m_DataNode.Root gives the device the whole settings tree, not just this manager's
			// section.
			if(device != null)
				device.InitDevice(m_MainForm,replyData,remoteIPEP,bindIP,m_TreeViewManager,null,m_DataNode.Root);

			// Reached only when a new device was created and its set-up started.
			this.OnDeviceFound();
		}

		protected virtual void HandleDeviceInitialComplete(object sender,ResultEventArgs e)
		{
			// Removes the node from m_FindingDevices first, whatever the result, so a device that
			// failed can be found again by a later reply. A failed device is disposed. A
			// successful one is dropped if its node is already listed, and handed to the
			// favourites if it answers from a queued address. Otherwise it is subscribed, listed,
			// placed in the tree and counted. DeviceAttached is raised once in each of the last
			// two cases.
			DeviceBase device = sender as DeviceBase;
			// The same lock as HandleDeviceFound, which adds the entries.
			lock(this)
			{
				foreach(ConfigDataBase tempConfigData in (ArrayList)m_FindingDevices.Clone())
				{
					if(tempConfigData.NodeIdHigh == device.NodeIdHigh && tempConfigData.NodeIdLow == device.NodeIdLow)
						m_FindingDevices.Remove(tempConfigData);
				}
			}
			if(!e.Result)
			{
				device.Dispose();
				return;
			}

			lock(this.m_FoundDevicesListLock)
			{
				if(this.ContainsDevice(device.NodeIdHigh,device.NodeIdLow))
				{
					device.Dispose();
					return;
				}

				try
				{
					foreach( IPAddress ipAddress in (ArrayList)m_AddToFavoriteAfterSearch.Clone())
					{
						if(device.ContainsIP(ipAddress))
						{
							// The address leaves the queue, so only the first device answering
							// from it goes to the favourites.
							m_AddToFavoriteAfterSearch.Remove(ipAddress);
							this.HandleDeviceAddToFavorite(device,new ResultEventArgs(true));
							this.OnDeviceAttached(device);
							return;
						}
					}

					// HandleDeviceAddToFavorite removes exactly these handlers, so any handler
					// added here must be removed there too.
					device.DeviceReseted += new EventHandler(HandleDeviceReseted);
					device.UpdateComplete += new ResultEventHandler(HandleDeviceUpdate);
					device.FirmwareUpdateComplete += new ResultEventHandler(HandleDeviceFirmwareUpdateComplete);
					device.NotifyMessage += new StringEventHandler(HandleStatusMessage);
					device.ToolTipsMessage += new StringEventHandler(HandleToolTipsMessage);
					device.AddToFavorite += new ResultEventHandler(HandleDeviceAddToFavorite);
					device.RemoveFromFavorite += new EventHandler(HandleDeviceRemoveFromFavorite);
					device.DeviceCommunicationError += new EventHandler(HandleDeviceCommunicationError);
					device.AutoMapping += new EventHandler(this.HandleAutoMapDevice);
					device.ManualMapping += new EventHandler(this.HandleManualMapDevice);
					device.LostContact += new EventHandler(HandleDeviceLostContact);

					// The list and the node map are updated together, inside the same lock.
					m_FoundDevices.Add(device);
					m_NodeToDevice.Add(device.GetNode(),device);
					
					this.AddDeviceNode(device);

					// Without grouping, each device node is a direct child of its group node, and
					// GetNodeCount(false), which counts direct children only, gives the device
					// count; three devices under the switch node show 3. With grouping the devices
					// sit under type nodes, so the count comes from GetChildTotalCount instead.
					if(m_FoundGrouping == GroupingMethod.None)
					{
						if (m_MsgShowSWNode.Equals("1"))
						{
						    m_TreeViewManager.SetNodeText(m_SWNode, m_Message27.Replace("%Count%", m_SWNode.GetNodeCount(false).ToString()));
						}
						if (m_MsgShowDevNode.Equals("1"))
						{
						    m_TreeViewManager.SetNodeText(m_SDNode, m_Message28.Replace("%Count%", m_SDNode.GetNodeCount(false).ToString()));
						}
						if (m_MsgShowPSWNode.Equals("1"))
						{
						    m_TreeViewManager.SetNodeText(m_PSWNode, m_Message29.Replace("%Count%", m_PSWNode.GetNodeCount(false).ToString()));
						}
					}
					else
					{
						if (m_MsgShowSWNode.Equals("1"))
						{
						    m_TreeViewManager.SetNodeText(m_SWNode, m_Message27.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_SWNode).ToString()));
						}
						if (m_MsgShowDevNode.Equals("1"))
						{
						    m_TreeViewManager.SetNodeText(m_SDNode, m_Message28.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_SDNode).ToString()));
						}
						if (m_MsgShowPSWNode.Equals("1"))
						{
						    m_TreeViewManager.SetNodeText(m_PSWNode, m_Message29.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_PSWNode).ToString()));
						}
					}
				}//try
				catch(Exception ex)
				{
					AdvLog.LogException(ex,this.ToString());
				}
			}//lock

			//This event has something to do with other device process, Don't block in event handler.
			this.OnDeviceAttached(device);
		}

		/// <summary>
		/// Places a new device node. With None it goes straight under the group node for its
		/// DeviceGroup. With ByType its type node is first put under the group node, and the device
		/// then goes under the type node. The device is added under the type node even when the
		/// group's flag is off.
		/// </summary>
		protected virtual void AddDeviceNode(DeviceBase device)
		{
			TreeNode deviceNode = device.GetNode();

			switch(m_FoundGrouping)
			{
				case GroupingMethod.None:
				{
                    if (device.DeviceGroup == 1)
					{
						if (m_MsgShowSWNode.Equals("1"))
						{
						    m_TreeViewManager.AddNode(m_SWNode, deviceNode, device.DeviceTypeName + device.Status, true, m_ExpandFoundDevice);
						}
					}
                    else if (device.DeviceGroup == 2)
                    {
                        if (m_MsgShowPSWNode.Equals("1"))
                        {
                            m_TreeViewManager.AddNode(m_PSWNode, deviceNode, device.DeviceTypeName + device.Status, true, m_ExpandFoundDevice);
                        }
                    }
                    else
					{
						if (m_MsgShowDevNode.Equals("1"))
						{
						    m_TreeViewManager.AddNode(m_SDNode, deviceNode, device.DeviceTypeName + device.Status, true, m_ExpandFoundDevice);
						}
					}
					break;
				}
				case GroupingMethod.ByType:
				{
					if(!this.m_ShowEmptyTypeNode)
					{
						if (device.DeviceGroup == 1)
						{
							if (m_MsgShowSWNode.Equals("1"))
							{
							    m_TreeViewManager.AddNode(m_SWNode, device.TypeNode, device.DeviceTypeName, true, true);
							}
						}
                        else if (device.DeviceGroup == 2)
                        {
                            if (m_MsgShowPSWNode.Equals("1"))
                            {
                                m_TreeViewManager.AddNode(m_PSWNode, device.TypeNode, device.DeviceTypeName, true, true);
                            }
                        }
                        else
						{
							if (m_MsgShowDevNode.Equals("1"))
							{
							    m_TreeViewManager.AddNode(m_SDNode, device.TypeNode, device.DeviceTypeName, true, true);
							}
						}
					}
					else
					{
						if (device.DeviceGroup == 1)
						{
							if (m_MsgShowSWNode.Equals("1"))
							{
							    m_TreeViewManager.AddNode(m_SWNode, device.TypeNode, device.DeviceTypeName, true, true);
							}
						}
                        else if (device.DeviceGroup == 2)
                        {
                            if (m_MsgShowPSWNode.Equals("1"))
                            {
                                m_TreeViewManager.AddNode(m_PSWNode, device.TypeNode, device.DeviceTypeName, true, true);
                            }
                        }
                        else
						{
							if (m_MsgShowDevNode.Equals("1"))
							{
							    m_TreeViewManager.AddNode(m_SDNode, device.TypeNode, device.DeviceTypeName, true, true);
							}
						}
					}
					// Expanded or not according to m_ExpandFoundDevice.
					m_TreeViewManager.AddNode(device.TypeNode, deviceNode, device.DeviceTypeName + device.Status, true, m_ExpandFoundDevice);
					break;
				}
			}				
		}

		/// <summary>
		/// On success the device is reset through its own context-menu handler; a failure only
		/// reports the message.
		/// </summary>
		protected virtual void HandleDeviceUpdate(object sender, ResultEventArgs e)
		{
			DeviceBase device = sender as DeviceBase;
			if (e.Result)
			{
				this.OnStatusMessage(m_Message20.Replace("%DeviceName%",device.DeviceName));
				device.HandleContextMenuResetDevice(this,EventArgs.Empty);
			}
			else
			{
				this.OnStatusMessage(m_Message21.Replace("%DeviceName%",device.DeviceName));
			}
		}

		/// <summary>
		/// A reset is handled as a lost contact: the device leaves the list and is disposed, to be
		/// found again by a later reply.
		/// </summary>
		protected virtual void HandleDeviceReseted(object sender, EventArgs e)
		{
			DeviceBase device = sender as DeviceBase;
			this.HandleDeviceLostContact(device,EventArgs.Empty);
		}

		/// <summary>
		/// After a successful firmware update the device is removed and a full clear-and-search is
		/// requested, which the manual-search time limit can still refuse.
		/// </summary>
		protected virtual void HandleDeviceFirmwareUpdateComplete(object sender, ResultEventArgs e)
		{
			if(e.Result)
			{
				this.HandleDeviceLostContact((DeviceBase)sender,EventArgs.Empty);
				this.HandleClearAndSearch(sender,e);
			}
		}
		
		/// <summary>
		/// Prefixes the device name when the sender is a device.
		/// </summary>
		protected virtual void HandleStatusMessage(object sender,StringEventArgs e)
		{
			DeviceBase device = sender as DeviceBase;
			if( device != null )
				this.OnStatusMessage(device.DeviceName + ": " + e.StringValue);
			else
				this.OnStatusMessage(e.StringValue);
		}
		protected virtual void HandleToolTipsMessage(object sender,StringEventArgs e)
		{
			this.OnToolTipsMessage(sender, e);
		}

		/// <summary>
		/// The connection text is logged at low level, then the device is removed as for a lost
		/// contact.
		/// </summary>
		protected virtual void HandleDeviceCommunicationError(object sender,EventArgs e)
		{
			DeviceBase device = sender as DeviceBase;
			if(device == null)
				return;
			string connection = m_Message22.Replace("%IPAddress1%",device.GetIPAddress(0));
			if(device.EthPortAmount > 1)
			{
				connection = connection.Replace("%IPAddress2%",device.GetIPAddress(1));
			}
			AdvLog.WriteLog(MsgLevel.Low,connection,this.ToString());
			
			//for replace lost contact alert
			HandleDeviceLostContact(device,EventArgs.Empty);
		}

		/// <summary>
		/// Off the UI thread it re-posts itself with BeginInvoke and returns before anything
		/// changes. On the UI thread it removes the device's node, and also the type node when that
		/// would be left empty. It removes the handlers added in HandleDeviceInitialComplete and
		/// drops the device from the list and map without disposing it. Finally it refreshes the
		/// group counts and passes the device to the favourites manager.
		/// </summary>
		protected virtual void HandleDeviceAddToFavorite(object sender, ResultEventArgs e)
		{
			if (this.m_MainForm.InvokeRequired)
			{
				this.m_MainForm.BeginInvoke(new ResultEventHandler(this.HandleDeviceAddToFavorite)
					, new object[] {sender, e});
				return;
			}


			DeviceBase dev = sender as DeviceBase;
			TreeNode deviceNode = dev.GetNode();

			// A count of 1 with this node as the child means the type node would be left empty.
			if(dev.TypeNode.Nodes.Count == 1 && deviceNode.Parent == dev.TypeNode)
			{
				m_TreeViewManager.RemoveNodeSelf(dev.TypeNode);		//Type collection	
			}

			m_TreeViewManager.RemoveNodeSelf(deviceNode);

			// Removing a new delegate works because delegates compare equal by target and method,
			// so each line undoes the matching subscription.
			dev.DeviceReseted -= new EventHandler(HandleDeviceReseted);
			dev.UpdateComplete -= new ResultEventHandler(HandleDeviceUpdate);
			dev.FirmwareUpdateComplete -= new ResultEventHandler(HandleDeviceFirmwareUpdateComplete);
			dev.NotifyMessage -= new StringEventHandler(HandleStatusMessage);
			dev.ToolTipsMessage -= new StringEventHandler(HandleToolTipsMessage);
			dev.AddToFavorite -= new ResultEventHandler(HandleDeviceAddToFavorite);
			dev.RemoveFromFavorite -= new EventHandler(HandleDeviceRemoveFromFavorite);
			dev.DeviceCommunicationError -= new EventHandler(HandleDeviceCommunicationError);
			dev.AutoMapping -= new EventHandler(this.HandleAutoMapDevice);
			dev.ManualMapping -= new EventHandler(this.HandleManualMapDevice);
			dev.LostContact -= new EventHandler(HandleDeviceLostContact);
			
			m_FoundDevices.Remove(dev);
			m_NodeToDevice.Remove(deviceNode);

			if(m_FoundGrouping == GroupingMethod.None)
			{
				if (m_MsgShowSWNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SWNode, m_Message27.Replace("%Count%", m_SWNode.GetNodeCount(false).ToString()));
				}
				if (m_MsgShowDevNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SDNode, m_Message28.Replace("%Count%", m_SDNode.GetNodeCount(false).ToString()));
				}
				if (m_MsgShowPSWNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_PSWNode, m_Message29.Replace("%Count%", m_PSWNode.GetNodeCount(false).ToString()));
				}
			}
			else
			{
				if (m_MsgShowSWNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SWNode, m_Message27.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_SWNode).ToString()));
				}
				if (m_MsgShowDevNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SDNode, m_Message28.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_SDNode).ToString()));
				}
				if (m_MsgShowPSWNode.Equals("1"))
				{
					m_TreeViewManager.SetNodeText(m_PSWNode, m_Message29.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_PSWNode).ToString()));
				}
			}
			m_DeviceFavoriteManager.HandleDeviceAddToFavorite(dev, e);
		}

		protected virtual void HandleDeviceRemoveFromFavorite(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Does nothing for a device that is not listed, so repeat reports are harmless. Otherwise
		/// it removes the device node, and also the type node when that holds only this device and
		/// empty type nodes are hidden. It then removes the device from the list and map, raises
		/// DeviceDetached, disposes the device and refreshes the counts.
		/// </summary>
		protected virtual void HandleDeviceLostContact(object sender, EventArgs e)
		{
			DeviceBase dev = sender as DeviceBase;
			if(dev == null)
				return;

			if(!m_FoundDevices.Contains(dev))
				return;

			if(!m_ShowEmptyTypeNode && (dev.TypeNode.Nodes.Count == 1))
			{
				m_TreeViewManager.RemoveNode(m_Node,dev.TypeNode);		//Type collection	
			}
			m_TreeViewManager.RemoveNode(m_Node,dev.GetNode());
			
			m_FoundDevices.Remove(dev);
			m_NodeToDevice.Remove(dev.GetNode());

			// Listeners run before the device is disposed.
			this.OnDeviceDetached(dev);
			dev.Dispose();


			if(m_FoundGrouping == GroupingMethod.None)
			{
				if (m_MsgShowSWNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SWNode, m_Message27.Replace("%Count%", m_SWNode.GetNodeCount(false).ToString()));
				}
				if (m_MsgShowDevNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SDNode, m_Message28.Replace("%Count%", m_SDNode.GetNodeCount(false).ToString()));
				}
				if (m_MsgShowPSWNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_PSWNode, m_Message29.Replace("%Count%", m_PSWNode.GetNodeCount(false).ToString()));
				}
			}
			else
			{
				if (m_MsgShowSWNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SWNode, m_Message27.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_SWNode).ToString()));
				}
				if (m_MsgShowDevNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SDNode, m_Message28.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_SDNode).ToString()));
				}
				if (m_MsgShowPSWNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_PSWNode, m_Message29.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_PSWNode).ToString()));
				}
			}
		}

		/// <summary>
		/// Both mapping forms are modal and receive the device that raised the request.
		/// </summary>
		protected virtual void HandleAutoMapDevice(object sender, EventArgs e)
		{
			DeviceBase dev = sender as DeviceBase;
			EDGPortMapAutoForm autoMapForm = new EDGPortMapAutoForm(m_AutomaticAnswerInstallation);
			autoMapForm.SetFormData(dev);
			autoMapForm.ShowDialog();
		}

		protected virtual void HandleManualMapDevice(object sender, EventArgs e)
		{
			DeviceBase dev = sender as DeviceBase;
			EDGPortMapManualForm manualMapForm = new EDGPortMapManualForm(m_AutomaticAnswerInstallation);
			manualMapForm.SetFormData(dev);
			manualMapForm.ShowDialog();
		}

		//Reset com Ports to default
		protected virtual void HandleRestoreVCOM(object sender, StringEventArgs e)
		{
			// Same pattern as import: the form is made here, the worker is started, and the form
			// is shown modally until the worker sets CanClose.
			m_ProgressForm = new ProgressCountingForm();
			m_ProgressForm.Caption = e.StringValue;
			m_ProgressForm.Info = m_MsgRestoreInfo;
			m_ProgressForm.CanCancel = false;
			m_ProgressForm.CanClose = false;

			new Thread(new ThreadStart(ThreadRestoreDefault)){Name = "ThreadRestoreDefault"}.Start();

			m_ProgressForm.ShowDialog(m_MainForm);
		}

		#endregion Event Handlers

		/// <summary>
		/// Counts the ports whose IsEDGVComPort is true. For each one whose model has a loaded
		/// sample, it resets the timing and line settings to that sample's defaults, clears the
		/// purge, read-timeout and SSL values, writes the port back and advances the bar. A port
		/// without a sample is skipped without advancing, so with four ports and one unknown model
		/// the bar ends at 3 of 4.
		/// </summary>
		private void ThreadRestoreDefault()
		{
			int edgVComPortCount = 0;
			int restoreCount = 0;
			string info;
			HostComPortEnumerator portEnumerator = m_LSPM.GetComPortEnumerator();
			DeviceBase deviceTypeSample = null;

			foreach(HostComPortInfo portInfo in portEnumerator)
			{
				if(portInfo.IsEDGVComPort)
				{
					edgVComPortCount++;
				}
			}

			m_ProgressForm.ConfigProgressBar(edgVComPortCount,0,10,ProgressBarStyle.Continuous);
			m_ProgressForm.UpdateProgressBar(restoreCount);

			foreach(HostComPortInfo hcp in portEnumerator)
			{
				if(hcp.IsEDGVComPort)
				{
					// Looked up by model alone, old table first.
					deviceTypeSample = this.GetTypeByID((ushort)hcp.Model);
					// A model with no loaded plugin has no defaults to restore; its port is left as it is.
					if(deviceTypeSample == null)
						continue;

					hcp.TcpRecvTimeout = deviceTypeSample.TcpRecvTimeout;			
					hcp.ConnDelay = deviceTypeSample.ConnDelay;			
					hcp.ConnTimeout = deviceTypeSample.ConnTimeout;
					hcp.InitDelay = deviceTypeSample.InitDelay;			
					hcp.CloseDelay = deviceTypeSample.CloseDelay;	

					hcp.BaudRate = deviceTypeSample.DefBaudrate;			
					hcp.Parity = deviceTypeSample.DefParity;
					hcp.DataBits = deviceTypeSample.DefDataBits;
					hcp.StopBits = deviceTypeSample.DefStopBits;
					hcp.FlowControl = deviceTypeSample.DefFlowControl;
					hcp.IgnorePurge = 0;
					hcp.EnableReadTimout = 0;
					hcp.ReadTimeout = 0;	
					hcp.EnableSSL = 0;

					//關於UpdateEDGComPort中serverPort可以用來辨斷ConfigServerPort,並select新舊檔案進行UpdateComPort
					portEnumerator.UpdateEDGComPort(hcp);
					
					m_ProgressForm.UpdateProgressBar(++restoreCount);

					info = m_MsgRestoreMessage.Replace("%Current%",restoreCount.ToString());
					info = info.Replace("%Total%",edgVComPortCount.ToString());
					m_ProgressForm.SetMessage(info);
				}
			}
			// Reloaded once, after all ports are written.
			m_LSPM.Reload();
			m_ProgressForm.CanClose = true;	
		}

		public virtual void StopRangeSearch()
		{
			//Both flag and stop action
			m_StopRangeSearch = true;
		}

		/// <summary>
		/// Returns true in every case, including when no detector exists yet.
		/// </summary>
		public virtual bool StopAutoDetect()
		{
            if (m_DeviceDetector != null)
            {
                m_DeviceDetector.Stop();
            }
			return true;
		}

		/// <summary>
		/// Needs the detector, which exists only after InitThread has run ExtraInit.
		/// </summary>
		public virtual void RequestBroadcast()
		{
			m_DeviceDetector.RequestBroadcast();
		}

		/// <summary>
		/// The device is not used; this is a full clear-and-search under the same time limit.
		/// </summary>
		public virtual void RefreshAfterAddToFavorite(DeviceBase device)
		{
			this.HandleClearAndSearch(null,null);
		}

		/// <summary>
		/// Refreshes the group counts, reinitialises the detector and broadcasts a query; outside
		/// lite mode it then waits 500 ms on the calling thread.
		/// </summary>
		public virtual void ManualDetect()
		{
			if(m_FoundGrouping == GroupingMethod.None)
			{
				if (m_MsgShowSWNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SWNode, m_Message27.Replace("%Count%", m_SWNode.GetNodeCount(false).ToString()));
				}
				if (m_MsgShowDevNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SDNode, m_Message28.Replace("%Count%", m_SDNode.GetNodeCount(false).ToString()));
				}
				if (m_MsgShowPSWNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_PSWNode, m_Message29.Replace("%Count%", m_PSWNode.GetNodeCount(false).ToString()));
				}
			}
			else
			{
				if (m_MsgShowSWNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SWNode, m_Message27.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_SWNode).ToString()));
				}
				if (m_MsgShowDevNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_SDNode, m_Message28.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_SDNode).ToString()));
				}
				if (m_MsgShowPSWNode.Equals("1"))
				{
				    m_TreeViewManager.SetNodeText(m_PSWNode, m_Message29.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_PSWNode).ToString()));
				}
			}
			m_DeviceDetector.ReInitDeviceDetector();
			m_DeviceDetector.BroadcastQueryCommand(null);
			if (!AdvWork.GetInstance().LiteMode)
				System.Threading.Thread.Sleep(500);
		}

		public virtual bool AddSpecificIP(IPAddress IP)
		{

			if(IPAddress.Any.ToString().CompareTo(IP.ToString()) == 0 ||
				IPAddress.Broadcast.ToString().CompareTo(IP.ToString()) == 0 ||
				IPAddress.Loopback.ToString().CompareTo(IP.ToString()) == 0 ||
				IPAddress.None.ToString().CompareTo(IP.ToString()) == 0)
				return false;

			// Each accepted address gets its own seeker, which reports to HandleDeviceFound.
			DeviceSeeker seeker = new DeviceSeeker(IP);
			seeker.DeviceFound += new DeviceFoundEventHandler(HandleDeviceFound);
			m_ActiveSeeker = seeker;
			seeker.Start();

			return true;
		}

		//這兩個是用來全部一起進行 LOCATE
		//只有他們由device所呼叫
		protected virtual void HandleGroupLocate(object sender, EventArgs e)
		{
			// Raised by a type sample, hooked in InitThread. Each child of the sample's type node
			// is looked up in m_NodeToDevice and told to locate itself.
			DeviceBase device = sender as DeviceBase;
			foreach(TreeNode node in device.TypeNode.Nodes)
			{
				DeviceBase dev = this.GetDeviceByNode(node);	//Get device by node
				dev.LocateDevice();
			}
		}

		//這兩個是用來全部一起進行 LOCATE
		//只有他們由device所呼叫
		protected virtual void HandleGroupStopLocate(object sender, EventArgs e)
		{
			// Same walk as above, telling each device to stop locating.
			DeviceBase device = sender as DeviceBase;
			foreach(TreeNode node in device.TypeNode.Nodes)
			{
				DeviceBase dev = this.GetDeviceByNode(node);	//Get device by node
				dev.StopLocateDevice();
			}
		}

		/// <summary>
		/// Claims a node when it is a group or root node, belongs to m_LSPM, is a type node,
		/// belongs to a found device, or has the same text as the unknown-device node.
		/// </summary>
		public virtual bool	ContainsNode(TreeNode hitNode)
		{
			if(hitNode == m_SWNode || hitNode == m_SDNode || hitNode == m_PSWNode)
				return true;

			if(hitNode == m_Node || 
				m_LSPM.ContainsNode(hitNode)
				)
				return true;
			if(this.GetTypeByNode(hitNode) != null)
				return true;
			foreach(DeviceBase dev in this.FoundDevices)
			{
				if(dev.ContainsNode(hitNode))
					return true;
			}

			TreeNode deviceNodeWithUnknowType = m_TreeViewManager.FindNodeByText(null,m_Message25);
			if(deviceNodeWithUnknowType != null && hitNode.Text.Equals(deviceNodeWithUnknowType.Text))
				return true;

			return false;
		}

		#region Properties

		/// <summary>
		/// Plugin subfolder under the startup folder; InitThread uses it for both the private bin
		/// path and the DLL search. HandleMenuImportDevice names the DeviceNew folder directly
		/// rather than through this property.
		/// </summary>
		public virtual string ManageFolderName
		{
			get{return "DeviceNew";}
		}

		/// <summary>
		/// Supplied by the owner after construction; the IP search, drag-and-drop and
		/// add-to-favourite paths call through it.
		/// </summary>
		public DeviceFavoriteManager FavoriteManager { set { m_DeviceFavoriteManager = value; } }
		
		public virtual bool Initiated
		{
			get	{return m_Initiated;}
		}

		/// <summary>
		/// Made once and reused for every root and group node. When m_MsgShowIcomArchitecture is
		/// "1", the picture is loaded from the resource folder. If that throws, the embedded image
		/// with the fixed name is read from the assembly of this object's runtime type.
		/// </summary>
		protected virtual System.Windows.Forms.Control Form
		{
			get
			{
				if(m_Form == null)
				{
					m_Form = new PictureBox();

					try
					{
						if (m_MsgShowIcomArchitecture.Equals("1"))
						{
						    m_Form.Image = new Bitmap(AdvResource.Path + m_IconPathIcomArchitecture);
						}
						else
						{
						    m_Form.Image = null;
						}
					}
					catch (Exception ex)
					{
						AdvLog.WriteLog(MsgLevel.High, ex.Message + ", filename:" + AdvResource.Path + m_IconPathIcomArchitecture);
						m_Form.Image = new Bitmap(this.GetType(), "images.diagram_1_out-1216.jpg");
					}
					m_Form.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
					m_Form.MinimumSize = new System.Drawing.Size(50,50);
				}
				return m_Form;
			}
		}

		/// <summary>
		/// Makes a new bitmap on each read. The fallback uses GetType(), the runtime type, so a
		/// subclass in another assembly looks for the resource in its own assembly.
		/// </summary>
		protected virtual Bitmap NodeIcon
		{
			get
			{
				try { return new Bitmap(AdvResource.Path + m_IconPathRoot); }
				catch (Exception ex)
				{
					AdvLog.WriteLog(MsgLevel.High, ex.Message + ", filename:" + AdvResource.Path + m_IconPathRoot);
					return new Bitmap(GetType(), "images.edgroot.ico");
				}
			}
		}

		#region IUserPlugin implemantation
		/// <summary>
		/// On a type node this shows a tooltip: the type name, then one line for each nonzero port
		/// count, in the order Ethernet, LAN, serial, SFP, combo, fiber. Example: 2 Ethernet and 4
		/// serial ports give three lines, the name, "2 Ethernet Port" and "4 Serial Port". Any
		/// other node is passed to every found device.
		/// </summary>
		public void TreeViewMouseMove(TreeNode node)
		{
            DeviceBase deviceType = GetTypeByNode(node);
            if (deviceType != null)
            {
                string strToolTips = deviceType.DeviceTypeName + "\n" +
				    (deviceType.EthRealAmount == 0 ? "" : deviceType.EthRealAmount + m_HpEthPort + "\n") +
				    (deviceType.LanPortAmount == 0 ? "" : deviceType.LanPortAmount + m_HpLanPort + "\n") +
				    (deviceType.ComPortAmount == 0 ? "" : deviceType.ComPortAmount + m_HpSerialPort + "\n") +
				    (deviceType.SFPPortAmount == 0 ? "" : deviceType.SFPPortAmount + m_HpSFPPort + "\n") +
				    (deviceType.ComboPortAmount == 0 ? "" : deviceType.ComboPortAmount + m_HpComboPort + "\n") +
				    (deviceType.FiberPortAmount == 0 ? "" : deviceType.FiberPortAmount + m_HpFiberPort);

                this.OnToolTipsMessage(strToolTips);
            }
            else
            {
                foreach (DeviceBase device in FoundDevices)
                {
                    device.TreeViewMouseMove(node);
                }
            }
		}

        /// <summary>
        /// While debug mode is off, only keys pressed with exactly Ctrl and Alt count. Each must
        /// match the next character of m_Secret; a letter's KeyCode equals its uppercase character
        /// code, so Keys.A is 65, the code of 'A'. A wrong key resets the index to 0, and keys
        /// without those modifiers leave it alone. After the last character, debug mode is switched
        /// on once and the statistics and image-dump buttons are added behind a separator.
        /// </summary>
        public void TreeViewKeyUp(object sender, KeyEventArgs e, TreeNode hitNode)
        {
            if (m_EnableSecretMode == false && e.Modifiers == (Keys.Control | Keys.Alt))
            {
                if ((int)e.KeyCode == m_Secret.ToCharArray()[m_SecretIndex])
                {
                    m_SecretIndex++;
                    if (m_SecretIndex == m_Secret.Length)
                    {
                        m_SecretIndex = 0;
                        m_EnableSecretMode = true;
                        ToolBarButton tb = new ToolBarButton();
                        tb.Style = ToolBarButtonStyle.Separator;
                        m_ToolBar.Buttons.Add(tb);
                        m_ToolBarButtonEvents.Add(AddToolBarButton("tbbStatisticsButton", "statistics.ico", "Debug Runtime Program Statistics"), new ToolBarButtonClickEventHandler(OnToolBarButtonStatisticsClick));
                        m_ToolBarButtonEvents.Add(AddToolBarButton("tbbDumpImageButton", "dumpimage.ico", "Dump device image file"), new ToolBarButtonClickEventHandler(OnToolBarButtonDumpImageClick));
                        MessageBox.Show("Please close utility if you are not the man who know how to operate in the mode.", "Be careful", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                else
                {
                    m_SecretIndex = 0;
                }
            }
        }

		//=============以下=============
		//這段code用來產生設定設定舊的Device/ D2xx等等的port。也用來expend他們用來作圖形介面
		public bool ContainsSettingsNode(TreeNode node)
		{
			// Identity comparison with the node made by SettingsNode.
			if(node == m_SettingsNode)
				return true;
			return false;
		}

		/// <summary>
		/// The node is not examined: one form per manager is made with m_DataNode on the first call
		/// and returned every time.
		/// </summary>
		public SettingFormBase GetSettingsFormByNode(TreeNode node)
		{
			if(m_SettingForm == null)
				m_SettingForm = new DeviceManagerSettingForm(m_DataNode);
			return m_SettingForm;
		}

		public virtual TreeNode SettingsNode
		{
			get
			{
				if(m_SettingsNode == null)
					m_SettingsNode = new TreeNode(m_Message24);
				return m_SettingsNode;
			}
		}

		/// <summary>
		/// Reads the grouping and moves existing nodes when it changed. For None, group nodes are
		/// cleared and each device node goes straight under its group node. For ByType, each device
		/// goes back under its type node and every type node with children is attached to its group
		/// node. It then adds or removes empty type nodes per ShowEmptyTypeNode (ByType only),
		/// refreshes the counts when all three group nodes exist, and reloads the expand, tracker
		/// and installation settings.
		/// </summary>
		public virtual void ApplySettings()
		{
			//=============以下=============
			//這段code用來產生config選畫面上的選項，包括treeview node，在extend時
			GroupingMethod oriGrouping = m_FoundGrouping;
			// The stored name is read with the current grouping as the default, so an unknown name
			// keeps the current grouping.
			m_FoundGrouping = GetGroupingFromString(
				m_DataNode["GroupingMethod"].GetString(m_FoundGrouping.ToString()),
				m_FoundGrouping);

			// Cleared on every call and set again only when this call switches to None.
			m_NonGroupNode = false;
			if(oriGrouping != m_FoundGrouping)
			{
				switch(m_FoundGrouping)
				{
					case GroupingMethod.None:
					{
						m_NonGroupNode = true;
						if (m_MsgShowDevNode.Equals("1"))
						{
						    if (this.m_SDNode != null) m_TreeViewManager.ClearNode(m_SDNode);
						}
						if (m_MsgShowSWNode.Equals("1"))
						{
						    if (this.m_SWNode != null) m_TreeViewManager.ClearNode(m_SWNode);
						}
						if (m_MsgShowPSWNode.Equals("1"))
						{
						    if (this.m_PSWNode != null) m_TreeViewManager.ClearNode(m_PSWNode);
						}

						foreach(DeviceBase dev in this.FoundDevices)
						{
							m_TreeViewManager.RemoveNodeSelf(dev.GetNode());
							m_TreeViewManager.RemoveNodeSelf(dev.TypeNode);

							if (dev.DeviceGroup == 1)
							{
								if (m_MsgShowSWNode.Equals("1"))
								{
								    m_TreeViewManager.AddNode(m_SWNode, dev.GetNode(), dev.DeviceTypeName + dev.Status, true, true);
								}
							}
                            else if (dev.DeviceGroup == 2)
                            {
                                if (m_MsgShowPSWNode.Equals("1"))
                                {
                                    m_TreeViewManager.AddNode(m_PSWNode, dev.GetNode(), dev.DeviceTypeName + dev.Status, true, true);
                                }
                            }
                            else
							{
								if (m_MsgShowDevNode.Equals("1"))
								{
								    m_TreeViewManager.AddNode(m_SDNode, dev.GetNode(), dev.DeviceTypeName + dev.Status, true, true);
								}
							}
						}
						break;
					}
					case GroupingMethod.ByType:
					{
						foreach(DeviceBase dev in this.FoundDevices)
						{
							m_TreeViewManager.RemoveNodeSelf(dev.GetNode());
							m_TreeViewManager.AddNode(dev.TypeNode, dev.GetNode(), dev.DeviceTypeName + dev.Status, true, false);
						}
						foreach(DeviceBase dev in m_SupportDeviceTypeNew.Values)
						{
							if(dev.TypeNode.Nodes.Count > 0)
							{
                                if (dev.DeviceGroup == 1)
								{
									if (m_MsgShowSWNode.Equals("1"))
									{
									    m_TreeViewManager.AddNode(m_SWNode, dev.TypeNode, dev.DeviceTypeName, true, false);
									}
								}
                                else if (dev.DeviceGroup == 2)
                                {
                                    if (m_MsgShowPSWNode.Equals("1"))
                                    {
                                        m_TreeViewManager.AddNode(m_PSWNode, dev.TypeNode, dev.DeviceTypeName, true, false);
                                    }
                                }
                                else
								{
									if (m_MsgShowDevNode.Equals("1"))
									{
									    m_TreeViewManager.AddNode(m_SDNode, dev.TypeNode, dev.DeviceTypeName, true, false);
									}
								}
							}
						}
						foreach(DeviceBase dev in m_SupportDeviceTypeOld.Values)
						{
							if(dev.TypeNode.Nodes.Count > 0)
							{
                                if (dev.DeviceGroup == 1)
								{
									if (m_MsgShowSWNode.Equals("1"))
									{
									    m_TreeViewManager.AddNode(m_SWNode, dev.TypeNode, dev.DeviceTypeName, true, false);
									}
								}
                                else if (dev.DeviceGroup == 2)
                                {
                                    if (m_MsgShowPSWNode.Equals("1"))
                                    {
                                        m_TreeViewManager.AddNode(m_PSWNode, dev.TypeNode, dev.DeviceTypeName, true, false);
                                    }
                                }
                                else
								{
									if (m_MsgShowDevNode.Equals("1"))
									{
									    m_TreeViewManager.AddNode(m_SDNode, dev.TypeNode, dev.DeviceTypeName, true, false);
									}
								}
							}
						}
						break;
					}
				}// switch
			}
			
			this.m_ShowEmptyTypeNode = m_DataNode["ShowEmptyTypeNode"].GetBoolean(this.m_ShowEmptyTypeNode);
			if(m_FoundGrouping == GroupingMethod.ByType)
			{
				foreach(DeviceBase dev in m_SupportDeviceTypeNew.Values)
				{
					// TypeNode.TreeView is null when the node is in no tree, so only detached type
					// nodes are added and only attached, empty ones are removed.
					if(m_ShowEmptyTypeNode && dev.TypeNode.TreeView == null)
					{
                        if (dev.DeviceGroup == 1)
						{
							if (m_MsgShowSWNode.Equals("1"))
							{
							    m_TreeViewManager.AddNode(m_SWNode, dev.TypeNode, dev.DeviceTypeName, true, true);
							}
						}
                        else if (dev.DeviceGroup == 2)
                        {
                            if (m_MsgShowPSWNode.Equals("1"))
                            {
                                m_TreeViewManager.AddNode(m_PSWNode, dev.TypeNode, dev.DeviceTypeName, true, true);
                            }
                        }
                        else
						{
							if (m_MsgShowDevNode.Equals("1"))
							{
							    m_TreeViewManager.AddNode(m_SDNode, dev.TypeNode, dev.DeviceTypeName, true, true);
							}
						}
					}
					else if(! m_ShowEmptyTypeNode && dev.TypeNode.TreeView != null && dev.TypeNode.Nodes.Count == 0)
					{
						m_TreeViewManager.RemoveNodeSelf(dev.TypeNode);
					}
				}
				foreach(DeviceBase dev in m_SupportDeviceTypeOld.Values)
				{
					if(m_ShowEmptyTypeNode && dev.TypeNode.TreeView == null)
					{
                        if (dev.DeviceGroup == 1)
						{
							if (m_MsgShowSWNode.Equals("1"))
							{
							    m_TreeViewManager.AddNode(m_SWNode, dev.TypeNode, dev.DeviceTypeName, true, true);
							}
						}
                        else if (dev.DeviceGroup == 2)
                        {
                            if (m_MsgShowPSWNode.Equals("1"))
                            {
                                m_TreeViewManager.AddNode(m_PSWNode, dev.TypeNode, dev.DeviceTypeName, true, true);
                            }
                        }
                        else
						{
							if (m_MsgShowDevNode.Equals("1"))
							{
							    m_TreeViewManager.AddNode(m_SDNode, dev.TypeNode, dev.DeviceTypeName, true, true);
							}
						}
					}
					else if(! m_ShowEmptyTypeNode && dev.TypeNode.TreeView != null && dev.TypeNode.Nodes.Count == 0)
					{
						m_TreeViewManager.RemoveNodeSelf(dev.TypeNode);
					}
				}
			}
			//以上為產生畫面中的treeview node
			//=============以上=============

			if(m_SWNode != null && m_SDNode != null && m_PSWNode != null)
			{
			    // Counts are refreshed only when all three group nodes exist, that is, when all
			    // three show flags were "1" at construction.
			    if (m_FoundGrouping == GroupingMethod.None)
			    {
			        if (m_MsgShowSWNode.Equals("1"))
			        {
			            m_TreeViewManager.SetNodeText(m_SWNode, m_Message27.Replace("%Count%", m_SWNode.GetNodeCount(false).ToString()));
			        }
			        if (m_MsgShowDevNode.Equals("1"))
			        {
			            m_TreeViewManager.SetNodeText(m_SDNode, m_Message28.Replace("%Count%", m_SDNode.GetNodeCount(false).ToString()));
			        }
			        if (m_MsgShowPSWNode.Equals("1"))
			        {
			            m_TreeViewManager.SetNodeText(m_PSWNode, m_Message29.Replace("%Count%", m_PSWNode.GetNodeCount(false).ToString()));
			        }
			    }
			    else
			    {
			        if (m_MsgShowSWNode.Equals("1"))
			        {
			            m_TreeViewManager.SetNodeText(m_SWNode, m_Message27.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_SWNode).ToString()));
			        }
			        if (m_MsgShowDevNode.Equals("1"))
			        {
			            m_TreeViewManager.SetNodeText(m_SDNode, m_Message28.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_SDNode).ToString()));
			        }
			        if (m_MsgShowPSWNode.Equals("1"))
			        {
			            m_TreeViewManager.SetNodeText(m_PSWNode, m_Message29.Replace("%Count%", m_TreeViewManager.GetChildTotalCount(m_PSWNode).ToString()));
			        }
			    }
			}
			
			
			m_ExpandFoundDevice = m_DataNode["ExpandFoundDevice"].GetBoolean(m_ExpandFoundDevice);

			// The detector is null during the constructor's call; once it exists, it applies its
			// own settings here.
			if(m_DeviceDetector != null)
				m_DeviceDetector.ApplySettings();

			// Same keys and defaults, 10 and 3, as in Initiate.
			DeviceTracker.Instance.TrackPeriod = m_DataNode["DeviceTrackerPeriod"].GetInt32(10);
			DeviceTracker.Instance.MaxFailCount =m_DataNode["DeviceTrackerMaxFailCount"].GetInt32(3);

			m_AutomaticAnswerInstallation = m_DataNode["AutomaticAnswerInstallation"].GetBoolean(m_AutomaticAnswerInstallation);
		}

		//Device favorite manager
		public virtual bool	CanDragNode(TreeNode dragNode)
		{
			//Only favorite device and unfavorite device can be drag'n'dropped.
			if(this.GetDeviceByNode(dragNode) != null)
				return true;
			// Found devices can always be dragged; any other node is left to the favourites
			// manager.
			return m_DeviceFavoriteManager.CanDragNode(dragNode);
		}

		public virtual bool IsDropAccept(TreeNode sourceNode,TreeNode targetNode)
		{
			//Only unfavorite device can be dropped under favorite device tree.
			if(m_DeviceFavoriteManager.IsDropAccept(sourceNode,targetNode))
				return true;
			return false;
		}

		public virtual void DragNDropNode(TreeNode sourceNode,TreeNode targetNode)
		{
			// A found device is handed over as a device object; any other accepted node is handed
			// over as a tree node.
			if(this.IsDropAccept(sourceNode,targetNode))
			{
				DeviceBase dev = GetDeviceByNode(sourceNode);
				if(dev != null)
				{
					m_DeviceFavoriteManager.DragNDropNode(dev,targetNode);
				}
				else
				{
					m_DeviceFavoriteManager.DragNDropNode(sourceNode,targetNode);
				}
			}
		}
		#endregion IUserPlugin implemantation
		#endregion Properties
	}
}
