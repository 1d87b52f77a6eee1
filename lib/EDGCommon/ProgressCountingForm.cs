/*
 * Setters store the value under m_Lock and then call RefreshControls, which queues ApplyValues on
 * the UI thread with BeginInvoke so the worker never waits for the UI. ApplyValues reads every
 * field under the same lock, so one pass shows a consistent set even if several setters ran in
 * between. Values set before the window has a handle are only stored, and OnHandleCreated copies
 * them in one go. How the dialog ends is decided by the two flags: OnFormClosing blocks user
 * closing, and the buttons set the DialogResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EDGCommon
{
	/// <summary>
	/// Modal progress dialog driven by a worker thread. Every member may be called from any thread:
	/// values are kept in fields and copied to the controls on the UI thread. The dialog can be
	/// closed only after CanClose is set (by the worker when it is done); Cancel is offered when
	/// CanCancel is set.
	/// </summary>
	public class ProgressCountingForm : AdvFormBase
	{
		#region Member Variables
		/// <summary>
		/// Guards every m_ field below, because the worker thread writes them while the UI thread
		/// reads them in ApplyValues.
		/// </summary>
		private readonly object m_Lock = new object();
		private string m_Caption = String.Empty;
		private string m_Info = String.Empty;
		private string m_Message = String.Empty;
		private bool m_CanCancel = false;
		private bool m_CanClose = false;
		/// <summary>
		/// The defaults give a 0..100 bar in steps of 1 until ConfigProgressBar is called.
		/// </summary>
		private int m_Maximum = 100;
		private int m_Minimum = 0;
		private int m_Step = 1;
		private int m_Value = 0;
		private ProgressBarStyle m_Style = ProgressBarStyle.Continuous;

		private Label labInfo;
		private Label labMessage;
		private ProgressBar pbProgress;
		private Button btCancel;
		private Button btClose;
		#endregion

		#region Constructors
		public ProgressCountingForm()
		{
			InitializeComponent();
			LoadDataNode("ProgressCountingForm");
		}
		#endregion

		#region Properties
		public string Caption
		{
			get { lock (m_Lock) { return m_Caption; } }
			// The lock is released before RefreshControls, so the UI thread can take it in
			// ApplyValues while this thread goes on. Null is stored as an empty string so the
			// label never gets null.
			set { lock (m_Lock) { m_Caption = value ?? String.Empty; } RefreshControls(); }
		}

		public string Info
		{
			get { lock (m_Lock) { return m_Info; } }
			set { lock (m_Lock) { m_Info = value ?? String.Empty; } RefreshControls(); }
		}

		public bool CanCancel
		{
			get { lock (m_Lock) { return m_CanCancel; } }
			set { lock (m_Lock) { m_CanCancel = value; } RefreshControls(); }
		}

		/// <summary>
		/// Until true, the dialog refuses to close.
		/// </summary>
		public bool CanClose
		{
			get { lock (m_Lock) { return m_CanClose; } }
			set { lock (m_Lock) { m_CanClose = value; } RefreshControls(); }
		}
		#endregion

		#region Public Methods
		public void SetMessage(string message)
		{
			lock (m_Lock)
			{
				m_Message = message ?? String.Empty;
			}
			RefreshControls();
		}

		public void UpdateProgressBar(int value)
		{
			lock (m_Lock)
			{
				// The value is not range checked here; ApplyValues clamps it when it is shown.
				m_Value = value;
			}
			RefreshControls();
		}

		public void ConfigProgressBar(int maximum, int minimum, int step, ProgressBarStyle style)
		{
			lock (m_Lock)
			{
				m_Maximum = maximum;
				m_Minimum = minimum;
				m_Step = step;
				m_Style = style;
			}
			RefreshControls();
		}
		#endregion

		#region Protected Methods
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Applies everything stored before the handle existed, since RefreshControls skipped
			// those calls.
			ApplyValues();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only closing by the user is held back, and only while neither Close nor Cancel is
			// allowed; other close reasons always pass.
			if (!CanClose && !CanCancel && e.CloseReason == CloseReason.UserClosing)
				e.Cancel = true;
			base.OnFormClosing(e);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Copies the values to the controls on the UI thread; before the window exists they are
		/// applied when its handle is created.
		/// </summary>
		private void RefreshControls()
		{
			if (!IsHandleCreated || IsDisposed)
				return;
			try
			{
				// A call from the UI thread applies at once; a call from a worker is queued, and
				// the values are read when the queued call runs, so only the latest values count.
				if (InvokeRequired)
					BeginInvoke(new NoArgsEventHandler(ApplyValues));
				else
					ApplyValues();
			}
			catch (InvalidOperationException)
			{
				// window closed meanwhile
			}
		}

		private void ApplyValues()
		{
			lock (m_Lock)
			{
				Text = m_Caption;
				labInfo.Text = m_Info;
				labMessage.Text = m_Message;
				pbProgress.Style = m_Style;
				// Keeps Minimum no greater than Maximum: minimum 10 with maximum 5 gives a 5..5
				// range.
				pbProgress.Minimum = Math.Min(m_Minimum, m_Maximum);
				pbProgress.Maximum = m_Maximum;
				pbProgress.Step = m_Step;
				// ProgressBar throws when Value is outside its range, so the value is clamped
				// first: 150 in 0..100 shows 100, and -5 shows 0.
				pbProgress.Value = Math.Max(pbProgress.Minimum, Math.Min(pbProgress.Maximum, m_Value));
				// Cancel is offered only while the work is still running. Once CanClose is set,
				// only Close is enabled.
				btCancel.Enabled = m_CanCancel && !m_CanClose;
				btClose.Enabled = m_CanClose;
				// After the work ends, Enter presses Close.
				if (m_CanClose)
					AcceptButton = btClose;
			}
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
			// Setting DialogResult on a modal dialog already ends ShowDialog with that result;
			// Close follows it.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void btClose_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.labInfo = new Label();
			this.labMessage = new Label();
			this.pbProgress = new ProgressBar();
			this.btCancel = new Button();
			this.btClose = new Button();
			this.SuspendLayout();
			// 
			// labInfo
			// 
			this.labInfo.Location = new Point(12, 12);
			this.labInfo.Name = "labInfo";
			this.labInfo.Size = new Size(376, 36);
			// 
			// labMessage
			// 
			this.labMessage.Location = new Point(12, 52);
			this.labMessage.Name = "labMessage";
			this.labMessage.Size = new Size(376, 36);
			// 
			// pbProgress
			// 
			this.pbProgress.Location = new Point(12, 92);
			this.pbProgress.Name = "pbProgress";
			this.pbProgress.Size = new Size(376, 20);
			// 
			// btCancel
			// 
			this.btCancel.Location = new Point(232, 124);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 24);
			this.btCancel.Text = "Cancel";
			this.btCancel.Enabled = false;
			this.btCancel.Click += new EventHandler(this.btCancel_Click);
			// 
			// btClose
			// 
			this.btClose.Location = new Point(313, 124);
			this.btClose.Name = "btClose";
			this.btClose.Size = new Size(75, 24);
			this.btClose.Text = "Close";
			this.btClose.Enabled = false;
			this.btClose.Click += new EventHandler(this.btClose_Click);
			// 
			// ProgressCountingForm
			// 
			this.ClientSize = new Size(400, 160);
			this.Controls.Add(this.labInfo);
			this.Controls.Add(this.labMessage);
			this.Controls.Add(this.pbProgress);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btClose);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "ProgressCountingForm";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
