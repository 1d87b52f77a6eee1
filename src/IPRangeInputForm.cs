using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

using EDGCommon;

namespace SelvoNix
{
	/////////////////////////////////////////////////
	// class IPRangeInputForm
	/////////////////////////////////////////////////
	/// <summary>
	/// Asks for the first and last IPv4 address of a range to search; OK is refused while either is
	/// empty or malformed.
	/// </summary>
	public class IPRangeInputForm : AdvFormBase
	{
		#region Member Variables
		private static string m_Message1 = "Please enter a valid IPv4 address: four numbers 0-255 separated by dots.";

		private Label labStartIP;
		private TextBox tbStartIP;
		private Label labEndIP;
		private TextBox tbEndIP;
		private Button btOK;
		private Button btCancel;
		private ErrorProvider errorProvider;
		#endregion

		public IPRangeInputForm()
		{
			InitializeComponent();
			LoadDataNode("IPRangeInputForm");
			m_Message1 = LanguageDataNode["Message1"].GetString(m_Message1);
		}

		#region Properties
		/// <summary>
		/// The entered first address (null while it is not a valid address).
		/// </summary>
		public IPAddress StartIP
		{
			get
			{
				IPAddress ip;
				return IPInputForm.TryParseIPv4(tbStartIP.Text, out ip) ? ip : null;
			}
		}

		/// <summary>
		/// The entered last address (null while it is not a valid address).
		/// </summary>
		public IPAddress EndIP
		{
			get
			{
				IPAddress ip;
				return IPInputForm.TryParseIPv4(tbEndIP.Text, out ip) ? ip : null;
			}
		}
		#endregion

		#region Private Methods
		private void btOK_Click(object sender, EventArgs e)
		{
			errorProvider.Clear();
			this.DialogResult = DialogResult.None;
			if (this.StartIP == null)
			{
				errorProvider.SetError(tbStartIP, m_Message1);
				return;
			}
			if (this.EndIP == null)
			{
				errorProvider.SetError(tbEndIP, m_Message1);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.labStartIP = new Label();
			this.tbStartIP = new TextBox();
			this.labEndIP = new Label();
			this.tbEndIP = new TextBox();
			this.btOK = new Button();
			this.btCancel = new Button();
			this.errorProvider = new ErrorProvider();
			this.SuspendLayout();
			// 
			// labStartIP
			// 
			this.labStartIP.Location = new Point(12, 12);
			this.labStartIP.Name = "labStartIP";
			this.labStartIP.Size = new Size(296, 18);
			this.labStartIP.Text = "From IP address:";
			// 
			// tbStartIP
			// 
			this.tbStartIP.Location = new Point(12, 34);
			this.tbStartIP.Name = "tbStartIP";
			this.tbStartIP.Size = new Size(280, 22);
			// 
			// labEndIP
			// 
			this.labEndIP.Location = new Point(12, 64);
			this.labEndIP.Name = "labEndIP";
			this.labEndIP.Size = new Size(296, 18);
			this.labEndIP.Text = "To IP address:";
			// 
			// tbEndIP
			// 
			this.tbEndIP.Location = new Point(12, 86);
			this.tbEndIP.Name = "tbEndIP";
			this.tbEndIP.Size = new Size(280, 22);
			// 
			// btOK
			// 
			this.btOK.Location = new Point(152, 122);
			this.btOK.Name = "btOK";
			this.btOK.Size = new Size(75, 24);
			this.btOK.Text = "OK";
			this.btOK.Click += new EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(233, 122);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 24);
			this.btCancel.Text = "Cancel";
			// 
			// IPRangeInputForm
			// 
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(320, 158);
			this.Controls.Add(this.labStartIP);
			this.Controls.Add(this.tbStartIP);
			this.Controls.Add(this.labEndIP);
			this.Controls.Add(this.tbEndIP);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "IPRangeInputForm";
			this.Text = "Search IP Range";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
