/*
 * Shows a modal OK/Cancel box for one line of text, seeded and read back through InputString.
 * AllowSpace is checked twice: KeyPress drops white space as it is typed, and the OK click checks
 * the whole text again before it closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EDGCommon
{
	/// <summary>
	/// Dialog asking for one line of text (OK / Cancel). With AllowSpace false, spaces cannot be
	/// typed and OK refuses text that holds white space.
	/// </summary>
	public class StringInputForm : AdvFormBase
	{
		#region Member Variables
		private bool m_AllowSpace = true;
		/// <summary>
		/// Static, so each new form overwrites it with the language text, keeping the current text
		/// as the fallback.
		/// </summary>
		private static string m_MsgNoSpace = "Spaces are not allowed.";

		private Label labInput;
		private TextBox tbInput;
		private Button btOK;
		private Button btCancel;
		#endregion

		#region Constructors
		public StringInputForm()
		{
			InitializeComponent();
			LoadDataNode("StringInputForm");
			m_MsgNoSpace = LanguageDataNode["m_MsgNoSpace"].GetString(m_MsgNoSpace);
		}
		#endregion

		#region Properties
		public bool AllowSpace
		{
			get
			{
				return m_AllowSpace;
			}
			set
			{
				m_AllowSpace = value;
			}
		}

		/// <summary>
		/// Initial text before ShowDialog, entered text after it.
		/// </summary>
		public string InputString
		{
			get
			{
				return tbInput.Text;
			}
			set
			{
				tbInput.Text = value ?? String.Empty;
			}
		}
		#endregion

		#region Private Methods
		private void tbInput_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Dropping the key press stops the character from reaching the box. Text that arrives
			// another way (pasted, or set through InputString) is caught by the OK check.
			if (!m_AllowSpace && Char.IsWhiteSpace(e.KeyChar))
				e.Handled = true;
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			// The OK check looks only for space and tab. When it finds one, the dialog stays open
			// and focus returns to the box.
			if (!m_AllowSpace && tbInput.Text.IndexOfAny(new char[] { ' ', '\t' }) >= 0)
			{
				MessageBox.Show(this, m_MsgNoSpace);
				tbInput.Focus();
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.labInput = new Label();
			this.tbInput = new TextBox();
			this.btOK = new Button();
			this.btCancel = new Button();
			this.SuspendLayout();
			// 
			// labInput
			// 
			this.labInput.AutoSize = true;
			this.labInput.Location = new Point(12, 12);
			this.labInput.Name = "labInput";
			this.labInput.Text = "Please input the name:";
			// 
			// tbInput
			// 
			this.tbInput.Location = new Point(12, 34);
			this.tbInput.Name = "tbInput";
			this.tbInput.Size = new Size(296, 22);
			this.tbInput.KeyPress += new KeyPressEventHandler(this.tbInput_KeyPress);
			// 
			// btOK
			// 
			this.btOK.Location = new Point(152, 68);
			this.btOK.Name = "btOK";
			this.btOK.Size = new Size(75, 24);
			this.btOK.Text = "OK";
			this.btOK.Click += new EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(233, 68);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 24);
			this.btCancel.Text = "Cancel";
			// 
			// StringInputForm
			// 
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(320, 104);
			this.Controls.Add(this.labInput);
			this.Controls.Add(this.tbInput);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "StringInputForm";
			this.Text = "Input";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
