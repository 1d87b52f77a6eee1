using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

using EDGCommon;

namespace SelvoNix
{
	/////////////////////////////////////////////////
	// class IPInputForm
	/////////////////////////////////////////////////
	/// <summary>
	/// Asks for one IPv4 address to search; OK is refused while the address is empty or malformed.
	/// </summary>
	public class IPInputForm : AdvFormBase
	{
		#region Member Variables
		private static string m_Message1 = "Please enter a valid IPv4 address: four numbers 0-255 separated by dots.";

		private Label labIP;
		private TextBox tbIP;
		private Button btOK;
		private Button btCancel;
		private ErrorProvider errorProvider;
		#endregion

		public IPInputForm()
		{
			InitializeComponent();
			LoadDataNode("IPInputForm");
			m_Message1 = LanguageDataNode["Message1"].GetString(m_Message1);
		}

		#region Properties
		/// <summary>
		/// The entered address (null while it is not a valid address).
		/// </summary>
		public IPAddress IP
		{
			get
			{
				IPAddress ip;
				return TryParseIPv4(tbIP.Text, out ip) ? ip : null;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Dotted decimal with exactly four parts, each 0..255.
		/// </summary>
		internal static bool TryParseIPv4(string text, out IPAddress address)
		{
			address = null;
			string[] parts = (text ?? String.Empty).Trim().Split('.');
			if (parts.Length != 4)
				return false;
			byte[] bytes = new byte[4];
			for (int i = 0; i < 4; i++)
			{
				if (parts[i].Length == 0 || parts[i].Length > 3 || !Byte.TryParse(parts[i], out bytes[i]))
					return false;
			}
			address = new IPAddress(bytes);
			return true;
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			errorProvider.Clear();
			if (this.IP == null)
			{
				errorProvider.SetError(tbIP, m_Message1);
				this.DialogResult = DialogResult.None;
				return;
			}
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.labIP = new Label();
			this.tbIP = new TextBox();
			this.btOK = new Button();
			this.btCancel = new Button();
			this.errorProvider = new ErrorProvider();
			this.SuspendLayout();
			// 
			// labIP
			// 
			this.labIP.Location = new Point(12, 12);
			this.labIP.Name = "labIP";
			this.labIP.Size = new Size(296, 18);
			this.labIP.Text = "IP address of the device:";
			// 
			// tbIP
			// 
			this.tbIP.Location = new Point(12, 34);
			this.tbIP.Name = "tbIP";
			this.tbIP.Size = new Size(280, 22);
			// 
			// btOK
			// 
			this.btOK.Location = new Point(152, 70);
			this.btOK.Name = "btOK";
			this.btOK.Size = new Size(75, 24);
			this.btOK.Text = "OK";
			this.btOK.Click += new EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(233, 70);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 24);
			this.btCancel.Text = "Cancel";
			// 
			// IPInputForm
			// 
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(320, 106);
			this.Controls.Add(this.labIP);
			this.Controls.Add(this.tbIP);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "IPInputForm";
			this.Text = "Search IP";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
