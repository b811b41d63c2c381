/*
 * A dialog that starts with the given label and annotation, lets the user edit them, and returns
 * the edited text through two read-only properties. Enter and Esc act as OK and Cancel through
 * AcceptButton and CancelButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Controls.DndControl
{
	/// <summary>
	/// Edits the label and the annotation of one tree node. Label and Annotation hold what the
	/// user typed; OK and Cancel set the DialogResult.
	/// </summary>
	public class ChangeLabelForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label_Label;
		private System.Windows.Forms.TextBox textBox_Label;
		private System.Windows.Forms.Label label_Annotation;
		private System.Windows.Forms.TextBox textBox_Annotation;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;

		public ChangeLabelForm(string label, string annotation)
		{
			InitializeComponent();

			// Prefilled so that OK with no edits returns the values passed in.
			textBox_Label.Text = label;
			textBox_Annotation.Text = annotation;
		}

		public string Label
		{
			get
			{
				return textBox_Label.Text;
			}
		}

		public string Annotation
		{
			get
			{
				return textBox_Annotation.Text;
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label_Label = new System.Windows.Forms.Label();
			this.textBox_Label = new System.Windows.Forms.TextBox();
			this.label_Annotation = new System.Windows.Forms.Label();
			this.textBox_Annotation = new System.Windows.Forms.TextBox();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label_Label
			// 
			this.label_Label.Location = new System.Drawing.Point(8, 8);
			this.label_Label.Name = "label_Label";
			this.label_Label.Size = new System.Drawing.Size(72, 16);
			this.label_Label.TabIndex = 0;
			this.label_Label.Text = "Label:";
			// 
			// textBox_Label
			// 
			this.textBox_Label.Location = new System.Drawing.Point(8, 24);
			this.textBox_Label.Name = "textBox_Label";
			this.textBox_Label.Size = new System.Drawing.Size(272, 20);
			this.textBox_Label.TabIndex = 1;
			// 
			// label_Annotation
			// 
			this.label_Annotation.Location = new System.Drawing.Point(8, 52);
			this.label_Annotation.Name = "label_Annotation";
			this.label_Annotation.Size = new System.Drawing.Size(72, 16);
			this.label_Annotation.TabIndex = 2;
			this.label_Annotation.Text = "Annotation:";
			// 
			// textBox_Annotation
			// 
			this.textBox_Annotation.Location = new System.Drawing.Point(8, 68);
			this.textBox_Annotation.Multiline = true;
			this.textBox_Annotation.Name = "textBox_Annotation";
			this.textBox_Annotation.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox_Annotation.Size = new System.Drawing.Size(272, 80);
			this.textBox_Annotation.TabIndex = 3;
			// 
			// button_OK
			// 
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point(128, 156);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(72, 23);
			this.button_OK.TabIndex = 4;
			this.button_OK.Text = "OK";
			// 
			// button_Cancel
			// 
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(208, 156);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(72, 23);
			this.button_Cancel.TabIndex = 5;
			this.button_Cancel.Text = "Cancel";
			// 
			// ChangeLabelForm
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(288, 187);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.textBox_Annotation);
			this.Controls.Add(this.label_Annotation);
			this.Controls.Add(this.textBox_Label);
			this.Controls.Add(this.label_Label);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChangeLabelForm";
			this.ShowInTaskbar = false;
			this.Text = "Change Label";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
