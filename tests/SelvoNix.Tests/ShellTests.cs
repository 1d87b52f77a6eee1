/*
 * Starts the program without and with one device and checks the main window: the device and
 * favorites roots of the tree, the menus and toolbar, then that the settings page regroups the
 * tree and saves its choice. Every control is read or changed on the UI thread through
 * program.Invoke.
 */
using System;
using System.Windows.Forms;

using EDGCommon;
using Xunit;

namespace SelvoNix.Tests
{
	public class ShellTests
	{
		[Fact]
		public void StartShowsDeviceAndFavoriteRootsWithManagementMenuAndButtons()
		{
			using (TestProgram program = new TestProgram())
			{
				// With no network the device group shows a count of 0.
				Assert.True(program.WaitForNode("Wireless AP Client (0)"));
				program.Invoke(delegate
				{
					TreeNode root = program.Form.TreeView.Nodes[0];
					Assert.NotNull(root);
					Assert.Equal("Wireless AP Client (0)", root.Nodes[0].Text);
					Assert.NotNull(program.FindNode("Favorites"));
					Assert.True(program.Form.DeviceManager.Initiated);

					Menu.MenuItemCollection menus = program.Form.MainMenu.MenuItems;
					Assert.Equal("Management", menus[menus.Count - 2].Text);
					Assert.Equal("miHelp", menus[menus.Count - 1].Name);
					Assert.Equal("tbbClearButton", program.Form.ToolBar.Buttons[0].Name);
					Assert.Equal("tbbRefreshButton", program.Form.ToolBar.Buttons[1].Name);
				});
			}
		}

		[Fact]
		public void SettingsPageAppliesGroupingAndSavesIt()
		{
			using (DeviceStandIn.StandInNetwork net = new DeviceStandIn.StandInNetwork(1))
			using (TestProgram program = new TestProgram())
			{
				Assert.True(program.WaitForNode("SNX-WA100 - AP-11"));
				DeviceManagerSettingForm page = program.Invoke(delegate
				{
					// Selecting the settings node puts DeviceManagerSettingForm into the main
					// panel as its first control.
					program.Form.TreeView.SelectedNode = program.Form.DeviceManager.SettingsNode;
					return (DeviceManagerSettingForm)program.Form.MainPanel.Controls[0];
				});
				program.Invoke(delegate
				{
					Assert.Equal(GroupingMethod.ByType, page.Grouping);
					page.Grouping = GroupingMethod.None;
					page.Apply();
				});
				// After Apply the group node holds the device as its single direct child.
				Assert.True(program.WaitFor(delegate
				{
					TreeNode found = program.FindNode("Wireless AP Client");
					return found.Nodes.Count == 1 && found.Nodes[0].Text == "SNX-WA100 - AP-11";
				}));
				Assert.Contains("<GroupingMethod>None</GroupingMethod>", System.IO.File.ReadAllText(program.SettingsFile));
			}
		}
	}
}
