/*
 * Runs the whole program through TestProgram against a StandInNetwork of simulated access points
 * on loopback addresses, and checks what the device tree shows. Devices reads the tree on the UI
 * thread through Invoke, so tests poll it with WaitFor instead of reading it from the test thread.
 * ClickManagement posts the click rather than invoking it, because the handler may open a modal
 * box that the test then answers. Several tests sleep 3.5 s after the first devices appear,
 * because a manual search within 3 s is refused with a message.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;

using DeviceStandIn;
using EDGCommon;
using EDGDeviceBase;
using Xunit;

namespace SelvoNix.Tests
{
	/// <summary>
	/// Issue 3: discovery, search again, lost contact and IP search with stand-in devices.
	/// </summary>
	public class DiscoveryTests
	{
		/// <summary>
		/// Returns an empty array while the type node does not exist yet, so WaitFor predicates can
		/// compare it before discovery has run.
		/// </summary>
		private static string[] Devices(TestProgram p)
		{
			return p.Invoke(delegate
			{
				TreeNode type = p.FindNode("SNX-WA100");
				return type == null ? new string[0] : type.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
			});
		}

		private static void ClickManagement(TestProgram p, string itemText)
		{
			// Only items under the top-level Management menu are searched; First throws if the
			// text is absent, which fails the test at once.
			MenuItem item = p.Invoke(() => p.Form.MainMenu.MenuItems.Cast<MenuItem>()
				.Where(m => m.Text == "Management").SelectMany(m => m.MenuItems.Cast<MenuItem>()).First(m => m.Text == itemText));
			p.Post(delegate { item.PerformClick(); });
		}

		/// <summary>
		/// Waits for the one AP in the broadcast domain, then creates the favourite group Lab.
		/// </summary>
		private static void CreateLabOnceOneApIsFound(TestProgram p)
		{
			// The found node's text carries the device count in parentheses, so this waits for
			// exactly one listed device.
			Assert.True(p.WaitForNode("Wireless AP Client (1)"));
			p.ClickMenu("Favorites", "Create Group");
			Assert.True(p.AnswerDialog<StringInputForm>(f => f.InputString = "Lab", DialogResult.OK));
		}

		[Fact]
		public void DevicesAreFoundUnderTheirTypeNode()
		{
			using (StandInNetwork network = new StandInNetwork(3))
			using (TestProgram p = new TestProgram())
			{
				Assert.True(p.WaitForNode("Wireless AP Client (3)"));
				// The order of nodes in the tree is not relied on, hence the sort before
				// comparing.
				Assert.Equal(new[] { "SNX-WA100 - AP-11", "SNX-WA100 - AP-12", "SNX-WA100 - AP-13" }, Devices(p).OrderBy(t => t));
				// a device node shows the icon of its type
				Assert.Equal(p.Invoke(() => p.FindNode("SNX-WA100").ImageIndex), p.Invoke(() => p.FindNode("SNX-WA100 - AP-11").ImageIndex));
			}
		}

		[Fact]
		public void ClearAndSearchAgainRebuildsTheListButNotTwiceIn3Seconds()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram p = new TestProgram())
			{
				Assert.True(p.WaitForNode("Wireless AP Client (2)"));
				// Waits past the 3 s pause after the start-up search, so the first click below is
				// accepted.
				Thread.Sleep(3500);
				// The rename happens after discovery, so the name only shows up if the rebuilt
				// list comes from fresh replies.
				network[1].Name = "Renamed";
				// the second click comes right after the first one
				ClickManagement(p, "Clear Device List and Search Again");
				ClickManagement(p, "Clear Device List and Search Again");
				// Only the second click is refused; the first one still clears and rebuilds the
				// list.
				Assert.Equal("Please do not refresh so frequently.", p.AnswerMessageBox(DialogResult.OK));
				Assert.True(p.WaitFor(() => Devices(p).OrderBy(t => t).SequenceEqual(new[] { "SNX-WA100 - AP-11", "SNX-WA100 - Renamed" })));
			}
		}

		[Fact]
		public void StoppedDeviceIsRemovedAfterMissedPolls()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			using (TestProgram p = new TestProgram())
			{
				Assert.True(p.WaitForNode("Wireless AP Client (2)"));
				// A period of 1 with two allowed misses keeps the wait for removal short; these
				// values on the shared DeviceTracker.Instance are not restored afterwards.
				DeviceTracker.Instance.TrackPeriod = 1;
				DeviceTracker.Instance.MaxFailCount = 2;
				network[0].Stop();
				Assert.True(p.WaitForNode("Wireless AP Client (1)"));
				Assert.Equal(new[] { "SNX-WA100 - AP-12" }, Devices(p));
			}
		}

		[Fact]
		public void IPSearchRefusesAMalformedAddressAndHandsTheFoundDeviceToFavorites()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			{
				// The second device answers only direct queries, so the broadcast search finds one
				// AP and the IP search must find the other.
				network[1].InBroadcastDomain = false;
				using (TestProgram p = new TestProgram())
				{
					CreateLabOnceOneApIsFound(p);
					Assert.True(p.WaitForNode("Lab"));
					Thread.Sleep(3500);

					ClickManagement(p, "Search IP");
					IPInputForm dialog = p.WaitForForm<IPInputForm>();
					bool refused = p.Invoke(delegate
					{
						// An octet of 256 is out of range, so the dialog must stay visible and
						// leave IP null.
						dialog.Controls["tbIP"].Text = "127.0.0.256";
						((Button)dialog.Controls["btOK"]).PerformClick();
						return dialog.Visible && dialog.IP == null;
					});
					Assert.True(refused);
					p.Invoke(delegate
					{
						dialog.Controls["tbIP"].Text = "127.0.0.12";
						((Button)dialog.Controls["btOK"]).PerformClick();
					});
					// With Lab as the only group, the device found by IP goes into it, and the
					// found list keeps only the broadcast device.
					Assert.True(p.WaitFor(() => p.FindNode("Lab").Nodes.Cast<TreeNode>().Any(n => n.Text == "SNX-WA100 - AP-12")));
					Assert.True(p.WaitFor(() => Devices(p).SequenceEqual(new[] { "SNX-WA100 - AP-11" })));
				}
			}
		}

		[Fact]
		public void RangeSearchAfterAStoppedOneProbesItsAddresses()
		{
			using (StandInNetwork network = new StandInNetwork(2))
			{
				network[1].InBroadcastDomain = false;
				using (TestProgram p = new TestProgram())
				{
					CreateLabOnceOneApIsFound(p);
					// The first range holds no device and is stopped after its first probe; the
					// second is a single address that must still be probed, so a stopped search
					// does not block the next one.
					foreach (string[] range in new[] { new[] { "127.0.0.50", "127.0.0.60" }, new[] { "127.0.0.12", "127.0.0.12" } })
					{
						ClickManagement(p, "Search IP Range");
						IPRangeInputForm dialog = p.WaitForForm<IPRangeInputForm>();
						p.Invoke(delegate
						{
							dialog.Controls["tbStartIP"].Text = range[0];
							dialog.Controls["tbEndIP"].Text = range[1];
							((Button)dialog.Controls["btOK"]).PerformClick();
						});
						Assert.True(p.WaitFor(() => p.Form.StatusText.Contains("Checking IP " + range[0])));
						if (range[0] == "127.0.0.50")
						{
							p.Invoke(() => p.Form.DeviceManager.StopRangeSearch());
							// the search sees the stop before its next address
							Assert.False(p.WaitFor(() => p.Form.StatusText.Contains("Checking IP 127.0.0.51"), 6000));
						}
					}
					Assert.True(p.WaitFor(() => p.FindNode("Lab").Nodes.Cast<TreeNode>().Any(n => n.Text == "SNX-WA100 - AP-12")));
				}
			}
		}

		[Fact]
		public void ReplyWithWrongMagicOrUnsupportedTypeIsIgnored()
		{
			using (StandInNetwork network = new StandInNetwork(3))
			{
				// Header magic and device type values that the program must not accept; both
				// devices reply, but neither may be listed.
				network[1].HeaderMagic = 0x12345678;
				network[2].DeviceType = 0x1234;
				using (TestProgram p = new TestProgram())
				{
					Assert.True(p.WaitForNode("Wireless AP Client (1)"));
					// Leaves time for the ignored replies to arrive before the list is checked.
					Thread.Sleep(3000);
					Assert.Equal(new[] { "SNX-WA100 - AP-11" }, Devices(p));
					Assert.True(p.Invoke(() => p.FindNode("Wireless AP Client (1)") != null));
				}
			}
		}
	}
}
