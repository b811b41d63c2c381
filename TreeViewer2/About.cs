/*
 * Shows a fixed program name and the version of the assembly that contains this form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TreeViewer2
{
	/// <summary>
	/// About box: the program's name and version.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label_Name;
		private System.Windows.Forms.Label label_Version;
		private System.Windows.Forms.Button button_OK;

		public About()
		{
			InitializeComponent();

			label_Version.Text = "Version " + typeof(About).Assembly.GetName().Version.ToString();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label_Name = new System.Windows.Forms.Label();
			this.label_Version = new System.Windows.Forms.Label();
			this.button_OK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label_Name
			// 
			this.label_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.label_Name.Location = new System.Drawing.Point(16, 16);
			this.label_Name.Name = "label_Name";
			this.label_Name.Size = new System.Drawing.Size(232, 24);
			this.label_Name.TabIndex = 0;
			this.label_Name.Text = "TreeViewer2";
			// 
			// label_Version
			// 
			this.label_Version.Location = new System.Drawing.Point(16, 48);
			this.label_Version.Name = "label_Version";
			this.label_Version.Size = new System.Drawing.Size(232, 16);
			this.label_Version.TabIndex = 1;
			// 
			// button_OK
			// 
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point(176, 80);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(72, 23);
			this.button_OK.TabIndex = 2;
			this.button_OK.Text = "OK";
			// 
			// About
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button_OK;
			this.ClientSize = new System.Drawing.Size(264, 113);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.label_Version);
			this.Controls.Add(this.label_Name);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.Text = "About";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
