namespace SelvoNix
{
    partial class AirPeekForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_main;
        private System.Windows.Forms.GroupBox groupBox_wifi;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_wifi;
        private System.Windows.Forms.Label label_band;
        private System.Windows.Forms.Label label_channel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_band;
        private System.Windows.Forms.RadioButton radioButton_2g;
        private System.Windows.Forms.RadioButton radioButton_5g;
        private System.Windows.Forms.ComboBox comboBox_channel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_operation;
        private System.Windows.Forms.Button button_start_stop;
        private System.Windows.Forms.Button button_exit;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.GroupBox groupBox_filter;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView treeView_filter;
        private System.Windows.Forms.GroupBox groupBox_folder;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Panel panel_button;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.Label label_folder;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Label label_separator_line;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TextBox textBox_mac;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AirPeekForm));
            this.flowLayoutPanel_main = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBox_wifi = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel_wifi = new System.Windows.Forms.TableLayoutPanel();
            this.label_band = new System.Windows.Forms.Label();
            this.label_channel = new System.Windows.Forms.Label();
            this.tableLayoutPanel_band = new System.Windows.Forms.TableLayoutPanel();
            this.radioButton_2g = new System.Windows.Forms.RadioButton();
            this.radioButton_5g = new System.Windows.Forms.RadioButton();
            this.comboBox_channel = new System.Windows.Forms.ComboBox();
            this.groupBox_filter = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.treeView_filter = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.textBox_mac = new System.Windows.Forms.TextBox();
            this.groupBox_folder = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.button_browse = new System.Windows.Forms.Button();
            this.label_folder = new System.Windows.Forms.Label();
            this.label_separator_line = new System.Windows.Forms.Label();
            this.panel_button = new System.Windows.Forms.Panel();
            this.tableLayoutPanel_operation = new System.Windows.Forms.TableLayoutPanel();
            this.button_start_stop = new System.Windows.Forms.Button();
            this.button_exit = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.flowLayoutPanel_main.SuspendLayout();
            this.groupBox_wifi.SuspendLayout();
            this.tableLayoutPanel_wifi.SuspendLayout();
            this.tableLayoutPanel_band.SuspendLayout();
            this.groupBox_filter.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.groupBox_folder.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.panel_button.SuspendLayout();
            this.tableLayoutPanel_operation.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel_main
            // 
            this.flowLayoutPanel_main.Controls.Add(this.groupBox_wifi);
            this.flowLayoutPanel_main.Controls.Add(this.groupBox_filter);
            this.flowLayoutPanel_main.Controls.Add(this.groupBox_folder);
            this.flowLayoutPanel_main.Controls.Add(this.label_separator_line);
            this.flowLayoutPanel_main.Controls.Add(this.panel_button);
            resources.ApplyResources(this.flowLayoutPanel_main, "flowLayoutPanel_main");
            this.flowLayoutPanel_main.Name = "flowLayoutPanel_main";
            // 
            // groupBox_wifi
            // 
            this.groupBox_wifi.Controls.Add(this.tableLayoutPanel_wifi);
            resources.ApplyResources(this.groupBox_wifi, "groupBox_wifi");
            this.groupBox_wifi.Name = "groupBox_wifi";
            this.groupBox_wifi.TabStop = false;
            // 
            // tableLayoutPanel_wifi
            // 
            resources.ApplyResources(this.tableLayoutPanel_wifi, "tableLayoutPanel_wifi");
            this.tableLayoutPanel_wifi.Controls.Add(this.label_band, 1, 0);
            this.tableLayoutPanel_wifi.Controls.Add(this.label_channel, 1, 1);
            this.tableLayoutPanel_wifi.Controls.Add(this.tableLayoutPanel_band, 2, 0);
            this.tableLayoutPanel_wifi.Controls.Add(this.comboBox_channel, 2, 1);
            this.tableLayoutPanel_wifi.Name = "tableLayoutPanel_wifi";
            // 
            // label_band
            // 
            resources.ApplyResources(this.label_band, "label_band");
            this.label_band.Name = "label_band";
            // 
            // label_channel
            // 
            resources.ApplyResources(this.label_channel, "label_channel");
            this.label_channel.Name = "label_channel";
            // 
            // tableLayoutPanel_band
            // 
            resources.ApplyResources(this.tableLayoutPanel_band, "tableLayoutPanel_band");
            this.tableLayoutPanel_band.Controls.Add(this.radioButton_2g, 0, 0);
            this.tableLayoutPanel_band.Controls.Add(this.radioButton_5g, 1, 0);
            this.tableLayoutPanel_band.Name = "tableLayoutPanel_band";
            // 
            // radioButton_2g
            // 
            resources.ApplyResources(this.radioButton_2g, "radioButton_2g");
            this.radioButton_2g.Checked = true;
            this.radioButton_2g.Name = "radioButton_2g";
            this.radioButton_2g.TabStop = true;
            this.radioButton_2g.UseVisualStyleBackColor = true;
            this.radioButton_2g.CheckedChanged += new System.EventHandler(this.radioButton_2g_CheckedChanged);
            // 
            // radioButton_5g
            // 
            resources.ApplyResources(this.radioButton_5g, "radioButton_5g");
            this.radioButton_5g.Name = "radioButton_5g";
            this.radioButton_5g.UseVisualStyleBackColor = true;
            this.radioButton_5g.CheckedChanged += new System.EventHandler(this.radioButton_5g_CheckedChanged);
            // 
            // comboBox_channel
            // 
            resources.ApplyResources(this.comboBox_channel, "comboBox_channel");
            this.comboBox_channel.FormattingEnabled = true;
            this.comboBox_channel.Name = "comboBox_channel";
            // 
            // groupBox_filter
            // 
            this.groupBox_filter.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.groupBox_filter, "groupBox_filter");
            this.groupBox_filter.Name = "groupBox_filter";
            this.groupBox_filter.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.treeView_filter, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // treeView_filter
            // 
            this.treeView_filter.BackColor = System.Drawing.SystemColors.Control;
            this.treeView_filter.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView_filter.CheckBoxes = true;
            resources.ApplyResources(this.treeView_filter, "treeView_filter");
            this.treeView_filter.ItemHeight = 17;
            this.treeView_filter.Name = "treeView_filter";
            this.treeView_filter.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeView_filter.Nodes"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeView_filter.Nodes1")))});
            this.treeView_filter.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_filter_NodeMouseClick);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.textBox_mac, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // textBox_mac
            // 
            resources.ApplyResources(this.textBox_mac, "textBox_mac");
            this.textBox_mac.Name = "textBox_mac";
            // 
            // groupBox_folder
            // 
            this.groupBox_folder.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this.groupBox_folder, "groupBox_folder");
            this.groupBox_folder.Name = "groupBox_folder";
            this.groupBox_folder.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.label_folder, 1, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.button_browse, 1, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // button_browse
            // 
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
            // 
            // label_folder
            // 
            this.label_folder.AutoEllipsis = true;
            resources.ApplyResources(this.label_folder, "label_folder");
            this.label_folder.Name = "label_folder";
            // 
            // label_separator_line
            // 
            resources.ApplyResources(this.label_separator_line, "label_separator_line");
            this.label_separator_line.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label_separator_line.Name = "label_separator_line";
            // 
            // panel_button
            // 
            this.panel_button.Controls.Add(this.tableLayoutPanel_operation);
            resources.ApplyResources(this.panel_button, "panel_button");
            this.panel_button.Name = "panel_button";
            // 
            // tableLayoutPanel_operation
            // 
            resources.ApplyResources(this.tableLayoutPanel_operation, "tableLayoutPanel_operation");
            this.tableLayoutPanel_operation.Controls.Add(this.button_start_stop, 1, 0);
            this.tableLayoutPanel_operation.Controls.Add(this.button_exit, 2, 0);
            this.tableLayoutPanel_operation.Name = "tableLayoutPanel_operation";
            // 
            // button_start_stop
            // 
            resources.ApplyResources(this.button_start_stop, "button_start_stop");
            this.button_start_stop.Name = "button_start_stop";
            this.button_start_stop.Tag = "0";
            this.button_start_stop.UseVisualStyleBackColor = true;
            this.button_start_stop.Click += new System.EventHandler(this.button_start_stop_Click);
            // 
            // button_exit
            // 
            resources.ApplyResources(this.button_exit, "button_exit");
            this.button_exit.Name = "button_exit";
            this.button_exit.UseVisualStyleBackColor = true;
            this.button_exit.Click += new System.EventHandler(this.button_exit_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
            // 
            // AirPeekForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel_main);
            this.Controls.Add(this.statusStrip1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AirPeekForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AirPeekForm_FormClosing);
            this.flowLayoutPanel_main.ResumeLayout(false);
            this.groupBox_wifi.ResumeLayout(false);
            this.tableLayoutPanel_wifi.ResumeLayout(false);
            this.tableLayoutPanel_wifi.PerformLayout();
            this.tableLayoutPanel_band.ResumeLayout(false);
            this.tableLayoutPanel_band.PerformLayout();
            this.groupBox_filter.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.groupBox_folder.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.panel_button.ResumeLayout(false);
            this.tableLayoutPanel_operation.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
