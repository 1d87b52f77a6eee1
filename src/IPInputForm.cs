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
	/// IPRangeInputForm asks for two the same way.
	/// </summary>
	public class IPInputForm : AdvFormBase
	{
		#region Member Variables
		private static string m_Message1 = "Please enter a valid IPv4 address: four numbers 0-255 separated by dots.";

		private TextBox[] m_Boxes;
		private Button btOK;
		private Button btCancel;
		private ErrorProvider errorProvider;
		#endregion

		public IPInputForm()
			: this("IPInputForm", "Search IP", "IP", "IP address of the device:")
		{
		}

		/// <summary>
		/// rows holds a name and a caption for each address: the row's controls are named
		/// "lab" + name and "tb" + name.
		/// </summary>
		protected IPInputForm(string name, string text, params string[] rows)
		{
			InitializeComponent(name, text, rows);
			LoadDataNode(name);
			m_Message1 = LanguageDataNode["Message1"].GetString(m_Message1);
		}

		#region Properties
		/// <summary>
		/// The entered address (null while it is not a valid address).
		/// </summary>
		public IPAddress IP
		{
			get { return GetIP(0); }
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// The address entered in the given row (null while it is not a valid address).
		/// </summary>
		protected IPAddress GetIP(int row)
		{
			IPAddress ip;
			return TryParseIPv4(m_Boxes[row].Text, out ip) ? ip : null;
		}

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
			this.DialogResult = DialogResult.None;
			for (int i = 0; i < m_Boxes.Length; i++)
			{
				if (GetIP(i) == null)
				{
					errorProvider.SetError(m_Boxes[i], m_Message1);
					return;
				}
			}
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent(string name, string text, string[] rows)
		{
			this.m_Boxes = new TextBox[rows.Length / 2];
			this.btOK = new Button();
			this.btCancel = new Button();
			this.errorProvider = new ErrorProvider();
			this.SuspendLayout();
			// 
			// one label and one text box per row
			// 
			for (int i = 0; i < m_Boxes.Length; i++)
			{
				Label label = new Label();
				label.Location = new Point(12, 12 + i * 52);
				label.Name = "lab" + rows[2 * i];
				label.Size = new Size(296, 18);
				label.Text = rows[2 * i + 1];
				this.m_Boxes[i] = new TextBox();
				this.m_Boxes[i].Location = new Point(12, 34 + i * 52);
				this.m_Boxes[i].Name = "tb" + rows[2 * i];
				this.m_Boxes[i].Size = new Size(280, 22);
				this.Controls.Add(label);
				this.Controls.Add(this.m_Boxes[i]);
			}
			int bottom = 18 + m_Boxes.Length * 52;
			// 
			// btOK
			// 
			this.btOK.Location = new Point(152, bottom);
			this.btOK.Name = "btOK";
			this.btOK.Size = new Size(75, 24);
			this.btOK.Text = "OK";
			this.btOK.Click += new EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(233, bottom);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 24);
			this.btCancel.Text = "Cancel";
			// 
			// IPInputForm
			// 
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(320, bottom + 36);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = name;
			this.Text = text;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
