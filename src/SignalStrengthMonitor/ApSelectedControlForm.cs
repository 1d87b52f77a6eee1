/*
 * A row control for one access point, showing its BSSID, SSID and channel with a visibility check
 * box, a clickable color swatch and a remove panel. The public properties read and write the child
 * controls directly, and GetMonitorItemData copies their current values into a new MonitorItem.
 * User actions are passed on as EvtRemove, EvtClick, EvtCheckChanged and EvtColorChanged, each
 * raised with this control as sender. Highlight switches the background between light pink and the
 * color captured at construction.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelvoNix.SignalMonitorViewDataModel;

namespace SelvoNix.SignalStrengthMonitor
{
	public class ApSelectedControlForm : UserControl
	{
		public event EventHandler EvtRemove;
		public event EventHandler EvtClick;
		public event EventHandler EvtCheckChanged;
		public event EventHandler EvtColorChanged;
		private Color m_back_color;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel;
		private Label label_BSSID;
		private CheckBox checkBox_show;
		private Panel panel_color_sample;
		private Label label_channel;
		private ColorDialog colorDialog;
		private Panel panel_remove;
		private TableLayoutPanel tableLayoutPanel1;
		private Label label_SSID;
		private ToolTip toolTip_ssid;

		public bool IsDisplay
		{
			get { return checkBox_show.Checked; }
			set { checkBox_show.Checked = value; }
		}

		public Color DisplayColor
		{
			get { return panel_color_sample.BackColor; }
			set { panel_color_sample.BackColor = value; }
		}

		public string BSSID
		{
			get { return label_BSSID.Text; }
			set { label_BSSID.Text = value; }
		}

		public string SSID
		{
			get { return label_SSID.Text; }
			// The label uses AutoEllipsis and may cut off a long SSID, so the tooltip carries the
			// full text.
			set { label_SSID.Text = value; toolTip_ssid.SetToolTip(label_SSID, value); }
		}

		public string Channel
		{
			// A channel of "0" is displayed as "-" and read back as "0": setting "0" shows "-",
			// and getting then returns "0"; any other value passes through unchanged.
			get { return label_channel.Text.Equals("-") ? "0" : label_channel.Text; }
			set { label_channel.Text = value.Equals("0") ? "-" : value; }
		}

		public bool Enable
		{
			get { return Enabled; }
			set { Enabled = value; }
		}

		public ApSelectedControlForm()
		{
			InitializeComponent();
			// Captured after InitializeComponent, so Highlight(false) can restore the default
			// background.
			m_back_color = BackColor;
		}

		public MonitorItem GetMonitorItemData()
		{
			return new MonitorItem()
			{
				IsDisplay = IsDisplay,
				DisplayColor = DisplayColor,
				BSSID = BSSID,
				SSID = SSID,
				Channel = Channel
			};
		}

		public void Highlight(bool is_highlight)
		{
			// From another thread the call is re-run on the control's own thread through the
			// synchronous Invoke, then returns.
			if (InvokeRequired)
			{
				Action action = () => Highlight(is_highlight);
				Invoke(action);
				return;
			}
			if (is_highlight == true)
			{
				BackColor = Color.LightPink;
			}
			else
			{
				BackColor = m_back_color;
			}
		}

		#region Event handle

		private void panel_color_sample_Click(object sender, EventArgs e)
		{
			// The swatch changes and EvtColorChanged fires only when the dialog closes with OK;
			// cancelling keeps the old color.
			if (DialogResult.OK == colorDialog.ShowDialog())
			{
				panel_color_sample.BackColor = colorDialog.Color;
				EvtColorChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void panel_remove_Click(object sender, EventArgs e)
		{
			EvtRemove?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Wired to both the channel label and the BSSID label; the SSID label raises no click.
		/// </summary>
		private void bssid_ch_Click(object sender, EventArgs e)
		{
			EvtClick?.Invoke(this, EventArgs.Empty);
		}

		private void checkBox_show_CheckedChanged(object sender, EventArgs e)
		{
			EvtCheckChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApSelectedControlForm));
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.checkBox_show = new System.Windows.Forms.CheckBox();
			this.panel_color_sample = new System.Windows.Forms.Panel();
			this.label_channel = new System.Windows.Forms.Label();
			this.panel_remove = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.label_SSID = new System.Windows.Forms.Label();
			this.label_BSSID = new System.Windows.Forms.Label();
			this.colorDialog = new System.Windows.Forms.ColorDialog();
			this.toolTip_ssid = new System.Windows.Forms.ToolTip(this.components);
			this.tableLayoutPanel.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 5;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
			this.tableLayoutPanel.Controls.Add(this.checkBox_show, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.panel_color_sample, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.label_channel, 3, 0);
			this.tableLayoutPanel.Controls.Add(this.panel_remove, 4, 0);
			this.tableLayoutPanel.Controls.Add(this.tableLayoutPanel1, 2, 0);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(270, 38);
			this.tableLayoutPanel.TabIndex = 0;
			// 
			// checkBox_show
			// 
			this.checkBox_show.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.checkBox_show.AutoSize = true;
			this.checkBox_show.Location = new System.Drawing.Point(10, 12);
			this.checkBox_show.Name = "checkBox_show";
			this.checkBox_show.Size = new System.Drawing.Size(15, 14);
			this.checkBox_show.TabIndex = 1;
			this.checkBox_show.UseVisualStyleBackColor = true;
			this.checkBox_show.CheckedChanged += new System.EventHandler(this.checkBox_show_CheckedChanged);
			// 
			// panel_color_sample
			// 
			this.panel_color_sample.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.panel_color_sample.BackColor = System.Drawing.Color.White;
			this.panel_color_sample.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_color_sample.Location = new System.Drawing.Point(47, 11);
			this.panel_color_sample.MaximumSize = new System.Drawing.Size(15, 15);
			this.panel_color_sample.MinimumSize = new System.Drawing.Size(15, 15);
			this.panel_color_sample.Name = "panel_color_sample";
			this.panel_color_sample.Size = new System.Drawing.Size(15, 15);
			this.panel_color_sample.TabIndex = 2;
			this.panel_color_sample.Click += new System.EventHandler(this.panel_color_sample_Click);
			// 
			// label_channel
			// 
			this.label_channel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.label_channel.AutoSize = true;
			this.label_channel.Location = new System.Drawing.Point(212, 13);
			this.label_channel.Name = "label_channel";
			this.label_channel.Size = new System.Drawing.Size(11, 12);
			this.label_channel.TabIndex = 3;
			this.label_channel.Text = "2";
			this.label_channel.Click += new System.EventHandler(this.bssid_ch_Click);
			// 
			// panel_remove
			// 
			this.panel_remove.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel_remove.BackgroundImage")));
			this.panel_remove.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.panel_remove.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_remove.Location = new System.Drawing.Point(235, 0);
			this.panel_remove.Margin = new System.Windows.Forms.Padding(0);
			this.panel_remove.Name = "panel_remove";
			this.panel_remove.Size = new System.Drawing.Size(35, 38);
			this.panel_remove.TabIndex = 4;
			this.panel_remove.Click += new System.EventHandler(this.panel_remove_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Controls.Add(this.label_SSID, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.label_BSSID, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(75, 0);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(125, 38);
			this.tableLayoutPanel1.TabIndex = 5;
			// 
			// label_SSID
			// 
			this.label_SSID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.label_SSID.AutoEllipsis = true;
			this.label_SSID.AutoSize = true;
			this.label_SSID.Location = new System.Drawing.Point(3, 22);
			this.label_SSID.Name = "label_SSID";
			this.label_SSID.Size = new System.Drawing.Size(119, 12);
			this.label_SSID.TabIndex = 1;
			this.label_SSID.Text = "-";
			this.label_SSID.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_BSSID
			// 
			this.label_BSSID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.label_BSSID.AutoSize = true;
			this.label_BSSID.Location = new System.Drawing.Point(3, 3);
			this.label_BSSID.Name = "label_BSSID";
			this.label_BSSID.Size = new System.Drawing.Size(119, 12);
			this.label_BSSID.TabIndex = 0;
			this.label_BSSID.Text = "FF:FF:FF:FF:FF:FF";
			this.label_BSSID.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label_BSSID.Click += new System.EventHandler(this.bssid_ch_Click);
			// 
			// ApSelectedControlForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.tableLayoutPanel);
			this.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.Name = "ApSelectedControlForm";
			this.Size = new System.Drawing.Size(270, 38);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
