using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;

using DeviceStandIn;
using EDGDeviceBase;
using Xunit;

namespace SelvoNix.Tests
{
	/// <summary>
	/// Issue 4: the device page, the device and type menus, password-protected devices and the
	/// device image dump, with stand-in devices.
	/// </summary>
	public class DeviceTests
	{
		private const string Device1 = "SNX-WA100 - AP-11";

		/// <summary>
		/// Selects the device node (the main window shows its page) and returns the page control
		/// with that name; call on the UI thread.
		/// </summary>
		private static Control PageControl(TestProgram p, string nodeText, string name)
		{
			TreeNode node = p.FindNode(nodeText);
			if (p.Form.TreeView.SelectedNode != node)
				p.Form.TreeView.SelectedNode = node;
			return p.Form.MainPanel.Controls.Find(name, true).FirstOrDefault();
		}

		private static void ApplyOnPage(TestProgram p, string nodeText, string name, string ip)
		{
			// one queued step, so no page refresh comes between typing and the click; queued because on a
			// locked device the click opens the password dialog
			p.Post(delegate
			{
				PageControl(p, nodeText, "tbName").Text = name;
				PageControl(p, nodeText, "tbIP0").Text = ip;
				((Button)PageControl(p, nodeText, "btnApply")).PerformClick();
			});
		}

		private static Form WaitForPasswordForm(TestProgram p)
		{
			Form found = null;
			p.WaitFor(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "PasswordForm" && f.Visible)) != null);
			return found;
		}

		[Fact]
		public void PageApplyRefusesMalformedAddressThenSetsNameAndIPAndDeviceComesBack()
		{
			using (StandInNetwork network = new StandInNetwork(1))
			using (TestProgram p = new TestProgram())
			{
				Assert.True(p.WaitForNode(Device1));
				Assert.Equal("1.02", p.Invoke(() => PageControl(p, Device1, "lblFirmware").Text));
				Assert.Equal("02:00:00:00:00:0B", p.Invoke(() => PageControl(p, Device1, "lblMAC0").Text));

				ApplyOnPage(p, Device1, "Lab AP", "127.0.0.300");
				Assert.True(p.WaitFor(() => PageControl(p, Device1, "lblStatus").Text == "Not a valid IPv4 address"));
				Thread.Sleep(500);
				Assert.Equal("AP-11", network[0].Name);

				DeviceBase updated = p.Invoke(() => p.Form.DeviceManager.GetDeviceByNode(p.FindNode(Device1)));
				ApplyOnPage(p, Device1, "Lab AP", "127.0.0.31");
				Assert.True(p.WaitFor(() => network[0].Name == "Lab AP" && network[0].IP.Equals(IPAddress.Parse("127.0.0.31"))));
				// update success resets the device; it drops out and is found again with the new values. A
				// discovery answer sent before the reset can list it once more at its old address, until the
				// tracker misses it there.
				Assert.True(p.WaitFor(() => !p.Form.DeviceManager.FoundDevices.Contains(updated), 60000));
				Assert.True(p.WaitForNode("SNX-WA100 - Lab AP", 60000));
				Assert.Equal("127.0.0.31", p.Invoke(() => PageControl(p, "SNX-WA100 - Lab AP", "tbIP0").Text));
			}
		}

		[Fact]
		public void PageIsRefilledByAPeriodicCheckOnlyWhenTheDeviceDataChanged()
		{
			using (StandInNetwork network = new StandInNetwork(1))
			using (TestProgram p = new TestProgram())
			{
				Assert.True(p.WaitForNode(Device1));
				Assert.Equal("127.0.0.11", p.Invoke(() => PageControl(p, Device1, "tbIP0").Text));
				DeviceTracker.Instance.TrackPeriod = 1;
				network[0].Name = "Renamed";
				Assert.True(p.WaitFor(() => PageControl(p, "SNX-WA100 - Renamed", "tbName").Text == "Renamed"));

				p.Invoke(() => PageControl(p, "SNX-WA100 - Renamed", "tbIP0").Text = "127.0.0.43");
				Thread.Sleep(3000);
				Assert.Equal("127.0.0.43", p.Invoke(() => PageControl(p, "SNX-WA100 - Renamed", "tbIP0").Text));
			}
		}

		[Fact]
		public void MenusLocateAndResetTheDeviceAndTypeNodeShowsPortCounts()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram p = new TestProgram())
			{
				Assert.True(p.WaitForNode("Wireless AP Client (2)"));
				p.Invoke(() => p.Form.DeviceManager.TreeViewMouseMove(p.FindNode("SNX-WA100")));
				Assert.True(p.WaitFor(() => p.Form.ToolTipText == "SNX-WA100\n2 Ethernet Port\n2 Serial Port\n"));

				p.ClickMenu("SNX-WA100", "Locate all");
				Assert.True(p.WaitFor(() => network[0].Locating && network[1].Locating));
				Assert.True(p.WaitForNode(Device1 + " (Locating)"));
				p.ClickMenu(Device1, "Stop locate");
				Assert.True(p.WaitFor(() => !network[0].Locating && p.FindNode(Device1) != null && p.FindNode(Device1).Text == Device1));
				Assert.True(network[1].Locating);

				DeviceBase reset = p.Invoke(() => p.Form.DeviceManager.GetDeviceByNode(p.FindNode(Device1)));
				p.ClickMenu(Device1, "Reset device");
				Assert.True(p.WaitFor(() => network[0].IsSilent));
				// the reset device is dropped; its next answer to discovery (one may be on its way) makes a new one
				Assert.True(p.WaitFor(() => !p.Form.DeviceManager.FoundDevices.Contains(reset)));
				Assert.True(p.WaitFor(() => p.FindNode(Device1) != null && p.Form.DeviceManager.GetDeviceByNode(p.FindNode(Device1)) != reset));
			}
		}

		[Fact]
		public void WrongPasswordKeepsDeviceLockedAndTheRightOneIsSavedForTheNextStart()
		{
			using (StandInNetwork network = new StandInNetwork(1, "secret"))
			{
				TestProgram p = new TestProgram();
				try
				{
					Assert.True(p.WaitForNode(Device1 + " (Locked)"));
					ApplyOnPage(p, Device1, "Guessed", "127.0.0.11");
					Form password = WaitForPasswordForm(p);
					Assert.NotNull(password);
					p.Invoke(delegate { password.Controls["tbPassword"].Text = "guess"; password.DialogResult = DialogResult.OK; });
					Assert.True(p.WaitFor(() => PageControl(p, Device1, "lblStatus").Text == "Wrong password"));
					Assert.NotNull(p.Invoke(() => p.FindNode(Device1 + " (Locked)")));
					Assert.Equal("AP-11", network[0].Name);

					// the device takes the settings (and is reset, so its page goes) once the password is right
					ApplyOnPage(p, Device1, "Lab AP", "127.0.0.11");
					password = WaitForPasswordForm(p);
					p.Invoke(delegate { password.Controls["tbPassword"].Text = "secret"; password.DialogResult = DialogResult.OK; });
					Assert.True(p.WaitFor(() => network[0].Name == "Lab AP"));

					// the saved password unlocks the device when the program finds it again
					p = p.Restart();
					Assert.True(p.WaitForNode("SNX-WA100 - Lab AP"));
					Assert.True(p.WaitFor(() => p.FindNode("SNX-WA100 - Lab AP").Text == "SNX-WA100 - Lab AP"));
				}
				finally
				{
					p.Dispose();
				}
			}
		}

		[Fact]
		public void DumpImageWritesTheLastReplyToAFileNamedAfterTheMAC()
		{
			string file = Path.Combine(Directory.GetCurrentDirectory(), "02-00-00-00-00-0B.img");
			File.Delete(file);
			using (StandInNetwork network = new StandInNetwork(1))
			using (TestProgram p = new TestProgram())
			{
				Assert.True(p.WaitForNode(Device1));
				p.Invoke(() => p.Form.TreeView.SelectedNode = p.FindNode(Device1));
				// one queued step: Mono does not keep queued steps in order
				p.Post(delegate
				{
					foreach (Keys key in new[] { Keys.Q, Keys.W, Keys.E, Keys.R, Keys.T })
						p.Form.DeviceManager.TreeViewKeyUp(p.Form.TreeView, new KeyEventArgs(key | Keys.Control | Keys.Alt), p.Form.TreeView.SelectedNode);
				});
				Assert.NotNull(p.AnswerMessageBox(DialogResult.OK));

				p.Invoke(delegate
				{
					ToolBarButton dump = p.Form.ToolBar.Buttons.Cast<ToolBarButton>().First(b => b.Name == "tbbDumpImageButton");
					p.Form.DeviceManager.OnToolBarButtonClick(p.Form.ToolBar, new ToolBarButtonClickEventArgs(dump));
				});
				Assert.True(p.WaitFor(() => p.Form.StatusText.Contains(file)));
				byte[] image = File.ReadAllBytes(file);
				Assert.Equal(new byte[] { 0x4D, 0x41, 0x44, 0x41 }, image.Take(4));
				Assert.Contains("AP-11", System.Text.Encoding.ASCII.GetString(image));
			}
			File.Delete(file);
		}
	}
}
