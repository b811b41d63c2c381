/*
 * Collects four free-text fields for one parameter and exposes them read-only. OK and Cancel close
 * through their designer DialogResult values, and AcceptButton and CancelButton map them to Enter
 * and Esc. The input is not checked, so a caller may get back empty strings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Controls.AppSettingsCtrl
{
	/// <summary>
	/// Asks for one new command-line parameter: its command, type ("file", "dir", "list" or any
	/// other text), value and description.
	/// </summary>
	public class FormNewParameter : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label_CmdLine;
		private System.Windows.Forms.TextBox textBox_CmdLine;
		private System.Windows.Forms.Label label_Type;
		private System.Windows.Forms.ComboBox comboBox_Type;
		private System.Windows.Forms.Label label_Value;
		private System.Windows.Forms.TextBox textBox_Value;
		private System.Windows.Forms.Label label_Description;
		private System.Windows.Forms.TextBox textBox_Description;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;

		public FormNewParameter()
		{
			InitializeComponent();
		}

		public string CmdLine
		{
			get
			{
				return textBox_CmdLine.Text;
			}
		}

		public string Type
		{
			get
			{
				// Reads Text rather than SelectedItem, so a type typed in by hand comes back
				// exactly as typed. If nothing was chosen or typed, this is an empty string.
				return comboBox_Type.Text;
			}
		}

		public string Value
		{
			get
			{
				return textBox_Value.Text;
			}
		}

		public string Description
		{
			get
			{
				return textBox_Description.Text;
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label_CmdLine = new System.Windows.Forms.Label();
			this.textBox_CmdLine = new System.Windows.Forms.TextBox();
			this.label_Type = new System.Windows.Forms.Label();
			this.comboBox_Type = new System.Windows.Forms.ComboBox();
			this.label_Value = new System.Windows.Forms.Label();
			this.textBox_Value = new System.Windows.Forms.TextBox();
			this.label_Description = new System.Windows.Forms.Label();
			this.textBox_Description = new System.Windows.Forms.TextBox();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label_CmdLine
			// 
			this.label_CmdLine.Location = new System.Drawing.Point(8, 12);
			this.label_CmdLine.Name = "label_CmdLine";
			this.label_CmdLine.Size = new System.Drawing.Size(72, 16);
			this.label_CmdLine.TabIndex = 0;
			this.label_CmdLine.Text = "Parameter:";
			// 
			// textBox_CmdLine
			// 
			this.textBox_CmdLine.Location = new System.Drawing.Point(88, 8);
			this.textBox_CmdLine.Name = "textBox_CmdLine";
			this.textBox_CmdLine.Size = new System.Drawing.Size(200, 20);
			this.textBox_CmdLine.TabIndex = 1;
			// 
			// label_Type
			// 
			this.label_Type.Location = new System.Drawing.Point(8, 40);
			this.label_Type.Name = "label_Type";
			this.label_Type.Size = new System.Drawing.Size(72, 16);
			this.label_Type.TabIndex = 2;
			this.label_Type.Text = "Type:";
			// 
			// comboBox_Type
			// 
			this.comboBox_Type.Items.AddRange(new object[] {
																"file",
																"dir",
																"list"});
			this.comboBox_Type.Location = new System.Drawing.Point(88, 36);
			this.comboBox_Type.Name = "comboBox_Type";
			this.comboBox_Type.Size = new System.Drawing.Size(200, 21);
			this.comboBox_Type.TabIndex = 3;
			// 
			// label_Value
			// 
			this.label_Value.Location = new System.Drawing.Point(8, 68);
			this.label_Value.Name = "label_Value";
			this.label_Value.Size = new System.Drawing.Size(72, 16);
			this.label_Value.TabIndex = 4;
			this.label_Value.Text = "Value:";
			// 
			// textBox_Value
			// 
			this.textBox_Value.Location = new System.Drawing.Point(88, 64);
			this.textBox_Value.Name = "textBox_Value";
			this.textBox_Value.Size = new System.Drawing.Size(200, 20);
			this.textBox_Value.TabIndex = 5;
			// 
			// label_Description
			// 
			this.label_Description.Location = new System.Drawing.Point(8, 96);
			this.label_Description.Name = "label_Description";
			this.label_Description.Size = new System.Drawing.Size(72, 16);
			this.label_Description.TabIndex = 6;
			this.label_Description.Text = "Description:";
			// 
			// textBox_Description
			// 
			this.textBox_Description.Location = new System.Drawing.Point(88, 92);
			this.textBox_Description.Multiline = true;
			this.textBox_Description.Name = "textBox_Description";
			this.textBox_Description.Size = new System.Drawing.Size(200, 56);
			this.textBox_Description.TabIndex = 7;
			// 
			// button_OK
			// 
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point(136, 156);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(72, 23);
			this.button_OK.TabIndex = 8;
			this.button_OK.Text = "OK";
			// 
			// button_Cancel
			// 
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(216, 156);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(72, 23);
			this.button_Cancel.TabIndex = 9;
			this.button_Cancel.Text = "Cancel";
			// 
			// FormNewParameter
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(296, 187);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.textBox_Description);
			this.Controls.Add(this.label_Description);
			this.Controls.Add(this.textBox_Value);
			this.Controls.Add(this.label_Value);
			this.Controls.Add(this.comboBox_Type);
			this.Controls.Add(this.label_Type);
			this.Controls.Add(this.textBox_CmdLine);
			this.Controls.Add(this.label_CmdLine);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormNewParameter";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Parameter";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
