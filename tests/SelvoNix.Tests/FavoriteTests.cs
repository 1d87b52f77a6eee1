/*
 * Drives favourite groups through the program's menus, dialogs and tree, and checks how groups are
 * named, how devices move between the found list and the groups, and that favourites survive a
 * restart. Helpers read tree nodes on the UI thread through Invoke and give null or false while a
 * node is missing, so WaitFor can poll them. Actions that open a modal dialog or message box are
 * posted and then answered from the test thread; actions that finish at once are invoked. A device
 * put into a group leaves the found list, and removing it from favourites lets discovery list it
 * again.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using DeviceStandIn;
using EDGCommon;
using EDGDeviceBase;
using Xunit;

namespace SelvoNix.Tests
{
	public class FavoriteTests
	{
		private const string Found = "Wireless AP Client";
		private const string Device1 = "SNX-WA100 - AP-11";
		private const string Device2 = "SNX-WA100 - AP-12";

		#region Helpers
		/// <summary>
		/// Returns null rather than an empty array when the node is missing, so callers that read
		/// Length rely on the node existing.
		/// </summary>
		private static string[] Children(TestProgram p, string nodeText)
		{
			return p.Invoke(delegate
			{
				TreeNode node = p.FindNode(nodeText);
				return node == null ? null : node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
			});
		}

		private static bool HasChild(TestProgram p, string nodeText, string childText)
		{
			string[] children = Children(p, nodeText);
			return children != null && children.Contains(childText);
		}

		private static bool FoundHas(TestProgram p, string deviceText)
		{
			return p.Invoke(delegate
			{
				TreeNode found = p.FindNode(Found);
				// Found devices sit under their type node, one level below the found node, so the
				// device text is looked for among grandchildren.
				return found != null && found.Nodes.Cast<TreeNode>().Any(t => t.Nodes.Cast<TreeNode>().Any(d => d.Text == deviceText));
			});
		}

		/// <summary>
		/// Favorites root menu, Create Group, with the name typed in; returns the message shown
		/// (null when none showed within a second).
		/// </summary>
		private static string TryCreateGroup(TestProgram p, string name)
		{
			p.ClickMenu("Favorites", "Create Group");
			Assert.True(p.AnswerDialog<StringInputForm>(f => f.InputString = name, DialogResult.OK));
			// The one-second limit lets an input that raises no message return null instead of
			// failing the test.
			return p.AnswerMessageBox(DialogResult.OK, 1000);
		}

		private static void CreateGroup(TestProgram p, string name)
		{
			p.ClickMenu("Favorites", "Create Group");
			Assert.True(p.AnswerDialog<StringInputForm>(f => f.InputString = name, DialogResult.OK));
			// Waits until the tree shows the group, so the next step sees it.
			Assert.True(p.WaitFor(() => HasChild(p, "Favorites", name)));
		}

		/// <summary>
		/// A manual search in the first 3 s after the start is refused with a message; adding a
		/// favourite starts one.
		/// </summary>
		private static void WaitForDevice(TestProgram p, string deviceText)
		{
			Assert.True(p.WaitFor(() => FoundHas(p, deviceText)));
			Thread.Sleep(3500);
		}

		private static void AddByMenu(TestProgram p, string deviceText, string group)
		{
			p.ClickMenu(deviceText, "Add to favorites");
			// Assumes exactly one group exists; with several groups a selection dialog opens
			// instead, as AddByMenuAsksForGroupWhenThereAreSeveral shows.
			Assert.True(p.WaitFor(() => HasChild(p, group, deviceText)));
		}
		#endregion

		[Fact]
		public void CreateGroupRefusesDigitFirstAndDuplicateNames()
		{
			using (TestProgram p = new TestProgram())
			{
				Assert.Equal("You should not use number as first character of group name.", TryCreateGroup(p, "1Lab"));
				// An empty name raises no message, and the final check shows that it creates no
				// group either.
				Assert.Null(TryCreateGroup(p, ""));
				CreateGroup(p, "Lab");
				// Names are compared without regard to case, so LAB clashes with the existing Lab.
				Assert.Equal("A group with the same name already exists.", TryCreateGroup(p, "LAB"));
				Assert.Equal(new[] { "Lab" }, Children(p, "Favorites"));
			}
		}

		[Fact]
		public void RenameByF2AndRemoveGroupWithConfirmation()
		{
			using (TestProgram p = new TestProgram())
			{
				CreateGroup(p, "Lab");
				p.Post(delegate
				{
					// The node is selected as well as passed to the handler, and the call is
					// posted because F2 opens the rename dialog that the next line answers.
					p.Form.TreeView.SelectedNode = p.FindNode("Lab");
					p.Form.DeviceFavoriteManager.TreeViewKeyUp(p.Form.TreeView, new KeyEventArgs(Keys.F2), p.FindNode("Lab"));
				});
				Assert.True(p.AnswerDialog<StringInputForm>(f => f.InputString = "Office", DialogResult.OK));
				Assert.True(p.WaitFor(() => HasChild(p, "Favorites", "Office")));

				p.ClickMenu("Office", "Remove group");
				Assert.Equal("Do you want to remove group 'Office'?", p.AnswerMessageBox(DialogResult.Yes));
				Assert.True(p.WaitFor(() => Children(p, "Favorites").Length == 0));
			}
		}

		[Fact]
		public void GroupManagerRenamesAndRemovesAndTreeFollows()
		{
			using (TestProgram p = new TestProgram())
			{
				CreateGroup(p, "Lab");
				CreateGroup(p, "Office");
				p.ClickMenu("Favorites", "Group Manager");
				FavoriteGroupManagerForm form = p.WaitForForm<FavoriteGroupManagerForm>();
				// A rename to an unused name raises no message, so Invoke can wait for it; the
				// clash below is posted because its message box is modal.
				Assert.True(p.Invoke(() => form.RenameGroup(0, "Plant")));
				p.Post(delegate { form.RenameGroup(0, "office"); });
				Assert.Equal("A group with the same name already exists.", p.AnswerMessageBox(DialogResult.OK));
				p.Invoke(delegate
				{
					// After the rename, row 0 is Plant and row 1 is Office; the tree changes only
					// once the accept button is pressed, and then shows Plant alone.
					form.RemoveGroup(1);
					((Button)form.AcceptButton).PerformClick();
				});
				Assert.True(p.WaitFor(() => Children(p, "Favorites").SequenceEqual(new[] { "Plant" })));
			}
		}

		[Fact]
		public void AddByMenuAsksForGroupWhenThereAreSeveral()
		{
			using (StandInNetwork net = new StandInNetwork(1))
			using (TestProgram p = new TestProgram())
			{
				WaitForDevice(p, Device1);
				CreateGroup(p, "Lab");
				CreateGroup(p, "Office");
				p.ClickMenu(Device1, "Add to favorites");
				Assert.True(p.AnswerDialog<FavoriteGroupSelectForm>(f =>
				{
					// The combo box lists groups in creation order, so index 1 is Office.
					Assert.Equal("Office", f.Controls.OfType<ComboBox>().Single().Items[1]);
					f.Controls.OfType<ComboBox>().Single().SelectedIndex = 1;
				}, DialogResult.OK));
				Assert.True(p.WaitFor(() => HasChild(p, "Office", Device1)));
				Assert.Empty(Children(p, "Lab"));
			}
		}

		[Fact]
		public void DragFoundDeviceOntoGroupAddsIt()
		{
			using (StandInNetwork net = new StandInNetwork(1))
			using (TestProgram p = new TestProgram())
			{
				WaitForDevice(p, Device1);
				CreateGroup(p, "Lab");
				p.Invoke(delegate
				{
					TreeNode device = p.FindNode(Device1);
					Assert.True(p.Form.DeviceManager.CanDragNode(device));
					// CanDragNode must allow a found device before it is dropped onto a group
					// node.
					p.Form.DeviceManager.DragNDropNode(device, p.FindNode("Lab"));
				});
				Assert.True(p.WaitFor(() => HasChild(p, "Lab", Device1)));
			}
		}

		[Fact]
		public void DragFoundDeviceOntoAFavoriteAddsItToThatGroupOnTheUiThread()
		{
			using (StandInNetwork net = new StandInNetwork(2))
			using (TestProgram p = new TestProgram())
			{
				Assert.True(p.WaitFor(() => FoundHas(p, Device1)));
				WaitForDevice(p, Device2);
				CreateGroup(p, "Lab");
				DeviceBase other = p.Invoke(() => p.Form.DeviceManager.GetDeviceByNode(p.FindNode(Device1)));
				AddByMenu(p, Device2, "Lab");
				CreateGroup(p, "Office");
				// Waits for a fresh search result, so the search started by the add has finished
				// before the drag.
				WaitForSearchListing(p, other);
				// past the 3 s limit, so the search after the next add is not refused
				Thread.Sleep(1500);
				bool? onUiThread = null;
				p.Invoke(delegate
				{
					TreeNode device = p.FindNode(Device1);
					// Records whether AddToFavorite is raised on the UI thread; the drop target is
					// a favourite device, and the dragged device must join that device's group.
					p.Form.DeviceManager.GetDeviceByNode(device).AddToFavorite += delegate { onUiThread = !p.Form.InvokeRequired; };
					p.Form.DeviceManager.DragNDropNode(device, p.FindNode("Lab").Nodes[0]);
				});
				Assert.True(p.WaitFor(() => HasChild(p, "Lab", Device1)));
				Assert.True(onUiThread);
				// Only the target's group receives the device; the other group stays empty.
				Assert.Empty(Children(p, "Office"));
			}
		}

		[Fact]
		public void MoveBetweenGroupsAndRemoveLetsDiscoveryFindItAgain()
		{
			using (StandInNetwork net = new StandInNetwork(1))
			using (TestProgram p = new TestProgram())
			{
				WaitForDevice(p, Device1);
				CreateGroup(p, "Lab");
				AddByMenu(p, Device1, "Lab");
				CreateGroup(p, "Office");

				p.Post(delegate { p.Form.DeviceManager.DragNDropNode(p.FindNode("Lab").Nodes[0], p.FindNode("Office")); });
				// Moving a favourite to another group asks for confirmation first, and the message
				// text is compared exactly.
				Assert.Equal("The device will be move from group 'Lab' to group 'Office'", p.AnswerMessageBox(DialogResult.Yes));
				Assert.True(p.WaitFor(() => HasChild(p, "Office", Device1) && Children(p, "Lab").Length == 0));

				p.Post(delegate
				{
					TreeNode node = p.FindNode("Office").Nodes[0];
					p.Form.TreeView.SelectedNode = node;
					// Delete on the selected favourite asks before removing it; after Yes the
					// device is in no group and discovery lists it again.
					p.Form.DeviceFavoriteManager.TreeViewKeyUp(p.Form.TreeView, new KeyEventArgs(Keys.Delete), node);
				});
				Assert.Equal("Do you want to remove this device from favorite?", p.AnswerMessageBox(DialogResult.Yes));
				Assert.True(p.WaitFor(() => Children(p, "Office").Length == 0 && FoundHas(p, Device1)));
				// The manager's DeviceList must be empty too, so the removal drops the device
				// itself and not only its tree node.
				Assert.Empty(p.Invoke(() => p.Form.DeviceFavoriteManager.DeviceList));
			}
		}

		/// <summary>
		/// Once discovery lists the other device anew (a new instance), its answer for the favourite
		/// came too.
		/// </summary>
		private static void WaitForSearchListing(TestProgram p, DeviceBase other)
		{
			// other is the instance held before; a different instance with the same name shows
			// that a new search has listed it. Passing null accepts any instance.
			Assert.True(p.WaitFor(() => p.Form.DeviceManager.FoundDevices.Cast<DeviceBase>().Any(d => d != other && d.DeviceName == "AP-11")));
			// The extra 2 s lets the favourite's reply from the same search be handled.
			Thread.Sleep(2000);
		}

		[Fact]
		public void FavoritesSurviveRestartShowCurrentDeviceDataAndOnlyInTheirGroupUntilRemoved()
		{
			using (StandInNetwork net = new StandInNetwork(2))
			{
				// Not in a using block, because Restart returns a new TestProgram that replaces p,
				// and finally disposes whichever instance is current.
				TestProgram p = new TestProgram();
				try
				{
					Assert.True(p.WaitFor(() => FoundHas(p, Device1)));
					WaitForDevice(p, Device2);
					CreateGroup(p, "Lab");
					DeviceBase other = p.Invoke(() => p.Form.DeviceManager.FoundDevices.Cast<DeviceBase>().Single(d => d.DeviceName == "AP-11"));
					AddByMenu(p, Device2, "Lab");
					// the search that follows the add does not list the favourite
					WaitForSearchListing(p, other);
					// The search that follows the add still leaves the favourite out of the found
					// list.
					Assert.False(FoundHas(p, Device2));
					CreateGroup(p, "Empty");
					// The rename before the restart shows that the saved favourite is shown with
					// data read from the device again, not with the saved name.
					net[1].Name = "Renamed";
					p = p.Restart();
					Assert.True(p.WaitFor(() => HasChild(p, "Lab", "SNX-WA100 - Renamed")));
					Assert.True(HasChild(p, "Favorites", "Empty"));
					WaitForSearchListing(p, null);
					// After the restart the favourite stays only in its group, not in the found
					// list.
					Assert.False(FoundHas(p, "SNX-WA100 - Renamed"));

					// Removing it from favourites hands the device back to discovery's found list.
					p.ClickMenu(() => p.FindNode("Lab").Nodes[0], "Remove from favorites");
					Assert.True(p.WaitFor(() => FoundHas(p, "SNX-WA100 - Renamed")));
				}
				finally
				{
					p.Dispose();
				}
			}
		}

		[Fact]
		public void DevicesHeldBeforeASearchAgainStillHearTheirReplies()
		{
			using (StandInNetwork net = new StandInNetwork(2))
			using (TestProgram p = new TestProgram())
			{
				Assert.True(p.WaitFor(() => FoundHas(p, Device1)));
				WaitForDevice(p, Device2);
				CreateGroup(p, "Lab");
				DeviceBase other = p.Invoke(() => p.Form.DeviceManager.GetDeviceByNode(p.FindNode(Device1)));
				AddByMenu(p, Device2, "Lab");
				WaitForSearchListing(p, other);
				Thread.Sleep(1500);
				// The instance listed by the last search, taken before Search Again; with the
				// short tracker period below it stays in FoundDevices only if its replies keep
				// being handled.
				DeviceBase listed = p.Invoke(() => p.Form.DeviceManager.GetDeviceByNode(p.FindNode(Device1)));
				DeviceTracker.Instance.TrackPeriod = 1;
				DeviceTracker.Instance.MaxFailCount = 2;

				p.Invoke(() => p.Form.MainMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Management")
					.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Search Again").PerformClick());
				// The refresh on the favourite runs while Search Again is under way.
				p.ClickMenu(() => p.FindNode("Lab").Nodes[0], "Refresh data");
				Assert.True(p.WaitFor(() => p.Form.StatusText.Contains("Data refreshed")));
				// several tracker checks
				Thread.Sleep(6000);
				Assert.Contains(listed, p.Invoke(() => p.Form.DeviceManager.FoundDevices.Cast<DeviceBase>().ToArray()));
			}
		}

		[Fact]
		public void ResetFavoriteRaisesDeviceReconnectedWhenItAnswersAgain()
		{
			using (StandInNetwork net = new StandInNetwork(1))
			using (TestProgram p = new TestProgram())
			{
				WaitForDevice(p, Device1);
				CreateGroup(p, "Lab");
				AddByMenu(p, Device1, "Lab");
				DeviceBase favorite = p.Invoke(() => (DeviceBase)p.Form.DeviceFavoriteManager.DeviceList[0]);
				object reconnected = null;
				p.Form.DeviceFavoriteManager.DeviceReconnected += (sender, e) => reconnected = sender;

				p.ClickMenu(() => p.FindNode("Lab").Nodes[0], "Reset device");
				// A reset can take long before the device answers again, hence the 90 s limit; the
				// sender must be the same favourite instance, not a new one.
				Assert.True(p.WaitFor(() => reconnected != null, 90000));
				Assert.Same(favorite, reconnected);
			}
		}
	}
}
