/*
 * Tests firmware updates from the device menu and from the firmware wizard against a
 * StandInNetwork, checking both what the program shows and the firmware numbers the simulated
 * devices hold. Test images are written into a per-instance temp folder, which Dispose deletes
 * while ignoring any error. StartWizardBatch drives the wizard grid through protected mouse
 * handlers and reads its private update list by reflection, so it depends on the control and field
 * names used there. The devices start at version 1.02 in these tests.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using DeviceStandIn;
using EDGDeviceBase;
using Xunit;

namespace SelvoNix.Tests
{
	public class FirmwareTests : IDisposable
	{
		private const string Device1 = "SNX-WA100 - AP-11";
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "SelvoNix.Firmware." + Guid.NewGuid().ToString("N"));

		public FirmwareTests()
		{
			Directory.CreateDirectory(m_Folder);
		}

		public void Dispose()
		{
			try { Directory.Delete(m_Folder, true); }
			catch (Exception) { }
		}

		#region Helpers
		/// <summary>
		/// An image file: magic(4) model(32) major(1) minor(1), then the image.
		/// </summary>
		private string WriteImage(string name, string magic, string model, byte major, byte minor)
		{
			// 38 header bytes plus 256 image bytes. The magic fills bytes 0 to 3, the model name
			// starts at byte 4 with room for 32 bytes, and the version sits at bytes 36 and 37;
			// for example, major 2 and minor 5 give data[36] = 2 and data[37] = 5.
			byte[] data = new byte[38 + 256];
			Encoding.ASCII.GetBytes(magic).CopyTo(data, 0);
			Encoding.ASCII.GetBytes(model).CopyTo(data, 4);
			data[36] = major;
			data[37] = minor;
			string path = Path.Combine(m_Folder, name);
			File.WriteAllBytes(path, data);
			return path;
		}

		private static DeviceBase[] Found(TestProgram p)
		{
			return p.Invoke(() => p.Form.DeviceManager.FoundDevices.Cast<DeviceBase>().ToArray());
		}

		/// <summary>
		/// Waits until count devices are found and the 3 s pause between manual searches is over.
		/// </summary>
		private static void WaitForDevices(TestProgram p, int count)
		{
			Assert.True(p.WaitFor(() => p.Form.DeviceManager.FoundDevices.Count == count));
			// Waits 3.5 s past the moment the count is reached.
			Thread.Sleep(3500);
		}
		#endregion

		[Fact]
		public void DeviceMenuUpdateRestartsTheDeviceAndItIsFoundAgainWithTheNewVersion()
		{
			using (StandInNetwork network = new StandInNetwork(1))
			using (TestProgram p = new TestProgram())
			{
				WaitForDevices(p, 1);
				DeviceBase before = Found(p)[0];
				// MinorVersion is printed with two digits, so major 1 and minor 2 read as 1.02.
				Assert.Equal("1.02", before.MajorVersion + "." + before.MinorVersion.ToString("d2"));

				p.ClickMenu(Device1, "Update firmware");
				// The right magic and the device's own model, so the device accepts the image.
				p.AnswerFileDialog(WriteImage("new.bin", "SNFW", "SNX-WA100", 2, 5));

				// FirmwareUpdateComplete(true) makes the program drop the device and search again
				Assert.True(p.WaitFor(() =>
				{
					DeviceBase[] found = Found(p);
					// A new DeviceBase instance, not the one held before, shows that the device
					// was dropped and found again after it restarted.
					return found.Length == 1 && found[0] != before && found[0].MajorVersion == 2 && found[0].MinorVersion == 5
						&& p.FindNode("Wireless AP Client (1)") != null;
				}, 60000));
				// The simulated device itself now holds 2.5, so the image really reached it.
				Assert.Equal(2, network[0].FirmwareMajor);
				Assert.Equal(5, network[0].FirmwareMinor);
			}
		}

		[Fact]
		public void RejectedImagesReportFailureAndLeaveTheDeviceAsItWas()
		{
			using (StandInNetwork network = new StandInNetwork(1))
			using (TestProgram p = new TestProgram())
			{
				WaitForDevices(p, 1);
				DeviceBase device = Found(p)[0];
				// One image has a wrong magic and the other names a different model; each must
				// fail and leave the device unchanged.
				string[] images = { WriteImage("bad-magic.bin", "XXXX", "SNX-WA100", 2, 5), WriteImage("other-model.bin", "SNFW", "SNX-OTHER", 2, 5) };
				foreach (string image in images)
				{
					// Clearing the status bar first keeps the failure text of the previous image
					// from satisfying the next wait.
					p.Invoke(() => p.Form.UpdateStatusBarMessage(this, new EDGCommon.StringEventArgs(string.Empty)));
					p.ClickMenu(Device1, "Update firmware");
					p.AnswerFileDialog(image);

					Assert.True(p.WaitFor(() => p.Form.StatusText.Contains("Firmware update failed")), image);
					Assert.Equal(1, network[0].FirmwareMajor);
					Assert.Equal(2, network[0].FirmwareMinor);
					// The same instance stays listed, so a failed update neither drops the device
					// nor finds it again.
					Assert.Same(device, Found(p)[0]);
					Assert.Equal(1, device.MajorVersion);
				}
			}
		}

		/// <summary>
		/// Opens the firmware wizard from the main menu, ticks both rows (a click on each check box),
		/// sets "Stop on Errors" and presses Update; returns the devices in batch order and their rows.
		/// </summary>
		private static FirmwareWizardForm StartWizardBatch(TestProgram p, bool stopOnErrors, out DeviceBase[] order, out int[] rows)
		{
			MenuItem item = p.Invoke(() => p.Form.MainMenu.MenuItems.Cast<MenuItem>()
				.SelectMany(m => m.MenuItems.Cast<MenuItem>()).First(m => m.Text == "Firmware Wizard"));
			p.Post(() => item.PerformClick());
			FirmwareWizardForm wizard = p.WaitForForm<FirmwareWizardForm>();
			Assert.NotNull(wizard);

			DataGridView grid = (DataGridView)wizard.Controls.Find("dataGridView1", true)[0];
			// Waits until the wizard has filled one row for each of the two found devices.
			Assert.True(p.WaitFor(() => grid.Rows.Count == 2), "rows");
			p.Invoke(() =>
			{
				for (int row = 0; row < 2; row++)
				{
					// Each click lands in the middle of the row's column 0 cell.
					System.Drawing.Rectangle r = grid.GetCellDisplayRectangle(0, row, false);
					MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
					// OnMouseDown, OnMouseUp and OnMouseClick are protected members of Control, so
					// they are called by reflection to give the grid a full click.
					foreach (string handler in new string[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
						typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { click });
				}
				((ToolStripMenuItem)wizard.ContextMenuStrip.Items["mtErrors"]).Checked = stopOnErrors;
			});
			Button update = (Button)wizard.Controls.Find("btnUpdate", true)[0];
			// Update must be enabled here, which shows that both ticks took effect.
			Assert.True(p.Invoke(() => update.Enabled), "ticked");
			p.Post(() => update.PerformClick());

			// deviceUpdateList maps each device to its grid row index; order and rows are read
			// from it once both entries exist.
			Hashtable updateList = (Hashtable)typeof(FirmwareWizardForm).GetField("deviceUpdateList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard);
			Assert.True(p.WaitFor(() => updateList.Count == 2), "update list");
			order = p.Invoke(() => updateList.Keys.Cast<DeviceBase>().ToArray());
			rows = order.Select(d => (int)updateList[d]).ToArray();
			return wizard;
		}

		[Fact]
		public void WizardWithStopOnErrorsStopsTheBatchAfterTheFirstFailure()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram p = new TestProgram())
			{
				WaitForDevices(p, 2);
				DeviceBase[] order;
				int[] rows;
				FirmwareWizardForm wizard = StartWizardBatch(p, true, out order, out rows);
				DataGridView grid = (DataGridView)wizard.Controls.Find("dataGridView1", true)[0];
				Button update = (Button)wizard.Controls.Find("btnUpdate", true)[0];

				// the device the batch takes first refuses the image (it is another model now)
				SimulatedDevice failing = network.Devices.First(d => d.IP.ToString() == order[0].GetIPAddress(0));
				SimulatedDevice other = network.Devices.First(d => d != failing);
				// A different device type after the batch has started makes this device refuse the
				// image, so with stop on errors the other device must not be flashed either.
				failing.DeviceType = 0x7A11;
				p.AnswerFileDialog(WriteImage("batch.bin", "SNFW", "SNX-WA100", 3, 1));

				// Column 8 holds each row's status text; both rows end as Fail.
				Assert.True(p.WaitFor(() => "Fail".Equals(grid.Rows[rows[0]].Cells[8].Value) && "Fail".Equals(grid.Rows[rows[1]].Cells[8].Value)), "status");
				Assert.Equal(2, other.FirmwareMinor);
				Assert.Equal(2, failing.FirmwareMinor);
				// After the stop, Update is enabled again and the wizard stays open.
				Assert.True(p.WaitFor(() => update.Enabled));
				Assert.True(p.Invoke(() => wizard.Visible));
			}
		}

		[Fact]
		public void WizardShowsFailForADeviceThatRejectsTheImageAfterAnotherWasFlashed()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram p = new TestProgram())
			{
				WaitForDevices(p, 2);
				DeviceBase[] order;
				int[] rows;
				FirmwareWizardForm wizard = StartWizardBatch(p, false, out order, out rows);
				DataGridView grid = (DataGridView)wizard.Controls.Find("dataGridView1", true)[0];
				Button update = (Button)wizard.Controls.Find("btnUpdate", true)[0];
				SimulatedDevice first = network.Devices.First(d => d.IP.ToString() == order[0].GetIPAddress(0));
				SimulatedDevice second = network.Devices.First(d => d != first);
				string image = WriteImage("batch.bin", "SNFW", "SNX-WA100", 3, 1);
				p.AnswerFileDialog(image);

				// once the first device has taken the image, the user replaces the file with one for another model
				Assert.True(p.WaitFor(() => first.FirmwareMajor == 3), "first flashed");
				// The file is rewritten in place, so the second device reads an image made for
				// another model.
				WriteImage("batch.bin", "SNFW", "SNX-OTHER", 3, 1);

				Assert.True(p.WaitFor(() => "Finish".Equals(grid.Rows[rows[0]].Cells[8].Value) && update.Enabled, 120000), "batch done");
				// Without stop on errors the batch runs to the end: the first row shows Finish,
				// the second Fail, and the second device stays at major version 1.
				Assert.Equal("Fail", p.Invoke(() => grid.Rows[rows[1]].Cells[8].Value));
				Assert.Equal(1, second.FirmwareMajor);
			}
		}
	}
}
