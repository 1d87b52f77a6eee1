/*
 * The constructor only builds the window's controls. Loading the window starts a background thread
 * that creates the device manager and the favourites manager, links them, starts discovery and
 * adds the settings branch to the tree. Most tree and toolbar handlers return early until that
 * thread sets m_Initiated. Status and tooltip messages from the managers can arrive on other
 * threads, so they are posted to the UI thread with BeginInvoke. Closing the window waits for the
 * init thread, then disposes the favourites manager before the device manager.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using EDGCommon;

namespace SelvoNix
{
	/////////////////////////////////////////////////
	// class MainForm
	/////////////////////////////////////////////////
	/// <summary>
	/// The main window: menu, toolbar, device tree, content panel and status bar. It creates
	/// DeviceManager and DeviceFavoriteManager on the settings root and passes the tree events
	/// on to them.
	/// </summary>
	public class MainForm : Form, IMainForm
	{
		#region Member Variables

		#region Messages
		/// <summary>
		/// These literals are the fallback texts passed to GetString. Because the fields are
		/// static, each new MainForm reads its translation over the value the previous one stored.
		/// </summary>
		private static string m_Message1 = "SelvoNix";
		private static string m_Message2 = "&File";
		private static string m_Message3 = "E&xit";
		private static string m_Message4 = "&Help";
		private static string m_Message5 = "&About";
		/// <summary>
		/// HandleMenuAbout fills the %ProductName% and %Version% placeholders.
		/// </summary>
		private static string m_Message6 = "%ProductName% version %Version%";
		private static string m_Message7 = "Settings";
		private static string m_Message8 = "Ready";
		#endregion Messages

		private MainMenu			m_MainMenu;
		private ToolBar				m_ToolBar;
		private ImageList			m_ToolBarImageList;
		private TreeView			m_TreeView;
		private AdvTreeViewManager	m_TreeViewManager;
		private Splitter			m_Splitter;
		private Panel				m_RightPanel;
		private Panel				m_MainPanel;
		private RichTextBox			m_HelpRichTextBox;
		private StatusStrip			m_StatusStrip;
		private ToolStripStatusLabel	m_StatusLabel;
		private ToolStripProgressBar	m_ProgressBar;
		private ToolTip				m_ToolTip;

		/// <summary>
		/// The settings root. Both managers receive it, and InitiateManagers reads the auto-answer
		/// flag from it.
		/// </summary>
		private AdvDataNode			m_DataNode;
		private DeviceManager		m_DeviceManager;
		private DeviceFavoriteManager	m_DeviceFavoriteManager;
		private TreeNode			m_SettingsRootNode;
		/// <summary>
		/// The node under the pointer when it last moved, so tooltip work runs only when the
		/// pointer reaches a different node.
		/// </summary>
		private TreeNode			m_MouseOverNode;
		/// <summary>
		/// Set on the first call so DisposeManagers runs once, even if it is reached again.
		/// </summary>
		private bool				m_ManagersDisposed;
		private Thread				m_InitThread;
		/// <summary>
		/// Volatile because the init thread writes it and the UI thread's handlers read it.
		/// </summary>
		private volatile bool		m_Initiated;
		#endregion Member Variables

		public MainForm(AdvDataNode dataNode)
		{
			// The messages must be loaded before InitializeComponent, which uses them as the menu,
			// status and title texts.
			AdvDataNode langMessageNode = AdvLanguage.GetDataNode("MainForm");
			m_Message1 = langMessageNode["Message1"].GetString(m_Message1);
			m_Message2 = langMessageNode["Message2"].GetString(m_Message2);
			m_Message3 = langMessageNode["Message3"].GetString(m_Message3);
			m_Message4 = langMessageNode["Message4"].GetString(m_Message4);
			m_Message5 = langMessageNode["Message5"].GetString(m_Message5);
			m_Message6 = langMessageNode["Message6"].GetString(m_Message6);
			m_Message7 = langMessageNode["Message7"].GetString(m_Message7);
			m_Message8 = langMessageNode["Message8"].GetString(m_Message8);

			m_DataNode = dataNode;
			InitializeComponent();
		}

		/// <summary>
		/// The managers are initiated on a thread of their own once the window exists: DeviceManager
		/// posts its menu and toolbar work to the window and its tree work goes through the tree
		/// manager, while its initiation thread, which it waits for, also works on the tree.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The thread is marked as background so it cannot keep the process alive after the
			// window is gone.
			m_InitThread = new Thread(new ThreadStart(InitiateManagers));
			m_InitThread.Name = "MainFormInitThread";
			m_InitThread.IsBackground = true;
			m_InitThread.Start();
		}

		private void InitiateManagers()
		{
			// This runs on the init thread, not the UI thread.
			m_DeviceManager = new DeviceManager(m_DataNode);
			m_DeviceManager.StatusMessage += new StringEventHandler(UpdateStatusBarMessage);
			m_DeviceManager.ToolTipsMessage += new StringEventHandler(HandleToolTipsMessage);
			m_DeviceManager.Initiate(this);

			// The settings key is the device manager's ToString with dots turned into underscores,
			// so a name like A.B reads the child A_B. The flag is true when the setting is absent.
			bool automaticAnswerInstallation = m_DataNode[m_DeviceManager.ToString().Replace('.', '_')]["AutomaticAnswerInstallation"].GetBoolean(true);
			m_DeviceFavoriteManager = new DeviceFavoriteManager(m_DeviceManager, m_DataNode, automaticAnswerInstallation);
			m_DeviceFavoriteManager.StatusMessage += new StringEventHandler(UpdateStatusBarMessage);
			m_DeviceFavoriteManager.ToolTipsMessage += new StringEventHandler(HandleToolTipsMessage);
			m_DeviceFavoriteManager.Initiate(this);
			// Discovery lists devices once the favourites are loaded, so a favourite shows only in its group.
			m_DeviceManager.FavoriteManager = m_DeviceFavoriteManager;
			m_DeviceManager.RequestBroadcast();

			m_SettingsRootNode = new TreeNode(m_Message7);
			// A null parent makes the settings node a root of the tree.
			m_TreeViewManager.AddNode(null, m_SettingsRootNode, null, false, false);
			m_TreeViewManager.AddNode(m_SettingsRootNode, m_DeviceManager.SettingsNode, null, false, true);
			// Set last, so the handlers never see a manager field that is still null or a settings
			// branch that is half built.
			m_Initiated = true;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// The controls are added in reverse docking order: the status strip, added last, docks
		/// first at the bottom, then the toolbar at the top, then the tree and splitter at the
		/// left, and the right panel fills the rest. Inside the right panel, the help box docks at
		/// the bottom before the main panel fills.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_MainMenu = new MainMenu();
			this.m_ToolBar = new ToolBar();
			this.m_ToolBarImageList = new ImageList();
			this.m_TreeView = new TreeView();
			this.m_Splitter = new Splitter();
			this.m_RightPanel = new Panel();
			this.m_MainPanel = new Panel();
			this.m_HelpRichTextBox = new RichTextBox();
			this.m_StatusStrip = new StatusStrip();
			this.m_StatusLabel = new ToolStripStatusLabel();
			this.m_ProgressBar = new ToolStripProgressBar();
			this.m_ToolTip = new ToolTip();

			// Main menu: DeviceManager inserts its menu before the last item, so Help stays last.
			MenuItem miFile = new MenuItem(m_Message2);
			miFile.Name = "miFile";
			miFile.MenuItems.Add(m_Message3, new EventHandler(HandleMenuExit));
			MenuItem miHelp = new MenuItem(m_Message4);
			miHelp.Name = "miHelp";
			miHelp.MenuItems.Add(m_Message5, new EventHandler(HandleMenuAbout));
			this.m_MainMenu.MenuItems.Add(miFile);
			this.m_MainMenu.MenuItems.Add(miHelp);

			// Toolbar: DeviceManager appends its buttons and their images.
			this.m_ToolBarImageList.ColorDepth = ColorDepth.Depth32Bit;
			this.m_ToolBarImageList.ImageSize = new Size(16, 16);
			this.m_ToolBar.ImageList = this.m_ToolBarImageList;
			this.m_ToolBar.Appearance = ToolBarAppearance.Flat;
			this.m_ToolBar.ShowToolTips = true;
			this.m_ToolBar.Dock = DockStyle.Top;
			this.m_ToolBar.ButtonClick += new ToolBarButtonClickEventHandler(HandleToolBarButtonClick);

			// Tree
			this.m_TreeView.Dock = DockStyle.Left;
			this.m_TreeView.Width = 280;
			this.m_TreeView.HideSelection = false;
			this.m_TreeView.AllowDrop = true;
			this.m_TreeView.AfterSelect += new TreeViewEventHandler(HandleTreeViewAfterSelect);
			this.m_TreeView.MouseUp += new MouseEventHandler(HandleTreeViewMouseUp);
			this.m_TreeView.MouseMove += new MouseEventHandler(HandleTreeViewMouseMove);
			this.m_TreeView.KeyUp += new KeyEventHandler(HandleTreeViewKeyUp);
			this.m_TreeView.ItemDrag += new ItemDragEventHandler(HandleTreeViewItemDrag);
			this.m_TreeView.DragOver += new DragEventHandler(HandleTreeViewDragOver);
			this.m_TreeView.DragDrop += new DragEventHandler(HandleTreeViewDragDrop);
			this.m_TreeViewManager = new AdvTreeViewManager(this.m_TreeView);

			this.m_Splitter.Dock = DockStyle.Left;

			// Content panel with the help text below it
			this.m_MainPanel.Dock = DockStyle.Fill;
			this.m_MainPanel.AutoScroll = true;
			this.m_HelpRichTextBox.Dock = DockStyle.Bottom;
			this.m_HelpRichTextBox.Height = 60;
			this.m_HelpRichTextBox.ReadOnly = true;
			this.m_RightPanel.Dock = DockStyle.Fill;
			this.m_RightPanel.Controls.Add(this.m_MainPanel);
			this.m_RightPanel.Controls.Add(this.m_HelpRichTextBox);

			// Status bar
			this.m_StatusLabel.Spring = true;
			this.m_StatusLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.m_StatusLabel.Text = m_Message8;
			this.m_ProgressBar.Size = new Size(160, 16);
			this.m_StatusStrip.Items.Add(this.m_StatusLabel);
			this.m_StatusStrip.Items.Add(this.m_ProgressBar);

			this.Controls.Add(this.m_RightPanel);
			this.Controls.Add(this.m_Splitter);
			this.Controls.Add(this.m_TreeView);
			this.Controls.Add(this.m_ToolBar);
			this.Controls.Add(this.m_StatusStrip);
			this.Menu = this.m_MainMenu;
			this.ClientSize = new Size(900, 600);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = m_Message1;
		}
		#endregion

		#region IMainForm
		/// <summary>
		/// The managers use these members to add their menus, buttons, tree nodes and pages to the
		/// window.
		/// </summary>
		public Form Form
		{
			get { return this; }
		}

		public MainMenu MainMenu
		{
			get { return m_MainMenu; }
		}

		public ToolBar ToolBar
		{
			get { return m_ToolBar; }
		}

		public AdvTreeViewManager AdvTreeViewManager
		{
			get { return m_TreeViewManager; }
		}

		public Panel MainPanel
		{
			get { return m_MainPanel; }
		}

		public RichTextBox HelpRichTextBox
		{
			get { return m_HelpRichTextBox; }
		}

		public void UpdateProgressBar(object sender, UpdateProgressBarEventArgs e)
		{
			if (this.InvokeRequired)
			{
				// BeginInvoke posts the call and returns at once, so the calling thread never
				// waits for the UI.
				this.BeginInvoke(new EventHandler<UpdateProgressBarEventArgs>(UpdateProgressBar), new object[] { sender, e });
				return;
			}
			m_ProgressBar.Minimum = e.Minimum;
			m_ProgressBar.Maximum = e.Maximum;
			m_ProgressBar.Step = e.Step;
			// The value is clamped because the progress bar throws ArgumentOutOfRangeException
			// outside Minimum..Maximum. For example, Minimum 0, Maximum 100 and Value 120 shows
			// 100.
			m_ProgressBar.Value = Math.Max(e.Minimum, Math.Min(e.Maximum, e.Value));
		}

		public void UpdateStatusBarMessage(object sender, StringEventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new StringEventHandler(UpdateStatusBarMessage), new object[] { sender, e });
				return;
			}
			m_StatusLabel.Text = e.StringValue;
		}
		#endregion IMainForm

		#region Properties
		/// <summary>
		/// True once both managers are initiated.
		/// </summary>
		public bool Initiated
		{
			get { return m_Initiated; }
		}

		public DeviceManager DeviceManager
		{
			get { return m_DeviceManager; }
		}

		public DeviceFavoriteManager DeviceFavoriteManager
		{
			get { return m_DeviceFavoriteManager; }
		}

		public TreeView TreeView
		{
			get { return m_TreeView; }
		}

		public string StatusText
		{
			get { return m_StatusLabel.Text; }
		}

		/// <summary>
		/// Reads the one tooltip that is set on the whole tree control.
		/// </summary>
		public string ToolTipText
		{
			get { return m_ToolTip.GetToolTip(m_TreeView); }
		}
		#endregion

		#region Event Handlers
		protected override void OnClosed(EventArgs e)
		{
			// The managers are released before the base close logic runs.
			DisposeManagers();
			base.OnClosed(e);
		}

		/// <summary>
		/// The favourites are saved by their manager's Dispose, which needs the devices still
		/// alive, so it goes first. The periodic detection stops with the window.
		/// </summary>
		private void DisposeManagers()
		{
			if (m_ManagersDisposed)
				return;
			m_ManagersDisposed = true;
			if (m_InitThread != null)
				m_InitThread.Join(60000);
			// Either manager can still be null if initiation never got that far.
			if (m_DeviceFavoriteManager != null)
				m_DeviceFavoriteManager.Dispose();
			if (m_DeviceManager != null)
			{
				// Detection is stopped before the device manager is disposed.
				m_DeviceManager.StopAutoDetect();
				m_DeviceManager.Dispose();
			}
		}

		private void HandleMenuExit(object sender, EventArgs e)
		{
			this.Close();
		}

		private void HandleMenuAbout(object sender, EventArgs e)
		{
			string msg = m_Message6.Replace("%ProductName%", m_Message1);
			msg = msg.Replace("%Version%", Assembly.GetExecutingAssembly().GetName().Version.ToString());
			// The caption is the About menu text with its & accelerator marker removed, so
			// "&About" becomes "About".
			MessageBox.Show(this, msg, m_Message5.Replace("&", ""));
		}

		private void HandleToolBarButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (!m_Initiated)
				return;
			// Every click goes to both managers, the device manager first.
			m_DeviceManager.OnToolBarButtonClick(sender, e);
			m_DeviceFavoriteManager.OnToolBarButtonClick(sender, e);
		}

		private void HandleToolTipsMessage(object sender, StringEventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new StringEventHandler(HandleToolTipsMessage), new object[] { sender, e });
				return;
			}
			// The tooltip belongs to the whole tree control, not to a single node.
			m_ToolTip.SetToolTip(m_TreeView, e.StringValue);
		}

		/// <summary>
		/// The settings page, a node of DeviceManager or a node of the favourites fills the content
		/// panel.
		/// </summary>
		private void HandleTreeViewAfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeNode node = e.Node;
			Control form = null;
			if (!m_Initiated)
				return;
			// Settings nodes are checked first, then device nodes, then favourite nodes. A node
			// that matches none leaves the panel empty.
			if (m_DeviceManager.ContainsSettingsNode(node))
			{
				SettingFormBase settingForm = m_DeviceManager.GetSettingsFormByNode(node);
				DeviceManagerSettingForm deviceManagerSettingForm = settingForm as DeviceManagerSettingForm;
				if (deviceManagerSettingForm != null)
				{
					// Removing the handler before adding it keeps one subscription, however often
					// the same page is selected. Removing a handler that was never added does
					// nothing.
					deviceManagerSettingForm.SettingsApplied -= new EventHandler(HandleDeviceManagerSettingsApplied);
					deviceManagerSettingForm.SettingsApplied += new EventHandler(HandleDeviceManagerSettingsApplied);
				}
				form = settingForm;
			}
			else if (m_DeviceManager.ContainsNode(node))
			{
				form = m_DeviceManager.GetFormByNode(node);
			}
			else if (m_DeviceFavoriteManager.ContainsNode(node))
			{
				form = m_DeviceFavoriteManager.GetFormByNode(node);
			}

			m_MainPanel.SuspendLayout();
			// Clear removes the previous page without disposing it, so the same control can be
			// shown again later.
			m_MainPanel.Controls.Clear();
			if (form != null)
			{
				Form topLevelForm = form as Form;
				if (topLevelForm != null)
				{
					// A form cannot be added to a control collection while TopLevel is true, so it
					// is embedded as a borderless child.
					topLevelForm.TopLevel = false;
					topLevelForm.FormBorderStyle = FormBorderStyle.None;
				}
				form.Dock = DockStyle.Fill;
				m_MainPanel.Controls.Add(form);
				form.Show();
			}
			m_MainPanel.ResumeLayout();
		}

		private void HandleDeviceManagerSettingsApplied(object sender, EventArgs e)
		{
			m_DeviceManager.ApplySettings();
		}

		private void HandleTreeViewMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;

			TreeNode node = m_TreeView.GetNodeAt(e.X, e.Y);
			if (node == null)
				return;
			// The clicked node is selected first, so AfterSelect shows its page and the menu acts
			// on that node.
			m_TreeView.SelectedNode = node;

			ContextMenu menu = GetContextMenuByNode(node);
			if (menu != null)
				menu.Show(m_TreeView, new Point(e.X, e.Y));
		}

		/// <summary>
		/// The menu the right button shows for a node: DeviceManager's for its nodes, else the
		/// favourites'.
		/// </summary>
		public ContextMenu GetContextMenuByNode(TreeNode node)
		{
			if (!m_Initiated)
				return null;
			// The device manager is asked first, so its menu wins for any node that both managers
			// contain.
			if (m_DeviceManager.ContainsNode(node))
				return m_DeviceManager.GetContextMenuByNode(node);
			if (m_DeviceFavoriteManager.ContainsNode(node))
				return m_DeviceFavoriteManager.GetContextMenuByNode(node);
			return null;
		}

		private void HandleTreeViewMouseMove(object sender, MouseEventArgs e)
		{
			TreeNode node = m_TreeView.GetNodeAt(e.X, e.Y);
			// Moves within the same node do nothing. Before initiation the last node is not
			// updated either.
			if (node == m_MouseOverNode || !m_Initiated)
				return;
			m_MouseOverNode = node;
			// Clears the old text so it does not linger. A manager can set new text through
			// ToolTipsMessage.
			m_ToolTip.SetToolTip(m_TreeView, null);
			if (node == null)
				return;
			m_DeviceManager.TreeViewMouseMove(node);
			m_DeviceFavoriteManager.TreeViewMouseMove(node);
		}

		private void HandleTreeViewKeyUp(object sender, KeyEventArgs e)
		{
			TreeNode node = m_TreeView.SelectedNode;
			if (!m_Initiated)
				return;
			// The device manager is called even when nothing is selected. The favourites manager
			// is called only when a node is selected.
			m_DeviceManager.TreeViewKeyUp(sender, e, node);
			if (node != null)
				m_DeviceFavoriteManager.TreeViewKeyUp(sender, e, node);
		}

		private void HandleTreeViewItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeNode node = e.Item as TreeNode;
			// Only nodes the device manager allows can be dragged, and only as a move.
			if (node != null && m_Initiated && m_DeviceManager.CanDragNode(node))
				m_TreeView.DoDragDrop(node, DragDropEffects.Move);
		}

		private void HandleTreeViewDragOver(object sender, DragEventArgs e)
		{
			// GetData gives null when the dragged data holds no TreeNode.
			TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
			// The event's coordinates are screen coordinates, so they are converted to the tree's
			// client coordinates before the hit test.
			TreeNode targetNode = m_TreeView.GetNodeAt(m_TreeView.PointToClient(new Point(e.X, e.Y)));
			if (sourceNode != null && targetNode != null && sourceNode != targetNode && m_DeviceManager.IsDropAccept(sourceNode, targetNode))
				e.Effect = DragDropEffects.Move;
			else
				e.Effect = DragDropEffects.None;
		}

		private void HandleTreeViewDragDrop(object sender, DragEventArgs e)
		{
			TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
			TreeNode targetNode = m_TreeView.GetNodeAt(m_TreeView.PointToClient(new Point(e.X, e.Y)));
			if (sourceNode == null || targetNode == null || sourceNode == targetNode)
				return;
			// Only the device manager handles drops.
			m_DeviceManager.DragNDropNode(sourceNode, targetNode);
		}
		#endregion Event Handlers
	}
}
