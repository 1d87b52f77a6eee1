/*
 * Drives the program's virtual COM mapping windows and menus as a user would and checks each
 * result in the port table that VirtualComDriver keeps. LocalSerialPortManager is a singleton
 * whose state outlives a test, so Start points the driver at the program's temporary folder and
 * reloads the manager before anything else. Control reads and clicks are marshalled to the form's
 * UI thread, background work is awaited by polling, and Table reads the file again after each
 * step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using DeviceStandIn;
using EDGDeviceBase;
using HostDrivers;
using Xunit;

namespace SelvoNix.Tests
{
	/// <summary>
	/// Virtual COM port mapping (issue 6): each job from the program's own menus, checked in the
	/// stand-in driver's port table, which each test keeps in the program's temporary folder.
	/// </summary>
	public class MappingTests
	{
		#region Helpers
		/// <summary>
		/// The folder must be set before Reload, or the manager keeps the ports read from the
		/// previous test's folder; a folder changed inside a test therefore lasts only until the
		/// next Start.
		/// </summary>
		private static TestProgram Start()
		{
			TestProgram program = new TestProgram();
			VirtualComDriver.TableFolder = Path.GetDirectoryName(program.SettingsFile);
			LocalSerialPortManager.GetInstance().Reload();
			return program;
		}

		/// <summary>
		/// The stand-in device's tree node text once the program found it.
		/// </summary>
		private static string WaitForDevice(TestProgram program)
		{
			// Waits for the first found device and reads its node text on the UI thread; that text
			// is what the tests pass to program.ClickMenu.
			Assert.True(program.WaitFor(() => program.Form.DeviceManager.FoundDevices.Count > 0));
			return program.Invoke(() => ((DeviceBase)program.Form.DeviceManager.FoundDevices[0]).GetNode().Text);
		}

		private static SortedDictionary<uint, Dictionary<string, string>> Table()
		{
			// Reads the file on every call, so an assert sees the table as the last step left it;
			// keys are COM indices in ascending order, and values map field names such as Addr1 or
			// Port to text.
			return VirtualComDriver.ReadTable();
		}

		private static T Find<T>(Control root, string name) where T : Control
		{
			// Searches all nested controls; a missing name throws IndexOutOfRangeException, which
			// fails the test at that step.
			return (T)root.Controls.Find(name, true)[0];
		}

		private static void Click(Form form, string buttonName)
		{
			// Invoke waits until the click handler has returned; work the handler starts elsewhere
			// is awaited with WaitForText.
			form.Invoke(new Action(() => Find<Button>(form, buttonName).PerformClick()));
		}

		private static bool WaitForText(TestProgram program, Form form, string name, string part)
		{
			// Each poll reads Text on the form's thread and matches a substring, so a message box
			// holding several lines matches once the wanted line is in it.
			return program.WaitFor(() => ((string)form.Invoke(new Func<string>(() => Find<Control>(form, name).Text))).Contains(part));
		}

		private static void ClickMainMenu(TestProgram program, string text)
		{
			// Only entries one level down, inside each top-level menu, are searched; First throws
			// when no entry has exactly that text.
			MenuItem item = program.Invoke(() => program.Form.MainMenu.MenuItems.Cast<MenuItem>()
				.SelectMany(m => m.MenuItems.Cast<MenuItem>()).First(m => m.Text == text));
			// Posted rather than invoked, so the test thread stays free to wait for or answer the
			// window the entry opens.
			program.Post(() => item.PerformClick());
		}

		private static T WaitForForm<T>(TestProgram program) where T : Form
		{
			T form = program.WaitForForm<T>();
			Assert.NotNull(form);
			// Control.Invoke needs a window handle, so the form is returned only once its handle
			// exists.
			Assert.True(program.WaitFor(() => form.IsHandleCreated));
			return form;
		}
		#endregion

		[Fact]
		public void AutoMappingMapsTheCheckedDevicePortsToConsecutiveFreeComPorts()
		{
			using (StandInNetwork network = new StandInNetwork(1))
			using (TestProgram program = Start())
			{
				// COM2 is mapped through the manager first, so the automatic run has to step over
				// it.
				LocalSerialPortManager.GetInstance().MapComPort(new HostComPortInfo("COM2", 2), out bool reboot);
				program.ClickMenu(WaitForDevice(program), "Auto mapping");
				EDGPortMapAutoForm form = WaitForForm<EDGPortMapAutoForm>(program);

				Click(form, "btSelectAll");
				Click(form, "btMap");
				// COM4 is the second and last port mapped, so its message means both entries are
				// written before the table is read.
				Assert.True(WaitForText(program, form, "tbMessage", "System COM4 has been mapped"));

				// COM2 is taken, so the run of two free ports starts at COM3.
				Dictionary<string, string> port = Table()[3];
				Assert.Equal("127.0.0.11", port["Addr1"]);
				Assert.Equal("1", port["Port"]);
				Assert.Equal("7A10", port["Model"]);
				Assert.Equal("2", Table()[4]["Port"]);
			}
		}

		[Fact]
		public void ManualMappingMapsTheChosenDevicePortToTheChosenComPort()
		{
			using (StandInNetwork network = new StandInNetwork(1))
			using (TestProgram program = Start())
			{
				program.ClickMenu(WaitForDevice(program), "Manual mapping");
				EDGPortMapManualForm form = WaitForForm<EDGPortMapManualForm>(program);

				form.Invoke(new Action(() =>
				{
					// The lists hold display text, "Port 2" and "COM 7" with a space, while the
					// message names "COM7".
					Find<ComboBox>(form, "cbDevicePort").SelectedItem = "Port 2";
					Find<ComboBox>(form, "cbSystemPort").SelectedItem = "COM 7";
					Find<CheckBox>(form, "cbAutoReconnect").Checked = false;
				}));
				Click(form, "btMap");
				Assert.True(WaitForText(program, form, "tbMessage", "System COM7 has been mapped"));

				Dictionary<string, string> port = Table()[7];
				Assert.Equal("2", port["Port"]);
				Assert.Equal("0", port["AutoConnect"]);
				// Besides the entry, with AutoConnect "0" from the unchecked box, COM 7 is no
				// longer offered as a system port.
				Assert.False(program.Invoke(() => Find<ComboBox>(form, "cbSystemPort").Items.Contains("COM 7")));
			}
		}

		[Fact]
		public void DirectManualMappingRefusesAnEmptyAddressThenMapsTheTypedOne()
		{
			using (TestProgram program = Start())
			{
				ClickMainMenu(program, "Direct Manual Mapping");
				EDGPortMapDirectManualForm form = WaitForForm<EDGPortMapDirectManualForm>(program);
				// The ErrorProvider is a private field, so it is read by reflection to check the
				// error on the first address box.
				ErrorProvider errors = (ErrorProvider)typeof(EDGPortMapDirectManualForm).GetField("errorProvider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

				Click(form, "btMap");
				Assert.Equal("Not allow empty value", program.Invoke(() => errors.GetError(Find<Control>(form, "mtbIP1"))));
				// The refused map never reaches the driver.
				Assert.Empty(Table());

				form.Invoke(new Action(() => Find<Control>(form, "mtbIP1").Text = "127.0.0.12"));
				Click(form, "btMap");
				// With an empty table the maps land on COM1, then COM2 and COM3 in turn.
				Assert.True(WaitForText(program, form, "tbMessage", "System COM1 has been mapped"));
				Assert.Equal("127.0.0.12", Table()[1]["Addr1"]);

				// a map with two addresses, then one with the second left empty, which maps no second address
				form.Invoke(new Action(() => Find<Control>(form, "mtbIP2").Text = "127.0.0.13"));
				Click(form, "btMap");
				Assert.True(WaitForText(program, form, "tbMessage", "System COM2 has been mapped"));
				Assert.Equal("127.0.0.13", Table()[2]["Addr2"]);
				form.Invoke(new Action(() => Find<Control>(form, "mtbIP2").Text = string.Empty));
				Click(form, "btMap");
				Assert.True(WaitForText(program, form, "tbMessage", "System COM3 has been mapped"));
				// The cleared box still writes an Addr2 key, holding an empty string.
				Assert.Equal(string.Empty, Table()[3]["Addr2"]);

				// the driver cannot write its port table: the failure stays shown once the map has ended
				VirtualComDriver.TableFolder = Path.Combine(VirtualComDriver.TableFolder, "missing");
				form.Invoke(new Action(() => Find<Control>(form, "mtbIP1").Text = "127.0.0.14"));
				Click(form, "btMap");
				// The subfolder set above does not exist, so the driver's write fails; the map
				// button coming back marks the end of the map, and the one-second sleep gives any
				// late update of the message box time to land before the text is checked.
				Assert.True(program.WaitFor(() => Find<Button>(form, "btMap").Enabled));
				System.Threading.Thread.Sleep(1000);
				Assert.Equal("Mapping is failed", program.Invoke(() => Find<Control>(form, "tbMessage").Text));
			}
		}

		[Fact]
		public void MappingReadsTheDevicePortBehindATranslatedPortLabel()
		{
			// a language file translates the device port label of the auto mapping list and the direct manual form
			string language = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language.xml");
			// Written before the program starts and deleted in finally, so later tests see the
			// default labels.
			File.WriteAllText(language, "<Root><WizardFormAutoMap><m_Port>Anschluss-</m_Port></WizardFormAutoMap>" +
				"<EDGPortMapDirectManualForm><m_Port>Anschluss-</m_Port></EDGPortMapDirectManualForm></Root>");
			try
			{
				using (StandInNetwork network = new StandInNetwork(1))
				using (TestProgram program = Start())
				{
					program.ClickMenu(WaitForDevice(program), "Auto mapping");
					EDGPortMapAutoForm auto = WaitForForm<EDGPortMapAutoForm>(program);
					Click(auto, "btSelectAll");
					Click(auto, "btMap");
					// With no COM taken the two ports go to COM1 and COM2; Port "2" at COM2 shows
					// the number was read from behind "Anschluss-".
					Assert.True(WaitForText(program, auto, "tbMessage", "System COM2 has been mapped"));
					Assert.Equal("2", Table()[2]["Port"]);
					auto.Invoke(new Action(auto.Close));

					ClickMainMenu(program, "Direct Manual Mapping");
					EDGPortMapDirectManualForm direct = WaitForForm<EDGPortMapDirectManualForm>(program);
					direct.Invoke(new Action(() =>
					{
						Find<Control>(direct, "mtbIP1").Text = "127.0.0.12";
						// The port is chosen by its translated text, and COM3 gets Port "2", the
						// number after the prefix.
						Find<ComboBox>(direct, "cbDevicePort").SelectedItem = "Anschluss-2";
					}));
					Click(direct, "btMap");
					Assert.True(WaitForText(program, direct, "tbMessage", "System COM3 has been mapped"));
					Assert.Equal("2", Table()[3]["Port"]);
				}
			}
			finally
			{
				File.Delete(language);
			}
		}

		[Fact]
		public void ExportThenImportRestoresTheMapping()
		{
			using (StandInNetwork network = new StandInNetwork(1))
			using (TestProgram program = Start())
			{
				string file = Path.Combine(Path.GetDirectoryName(program.SettingsFile), "ports.cpm");
				program.ClickMenu(WaitForDevice(program), "Manual mapping");
				EDGPortMapManualForm mapForm = WaitForForm<EDGPortMapManualForm>(program);
				mapForm.Invoke(new Action(() => Find<ComboBox>(mapForm, "cbSystemPort").SelectedItem = "COM 9"));
				Click(mapForm, "btMap");
				Assert.True(WaitForText(program, mapForm, "tbMessage", "has been mapped"));
				Dictionary<string, string> mapped = Table()[9];
				program.Invoke(() => mapForm.Close());

				ClickMainMenu(program, "Export Virtual COM Mapping");
				program.AnswerFileDialog(file);
				EDGPortExportForm exportForm = WaitForForm<EDGPortExportForm>(program);
				Click(exportForm, "btOK");
				Assert.Equal("Export mapping file is done.", program.AnswerMessageBox(DialogResult.OK));

				// Deleting the table and reloading makes the manager forget COM9, so only the
				// import can bring the entry back.
				File.Delete(VirtualComDriver.TablePath);
				LocalSerialPortManager.GetInstance().Reload();

				ClickMainMenu(program, "Import Virtual COM Mapping");
				program.AnswerFileDialog(file);
				EDGPortImportForm importForm = WaitForForm<EDGPortImportForm>(program);
				Click(importForm, "btOK");
				Form progress = WaitForForm<EDGCommon.ProgressCountingForm>(program);
				// The message may sit in any nested control, so AllText gathers the whole control
				// tree.
				Assert.True(program.WaitFor(() => AllText(progress).Contains("Import mapping file is done.")));
				// xUnit compares the dictionaries entry by entry, so every field must return with
				// the text it had before the export.
				Assert.Equal(mapped, Table()[9]);
			}
		}

		[Fact]
		public void ImportRefusesAMappingFileOfAnotherVersion()
		{
			using (TestProgram program = Start())
			{
				string file = Path.Combine(Path.GetDirectoryName(program.SettingsFile), "old.cpm");
				// The import refuses the file on its version, so the COM5 entry never reaches the
				// table.
				File.WriteAllText(file, "<EDGUtility><Virtual_Com_Port_Mapping><Version>1.01</Version></Virtual_Com_Port_Mapping>" +
					"<COM5><Model>7A10</Model><Addr1>127.0.0.11</Addr1><Port>1</Port><AutoReconn>1</AutoReconn></COM5></EDGUtility>");

				ClickMainMenu(program, "Import Virtual COM Mapping");
				program.AnswerFileDialog(file);
				Form progress = WaitForForm<EDGCommon.ProgressCountingForm>(program);
				Assert.True(program.WaitFor(() => AllText(progress).Contains("Mapping file version is not acceptable.")));
				Assert.Empty(Table());
			}
		}

		[Fact]
		public void ConfigurationWizardMapsThePortsCheckedForTheChosenDevice()
		{
			using (StandInNetwork network = new StandInNetwork(1))
			using (TestProgram program = Start())
			{
				WaitForDevice(program);
				// The device manager's toolbar handler is called with the wizard button, posted so
				// the test thread is free while the wizard shows.
				program.Post(() => program.Form.DeviceManager.OnToolBarButtonClick(program.Form.ToolBar,
					new ToolBarButtonClickEventArgs(program.Form.ToolBar.Buttons["tbbWizardButton"])));
				ConfigurationWizardForm form = WaitForForm<ConfigurationWizardForm>(program);

				form.Invoke(new Action(() => Find<ListView>(Find<Control>(form, "chooseDevicePage"), "ListView1").Items[0].Selected = true));
				Click(form, "btNext");
				// The host name is stored in Addr1 exactly as typed.
				form.Invoke(new Action(() => Find<TextBox>(form, "tbAddress1").Text = "ap11.local"));
				Click(form, "btNext");
				// Item 1 of the auto map list is the device's second port; it lands at COM1, the
				// first free index, with Port "2".
				form.Invoke(new Action(() => Find<ListView>(Find<Control>(form, "autoMapPage"), "listView1").Items[1].Checked = true));
				Click(form, "btFinish");
				Assert.True(WaitForText(program, form, "tbMessage", "System COM1 has been mapped"));

				Dictionary<string, string> port = Table()[1];
				Assert.Equal("ap11.local", port["Addr1"]);
				Assert.Equal("2", port["Port"]);
			}
		}

		[Fact]
		public void ImportDeviceCopiesThePluginIntoDeviceNewAndAsksForARestart()
		{
			// The current directory is process-wide, so it is put back in finally.
			string currentDirectory = Directory.GetCurrentDirectory();
			// DeviceNew beside the program is the folder searched for plugins at the start.
			string imported = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceNew", "SNXImported.dll");
			using (TestProgram program = Start())
			{
				string folder = Path.GetDirectoryName(program.SettingsFile);
				string plugin = Path.Combine(folder, "SNXImported.dll");
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceNew", "SNXWirelessAP.dll"), plugin);
				Directory.CreateDirectory(Path.Combine(folder, "DeviceNew"));
				// The temporary folder has its own DeviceNew and becomes the current directory,
				// yet the copy is expected under the DeviceNew beside the program.
				Directory.SetCurrentDirectory(folder);
				try
				{
					ClickMainMenu(program, "Import Device");
					program.AnswerFileDialog(plugin);
					Assert.Equal("Please restart the Utility to make effect.", program.AnswerMessageBox(DialogResult.OK));
					Assert.True(File.Exists(imported));
				}
				finally
				{
					Directory.SetCurrentDirectory(currentDirectory);
					// Removed so later program starts do not load it.
					File.Delete(imported);
				}
			}
		}

		[Fact]
		public void RestoreDefaultsLeavesAPortOfAModelWithNoPluginAndRestoresTheOthers()
		{
			using (TestProgram program = Start())
			{
				LocalSerialPortManager lspm = LocalSerialPortManager.GetInstance();
				foreach (uint index in new uint[] { 3, 4 })
				{
					// COM3 of a model no plugin supports, COM4 of the stand-in's model
					HostComPortInfo info = new HostComPortInfo("COM" + index, index);
					info.Addr1 = "127.0.0.11";
					info.Model = index == 3 ? 0x1234u : 0x7A10u;
					info.BaudRate = 115200;
					Assert.True(lspm.MapComPort(info, out bool reboot));
				}

				// the driver's request to restore all virtual ports to their defaults
				EDGCommon.StringEventHandler restore = (EDGCommon.StringEventHandler)typeof(LocalSerialPortManager)
					.GetField("RestoreVCOM", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lspm);
				// RestoreVCOM is a private delegate field, read by reflection above and raised on
				// the UI thread with the manager as sender.
				program.Post(() => restore(lspm, new EDGCommon.StringEventArgs("Restore defaults")));
				EDGCommon.ProgressCountingForm progress = WaitForForm<EDGCommon.ProgressCountingForm>(program);
				// CanClose turns true once the restore is over; COM3 keeps its 115200 while COM4
				// is back at 9600.
				Assert.True(program.WaitFor(() => progress.CanClose));
				Assert.Equal("115200", Table()[3]["BaudRate"]);
				Assert.Equal("9600", Table()[4]["BaudRate"]);
			}
		}

		[Fact]
		public void SimpleSerialTestShowsWhyAPortDoesNotOpen()
		{
			using (TestProgram program = Start())
			{
				ClickMainMenu(program, "Simple Serial Test");
				EDGToolUtility.SimpleSerialTestForm form = WaitForForm<EDGToolUtility.SimpleSerialTestForm>(program);
				form.Invoke(new Action(() => Find<ComboBox>(form, "cbPortName").Text = "/dev/ttyNoSuchPort"));
				Click(form, "btOpen");
				Assert.True(WaitForText(program, form, "labStatus", "Cannot open /dev/ttyNoSuchPort"));
			}
		}

		[Fact]
		public void FreePortSearchAndMappedIndexLookupFollowTheDriverTable()
		{
			// No program runs here, so the driver gets a fresh folder of its own, deleted in
			// finally.
			VirtualComDriver.TableFolder = Path.Combine(Path.GetTempPath(), "SelvoNix.Tests." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(VirtualComDriver.TableFolder);
			try
			{
				LocalSerialPortManager lspm = LocalSerialPortManager.GetInstance();
				lspm.Reload();
				foreach (uint index in new uint[] { 1, 3, 6 })
				{
					// COM1 and COM3 mapped by address, COM6 by MAC (RVCOM).
					HostComPortInfo info = new HostComPortInfo("COM" + index, index);
					info.Addr1 = index == 6 ? "" : "127.0.0.11";
					info.Mode = index == 6 ? 1u : 0u;
					info.Mac1 = index == 6 ? EDGCommon.MACAddress.Parse("02:00:00:00:00:0B") : new EDGCommon.MACAddress();
					Assert.True(lspm.MapComPort(info, out bool reboot));
				}

				// Free: 2, 4, 5, 7.. ; a run of three starts after COM6.
				Assert.Equal(2u, lspm.GetFreeComPortIndex(1));
				Assert.Equal(4u, lspm.GetFreeComPortIndex(2));
				Assert.Equal(7u, lspm.GetFreeComPortIndex(3));
				Assert.False(lspm.IsComPortFree(3));
				Assert.Equal(253, lspm.GetUnusedComPortIndex().Count);

				// A device port's mappings are found by the addresses or the MAC addresses they were made with.
				Assert.Equal(new ArrayList { 1u, 3u }, lspm.GetMappedIndex("127.0.0.11", "", 1));
				// Device port 1 found COM1 and COM3 in ascending order; port 2 finds none, and
				// COM6, mapped with no address, is found only by its MAC.
				Assert.Empty(lspm.GetMappedIndex("127.0.0.11", "", 2));
				Assert.Equal(new ArrayList { 6u }, lspm.GetMappedIndex(EDGCommon.MACAddress.Parse("02:00:00:00:00:0B"), new EDGCommon.MACAddress(), 1));

				HostComPortEnumerator ports = lspm.GetComPortEnumerator();
				// COM2 has no entry, so the update reports false and no EDG port counts as used.
				Assert.False(ports.UpdateEDGComPort(new HostComPortInfo("COM2", 2)));
				Assert.False(lspm.IsEdgPortUsed);
			}
			finally
			{
				Directory.Delete(VirtualComDriver.TableFolder, true);
			}
		}

		private static string AllText(Control control)
		{
			// Each level reads its own control through Invoke, and the texts are joined with
			// newlines so a message in any nested control is found.
			return (string)control.Invoke(new Func<string>(() => control.Text + "\n" +
				string.Join("\n", control.Controls.Cast<Control>().Select(c => AllText(c)))));
		}
	}
}
