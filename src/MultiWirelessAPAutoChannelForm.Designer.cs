using System.Windows.Forms;

namespace SelvoNix
{
    partial class MultiWirelessAPAutoChannelForm
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用of資源。
        /// </summary>
        /// <param name="disposing">有受控資源應該資料準備要處理就是 true，否則 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具生成of程式碼

        /// <summary>
        /// 此為設計工具支援所需of方法 - 請勿使用程式碼
        /// 編輯器修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.splitContainer1 = new SplitContainer();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.listBox_message = new System.Windows.Forms.ListBox();
            this.panel_down = new Panel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.button_cancel = new System.Windows.Forms.Button();
            this.button_run = new System.Windows.Forms.Button();
            this.panel_band = new Panel();
            this.comboBox_band = new System.Windows.Forms.ComboBox();
            this.label_band = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.panel_main = new Panel();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel_down.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel_band.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panel_main.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel_down, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.ImeMode = System.Windows.Forms.ImeMode.Hiragana;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(834, 394);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            this.splitContainer1.Panel1MinSize = 50;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listBox_message);
            this.splitContainer1.Panel2MinSize = 50;
            this.splitContainer1.Size = new System.Drawing.Size(828, 348);
            this.splitContainer1.SplitterDistance = 220;
            this.splitContainer1.TabIndex = 1;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.Size = new System.Drawing.Size(828, 220);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellContentClick += new DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            // 
            // listBox_message
            // 
            this.listBox_message.CausesValidation = false;
            this.listBox_message.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox_message.FormattingEnabled = true;
            this.listBox_message.ItemHeight = 12;
            this.listBox_message.Location = new System.Drawing.Point(0, 0);
            this.listBox_message.Name = "listBox_message";
            this.listBox_message.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.listBox_message.Size = new System.Drawing.Size(828, 124);
            this.listBox_message.TabIndex = 2;
            this.listBox_message.TabStop = false;
            // 
            // panel_down
            // 
            this.panel_down.Controls.Add(this.tableLayoutPanel2);
            this.panel_down.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_down.Location = new System.Drawing.Point(3, 357);
            this.panel_down.Name = "panel_down";
            this.panel_down.Size = new System.Drawing.Size(828, 34);
            this.panel_down.TabIndex = 1;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel2.Controls.Add(this.button_cancel, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.button_run, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.panel_band, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(828, 34);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // button_cancel
            // 
            this.button_cancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button_cancel.Location = new System.Drawing.Point(751, 3);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(74, 28);
            this.button_cancel.TabIndex = 0;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // button_run
            // 
            this.button_run.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button_run.Location = new System.Drawing.Point(671, 3);
            this.button_run.Name = "button_run";
            this.button_run.Size = new System.Drawing.Size(74, 28);
            this.button_run.TabIndex = 1;
            this.button_run.Text = "Start";
            this.button_run.UseVisualStyleBackColor = true;
            this.button_run.Click += new System.EventHandler(this.button_run_Click);
            // 
            // panel_band
            // 
            this.panel_band.Controls.Add(this.comboBox_band);
            this.panel_band.Controls.Add(this.label_band);
            this.panel_band.Dock = DockStyle.Fill;
            this.panel_band.Location = new System.Drawing.Point(0, 0);
            this.panel_band.Margin = new System.Windows.Forms.Padding(0);
            this.panel_band.Name = "panel_band";
            this.panel_band.Size = new System.Drawing.Size(668, 34);
            this.panel_band.TabIndex = 2;
            // 
            // comboBox_band
            // 
            this.comboBox_band.FormattingEnabled = true;
            this.comboBox_band.Items.AddRange(new object[] {
            "2.4 GHz",
            "5 GHz"});
            this.comboBox_band.Location = new System.Drawing.Point(84, 8);
            this.comboBox_band.Name = "comboBox_band";
            this.comboBox_band.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.comboBox_band.Size = new System.Drawing.Size(121, 20);
            this.comboBox_band.TabIndex = 3;
            // 
            // label_band
            // 
            this.label_band.AutoSize = true;
            this.label_band.Location = new System.Drawing.Point(9, 11);
            this.label_band.Name = "label_band";
            this.label_band.Size = new System.Drawing.Size(69, 12);
            this.label_band.TabIndex = 2;
            this.label_band.Text = "Wi-Fi Band : ";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 394);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(834, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(150, 16);
            // 
            // panel_main
            // 
            this.panel_main.Controls.Add(this.tableLayoutPanel1);
            this.panel_main.Dock = DockStyle.Fill;
            this.panel_main.Location = new System.Drawing.Point(0, 0);
            this.panel_main.Name = "panel_main";
            this.panel_main.Size = new System.Drawing.Size(834, 394);
            this.panel_main.TabIndex = 2;
            // 
            // MultiWirelessAPAutoChannelForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(834, 416);
            this.Controls.Add(this.panel_main);
            this.Controls.Add(this.statusStrip1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MultiWirelessAPAutoChannelForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AP Channel Auto Deployment";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MultiWirelessAPAutoChannelForm_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel_down.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel_band.ResumeLayout(false);
            this.panel_band.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel_main.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel_down;
        private TableLayoutPanel tableLayoutPanel2;
        private Button button_cancel;
        private Button button_run;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private Panel panel_main;
        private System.Windows.Forms.ListBox listBox_message;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private Panel panel_band;
        private System.Windows.Forms.ComboBox comboBox_band;
        private System.Windows.Forms.Label label_band;
    }
}
