/*
 * The _fileName field chooses the mode. When it is null, the sequence box is editable and the
 * outputs default to the current directory and "sequences". When it is set, the file is shown
 * read-only, and the output folder and name come from SplitFilePath. Run builds every path from
 * OutPath and OutNameRoot, passes them to an AppLauncher dialog as -in, -out and -tree2, and
 * closes with OK only when a tree file exists afterwards. Any failure leaves the dialog open with
 * a red status message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TALLENEX.AppLauncher;
using TALLENEX.AuxCommon;

namespace TreeViewer2
{
	/// <summary>
	/// Builds a tree from a sequence set with MUSCLE. With a file its sequences are shown; without
	/// one the user types FASTA text, which is saved as OutPath/OutNameRoot.fasta before the run.
	/// MUSCLE runs with the "muscle" settings of the config.xml beside the program, and writes the
	/// alignment to OutNameRoot.afa and the tree to OutFileNameAndPath.
	/// </summary>
	public class FormSequenceSet : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox_Sequences;
		private System.Windows.Forms.TextBox textBox_Sequences;
		private System.Windows.Forms.Label label_OutPath;
		private System.Windows.Forms.TextBox textBox_OutPath;
		private System.Windows.Forms.Button button_Browse;
		private System.Windows.Forms.Label label_OutNameRoot;
		private System.Windows.Forms.TextBox textBox_OutNameRoot;
		private System.Windows.Forms.Label label_Status;
		private System.Windows.Forms.Button button_Run;
		private System.Windows.Forms.Button button_Cancel;
		/// <summary>
		/// Null means create mode. Run then writes the typed text to its own .fasta file.
		/// </summary>
		protected string _fileName;

		// Create sequence set mode: the user types the sequences.
		public FormSequenceSet()
		{
			InitializeComponent();

			this.Text = "New Sequence Set";
			textBox_OutPath.Text = Environment.CurrentDirectory;
			textBox_OutNameRoot.Text = "sequences";
		}

		public FormSequenceSet(string fileName)
		{
			InitializeComponent();

			_fileName = fileName;
			this.Text = "Sequence Set " + fileName;
			// CRLF is first collapsed to LF and then every LF is widened, so files with LF-only or
			// mixed endings all show as CRLF. Widening alone would turn "\r\n" into "\r\r\n".
			textBox_Sequences.Text = File.ReadAllText(fileName).Replace("\r\n", "\n").Replace("\n", "\r\n");
			textBox_Sequences.ReadOnly = true;

			SplitFNameAndPath split = new Func().SplitFilePath(fileName);
			textBox_OutPath.Text = split.Path;
			textBox_OutNameRoot.Text = split.NameRoot;
		}

		public string OutPath
		{
			get
			{
				return textBox_OutPath.Text;
			}
		}

		public string OutNameRoot
		{
			get
			{
				return textBox_OutNameRoot.Text;
			}
		}

		// The tree file that MUSCLE writes.
		public string OutFileNameAndPath
		{
			get
			{
				// Worked example: OutPath "C:\data" and name "seqs" give "C:\data\seqs.dnd". The
				// same pair gives seqs.fasta and seqs.afa in Run.
				return Path.Combine(OutPath, OutNameRoot + ".dnd");
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.groupBox_Sequences = new System.Windows.Forms.GroupBox();
			this.textBox_Sequences = new System.Windows.Forms.TextBox();
			this.label_OutPath = new System.Windows.Forms.Label();
			this.textBox_OutPath = new System.Windows.Forms.TextBox();
			this.button_Browse = new System.Windows.Forms.Button();
			this.label_OutNameRoot = new System.Windows.Forms.Label();
			this.textBox_OutNameRoot = new System.Windows.Forms.TextBox();
			this.label_Status = new System.Windows.Forms.Label();
			this.button_Run = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.groupBox_Sequences.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox_Sequences
			// 
			this.groupBox_Sequences.Controls.Add(this.textBox_Sequences);
			this.groupBox_Sequences.Location = new System.Drawing.Point(8, 8);
			this.groupBox_Sequences.Name = "groupBox_Sequences";
			this.groupBox_Sequences.Size = new System.Drawing.Size(464, 232);
			this.groupBox_Sequences.TabIndex = 0;
			this.groupBox_Sequences.TabStop = false;
			this.groupBox_Sequences.Text = "Sequences (FASTA)";
			// 
			// textBox_Sequences
			// 
			this.textBox_Sequences.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.textBox_Sequences.Location = new System.Drawing.Point(8, 16);
			this.textBox_Sequences.Multiline = true;
			this.textBox_Sequences.Name = "textBox_Sequences";
			this.textBox_Sequences.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox_Sequences.Size = new System.Drawing.Size(448, 208);
			this.textBox_Sequences.TabIndex = 0;
			this.textBox_Sequences.WordWrap = false;
			// 
			// label_OutPath
			// 
			this.label_OutPath.Location = new System.Drawing.Point(8, 252);
			this.label_OutPath.Name = "label_OutPath";
			this.label_OutPath.Size = new System.Drawing.Size(80, 16);
			this.label_OutPath.TabIndex = 1;
			this.label_OutPath.Text = "Output folder:";
			// 
			// textBox_OutPath
			// 
			this.textBox_OutPath.Location = new System.Drawing.Point(96, 248);
			this.textBox_OutPath.Name = "textBox_OutPath";
			this.textBox_OutPath.Size = new System.Drawing.Size(344, 20);
			this.textBox_OutPath.TabIndex = 2;
			// 
			// button_Browse
			// 
			this.button_Browse.Location = new System.Drawing.Point(448, 248);
			this.button_Browse.Name = "button_Browse";
			this.button_Browse.Size = new System.Drawing.Size(24, 20);
			this.button_Browse.TabIndex = 3;
			this.button_Browse.Text = "...";
			this.button_Browse.Click += new System.EventHandler(this.button_Browse_Click);
			// 
			// label_OutNameRoot
			// 
			this.label_OutNameRoot.Location = new System.Drawing.Point(8, 280);
			this.label_OutNameRoot.Name = "label_OutNameRoot";
			this.label_OutNameRoot.Size = new System.Drawing.Size(80, 16);
			this.label_OutNameRoot.TabIndex = 4;
			this.label_OutNameRoot.Text = "Name:";
			// 
			// textBox_OutNameRoot
			// 
			this.textBox_OutNameRoot.Location = new System.Drawing.Point(96, 276);
			this.textBox_OutNameRoot.Name = "textBox_OutNameRoot";
			this.textBox_OutNameRoot.Size = new System.Drawing.Size(160, 20);
			this.textBox_OutNameRoot.TabIndex = 5;
			// 
			// label_Status
			// 
			this.label_Status.ForeColor = System.Drawing.Color.Red;
			this.label_Status.Location = new System.Drawing.Point(8, 308);
			this.label_Status.Name = "label_Status";
			this.label_Status.Size = new System.Drawing.Size(464, 16);
			this.label_Status.TabIndex = 6;
			// 
			// button_Run
			// 
			this.button_Run.Location = new System.Drawing.Point(320, 332);
			this.button_Run.Name = "button_Run";
			this.button_Run.Size = new System.Drawing.Size(72, 23);
			this.button_Run.TabIndex = 7;
			this.button_Run.Text = "Run";
			this.button_Run.Click += new System.EventHandler(this.button_Run_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(400, 332);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(72, 23);
			this.button_Cancel.TabIndex = 8;
			this.button_Cancel.Text = "Cancel";
			// 
			// FormSequenceSet
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(480, 363);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_Run);
			this.Controls.Add(this.label_Status);
			this.Controls.Add(this.textBox_OutNameRoot);
			this.Controls.Add(this.label_OutNameRoot);
			this.Controls.Add(this.button_Browse);
			this.Controls.Add(this.textBox_OutPath);
			this.Controls.Add(this.label_OutPath);
			this.Controls.Add(this.groupBox_Sequences);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSequenceSet";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Sequence Set";
			this.groupBox_Sequences.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void button_Browse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog folderDialog = new FolderBrowserDialog();
			// Opens at the folder already typed, so Browse refines the current choice.
			folderDialog.SelectedPath = textBox_OutPath.Text;
			if (folderDialog.ShowDialog() == DialogResult.OK)
			{
				textBox_OutPath.Text = folderDialog.SelectedPath;
			}
		}

		private void button_Run_Click(object sender, System.EventArgs e)
		{
			label_Status.Text = "";
			string seqFileName = _fileName;
			try
			{
				// Without a file, the typed sequences are saved first.
				if (seqFileName == null)
				{
					// File.WriteAllText overwrites any file of that name. The file stays written
					// even if MUSCLE later fails or is cancelled.
					seqFileName = Path.Combine(OutPath, OutNameRoot + ".fasta");
					File.WriteAllText(seqFileName, textBox_Sequences.Text);
				}

				// Path.Combine joins with this host's separator, because MUSCLE is another program
				// and MONO_IOMAP does not reach it.
				FormAppLauncher launcher = new FormAppLauncher(Path.Combine(Application.StartupPath, "config.xml"), "muscle");
				launcher.AddCmdParameter("-in", "file", seqFileName);
				launcher.AddCmdParameter("-out", "file", Path.Combine(OutPath, OutNameRoot + ".afa"));
				launcher.AddCmdParameter("-tree2", "file", OutFileNameAndPath);

				// The checks run left to right and stop at the first failure. The launcher must
				// close with OK, the process must end normally with code 0, and the tree file must
				// exist. A zero exit that wrote no tree still counts as failure.
				if (launcher.RunModal() == DialogResult.OK && launcher.NormalExit && launcher.ExitCode == 0 && File.Exists(OutFileNameAndPath))
				{
					this.DialogResult = DialogResult.OK;
					this.Close();
					return;
				}
			}
			catch (Exception ex)
			{
				// Errors from writing the FASTA file, reading the config or running the launcher
				// end up here. The message is shown and the dialog stays open for another try.
				label_Status.Text = ex.Message;
				return;
			}
			label_Status.Text = "MUSCLE failed: no tree was written. See its output for the reason.";
		}
	}
}
