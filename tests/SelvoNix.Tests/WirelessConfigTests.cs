/*
 * Opens each wireless AP tool on the UI thread with the program's own device and favorite
 * managers, works its private controls and handlers through reflection, and checks the effect on a
 * StandInNetwork of two or three APs. A row is ticked by setting its select cell and calling the
 * form's CellContentClick handler; a step that shows a message box is posted, so AnswerMessageBox
 * can read and close the box. Long runs are awaited by polling the form's messages, its grid cells
 * or the APs themselves.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using DeviceStandIn;
using EDGDeviceBase;
using Ipxconfig.Protocol;
using SelvoNix.WirelessApGroupBackupConfiguration;
using SelvoNix.WirelessApGroupRestoreConfiguration;
using ColumnInfo = SelvoNix.WirelessApGroupRestoreConfiguration.ColumnInfo;
using ProcessStatus = SelvoNix.WirelessApGroupRestoreConfiguration.ProcessStatus;
using Xunit;

namespace SelvoNix.Tests
{
	/// <summary>
	/// Wireless tools II (auto channel, group backup, group restore, configuration synchronisation),
	/// each opened through its SetFormData with the program's own managers, against stand-in APs.
	/// </summary>
	public class WirelessConfigTests
	{
		#region Helpers
		private static object Member(object form, string name, params object[] args)
		{
			// A private instance field of that name wins and its value is returned; otherwise the
			// instance method is called with args, and a name matching neither makes the call
			// throw NullReferenceException.
			FieldInfo field = form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
			if (field != null)
				return field.GetValue(form);
			return form.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(form, args);
		}

		private static DataGridView Grid(Form form)
		{
			return (DataGridView)Member(form, "dataGridView1");
		}

		/// <summary>
		/// Ticks the row of the device as a click in the select column does.
		/// </summary>
		private static void Tick(Form form, SimulatedDevice device, int nameColumn)
		{
			Tick(form, Row(Grid(form), device, nameColumn));
		}

		private static void Tick(Form form, int row)
		{
			DataGridView grid = Grid(form);
			// a shown grid edits its current cell, whose edited value would hide the new one
			grid.CurrentCell = null;
			// The cell already holds true when the handler is called with column 0 and the row.
			grid.Rows[row].Cells[0].Value = true;
			Member(form, "dataGridView1_CellContentClick", grid, new DataGridViewCellEventArgs(0, row));
		}

		private static int Row(DataGridView grid, SimulatedDevice device, int nameColumn)
		{
			// Equals on the name keeps empty or non-string cells from matching; First throws when
			// no row shows the name.
			return grid.Rows.Cast<DataGridViewRow>().First(r => device.Name.Equals(r.Cells[nameColumn].Value)).Index;
		}

		private static T Open<T>(TestProgram program, Action<T> setFormData) where T : Form, new()
		{
			return program.Invoke(delegate
			{
				T form = new T();
				// The data is set before Show, so the form's Load handlers run with the managers
				// in place; the main window owns the form.
				setFormData(form);
				form.Show(program.Form);
				return form;
			});
		}

		private static TestProgram StartProgram(int devices)
		{
			TestProgram program = new TestProgram();
			// The group node's count reaching the number asked for means every AP is listed; the
			// wait lasts up to 60000 ms.
			if (!program.WaitForNode("Wireless AP Client (" + devices + ")", 60000))
			{
				// Disposed before Assert.Fail throws, so the program does not outlive the failed
				// test.
				program.Dispose();
				Assert.Fail("The program did not find the stand-in devices.");
			}
			return program;
		}

		private static string[] Messages(Form form)
		{
			return ((ListBox)Member(form, "listBox_message")).Items.Cast<string>().ToArray();
		}

		private static MultiWirelessAPAutoChannelForm StartAutoChannel(TestProgram program)
		{
			MultiWirelessAPAutoChannelForm form = Open<MultiWirelessAPAutoChannelForm>(program,
				f => f.SetFormData(program.Form.DeviceManager, program.Form.DeviceFavoriteManager));
			program.Invoke(delegate
			{
				// Every row is ticked before Run is clicked, all within one call on the UI thread.
				for (int row = 0; row < Grid(form).RowCount; row++)
					Tick(form, row);
				((Button)Member(form, "button_run")).PerformClick();
			});
			return form;
		}
		#endregion

		[Fact]
		public void AutoChannelDeploysEachTickedApOnOneOfTheBestChannelsShownInItsRow()
		{
			using (StandInNetwork network = new StandInNetwork(3))
			using (TestProgram program = StartProgram(3))
			{
				MultiWirelessAPAutoChannelForm form = StartAutoChannel(program);

				// The completion line ends with a newline; on timeout the assert message lists all
				// messages joined with "|".
				Assert.True(program.WaitFor(() => Messages(form).Any(m => m.EndsWith("Completed.\n")), 60000), string.Join("|", program.Invoke(() => Messages(form))));
				program.Invoke(delegate
				{
					string best = Messages(form).First(m => m.Contains("Best 3 channels : "));
					// The list is cut after " : " and split on ", ": "Best 3 channels : 1, 6, 11"
					// gives "1", "6" and "11".
					string[] channels = best.Substring(best.IndexOf(" : ") + 3).Split(new string[] { ", " }, StringSplitOptions.None);
					Assert.Equal(3, Grid(form).RowCount);
					foreach (SimulatedDevice ap in network.Devices)
					{
						// Column 2 holds the name and column 5 the channel deployed, which must
						// equal the AP's first-band channel and be one of the best.
						string shown = (string)Grid(form).Rows[Row(Grid(form), ap, 2)].Cells[5].Value;
						Assert.Equal(ap.Bands[0].Channel.ToString(), shown);
						Assert.Contains(shown, channels);
						Assert.True(ap.IsRadioUp(0));
					}
				});
			}
		}

		[Fact]
		public void AutoChannelStoppedDuringTheRunBringsTheRadiosBackUp()
		{
			using (StandInNetwork network = new StandInNetwork(3))
			using (TestProgram program = StartProgram(3))
			{
				// The channels before the run, to show afterwards that cancelling left every AP on
				// its old channel.
				byte[] channels = network.Devices.Select(d => d.Bands[0].Channel).ToArray();
				MultiWirelessAPAutoChannelForm form = StartAutoChannel(program);
				// Lets the run get under way before cancel is clicked.
				Thread.Sleep(1000);
				program.Invoke(() => ((Button)Member(form, "button_cancel")).PerformClick());

				Assert.True(program.WaitFor(() => Messages(form).Any(m => m.EndsWith("Process has been cancelled.")), 60000));
				Assert.Contains(program.Invoke(() => Messages(form)), m => m.EndsWith("Process has been stopped by user."));
				Assert.All(network.Devices, ap => Assert.True(ap.IsRadioUp(0)));
				Assert.Equal(channels, network.Devices.Select(d => d.Bands[0].Channel).ToArray());
			}
		}

		[Fact]
		public void AutoChannelGoesOnWithTheOtherApsWhenOneFailsToTakeItsChannel()
		{
			using (StandInNetwork network = new StandInNetwork(3))
			using (TestProgram program = StartProgram(3))
			{
				MultiWirelessAPAutoChannelForm form = StartAutoChannel(program);
				// switched off once all have scanned (their radios wait for their channels)
				Assert.True(program.WaitFor(() => network.Devices.All(d => !d.IsRadioUp(0))));
				// Stopped once every radio is down, so this AP fails when taking its channel
				// rather than when scanning.
				network[1].Stop();

				Assert.True(program.WaitFor(() => Messages(form).Any(m => m.EndsWith("Completed.\n"))), string.Join("|", program.Invoke(() => Messages(form))));
				program.Invoke(delegate
				{
					// No AP is reported with channel -1, the stopped AP's channel cell stays
					// empty, and the two others end with their radios up.
					Assert.DoesNotContain(Messages(form), m => m.EndsWith(" : -1"));
					Assert.Null(Grid(form).Rows[Row(Grid(form), network[1], 2)].Cells[5].Value);
				});
				Assert.True(network[0].IsRadioUp(0) && network[2].IsRadioUp(0));
			}
		}

		[Fact]
		public void AutoChannelStoppedByAnApThatDoesNotAnswerItsScanBringsTheOtherRadiosBackUp()
		{
			using (StandInNetwork network = new StandInNetwork(3))
			using (TestProgram program = StartProgram(3))
			{
				MultiWirelessAPAutoChannelForm form = StartAutoChannel(program);
				// switched off after the channel factors, before the scan
				Assert.True(program.WaitFor(() => Messages(form).Any(m => m.Contains("Best 3 channels : "))));
				network[1].Stop();

				// The silent AP is reported as giving no reply, and the radios of the two others
				// end up again.
				Assert.True(program.WaitFor(() => Messages(form).Any(m => m.Contains("no reply"))));
				Assert.True(program.WaitFor(() => network[0].IsRadioUp(0) && network[2].IsRadioUp(0)));
			}
		}

		[Fact]
		public void GroupBackupStoresOneFilePerApAndRefusesAnApOnAnotherSubnet()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			{
				// Changed before the program starts, so the AP is found with the new address and
				// mask from the first search.
				network[1].Ports[0].Mask = IPAddress.Parse("255.255.255.0");
				Assert.True(network[1].SetIP(IPAddress.Parse("127.0.1.12")));
				using (TestProgram program = StartProgram(2))
				{
					WirelessApGroupBackupConfigurationForm form = Open<WirelessApGroupBackupConfigurationForm>(program,
						f => f.SetFormData(program.Form.DeviceManager, program.Form.DeviceFavoriteManager));

					// The refusal shows a message box, so the tick is posted and AnswerMessageBox
					// reads and closes it.
					program.Post(() => Tick(form, network[1], 2));
					Assert.Equal("Device IP is not in the same subnet.", program.AnswerMessageBox(DialogResult.OK));
					program.Invoke(delegate
					{
						DataGridView grid = Grid(form);
						// Column 6 is the status; the refused row is then unticked by value alone
						// so only the first AP is backed up.
						Assert.Equal("IP Error", grid.Rows[Row(grid, network[1], 2)].Cells[6].Value);
						grid.Rows[Row(grid, network[1], 2)].Cells[0].Value = false;
						Tick(form, network[0], 2);
					});

					string folder = Path.Combine(Path.GetDirectoryName(program.SettingsFile), "backup");
					Directory.CreateDirectory(folder);
					// Called directly with a folder that already exists.
					program.Invoke(() => Member(form, "GroupBackupConfiguration", folder));

					Assert.Equal("Backup finished.", program.AnswerMessageBox(DialogResult.OK));
					string file = Path.Combine(folder, "SNX-WA100_00000B.cfg");
					// Only the ticked AP's file is written, holding its first-band SSID under
					// SSID0.
					Assert.Equal(new string[] { file }, Directory.GetFiles(folder));
					Assert.Contains("SSID0=" + network[0].Bands[0].SSID, File.ReadAllText(file));
					Assert.Equal("Finish", program.Invoke(() => Grid(form).Rows[Row(Grid(form), network[0], 2)].Cells[6].Value));
				}
			}
		}

		[Fact]
		public void GroupRestoreRestartsEachApWithTheFileAppliedByItsRowMode()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram program = StartProgram(2))
			{
				// default tracking: each AP is noticed gone while it restarts (45 s), then found again
				string cfg = Path.Combine(Path.GetDirectoryName(program.SettingsFile), network[0].BackupFileName);
				// Writing network[0]'s own export and then changing its SSID lets the restore be
				// seen bringing the old SSID back.
				File.WriteAllText(cfg, network[0].ExportSettings());
				string ssid = network[0].Bands[0].SSID;
				network[0].Bands[0].SSID = "changed since the backup";

				WirelessApGroupRestoreConfigurationForm form = Open<WirelessApGroupRestoreConfigurationForm>(program,
					f => f.SetFormData(program.Form.DeviceManager, program.Form.DeviceFavoriteManager));
				program.Invoke(delegate
				{
					DataGridView grid = Grid(form);
					Tick(form, network[0], (int)ColumnInfo.Name);
					Tick(form, network[1], (int)ColumnInfo.Name);
					// the user picks the mode in the row's combo box (what its editing control does), then
					// types into the cells it unlocks (the grid edits a cell when it becomes current)
					DataGridViewRow second = grid.Rows[Row(grid, network[1], (int)ColumnInfo.Name)];
					second.Cells[(int)ColumnInfo.Mode].Value = "ALL(Specify LAN Settings)";
					DataGridViewComboBoxEditingControl box = new DataGridViewComboBoxEditingControl();
					box.Items.AddRange(((DataGridViewComboBoxColumn)grid.Columns[(int)ColumnInfo.Mode]).Items.Cast<object>().ToArray());
					box.EditingControlRowIndex = second.Index;
					box.SelectedIndex = (int)Mode.ExceptLan;
					// ModeChanged takes the editing control as sender: EditingControlRowIndex
					// names the row and SelectedIndex the mode, set here apart from the cell's
					// text.
					Member(form, "ModeChanged", box, EventArgs.Empty);
					foreach (var typed in new[] { Tuple.Create(ColumnInfo.NewAddress, "127.0.0.31"), Tuple.Create(ColumnInfo.NewSubnetMask, "255.0.0.0") })
					{
						grid.CurrentCell = second.Cells[(int)typed.Item1];
						// A cell already in edit mode is typed into as it is, otherwise
						// BeginEdit(true) must succeed; EndEdit commits the typed text to the
						// cell.
						Assert.True(grid.IsCurrentCellInEditMode || grid.BeginEdit(true));
						grid.EditingControl.Text = typed.Item2;
						grid.EndEdit();
					}
					// The current cell is cleared and the status set to RUNNING before the restore
					// starts with the file.
					grid.CurrentCell = null;
					form.SetProcessStatus(ProcessStatus.RUNNING);
					Member(form, "GroupRestoreConfiguration", cfg);
				});

				// 240000 ms leaves room for both APs to restart and be found again.
				Assert.Equal("Restore finished.", program.AnswerMessageBox(DialogResult.OK, 240000));
				program.Invoke(delegate
				{
					DataGridView grid = Grid(form);
					Assert.Equal("Finish", grid.Rows[Row(grid, network[0], (int)ColumnInfo.Name)].Cells[(int)ColumnInfo.NewStatus].Value);
					Assert.Equal("Finish", grid.Rows[Row(grid, network[1], (int)ColumnInfo.Name)].Cells[(int)ColumnInfo.NewStatus].Value);
					Assert.Equal("127.0.0.31", grid.Rows[Row(grid, network[1], (int)ColumnInfo.Name)].Cells[(int)ColumnInfo.Address].Value);
				});
				Assert.Equal(ssid, network[0].Bands[0].SSID);
				Assert.Equal(IPAddress.Parse("127.0.0.11"), network[0].IP);
				// Both rows take the same file, so network[1] also gets network[0]'s old SSID,
				// plus the typed address.
				Assert.Equal(ssid, network[1].Bands[0].SSID);
				Assert.Equal(IPAddress.Parse("127.0.0.31"), network[1].IP);
			}
		}

		[Fact]
		public void GroupBackupLocksTheFormWhileRunningFinishesAgainAfterAnApWasOffAndStopsWhenCancelled()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram program = StartProgram(2))
			{
				WirelessApGroupBackupConfigurationForm form = Open<WirelessApGroupBackupConfigurationForm>(program,
					f => f.SetFormData(program.Form.DeviceManager, program.Form.DeviceFavoriteManager));
				Button backup = (Button)Member(form, "button_Backup");
				string folder = Path.Combine(Path.GetDirectoryName(program.SettingsFile), "backup");
				Directory.CreateDirectory(folder);
				// the first run: one AP is switched off and never uploads
				network[1].Stop();
				program.Invoke(delegate
				{
					Tick(form, network[0], 2);
					Tick(form, network[1], 2);
					Member(form, "GroupBackupConfiguration", folder);
					// The backup button and the grid are disabled as soon as the run starts; the
					// wait below ends when the run gives up on the stopped AP.
					Assert.False(backup.Enabled || Grid(form).Enabled);
				});
				Assert.True(program.WaitFor(() => backup.Enabled));

				network[1].Start();
				program.Invoke(() => Member(form, "GroupBackupConfiguration", folder));
				Assert.Equal("Backup finished.", program.AnswerMessageBox(DialogResult.OK));
				// With both APs answering, the second run leaves two files.
				Assert.Equal(2, Directory.GetFiles(folder).Length);
				Assert.True(program.WaitFor(() => backup.Enabled));

				// cancelled while it runs (its status calls wait for the UI thread)
				DateTime start = DateTime.Now;
				program.Invoke(delegate
				{
					Member(form, "GroupBackupConfiguration", folder);
					((Button)Member(form, "button_cancel")).PerformClick();
				});
				// Cancel is clicked on the UI thread while the run's status calls wait for it; it
				// must return within five seconds, and the form ends disposed.
				Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(5), "Cancel took " + (DateTime.Now - start));
				Assert.True(program.Invoke(() => form.IsDisposed));
			}
		}

		[Fact]
		public void GroupRestoreMarksOnlyTheTickedRowReadyAndRestoresNothingFromABadOrEmptySelection()
		{
			using (StandInNetwork network = new StandInNetwork(3))
			{
				network[1].Ports[0].Mask = IPAddress.Parse("255.255.255.0");
				// As in the backup test, the second AP is placed on another subnet before the
				// program starts.
				Assert.True(network[1].SetIP(IPAddress.Parse("127.0.1.12")));
				using (TestProgram program = StartProgram(3))
				{
					string cfg = Path.Combine(Path.GetDirectoryName(program.SettingsFile), network[0].BackupFileName);
					File.WriteAllText(cfg, network[0].ExportSettings());
					WirelessApGroupRestoreConfigurationForm form = Open<WirelessApGroupRestoreConfigurationForm>(program,
						f => f.SetFormData(program.Form.DeviceManager, program.Form.DeviceFavoriteManager));
					program.Invoke(delegate
					{
						// a file picked with no row ticked (as the restore button does)
						form.SetProcessStatus(ProcessStatus.RUNNING);
						Member(form, "GroupRestoreConfiguration", cfg);
						// With no row ticked nothing is restored and the button and grid stay
						// enabled.
						Assert.True(((Button)Member(form, "button_restore")).Enabled && Grid(form).Enabled);
						Tick(form, network[0], (int)ColumnInfo.Name);
					});
					program.Post(() => Tick(form, network[1], (int)ColumnInfo.Name));
					Assert.Equal("Device IP is not in the same subnet.", program.AnswerMessageBox(DialogResult.OK));
					program.Invoke(delegate
					{
						// the AP on another subnet unticked, then a click on the select column's header
						DataGridView grid = Grid(form);
						DataGridViewRow other = grid.Rows[Row(grid, network[1], (int)ColumnInfo.Name)];
						other.Cells[0].Value = false;
						// The unticked refused row keeps "IP Error"; row -1 passes the header
						// click, which must not throw.
						Member(form, "dataGridView1_CellContentClick", grid, new DataGridViewCellEventArgs(0, other.Index));
						Assert.Equal("IP Error", other.Cells[(int)ColumnInfo.NewStatus].Value);
						Member(form, "dataGridView1_CellContentClick", grid, new DataGridViewCellEventArgs(0, -1));

						// the later of two ticked rows gets a mistyped new address
						Tick(form, network[2], (int)ColumnInfo.Name);
						// Math.Max picks whichever ticked row comes later in the grid, whatever
						// the network order.
						DataGridViewRow later = grid.Rows[Math.Max(Row(grid, network[0], (int)ColumnInfo.Name), Row(grid, network[2], (int)ColumnInfo.Name))];
						later.Cells[(int)ColumnInfo.Mode].Value = "ALL(Specify LAN Settings)";
						DataGridViewComboBoxEditingControl box = new DataGridViewComboBoxEditingControl();
						box.Items.AddRange(((DataGridViewComboBoxColumn)grid.Columns[(int)ColumnInfo.Mode]).Items.Cast<object>().ToArray());
						box.EditingControlRowIndex = later.Index;
						box.SelectedIndex = (int)Mode.ExceptLan;
						Member(form, "ModeChanged", box, EventArgs.Empty);
						// An octet above 255 makes the new address invalid.
						later.Cells[(int)ColumnInfo.NewAddress].Value = "127.0.0.300";
						form.SetProcessStatus(ProcessStatus.RUNNING);
					});
					// Posted because the refusal shows a message box; its text is not checked.
					program.Post(() => Member(form, "GroupRestoreConfiguration", cfg));
					Assert.NotNull(program.AnswerMessageBox(DialogResult.OK));
					// WaitFor returns false once its 10000 ms run out, so neither AP went silent
					// and nothing was restored.
					Assert.False(program.WaitFor(() => network[0].IsSilent || network[2].IsSilent, 10000), "An AP was restored.");

					// the earlier row's AP alone, and it does not answer: once its restore failed, the form is unlocked
					SimulatedDevice quiet = program.Invoke(() => Row(Grid(form), network[0], (int)ColumnInfo.Name) < Row(Grid(form), network[2], (int)ColumnInfo.Name)) ? network[0] : network[2];
					quiet.Stop();
					program.Invoke(delegate
					{
						DataGridView grid = Grid(form);
						grid.CurrentCell = null;
						// The other row is unticked by value, so only the stopped AP takes part.
						grid.Rows[Row(grid, quiet == network[0] ? network[2] : network[0], (int)ColumnInfo.Name)].Cells[0].Value = false;
						form.SetProcessStatus(ProcessStatus.RUNNING);
						Member(form, "GroupRestoreConfiguration", cfg);
					});
					Assert.True(program.WaitFor(() => ((Button)Member(form, "button_restore")).Enabled));
				}
			}
		}

		[Fact]
		public void ConfigurationSynchronisationCopiesTheSourceSettingsToEachTargetByMode()
		{
			using (StandInNetwork network = new StandInNetwork(3))
			using (TestProgram program = StartProgram(3))
			{
				// Only the source's gateway is changed, so the gateways show which targets took
				// LAN settings.
				network[0].Ports[0].Gateway = IPAddress.Parse("127.0.0.254");
				DeviceBase source = program.Invoke(() => program.Form.DeviceManager.FoundDevices.Cast<DeviceBase>().First(d => d.DeviceName == network[0].Name));
				ConfigurationSynchronizationForm form = Open<ConfigurationSynchronizationForm>(program,
					f => f.SetFormData(source, program.Form.DeviceManager, program.Form.DeviceFavoriteManager));
				program.Invoke(delegate
				{
					DataGridView grid = Grid(form);
					// The source itself is not listed, leaving the two other APs.
					Assert.Equal(2, grid.RowCount);
					// Column 1 is the mode and column 3 the name; network[1] gets "ALL" while
					// network[2] keeps the mode the grid starts with.
					grid.Rows[Row(grid, network[1], 3)].Cells[1].Value = "ALL";
					Tick(form, network[1], 3);
					Tick(form, network[2], 3);
					((Button)Member(form, "btnUpdate")).PerformClick();
				});

				// Column 7 is the status, polled until every row reads "Finish".
				Assert.True(program.WaitFor(() => Grid(form).Rows.Cast<DataGridViewRow>().All(r => "Finish".Equals(r.Cells[7].Value))));
				Assert.Equal(network[0].Bands[0].SSID, network[1].Bands[0].SSID);
				Assert.Equal(network[0].Bands[1].SSID, network[2].Bands[1].SSID);
				Assert.Equal(IPAddress.Parse("127.0.0.254"), network[1].Ports[0].Gateway);
				// Under the starting mode network[2] keeps its gateway and name while its second
				// band's SSID is copied; "ALL" also copied the gateway.
				Assert.Equal(IPAddress.Parse("127.0.0.1"), network[2].Ports[0].Gateway);
				Assert.Equal("AP-13", network[2].Name);
			}
		}

		[Fact]
		public void ConfigurationSynchronisationSelectAllEnablesUpdateAndTheFormStaysOpenUntilTheSyncEnds()
		{
			using (StandInNetwork network = new StandInNetwork(3))
			using (TestProgram program = StartProgram(3))
			{
				network[0].Bands[0].SSID = "synchronised";
				DeviceBase source = program.Invoke(() => program.Form.DeviceManager.FoundDevices.Cast<DeviceBase>().First(d => d.DeviceName == network[0].Name));
				ConfigurationSynchronizationForm form = Open<ConfigurationSynchronizationForm>(program,
					f => f.SetFormData(source, program.Form.DeviceManager, program.Form.DeviceFavoriteManager));
				program.Invoke(delegate
				{
					// Cleared as in Tick, so no cell in edit mode hides the values that select all
					// sets.
					Grid(form).CurrentCell = null;
					((ToolStripMenuItem)Member(form, "mtSelectAll")).PerformClick();
					Button update = (Button)Member(form, "btnUpdate");
					Assert.True(update.Enabled);
					update.PerformClick();
					// closed while the targets are synchronised
					form.Close();
					// Closing is held off while the targets are synchronised.
					Assert.False(form.IsDisposed);
				});

				Assert.True(program.WaitFor(() => Grid(form).Rows.Cast<DataGridViewRow>().All(r => "Finish".Equals(r.Cells[7].Value))));
				Assert.Equal("synchronised", network[1].Bands[0].SSID);
				Assert.Equal("synchronised", network[2].Bands[0].SSID);
				// Once every row is finished, Close is tried on each poll until the form is
				// disposed.
				Assert.True(program.WaitFor(delegate { form.Close(); return form.IsDisposed; }));
			}
		}
	}
}
