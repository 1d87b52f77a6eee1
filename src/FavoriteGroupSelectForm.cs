/*
 * Dialog that shows a device's IP address and lets the user pick one favourite group from a
 * drop-down list. The caller fills it through SetGroupIP and SetGroupList before showing it, then
 * reads SelectedGroupName once the OK button has closed it with DialogResult.OK.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using EDGCommon;

namespace SelvoNix
{
	/////////////////////////////////////////////////
	// class FavoriteGroupSelectForm
	/////////////////////////////////////////////////
	/// <summary>
	/// Asks which favourite group a device joins when there is more than one group.
	/// </summary>
	public class FavoriteGroupSelectForm : AdvFormBase
	{
		#region Member Variables
		private static string m_Message1 = "Device IP: %IPAddress%";

		private Label labDeviceIP;
		private Label labGroup;
		private ComboBox cbGroup;
		private Button btOK;
		private Button btCancel;
		#endregion

		public FavoriteGroupSelectForm()
		{
			InitializeComponent();
			LoadDataNode("FavoriteGroupSelectForm");
			m_Message1 = LanguageDataNode["Message1"].GetString(m_Message1);
		}

		#region Public Methods
		public void SetGroupIP(string ip)
		{
			labDeviceIP.Text = m_Message1.Replace("%IPAddress%", ip);
		}

		public void SetGroupList(ArrayList groupNames)
		{
			cbGroup.Items.Clear();
			// Every item must be a string, because the foreach cast throws InvalidCastException on
			// any other type.
			foreach (string name in groupNames)
				cbGroup.Items.Add(name);
			if (cbGroup.Items.Count > 0)
				cbGroup.SelectedIndex = 0;
		}

		public string SelectedGroupName()
		{
			return cbGroup.SelectedItem as string;
		}
		#endregion

		#region Private Methods
		private void InitializeComponent()
		{
			this.labDeviceIP = new Label();
			this.labGroup = new Label();
			this.cbGroup = new ComboBox();
			this.btOK = new Button();
			this.btCancel = new Button();
			this.SuspendLayout();
			// 
			// labDeviceIP
			// 
			this.labDeviceIP.Location = new Point(12, 12);
			this.labDeviceIP.Name = "labDeviceIP";
			this.labDeviceIP.Size = new Size(296, 18);
			// 
			// labGroup
			// 
			this.labGroup.Location = new Point(12, 38);
			this.labGroup.Name = "labGroup";
			this.labGroup.Size = new Size(296, 18);
			this.labGroup.Text = "Add the device to the favorite group:";
			// 
			// cbGroup
			// 
			this.cbGroup.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbGroup.Location = new Point(12, 60);
			this.cbGroup.Name = "cbGroup";
			this.cbGroup.Size = new Size(296, 22);
			// 
			// btOK
			// 
			this.btOK.DialogResult = DialogResult.OK;
			this.btOK.Location = new Point(152, 96);
			this.btOK.Name = "btOK";
			this.btOK.Size = new Size(75, 24);
			this.btOK.Text = "OK";
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(233, 96);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 24);
			this.btCancel.Text = "Cancel";
			// 
			// FavoriteGroupSelectForm
			// 
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(320, 132);
			this.Controls.Add(this.labDeviceIP);
			this.Controls.Add(this.labGroup);
			this.Controls.Add(this.cbGroup);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "FavoriteGroupSelectForm";
			this.Text = "Favorite Group";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
