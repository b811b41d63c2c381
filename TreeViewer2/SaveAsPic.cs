/*
 * Holds the tree's normal size in pixels and lets the user pick a PNG file and a zoom. Every zoom
 * change recomputes the size shown in the label. The caller reads back PicFileNameAndPath and Zoom
 * after OK. Zoom runs from 0.25 to 10 in steps of 0.25 and starts at 1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TreeViewer2
{
	/// <summary>
	/// Asks for the PNG file and the zoom of File > Save As Picture, and shows the size in pixels
	/// that the zoom gives to the tree's normal size.
	/// </summary>
	public class SaveAsPic : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label_FileName;
		private System.Windows.Forms.TextBox textBox_FileName;
		private System.Windows.Forms.Button button_Browse;
		private System.Windows.Forms.Label label_Zoom;
		private System.Windows.Forms.NumericUpDown numericUpDown_Zoom;
		private System.Windows.Forms.Label label_Size;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;
		/// <summary>
		/// This is the tree's size at zoom 1. The label multiplies it by the zoom.
		/// </summary>
		protected int _width;
		protected int _height;

		public SaveAsPic(int width, int height)
		{
			InitializeComponent();

			_width = width;
			_height = height;
			// Fills the label for the starting zoom once the size is stored. Later updates come
			// through ValueChanged.
			ShowSize();
		}

		public string PicFileNameAndPath
		{
			get
			{
				return textBox_FileName.Text;
			}
		}

		public double Zoom
		{
			get
			{
				return (double)numericUpDown_Zoom.Value;
			}
		}

		protected void ShowSize()
		{
			// Worked example: the (int) casts truncate, so an 800 x 333 tree at zoom 0.25 shows as
			// 200 x 83. The exact height there is 83.25.
			label_Size.Text = "Size: " + (int)(_width * Zoom) + " x " + (int)(_height * Zoom) + " pixels";
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label_FileName = new System.Windows.Forms.Label();
			this.textBox_FileName = new System.Windows.Forms.TextBox();
			this.button_Browse = new System.Windows.Forms.Button();
			this.label_Zoom = new System.Windows.Forms.Label();
			this.numericUpDown_Zoom = new System.Windows.Forms.NumericUpDown();
			this.label_Size = new System.Windows.Forms.Label();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Zoom)).BeginInit();
			this.SuspendLayout();
			// 
			// label_FileName
			// 
			this.label_FileName.Location = new System.Drawing.Point(8, 12);
			this.label_FileName.Name = "label_FileName";
			this.label_FileName.Size = new System.Drawing.Size(56, 16);
			this.label_FileName.TabIndex = 0;
			this.label_FileName.Text = "File:";
			// 
			// textBox_FileName
			// 
			this.textBox_FileName.Location = new System.Drawing.Point(64, 8);
			this.textBox_FileName.Name = "textBox_FileName";
			this.textBox_FileName.Size = new System.Drawing.Size(216, 20);
			this.textBox_FileName.TabIndex = 1;
			// 
			// button_Browse
			// 
			this.button_Browse.Location = new System.Drawing.Point(288, 8);
			this.button_Browse.Name = "button_Browse";
			this.button_Browse.Size = new System.Drawing.Size(24, 20);
			this.button_Browse.TabIndex = 2;
			this.button_Browse.Text = "...";
			this.button_Browse.Click += new System.EventHandler(this.button_Browse_Click);
			// 
			// label_Zoom
			// 
			this.label_Zoom.Location = new System.Drawing.Point(8, 40);
			this.label_Zoom.Name = "label_Zoom";
			this.label_Zoom.Size = new System.Drawing.Size(56, 16);
			this.label_Zoom.TabIndex = 3;
			this.label_Zoom.Text = "Zoom:";
			// 
			// numericUpDown_Zoom
			// 
			this.numericUpDown_Zoom.DecimalPlaces = 2;
			this.numericUpDown_Zoom.Increment = new decimal(new int[] {
			25,
			0,
			0,
			131072});
			this.numericUpDown_Zoom.Location = new System.Drawing.Point(64, 36);
			this.numericUpDown_Zoom.Maximum = new decimal(new int[] {
			10,
			0,
			0,
			0});
			this.numericUpDown_Zoom.Minimum = new decimal(new int[] {
			25,
			0,
			0,
			131072});
			this.numericUpDown_Zoom.Name = "numericUpDown_Zoom";
			this.numericUpDown_Zoom.Size = new System.Drawing.Size(64, 20);
			this.numericUpDown_Zoom.TabIndex = 4;
			this.numericUpDown_Zoom.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.numericUpDown_Zoom.ValueChanged += new System.EventHandler(this.numericUpDown_Zoom_ValueChanged);
			// 
			// label_Size
			// 
			this.label_Size.Location = new System.Drawing.Point(136, 40);
			this.label_Size.Name = "label_Size";
			this.label_Size.Size = new System.Drawing.Size(176, 16);
			this.label_Size.TabIndex = 5;
			// 
			// button_OK
			// 
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point(160, 72);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(72, 23);
			this.button_OK.TabIndex = 6;
			this.button_OK.Text = "OK";
			// 
			// button_Cancel
			// 
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(240, 72);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(72, 23);
			this.button_Cancel.TabIndex = 7;
			this.button_Cancel.Text = "Cancel";
			// 
			// SaveAsPic
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(320, 103);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.label_Size);
			this.Controls.Add(this.numericUpDown_Zoom);
			this.Controls.Add(this.label_Zoom);
			this.Controls.Add(this.button_Browse);
			this.Controls.Add(this.textBox_FileName);
			this.Controls.Add(this.label_FileName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveAsPic";
			this.ShowInTaskbar = false;
			this.Text = "Save As Picture";
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Zoom)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void button_Browse_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog fileDialog = new SaveFileDialog();
			// Only PNG is offered. The chosen name is copied back without further checks.
			fileDialog.Filter = "PNG picture (*.png)|*.png";
			fileDialog.FileName = textBox_FileName.Text;
			if (fileDialog.ShowDialog() == DialogResult.OK)
			{
				textBox_FileName.Text = fileDialog.FileName;
			}
		}

		private void numericUpDown_Zoom_ValueChanged(object sender, System.EventArgs e)
		{
			ShowSize();
		}
	}
}
