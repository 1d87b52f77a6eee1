using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using SelvoNix;
using Xunit;

// One program (sockets, device tracker, socket dispatcher) at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelvoNix.Tests
{
	/// <summary>
	/// Runs the program's own start (Program.CreateMainForm with a settings file) on the tests' one
	/// STA thread and lets a test act on that UI thread. The program's folder is the test bin
	/// folder: plugins in DeviceNew/, icons in Resource/.
	/// </summary>
	public sealed class TestProgram : IDisposable
	{
		public const int DefaultTimeout = 60000;

		private readonly ManualResetEvent m_Shown = new ManualResetEvent(false);
		private readonly ManualResetEvent m_Closed = new ManualResetEvent(false);
		private string m_TempFolder;
		private static ManualResetEvent s_PreviousClosed;
		private static readonly BlockingCollection<Action> s_UiWork = new BlockingCollection<Action>();
		private Exception m_StartError;
		private static Exception s_WindowSystemError;

		public MainForm Form { get; private set; }
		public string SettingsFile { get; private set; }

		[DllImport("__Internal")]
		private static extern int mono_runtime_set_main_args(int argc, string[] argv);

		/// <summary>
		/// Under a test host, Application.ExecutablePath (from the command line) names the host.
		/// The program finds its plugins beside, and compares their version with, its executable,
		/// so the process is given SelvoNix.exe in the test bin folder as its command.
		/// </summary>
		static TestProgram()
		{
			if (Type.GetType("Mono.Runtime") != null)
				mono_runtime_set_main_args(1, new string[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelvoNix.exe") });
			// A test that restarts the program runs two programs in its process, so pool threads that
			// the earlier program left waiting (a detection round waits up to two periods for its sends)
			// add to this program's; the pool starts enough threads at once that it is not starved.
			ThreadPool.SetMinThreads(64, 64);
			// Mono's file dialog may open on the Desktop place it remembers (~/.mono/mwf_config); on a
			// machine without that folder it shows an error box over the dialog that no test answers.
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
			// One UI thread runs the programs one after the other, as the process's only UI
			// thread runs the real one: Mono posts a quit that misses its window to the queue of
			// the thread that first used the window system.
			Thread thread = new Thread(delegate ()
			{
				try
				{
					new Control().CreateControl();
				}
				catch (Exception ex)
				{
					// e.g. no display: the X server refuses clients while it resets (README: -noreset)
					s_WindowSystemError = ex;
					return;
				}
				foreach (Action work in s_UiWork.GetConsumingEnumerable())
					work();
			});
			thread.Name = "TestProgramUI";
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		/// <summary>
		/// Starts the program on a fresh copy of the loopback settings.
		/// </summary>
		public TestProgram()
			: this(null, null)
		{
		}

		private TestProgram(string settingsFile, string tempFolder)
		{
			if (settingsFile == null)
			{
				tempFolder = Path.Combine(Path.GetTempPath(), "SelvoNix.Tests." + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(tempFolder);
				settingsFile = Path.Combine(tempFolder, Program.SettingsFileName);
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "loopback.settings.xml"), settingsFile);
			}
			SettingsFile = settingsFile;
			m_TempFolder = tempFolder;
			try
			{
				if (s_PreviousClosed != null && !s_PreviousClosed.WaitOne(60000))
					throw new TimeoutException("The previous program did not close.");
				s_PreviousClosed = m_Closed;
				s_UiWork.Add(Run);
				if (!m_Shown.WaitOne(60000))
					throw new TimeoutException("The main window did not show.", s_WindowSystemError);
				if (m_StartError != null)
					throw new Exception("The program's start failed.", m_StartError);
				if (!WaitFor(() => Form.Initiated, 60000))
					throw new TimeoutException("The managers were not initiated.");
			}
			catch (Exception)
			{
				Dispose();
				throw;
			}
		}

		private void Run()
		{
			try
			{
				Form = Program.CreateMainForm(SettingsFile);
				Form.Shown += delegate { m_Shown.Set(); };
				// Under Mono the loop misses its quit when the window is gone before the quit is
				// posted; a window closed for two seconds ends it here.
				ApplicationContext context = new ApplicationContext(Form);
				System.Windows.Forms.Timer exit = new System.Windows.Forms.Timer() { Interval = 1000 };
				int closedTicks = 0;
				exit.Tick += delegate
				{
					if (Form.IsDisposed && ++closedTicks == 2)
					{
						context.MainForm = null;
						Application.ExitThread();
					}
				};
				exit.Start();
				Application.Run(context);
				exit.Dispose();
				// The closed program's fonts and graphics are freed now, while nothing draws: one run
				// crashed in libgdiplus (a pango double free as a drawing object was freed).
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			catch (Exception ex)
			{
				m_StartError = ex;
				m_Shown.Set();
			}
			finally
			{
				m_Closed.Set();
			}
		}

		#region UI thread
		/// <summary>
		/// Runs func on the UI thread and returns its result; throws TimeoutException when the UI
		/// thread does not get to it within a minute (a blocked program fails the test).
		/// </summary>
		public T Invoke<T>(Func<T> func)
		{
			if (!Form.InvokeRequired)
				return func();
			IAsyncResult result = BeginOnUiThread(func);
			if (!result.AsyncWaitHandle.WaitOne(60000))
				throw new TimeoutException("The program's UI thread is blocked.");
			return (T)Form.EndInvoke(result);
		}

		public void Invoke(Action action)
		{
			Invoke(delegate { action(); return true; });
		}

		/// <summary>
		/// Queues an action that may open a modal dialog; returns at once.
		/// </summary>
		public void Post(Action action)
		{
			BeginOnUiThread(action);
		}

		/// <summary>
		/// Form.BeginInvoke, tried again for a few seconds while Mono refuses it because the window
		/// is between two handles.
		/// </summary>
		private IAsyncResult BeginOnUiThread(Delegate work)
		{
			for (int i = 0; ; i++)
			{
				try
				{
					return Form.BeginInvoke(work);
				}
				catch (InvalidOperationException) when (i < 50 && !Form.IsDisposed)
				{
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>
		/// Checks <paramref name="condition"/> on the UI thread every 100 ms until it holds.
		/// </summary>
		public bool WaitFor(Func<bool> condition, int timeout = DefaultTimeout)
		{
			DateTime end = DateTime.Now.AddMilliseconds(timeout);
			while (true)
			{
				if (Invoke(condition))
					return true;
				if (DateTime.Now > end)
					return false;
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// The first open window of type T (e.g. a dialog a handler opened), or null after the
		/// timeout.
		/// </summary>
		public T WaitForForm<T>(int timeout = DefaultTimeout) where T : Form
		{
			T found = null;
			WaitFor(delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is T && form.Visible)
					{
						found = (T)form;
						return true;
					}
				}
				return false;
			}, timeout);
			return found;
		}

		/// <summary>
		/// Closes the next message box with <paramref name="answer"/> and returns its text (null
		/// when none showed).
		/// </summary>
		public string AnswerMessageBox(DialogResult answer, int timeout = DefaultTimeout)
		{
			Form box = null;
			WaitFor(delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form.GetType().Name == "MessageBoxForm" && form.Visible)
					{
						box = form;
						return true;
					}
				}
				return false;
			}, timeout);
			if (box == null)
				return null;
			return Invoke(delegate
			{
				FieldInfo field = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				string text = field == null ? box.Text : (string)field.GetValue(box);
				box.DialogResult = answer;
				return text;
			});
		}

		/// <summary>
		/// Types <paramref name="fileName"/> into the open file dialog and confirms it.
		/// </summary>
		public void AnswerFileDialog(string fileName)
		{
			Type dialogFormType = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic);
			Form form = null;
			Assert.True(WaitFor(() => (form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType() == dialogFormType && f.Visible)) != null));
			object dialog = dialogFormType.GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
			Func<string, object> field = n => typeof(FileDialog).GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
			Invoke(() =>
			{
				((ComboBox)field("fileNameComboBox")).Text = fileName;
				((Button)field("openSaveButton")).PerformClick();
			});
		}

		/// <summary>
		/// Answers the next dialog of type T: <paramref name="fill"/> runs on the UI thread, then
		/// the dialog closes with <paramref name="answer"/>. False when none showed.
		/// </summary>
		public bool AnswerDialog<T>(Action<T> fill, DialogResult answer, int timeout = DefaultTimeout) where T : Form
		{
			T dialog = WaitForForm<T>(timeout);
			if (dialog == null)
				return false;
			Invoke(delegate
			{
				if (fill != null)
					fill(dialog);
				dialog.DialogResult = answer;
			});
			return true;
		}

		/// <summary>
		/// Right-click on the node whose text is <paramref name="nodeText"/> and pick the menu item
		/// <paramref name="itemText"/>; the click is queued, so a dialog it opens does not block.
		/// </summary>
		public void ClickMenu(string nodeText, string itemText)
		{
			ClickMenu(() => FindNode(nodeText), itemText);
		}

		/// <summary>
		/// As above for the node <paramref name="findNode"/> returns (called on the UI thread).
		/// </summary>
		public void ClickMenu(Func<TreeNode> findNode, string itemText)
		{
			MenuItem item = Invoke(delegate
			{
				TreeNode node = findNode();
				Assert.True(node != null, "No tree node for " + itemText);
				Form.TreeView.SelectedNode = node;
				ContextMenu menu = Form.GetContextMenuByNode(node);
				Assert.True(menu != null, "No menu on " + node.Text);
				foreach (MenuItem mi in menu.MenuItems)
				{
					if (mi.Text == itemText && mi.Visible)
						return mi;
				}
				return null;
			});
			Assert.True(item != null, "No menu item " + itemText);
			Post(delegate { item.PerformClick(); });
		}
		#endregion

		#region Tree
		/// <summary>
		/// First node (depth first) whose text is <paramref name="text"/> or starts with it; call on
		/// the UI thread.
		/// </summary>
		public TreeNode FindNode(string text)
		{
			return FindNode(Form.TreeView.Nodes, text);
		}

		private static TreeNode FindNode(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Text == text || node.Text.StartsWith(text))
					return node;
				TreeNode found = FindNode(node.Nodes, text);
				if (found != null)
					return found;
			}
			return null;
		}

		public bool WaitForNode(string text, int timeout = DefaultTimeout)
		{
			return WaitFor(delegate { return FindNode(text) != null; }, timeout);
		}
		#endregion

		/// <summary>
		/// Closes open dialogs and the main window (the program's own close: favourites saved,
		/// managers disposed) and removes the temporary settings folder.
		/// </summary>
		public void Dispose()
		{
			// The user closes the tool windows first. Mono ignores Close on a window that a modal
			// dialog still disables, so dialogs are closed and Close is asked again until the
			// program's message loop ends.
			for (int i = 0; i < 15 && Form != null && !m_Closed.WaitOne(0); i++)
			{
				try
				{
					Invoke(delegate { foreach (Form owned in Form.OwnedForms) owned.Close(); });
					for (int j = 0; j < 10 && Invoke(CloseOneDialog); j++)
						Thread.Sleep(200);
					Form.BeginInvoke(new Action(delegate { if (Form.Visible) Form.Close(); }));
				}
				catch (Exception)
				{
				}
				m_Closed.WaitOne(2000);
			}
			if (m_TempFolder != null)
			{
				try { Directory.Delete(m_TempFolder, true); }
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Closes the program and starts it again on the same settings file.
		/// </summary>
		public TestProgram Restart()
		{
			string tempFolder = m_TempFolder;
			m_TempFolder = null;
			Dispose();
			return new TestProgram(SettingsFile, tempFolder);
		}

		private bool CloseOneDialog()
		{
			foreach (Form form in Application.OpenForms)
			{
				if (form != Form && form.Visible && form.Modal)
				{
					Form dialog = form;
					dialog.BeginInvoke(new Action(delegate { dialog.DialogResult = DialogResult.Cancel; }));
					return true;
				}
			}
			return false;
		}
	}
}
