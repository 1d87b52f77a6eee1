using System;
using System.Drawing;
using System.Windows.Forms;

namespace EDGCommon
{
	/// <summary>
	/// Where AdjustLocation places a control next to another.
	/// </summary>
	public enum LocationOffset
	{
		/// <summary>To the right of the reference, bottoms aligned.</summary>
		RightBottom
	}

	/// <summary>
	/// Shared work of AdvFormBase and AdvUserControlBase: applies language texts and layout values
	/// to the controls of a form by control name, and places controls next to each other.
	/// </summary>
	internal class AdvDataNodeApplier
	{
		/// <summary>
		/// Language node: key = control name, value = text; key "Caption" is the window's own text.
		/// Layout node: key = control name with children Left, Top, Width, Height.
		/// Keys that do not exist leave the designer values.
		/// </summary>
		public static void Apply(Control owner, AdvDataNode languageNode, AdvDataNode layoutNode)
		{
			if (languageNode != null && languageNode.IsNodeExists("Caption"))
				owner.Text = languageNode["Caption"].GetString(owner.Text);
			foreach (Control control in owner.Controls)
				ApplyControl(control, languageNode, layoutNode);
		}

		private static void ApplyControl(Control control, AdvDataNode languageNode, AdvDataNode layoutNode)
		{
			string name = control.Name;
			if (!String.IsNullOrEmpty(name))
			{
				if (languageNode != null && languageNode.IsNodeExists(name))
					control.Text = languageNode[name].GetString(control.Text);
				if (layoutNode != null && layoutNode.IsNodeExists(name))
				{
					AdvDataNode layout = layoutNode[name];
					control.SetBounds(layout["Left"].GetInt32(control.Left), layout["Top"].GetInt32(control.Top),
						layout["Width"].GetInt32(control.Width), layout["Height"].GetInt32(control.Height));
				}
			}
			// A user control applies its own nodes.
			if (control is AdvUserControlBase)
				return;
			foreach (Control child in control.Controls)
				ApplyControl(child, languageNode, layoutNode);
		}

		public static void AdjustLocation(Control target, Control reference, LocationOffset offset, int distance)
		{
			if (target == null || reference == null)
				return;
			Rectangle bounds = reference.Bounds;
			if (target.Parent != reference.Parent && target.Parent != null && reference.Parent != null)
				bounds = target.Parent.RectangleToClient(reference.Parent.RectangleToScreen(bounds));
			switch (offset)
			{
				case LocationOffset.RightBottom:
					target.Location = new Point(bounds.Right + distance, bounds.Bottom - target.Height);
					break;
			}
		}
	}
}
