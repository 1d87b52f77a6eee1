/*
 * Builds its controls in code from localised captions, then loads the current values from the
 * given data node, clamping numbers to each control's range. Apply writes every value back as text
 * under the same keys LoadSettings reads, saves the whole tree from the node's root and then
 * notifies listeners; the Apply button simply calls it. The data node is held for the form's
 * lifetime and, apart from the controls, is its only state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using EDGCommon;

namespace SelvoNix
{
	/////////////////////////////////////////////////
	// class DeviceManagerSettingForm
	/////////////////////////////////////////////////
	/// <summary>
	/// Settings page of DeviceManager, shown in the main panel for its settings node. Apply writes
	/// the values into the DeviceManager settings node, saves the settings and raises
	/// SettingsApplied, on which the main window calls DeviceManager.ApplySettings.
	/// </summary>
	public class DeviceManagerSettingForm : SettingFormBase
	{
		#region Member Variables
		private static string m_Message1 = "Found devices";
		private static string m_Message2 = "Grouping:";
		private static string m_Message3 = "Show empty type nodes";
		private static string m_Message4 = "Expand found devices";
		private static string m_Message5 = "Device tracking";
		private static string m_Message6 = "Tracking period (seconds):";
		private static string m_Message7 = "Lost after failed checks:";
		private static string m_Message8 = "Detection period (seconds):";
		private static string m_Message9 = "Apply";

		private AdvDataNode		m_DataNode;

		private GroupBox		m_FoundGroupBox;
		private Label			m_GroupingLabel;
		private ComboBox		m_GroupingComboBox;
		private CheckBox		m_ShowEmptyTypeNodeCheckBox;
		private CheckBox		m_ExpandFoundDeviceCheckBox;
		private Label			m_DetectionPeriodLabel;
		private NumericUpDown	m_DetectionPeriodUpDown;
		private GroupBox		m_TrackerGroupBox;
		private Label			m_TrackerPeriodLabel;
		private NumericUpDown	m_TrackerPeriodUpDown;
		private Label			m_TrackerFailCountLabel;
		private NumericUpDown	m_TrackerFailCountUpDown;
		private Button			m_ApplyButton;
		#endregion

		public event EventHandler SettingsApplied;

		public DeviceManagerSettingForm(AdvDataNode dataNode)
		{
			// Captions are read before InitializeComponent because it copies them into the
			// controls; they are static, so a translation also becomes the default for later
			// instances.
			AdvDataNode langMessageNode = AdvLanguage.GetDataNode("DeviceManagerSettingForm");
			m_Message1 = langMessageNode["Message1"].GetString(m_Message1);
			m_Message2 = langMessageNode["Message2"].GetString(m_Message2);
			m_Message3 = langMessageNode["Message3"].GetString(m_Message3);
			m_Message4 = langMessageNode["Message4"].GetString(m_Message4);
			m_Message5 = langMessageNode["Message5"].GetString(m_Message5);
			m_Message6 = langMessageNode["Message6"].GetString(m_Message6);
			m_Message7 = langMessageNode["Message7"].GetString(m_Message7);
			m_Message8 = langMessageNode["Message8"].GetString(m_Message8);
			m_Message9 = langMessageNode["Message9"].GetString(m_Message9);

			// The node must be set before LoadSettings, which reads every value from it.
			m_DataNode = dataNode;
			InitializeComponent();
			LoadSettings();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.m_FoundGroupBox = new GroupBox();
			this.m_GroupingLabel = new Label();
			this.m_GroupingComboBox = new ComboBox();
			this.m_ShowEmptyTypeNodeCheckBox = new CheckBox();
			this.m_ExpandFoundDeviceCheckBox = new CheckBox();
			this.m_DetectionPeriodLabel = new Label();
			this.m_DetectionPeriodUpDown = new NumericUpDown();
			this.m_TrackerGroupBox = new GroupBox();
			this.m_TrackerPeriodLabel = new Label();
			this.m_TrackerPeriodUpDown = new NumericUpDown();
			this.m_TrackerFailCountLabel = new Label();
			this.m_TrackerFailCountUpDown = new NumericUpDown();
			this.m_ApplyButton = new Button();

			this.m_GroupingLabel.Text = m_Message2;
			this.m_GroupingLabel.Location = new Point(12, 26);
			this.m_GroupingLabel.Size = new Size(180, 20);
			this.m_GroupingComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.m_GroupingComboBox.Items.AddRange(new object[] { GroupingMethod.None, GroupingMethod.ByType });
			this.m_GroupingComboBox.Location = new Point(200, 22);
			this.m_GroupingComboBox.Size = new Size(120, 21);
			this.m_ShowEmptyTypeNodeCheckBox.Text = m_Message3;
			this.m_ShowEmptyTypeNodeCheckBox.Location = new Point(12, 52);
			this.m_ShowEmptyTypeNodeCheckBox.Size = new Size(300, 22);
			this.m_ExpandFoundDeviceCheckBox.Text = m_Message4;
			this.m_ExpandFoundDeviceCheckBox.Location = new Point(12, 78);
			this.m_ExpandFoundDeviceCheckBox.Size = new Size(300, 22);
			this.m_DetectionPeriodLabel.Text = m_Message8;
			this.m_DetectionPeriodLabel.Location = new Point(12, 108);
			this.m_DetectionPeriodLabel.Size = new Size(180, 20);
			this.m_DetectionPeriodUpDown.Minimum = 1;
			this.m_DetectionPeriodUpDown.Maximum = 3600;
			this.m_DetectionPeriodUpDown.Location = new Point(200, 104);
			this.m_DetectionPeriodUpDown.Size = new Size(80, 20);
			this.m_FoundGroupBox.Text = m_Message1;
			this.m_FoundGroupBox.Location = new Point(8, 8);
			this.m_FoundGroupBox.Size = new Size(340, 138);
			this.m_FoundGroupBox.Controls.AddRange(new Control[] {
				this.m_GroupingLabel, this.m_GroupingComboBox, this.m_ShowEmptyTypeNodeCheckBox,
				this.m_ExpandFoundDeviceCheckBox, this.m_DetectionPeriodLabel, this.m_DetectionPeriodUpDown });

			this.m_TrackerPeriodLabel.Text = m_Message6;
			this.m_TrackerPeriodLabel.Location = new Point(12, 26);
			this.m_TrackerPeriodLabel.Size = new Size(180, 20);
			this.m_TrackerPeriodUpDown.Minimum = 1;
			this.m_TrackerPeriodUpDown.Maximum = 3600;
			this.m_TrackerPeriodUpDown.Location = new Point(200, 22);
			this.m_TrackerPeriodUpDown.Size = new Size(80, 20);
			this.m_TrackerFailCountLabel.Text = m_Message7;
			this.m_TrackerFailCountLabel.Location = new Point(12, 54);
			this.m_TrackerFailCountLabel.Size = new Size(180, 20);
			this.m_TrackerFailCountUpDown.Minimum = 1;
			this.m_TrackerFailCountUpDown.Maximum = 100;
			this.m_TrackerFailCountUpDown.Location = new Point(200, 50);
			this.m_TrackerFailCountUpDown.Size = new Size(80, 20);
			this.m_TrackerGroupBox.Text = m_Message5;
			this.m_TrackerGroupBox.Location = new Point(8, 154);
			this.m_TrackerGroupBox.Size = new Size(340, 84);
			this.m_TrackerGroupBox.Controls.AddRange(new Control[] {
				this.m_TrackerPeriodLabel, this.m_TrackerPeriodUpDown,
				this.m_TrackerFailCountLabel, this.m_TrackerFailCountUpDown });

			this.m_ApplyButton.Text = m_Message9;
			this.m_ApplyButton.Location = new Point(268, 248);
			this.m_ApplyButton.Size = new Size(80, 24);
			this.m_ApplyButton.Click += new EventHandler(HandleApplyClick);

			this.Controls.AddRange(new Control[] { this.m_FoundGroupBox, this.m_TrackerGroupBox, this.m_ApplyButton });
			this.Size = new Size(360, 284);
		}
		#endregion

		#region Properties
		public GroupingMethod Grouping
		{
			get { return (GroupingMethod)m_GroupingComboBox.SelectedItem; }
			set { m_GroupingComboBox.SelectedItem = value; }
		}

		public bool ShowEmptyTypeNode
		{
			get { return m_ShowEmptyTypeNodeCheckBox.Checked; }
			set { m_ShowEmptyTypeNodeCheckBox.Checked = value; }
		}

		public bool ExpandFoundDevice
		{
			get { return m_ExpandFoundDeviceCheckBox.Checked; }
			set { m_ExpandFoundDeviceCheckBox.Checked = value; }
		}
		#endregion

		/// <summary>
		/// The defaults are the ones DeviceManager and DeviceDetector use for absent keys.
		/// </summary>
		private void LoadSettings()
		{
			// An absent key gives a null string, and the default ByType is then used.
			GroupingMethod grouping = DeviceManager.GetGroupingFromString(m_DataNode["GroupingMethod"].GetString(null), GroupingMethod.ByType);
			// The combo box offers only None and ByType, so any other grouping read from the node
			// is shown as ByType.
			this.Grouping = grouping == GroupingMethod.None ? GroupingMethod.None : GroupingMethod.ByType;
			this.ShowEmptyTypeNode = m_DataNode["ShowEmptyTypeNode"].GetBoolean(false);
			this.ExpandFoundDevice = m_DataNode["ExpandFoundDevice"].GetBoolean(true);
			// Ranges are 1 to 3600 for both periods and 1 to 100 for the fail count; stored values
			// outside them are brought into range.
			SetUpDownValue(m_DetectionPeriodUpDown, m_DataNode["DetectionPeriod"].GetInt32((int)Consts._30_SECONDS));
			SetUpDownValue(m_TrackerPeriodUpDown, m_DataNode["DeviceTrackerPeriod"].GetInt32(10));
			SetUpDownValue(m_TrackerFailCountUpDown, m_DataNode["DeviceTrackerMaxFailCount"].GetInt32(3));
		}

		private static void SetUpDownValue(NumericUpDown upDown, int value)
		{
			// Clamps before assigning, since NumericUpDown throws when Value is outside Minimum to
			// Maximum; for example, a stored 0 becomes 1 and 5000 becomes 3600.
			upDown.Value = Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, value));
		}

		public void Apply()
		{
			// Values are stored as text: the enum name such as ByType, True or False for the
			// flags, and whole numbers for the up-downs.
			m_DataNode["GroupingMethod"].Text = this.Grouping.ToString();
			m_DataNode["ShowEmptyTypeNode"].Text = this.ShowEmptyTypeNode.ToString();
			m_DataNode["ExpandFoundDevice"].Text = this.ExpandFoundDevice.ToString();
			m_DataNode["DetectionPeriod"].Text = ((int)m_DetectionPeriodUpDown.Value).ToString();
			m_DataNode["DeviceTrackerPeriod"].Text = ((int)m_TrackerPeriodUpDown.Value).ToString();
			m_DataNode["DeviceTrackerMaxFailCount"].Text = ((int)m_TrackerFailCountUpDown.Value).ToString();
			// Saves from the root, so the whole settings tree is written, not only this node.
			m_DataNode.Root.Save();

			// Raised only after saving, so handlers see the stored values.
			if (SettingsApplied != null)
				SettingsApplied(this, EventArgs.Empty);
		}

		private void HandleApplyClick(object sender, EventArgs e)
		{
			Apply();
		}
	}
}
