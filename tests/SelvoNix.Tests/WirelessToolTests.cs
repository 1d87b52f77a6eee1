using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using DeviceStandIn;
using EDGDeviceBase;
using Xunit;

namespace SelvoNix.Tests
{
	/// <summary>
	/// Air peek and AP signal monitor (issue 8): nothing in the program opens them, so each test opens the
	/// tool through its public SetFormData with the program's own managers and a stand-in device the program
	/// found, then drives it through the tool's controls.
	/// </summary>
	public class WirelessToolTests
	{
		#region Helpers
		private static TestProgram Start(StandInNetwork network)
		{
			TestProgram program = new TestProgram();
			Assert.True(program.WaitFor(() => program.Form.DeviceManager.FoundDevices.Count == network.Devices.Count));
			return program;
		}

		private static DeviceBase Found(TestProgram program, SimulatedDevice device)
		{
			return program.Invoke(() => program.Form.DeviceManager.FoundDevices.Cast<DeviceBase>().First(d => d.GetIPAddress(0) == device.IP.ToString()));
		}

		private static T Find<T>(Control root, string name) where T : Control
		{
			// Searches nested controls too; indexing [0] throws if no control has that name, so a
			// renamed designer field fails the test here.
			return (T)root.Controls.Find(name, true)[0];
		}

		private static string Text(TestProgram program, Control control)
		{
			// Control text is read through Invoke so it is never touched from the test thread.
			return program.Invoke(() => control.Text);
		}

		private static AirPeekForm OpenAirPeek(TestProgram program, DeviceBase device)
		{
			// The form is created, given its data and shown on the UI thread, owned by the main
			// form, the same way the program's own code would open it.
			return program.Invoke(() =>
			{
				AirPeekForm form = new AirPeekForm();
				form.SetFormData(program.Form.DeviceManager, device);
				form.Show(program.Form);
				return form;
			});
		}

		private static ApSignalStrengthMonitorForm OpenMonitor(TestProgram program, DeviceBase device)
		{
			return program.Invoke(() =>
			{
				ApSignalStrengthMonitorForm form = new ApSignalStrengthMonitorForm();
				form.SetFormData(device, program.Form.DeviceManager, program.Form.DeviceFavoriteManager);
				form.Show(program.Form);
				return form;
			});
		}

		/// <summary>
		/// Types a BSSID and picks a channel in the monitor's edit box, then presses Add (queued: it may
		/// show a message box) once the box is enabled (a scan disables it until it ends).
		/// </summary>
		private static void AddAp(TestProgram program, Form form, string bssid, object channel)
		{
			// Waits for the edit group to be enabled first; a click while a scan has it disabled
			// would be lost.
			Assert.True(program.WaitFor(() => Find<GroupBox>(form, "groupBox_Edit").Enabled));
			program.Post(() =>
			{
				Find<TextBox>(form, "textBox_bssid").Text = bssid;
				Find<ComboBox>(form, "comboBox_channel").SelectedItem = channel;
				Find<Button>(form, "button_add").PerformClick();
			});
		}

		private static ApSignalStrengthMonitorPresenter Presenter(ApSignalStrengthMonitorForm form)
		{
			// Reads the private m_presenter field so tests can call presenter methods that only
			// mouse gestures or dialogs reach.
			return (ApSignalStrengthMonitorPresenter)typeof(ApSignalStrengthMonitorForm).GetField("m_presenter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
		}

		private static int MonitorListCount(TestProgram program, Form form)
		{
			return program.Invoke(() => Find<FlowLayoutPanel>(form, "flowLayoutPanel_MonitorList").Controls.Count);
		}

		private static bool MessageLogged(TestProgram program, Form form, string text)
		{
			return program.Invoke(() => Find<ListBox>(form, "listBox_message").Items.Cast<object>().Any(i => i.ToString().Contains(text)));
		}

		private static void Scan(TestProgram program, Form form, params SimulatedDevice[] expected)
		{
			program.Invoke(() => Find<Button>(form, "button_scan").PerformClick());
			DataGridView list = Find<DataGridView>(form, "dataGridView_ap_list");
			// Passes only when every expected AP has a row whose first cell equals its first
			// band's BSSID text and whose second cell equals its channel number text; extra rows
			// are allowed.
			Assert.True(program.WaitFor(() => expected.All(d => list.Rows.Cast<DataGridViewRow>().Any(r =>
				(string)r.Cells[0].Value == d.Bands[0].BSSID.ToString() && (string)r.Cells[1].Value == d.Bands[0].Channel.ToString()))));
		}

		private static string TempFolder()
		{
			// A fresh GUID in "N" form, with no dashes, gives each test its own empty folder so
			// file counts are not mixed between runs.
			string folder = Path.Combine(Path.GetTempPath(), "SelvoNix.Tests." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}
		#endregion

		[Fact]
		public void AirPeekUploadsCaptureFilesUntilStoppedAndASecondCaptureRunsOnToo()
		{
			string folder = TempFolder();
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram program = Start(network))
			{
				AirPeekForm form = OpenAirPeek(program, Found(program, network[0]));
				program.Invoke(() =>
				{
					// Index 6 is the channel entry picked for these captures; the label holds the
					// output folder that the files are written to.
					Find<ComboBox>(form, "comboBox_channel").SelectedIndex = 6;
					Find<Label>(form, "label_folder").Text = folder;
				});
				// the second capture, in the same screen and folder, runs past as many files as the first
				int first = 0;
				// Trace: run 0 starts with first = 0, needs at least 2 .pcap files, then at least
				// 3 files after stopping, and first becomes that count, say 3. Run 1 then needs at
				// least 8 .pcap files, so the second capture must add first + 2 new files beyond
				// the first run's.
				for (int run = 0; run < 2; run++)
				{
					program.Invoke(() => Find<Button>(form, "button_start_stop").PerformClick());
					Assert.Equal(0, network[0].CaptureBand);
					Assert.Equal("Stop", Text(program, Find<Button>(form, "button_start_stop")));
					Assert.True(program.WaitFor(() => Directory.GetFiles(folder, "*.pcap").Length >= 2 * first + 2));
					Assert.Equal(0, network[0].CaptureBand);

					program.Invoke(() => Find<Button>(form, "button_start_stop").PerformClick());
					Assert.Equal("Start", Text(program, Find<Button>(form, "button_start_stop")));
					// the last file arrives after the stop reply; then nothing is left half renamed
					Assert.True(program.WaitFor(() => network[0].CaptureBand == -1));
					// A .pcap0 file is one still being received. Waiting until none is left, with
					// one more file than during the capture, proves the final upload was renamed
					// in place.
					Assert.True(program.WaitFor(() => Directory.GetFiles(folder, "*.pcap0").Length == 0 && Directory.GetFiles(folder).Length >= 2 * first + 3));
					first = Directory.GetFiles(folder).Length;
				}
				// The newest file, by name order, must start with the pcap magic number. It must
				// also be longer than the 24-byte global header plus one 16-byte record header, so
				// at least one frame was written.
				byte[] capture = File.ReadAllBytes(Directory.GetFiles(folder, "*.pcap").OrderBy(f => f).Last());
				Assert.Equal(0xA1B2C3D4u, BitConverter.ToUInt32(capture, 0));
				Assert.True(capture.Length > 24 + 16, "The capture holds frames.");
			}
			Directory.Delete(folder, true);
		}

		[Fact]
		public void AirPeekRefusesStartWithoutChannelOrWithInvalidMac()
		{
			using (StandInNetwork network = new StandInNetwork(1))
			using (TestProgram program = Start(network))
			{
				AirPeekForm form = OpenAirPeek(program, Found(program, network[0]));
				// Posted rather than invoked, because the click opens a modal message box that
				// AnswerMessageBox closes and returns the text of.
				program.Post(() => Find<Button>(form, "button_start_stop").PerformClick());
				Assert.Equal("Please select channel number.", program.AnswerMessageBox(DialogResult.OK));

				program.Invoke(() =>
				{
					Find<ComboBox>(form, "comboBox_channel").SelectedIndex = 1;
					Find<TreeView>(form, "treeView_filter").Nodes[1].Checked = true;
					Find<TextBox>(form, "textBox_mac").Text = "00:11:22:33:44";
					Find<Button>(form, "button_start_stop").PerformClick();
				});
				Assert.Equal("Invalid MAC", program.Invoke(() => ((StatusStrip)Find<StatusStrip>(form, "statusStrip1")).Items[0].Text));
				Assert.Equal(-1, network[0].CaptureBand);
			}
		}

		[Fact]
		public void SignalMonitorScansMonitorsAndReadsBackTheSamples()
		{
			using (StandInNetwork network = new StandInNetwork(3))
			using (TestProgram program = Start(network))
			{
				ApSignalStrengthMonitorForm form = OpenMonitor(program, Found(program, network[0]));
				Assert.True(program.WaitFor(() => MessageLogged(program, form, "Device is ready.")));
				Scan(program, form, network[1], network[2]);

				foreach (SimulatedDevice ap in new[] { network[1], network[2] })
					AddAp(program, form, ap.Bands[0].BSSID.ToString(), (SignalMonitorViewDataModel.Channel_2G)ap.Bands[0].Channel);
				Assert.True(program.WaitFor(() => MonitorListCount(program, form) == 2));

				program.Invoke(() => Find<Button>(form, "button_start_stop").PerformClick());
				Assert.True(network[0].IsMonitoring);
				ToolStripItem remaining = program.Invoke(() => Find<StatusStrip>(form, "statusStrip1").Items["toolStripStatusLabel_remaining_time"]);
				// A remaining time containing 14:5 shows that the countdown has begun ticking.
				Assert.True(program.WaitFor(() => remaining.Text.Contains("14:5")));
				// Leaves enough time for a few samples; the range 2 to 8 below allows for timing
				// jitter.
				System.Threading.Thread.Sleep(3500);

				program.Invoke(() => Find<Button>(form, "button_start_stop").PerformClick());
				Assert.False(network[0].IsMonitoring);
				Chart chart = Find<Chart>(form, "chart");
				program.Invoke(() =>
				{
					Assert.Equal(2, chart.Series.Count);
					foreach (SimulatedDevice ap in new[] { network[1], network[2] })
					{
						Series line = chart.Series.First(s => s.Name == ap.Bands[0].BSSID.ToString());
						Assert.InRange(line.Points.Count, 2, 8);
						int expected = network[0].SignalFrom(ap, 0);
						Assert.All(line.Points, p => Assert.Equal(expected, p.YValues[0]));
					}
				});
			}
		}

		[Fact]
		public void SignalMonitorExportsTheSessionWithItsKeptPointAndImportDrawsItAgain()
		{
			string folder = TempFolder();
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram program = Start(network))
			{
				ApSignalStrengthMonitorForm form = OpenMonitor(program, Found(program, network[0]));
				Assert.True(program.WaitFor(() => MessageLogged(program, form, "Device is ready.")));
				string bssid = network[1].Bands[0].BSSID.ToString();
				AddAp(program, form, bssid, (SignalMonitorViewDataModel.Channel_2G)network[1].Bands[0].Channel);
				Assert.True(program.WaitFor(() => MonitorListCount(program, form) == 1));
				program.Invoke(() => Find<Button>(form, "button_start_stop").PerformClick());
				System.Threading.Thread.Sleep(4000);
				program.Invoke(() => Find<Button>(form, "button_start_stop").PerformClick());

				// what Ctrl+click on a point and typing in the keep list do, then the Export button's call
				ApSignalStrengthMonitorPresenter presenter = Presenter(form);
				Series line = null;
				double[] points = program.Invoke(() =>
				{
					line = Find<Chart>(form, "chart").Series.Single(s => s.Name == bssid);
					Assert.True(presenter.AddRssiPointToKeep(bssid, network[1].Bands[0].SSID, line.Points[1]));
					Assert.True(presenter.EditRssiPointAnnotation(bssid, (float)line.Points[1].XValue, "door closed"));
					Assert.True(presenter.JsonSerializeExport(folder));
					return line.Points.Select(p => p.YValues[0]).ToArray();
				});
				// Single asserts the export wrote exactly one .rssi file into the new folder.
				string file = Directory.GetFiles(folder, "*.rssi").Single();
				Assert.Contains("door closed", File.ReadAllText(file));

				program.Invoke(() =>
				{
					Assert.True(presenter.JsonDeserializeImport(file));
					Series drawn = Find<Chart>(form, "chart").Series.Single(s => s.Name == bssid);
					// Import must build a new series rather than reuse the old one, yet draw the
					// same Y values.
					Assert.NotSame(line, drawn);
					Assert.Equal(points, drawn.Points.Select(p => p.YValues[0]));
					// the imported session exports again, over the file it came from
					Assert.True(presenter.JsonSerializeExport(folder));
				});
				// The second export overwrote the same file, since Single above found only one,
				// and it must still hold the annotation.
				Assert.Contains("door closed", File.ReadAllText(file));
			}
		}

		[Fact]
		public void SignalMonitorRefusesAnEleventhApAndAFourthChannel()
		{
			using (StandInNetwork network = new StandInNetwork(1))
			using (TestProgram program = Start(network))
			{
				ApSignalStrengthMonitorForm form = OpenMonitor(program, Found(program, network[0]));
				// Trace: i % 4 cycles through 1, 6, 11, 3, so ten APs span four channels. The add
				// limit is reached first, then Start is refused for the channel count, and the
				// device stays idle.
				byte[] channels = { 1, 6, 11, 3 };
				for (int i = 0; i < 10; i++)
					AddAp(program, form, "0A:00:00:00:01:" + i.ToString("X2"), (SignalMonitorViewDataModel.Channel_2G)channels[i % 4]);
				Assert.True(program.WaitFor(() => MonitorListCount(program, form) == 10));
				AddAp(program, form, "0A:00:00:00:01:0A", SignalMonitorViewDataModel.Channel_2G.CH_1);
				Assert.Equal("Up to 10 APs are allowed to be added to the Monitor List.", program.AnswerMessageBox(DialogResult.OK));

				program.Post(() => Find<Button>(form, "button_start_stop").PerformClick());
				Assert.Equal("More than 3 channels be selected", program.AnswerMessageBox(DialogResult.OK));
				Assert.False(network[0].IsMonitoring);
				Assert.Equal(10, MonitorListCount(program, form));

				// the list saved to the temp file loads back whole
				ApSignalStrengthMonitorPresenter presenter = Presenter(form);
				// DateTime.MinValue is midnight, so this is 000000.mtp in the current directory,
				// the path the load below expects.
				string file = Path.GetFullPath(DateTime.MinValue.ToString("HHmmss") + ".mtp");
				Assert.True(program.Invoke(() => presenter.SaveMonitorToTempFile()));
				Assert.True(program.Invoke(() => presenter.LoadMonitorTempFile(file)));
				File.Delete(file);
				Assert.Equal(10, MonitorListCount(program, form));
			}
		}

		[Fact]
		public void SignalMonitorScanThatFailsShowsNoOldResultAndFreesItsFtpServer()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram program = Start(network))
			{
				ApSignalStrengthMonitorForm form = OpenMonitor(program, Found(program, network[0]));
				Assert.True(program.WaitFor(() => MessageLogged(program, form, "Device is ready.")));
				Scan(program, form, network[1]);
				ListBox messages = Find<ListBox>(form, "listBox_message");
				Func<int> finished = () => program.Invoke(() => messages.Items.Cast<object>().Count(i => i.ToString().Contains("Scan Finished.")));
				Assert.Equal(1, finished());

				// the device cannot store this scan's file (a folder holds its name): it replies that the scan failed
				string file = Path.Combine(Directory.GetCurrentDirectory(), "RSSI", network[0].MAC.ToString().Replace(":", ""), SignalMonitor.WLanScanFile);
				File.Delete(file);
				Directory.CreateDirectory(file);
				Button scan = Find<Button>(form, "button_scan");
				try
				{
					program.Invoke(() => scan.PerformClick());
					Assert.True(program.WaitFor(() => scan.Enabled));
				}
				finally
				{
					// Removed in finally so a failing assertion does not leave the blocking folder
					// behind for later runs.
					Directory.Delete(file);
				}
				// The failed scan adds no new "Scan Finished." line and clears the AP grid instead
				// of keeping the earlier results.
				Assert.Equal(1, finished());
				Assert.Equal(0, program.Invoke(() => Find<DataGridView>(form, "dataGridView_ap_list").Rows.Count));

				// the device does not answer: the scan ends with the error and its FTP server stops
				network[0].Stop();
				program.Invoke(() => scan.PerformClick());
				Assert.True(program.WaitFor(() => scan.Enabled));
				Assert.True(MessageLogged(program, form, "no reply"));
				object monitor = typeof(ApSignalStrengthMonitorPresenter).GetField("m_signal_monitor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Presenter(form));
				TrivialFTP.FtpServer server = (TrivialFTP.FtpServer)typeof(SignalMonitor).GetField("m_ftp_server", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(monitor);
				Assert.False(server.IsRunning());
			}
		}

		[Fact]
		public void ClosedToolWindowsIgnoreADeviceLostLater()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram program = Start(network))
			{
				DeviceBase device = Found(program, network[0]);
				Form[] forms = { OpenMonitor(program, device), OpenAirPeek(program, device) };
				foreach (Form form in forms)
					program.Invoke(() => Find<Button>(form, "button_exit").PerformClick());
				Assert.True(program.WaitFor(() => forms.All(f => f.IsDisposed)));

				network[1].Stop();
				// Losing a device can take a long while to detect, so this wait gets 120 seconds.
				// The tree node text then shows the count updated, with no closed form reacting to
				// the loss.
				Assert.True(program.WaitFor(() => program.Form.DeviceManager.FoundDevices.Count == 1, 120000));
				Assert.True(program.WaitForNode("Wireless AP Client (1)"));
			}
		}

		[Fact]
		public void SignalMonitorResumesTheSessionRunningOnTheDevice()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram program = Start(network))
			{
				DeviceBase device = Found(program, network[0]);
				ApSignalStrengthMonitorForm first = OpenMonitor(program, device);
				AddAp(program, first, network[1].Bands[0].BSSID.ToString(), (SignalMonitorViewDataModel.Channel_2G)network[1].Bands[0].Channel);
				Assert.True(program.WaitFor(() => MonitorListCount(program, first) == 1));
				program.Invoke(() => Find<Button>(first, "button_start_stop").PerformClick());
				System.Threading.Thread.Sleep(3200);
				program.Invoke(() => Find<Button>(first, "button_exit").PerformClick());
				Assert.True(network[0].IsMonitoring);

				ApSignalStrengthMonitorForm second = OpenMonitor(program, device);
				Assert.True(program.WaitFor(() => MessageLogged(program, second, "Device is monitoring, Utility will resume monitoring...")));
				Assert.True(program.WaitFor(() => MonitorListCount(program, second) == 1));
				Assert.Equal("Stop", Text(program, Find<Button>(second, "button_start_stop")));
				Assert.True(program.Invoke(() => Find<Chart>(second, "chart").Series[0].Points.Count) >= 2);
			}
		}
	}
}
