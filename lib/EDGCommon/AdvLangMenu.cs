using System;
using System.Windows.Forms;

namespace EDGCommon
{
	/// <summary>
	/// Menu localisation: replaces the texts of a built menu with those of a language node.
	/// </summary>
	public class AdvLangMenu
	{
		/// <summary>
		/// Each item is looked up in the language node <paramref name="menuName"/> under its Name,
		/// or, without a Name, under AdvString.GetLegalString of its English text ("Create Group" is
		/// key "Create_Group"). Items without a key keep their text; separators are skipped.
		/// Sub-menu items are looked up in the same node.
		/// </summary>
		public static void LoadMenuItem(string menuName, Menu menu)
		{
			if (menu == null)
				return;
			LoadMenuItems(AdvLanguage.GetDataNode(menuName), menu.MenuItems);
		}

		private static void LoadMenuItems(AdvDataNode languageNode, Menu.MenuItemCollection items)
		{
			foreach (MenuItem item in items)
			{
				if (item.Text != "-")
				{
					string key = String.IsNullOrEmpty(item.Name) ? AdvString.GetLegalString(item.Text) : item.Name;
					if (languageNode.IsNodeExists(key))
						item.Text = languageNode[key].GetString(item.Text);
				}
				if (item.MenuItems.Count > 0)
					LoadMenuItems(languageNode, item.MenuItems);
			}
		}
	}
}
