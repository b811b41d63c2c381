/*
 * Shows a dialog that runs an AppLauncher's Run on a separate thread and displays its command
 * line, its live output and the elapsed time. Callers set up the launcher through a constructor
 * and the ImmediateRunCmd and Add methods, then call Run or RunModal. The launcher's Progress
 * events arrive on the worker thread and are posted through UpdateTextBoxDelegate to UpdateTextBox
 * on the UI thread. UpdateTextBox appends the output and, on completion, switches the controls to
 * a done state and raises AppExit. The Stop button and form closing both use AppFinished and the
 * Stop button's text to choose between aborting the worker and returning OK or Cancel.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

#endregion

namespace TALLENEX.AppLauncher {
	/// <summary>
	/// This dialog runs an AppLauncher on a worker thread and shows its output live.
	/// </summary>
	public class FormAppLauncher : System.Windows.Forms.Form {

		#region Events

		/// <summary>
		/// Raised from UpdateTextBox on the UI thread once the launcher reports completion, with
		/// the final ProgressEventArgs including its ErrorCode.
		/// </summary>
		public delegate void AppExitEventHandler(object sender, ProgressEventArgs args);

		#endregion

		#region Delegates

		/// <summary>
		/// Matches UpdateTextBox so that BeginInvoke can pass one ProgressEventArgs across to the
		/// UI thread.
		/// </summary>
		protected delegate void UpdateTextBoxDelegateFunc(ProgressEventArgs args);

		#endregion

		#region Controls

		private System.Windows.Forms.Button button_Stop;
		private System.Windows.Forms.PictureBox pictureBox_Running;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox textBox_CmdLine;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button button_Run;
		private System.Windows.Forms.PictureBox pictureBox_Done;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label label_Time;
		private System.Windows.Forms.GroupBox groupBox_Time;
		private System.Windows.Forms.RichTextBox textBox_AppOut;

		#endregion

		#region Class Members

		protected string _appSettingsFileName;
		protected string _appName;
		/// <summary>
		/// Run sets this to false and UpdateTextBox sets it to true on completion. The Stop handler
		/// and Closing read it to choose OK or Cancel.
		/// </summary>
		public bool AppFinished;
		public bool CloseFormOnAppExit;
		/// <summary>
		/// Incremented for each Progress event, on the thread that raised it.
		/// </summary>
		public int ProgressCalls;
		public bool NormalExit;
		protected AppLauncher _launcher;
		protected Thread _workerThread;
		protected UpdateTextBoxDelegateFunc UpdateTextBoxDelegate;
		/// <summary>
		/// Reads the launcher's value directly, so it is meaningful only once the run has
		/// completed.
		/// </summary>
		public int ExitCode {
			get {
				return _launcher.ExitCode;
			}
		}

		protected DateTime _startTime;

		public event FormAppLauncher.AppExitEventHandler AppExit;
		#endregion

		#region Methods

		public FormAppLauncher(string appSettingsFileName, string appName) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			NormalExit = true;

			_appSettingsFileName = appSettingsFileName;
			_appName = appName;

			this.Text = "Running " + appName;

			// One launcher serves the form for its lifetime, so clicking Run again reruns the same
			// configured command.
			_launcher = new AppLauncher(new AppSettings(appSettingsFileName, appName));
			_launcher.Progress += new AppLauncher.ProgressEventHandler(OnLauncherProgress);
			UpdateTextBoxDelegate = new UpdateTextBoxDelegateFunc(UpdateTextBox);
		}

		public FormAppLauncher() {

			InitializeComponent();

			NormalExit = true;

			this.Text = "Running ";

			// No settings are loaded here. The command is supplied later through ImmediateRunCmd
			// or the Add methods.
			_launcher = new AppLauncher();
			_launcher.Progress += new AppLauncher.ProgressEventHandler(OnLauncherProgress);
			UpdateTextBoxDelegate = new UpdateTextBoxDelegateFunc(UpdateTextBox);
		}



		public void ImmediateRunCmd(params string[] parameters) {
			_launcher.ImmediateRunCmd(parameters);
			// Shows the command right away, before Run refreshes the same text box.
			textBox_CmdLine.Text = _launcher.CmdLine;
		}
		public void AddCmdParameter(string cmdParam, string type, string paramValue) {
			_launcher.AddCmdParameter(cmdParam, type, paramValue);
		}
		public void AddSetupParameter(string setupParam, string type, string paramValue) {
			_launcher.AddSetupParameter(setupParam, type, paramValue);
		}


		/// <summary>
		/// Touches controls before starting the worker, so it must run on the UI thread. Progress
		/// posts need the form's handle to exist, which RunModal ensures by creating it first.
		/// </summary>
		public void Run() {
			textBox_CmdLine.Text = _launcher.CmdLine;
			textBox_AppOut.Clear();
			button_Stop.Enabled = true;
			AppFinished = false;

			button_Stop.Text = "Stop";
			button_Run.Enabled = false;

			pictureBox_Running.Visible = true;
			groupBox_Time.Visible = true;
			label_Time.Visible = true;
			// The timer ticks every 1000 ms and measures from this moment.
			_startTime = DateTime.Now;
			timer1.Start();
			// Each run creates a new thread and replaces the reference to the previous one.
			_workerThread = new Thread(new ThreadStart(_launcher.Run));
			_workerThread.Start();
		}

		protected void OnLauncherProgress(object sender, ProgressEventArgs args) {
			ProgressCalls++;
			// Progress is raised from the launcher's Run on the worker thread. BeginInvoke posts
			// the update to the UI thread and returns without waiting, so output handling never
			// blocks the tool.
			BeginInvoke(UpdateTextBoxDelegate, new object[] { args } );
		}

		protected void UpdateTextBox(ProgressEventArgs args) {

			// Standard output and error text from one event are joined in that order, and either
			// part is skipped when null.
			string s = "";

			if (args.StdOut != null) {
				s += args.StdOut;
			}
			if (args.StdError != null) {
				s += args.StdError;
			}

			if (args.IsComplete) {
				// AppFinished is set first, so that closing keeps the OK result. The form is
				// closing, so the return skips the "Done" state updates.
				AppFinished = true;
				if (CloseFormOnAppExit) {
					this.DialogResult = DialogResult.OK;
					this.Close();
					RaiseAppExitEvent(args);
					// Returning here skips the AppendText below, so text carried by the completing
					// event is not added before the form closes.
					return;
				}
				button_Stop.Text = "Done";
				// Run is hidden rather than disabled, so a finished dialog cannot be started
				// again. Stop now reads "Done" and closes with OK.
				button_Run.Visible = false;
				pictureBox_Running.Visible = false;
				pictureBox_Done.Visible = true;
				timer1.Stop();
				RaiseAppExitEvent(args);
				// NormalExit starts true and is only ever set to false, never back to true.
				if (args.ErrorCode != 0) {
					NormalExit = false;
				}
			}
			// AppendText leaves the caret at the end, and ScrollToCaret then brings the newest
			// output into view.
			textBox_AppOut.AppendText(s);
			textBox_AppOut.Focus();
			textBox_AppOut.ScrollToCaret();
		}

		protected void RaiseAppExitEvent(ProgressEventArgs args) {
			// With no subscribers the event field is null, so nothing is raised.
			if (AppExit != null) {
				AppExit(this, args);
			}
		}

		/// <summary>
		/// The worker starts before ShowDialog blocks, and the return value is the DialogResult set
		/// on close. The handle is created first, so that the worker's progress can be posted
		/// before the form is shown.
		/// </summary>
		public DialogResult RunModal() {
			CreateHandle();
			Run();
			ShowDialog();
			return DialogResult;
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormAppLauncher));
			this.button_Stop = new System.Windows.Forms.Button();
			this.pictureBox_Running = new System.Windows.Forms.PictureBox();
			this.textBox_CmdLine = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.button_Run = new System.Windows.Forms.Button();
			this.pictureBox_Done = new System.Windows.Forms.PictureBox();
			this.label_Time = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.groupBox_Time = new System.Windows.Forms.GroupBox();
			this.textBox_AppOut = new System.Windows.Forms.RichTextBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox_Time.SuspendLayout();
			this.SuspendLayout();
			this.button_Stop.Location = new System.Drawing.Point(336, 296);
			this.button_Stop.Name = "button_Stop";
			this.button_Stop.TabIndex = 1;
			this.button_Stop.Text = "Cancel";
			this.button_Stop.Click += new System.EventHandler(this.button_Stop_Click);
			this.pictureBox_Running.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Running.Image")));
			this.pictureBox_Running.Location = new System.Drawing.Point(8, 264);
			this.pictureBox_Running.Name = "pictureBox_Running";
			this.pictureBox_Running.Size = new System.Drawing.Size(88, 64);
			this.pictureBox_Running.TabIndex = 2;
			this.pictureBox_Running.TabStop = false;
			this.pictureBox_Running.Visible = false;
			this.textBox_CmdLine.Location = new System.Drawing.Point(8, 16);
			this.textBox_CmdLine.Multiline = true;
			this.textBox_CmdLine.Name = "textBox_CmdLine";
			this.textBox_CmdLine.ReadOnly = true;
			this.textBox_CmdLine.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
			this.textBox_CmdLine.Size = new System.Drawing.Size(384, 48);
			this.textBox_CmdLine.TabIndex = 3;
			this.textBox_CmdLine.Text = "";
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.textBox_CmdLine});
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(400, 72);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Cmd. Line";
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.textBox_AppOut});
			this.groupBox2.Location = new System.Drawing.Point(8, 88);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(400, 176);
			this.groupBox2.TabIndex = 5;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Program Output";
			this.button_Run.Location = new System.Drawing.Point(232, 296);
			this.button_Run.Name = "button_Run";
			this.button_Run.TabIndex = 6;
			this.button_Run.Text = "Run";
			this.button_Run.Click += new System.EventHandler(this.button_Run_Click);
			this.pictureBox_Done.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Done.Image")));
			this.pictureBox_Done.Location = new System.Drawing.Point(8, 264);
			this.pictureBox_Done.Name = "pictureBox_Done";
			this.pictureBox_Done.Size = new System.Drawing.Size(88, 64);
			this.pictureBox_Done.TabIndex = 7;
			this.pictureBox_Done.TabStop = false;
			this.pictureBox_Done.Visible = false;
			this.label_Time.Location = new System.Drawing.Point(8, 24);
			this.label_Time.Name = "label_Time";
			this.label_Time.Size = new System.Drawing.Size(56, 16);
			this.label_Time.TabIndex = 9;
			this.label_Time.Text = "00:00:00";
			this.label_Time.Visible = false;
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.groupBox_Time.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.label_Time});
			this.groupBox_Time.Location = new System.Drawing.Point(112, 272);
			this.groupBox_Time.Name = "groupBox_Time";
			this.groupBox_Time.Size = new System.Drawing.Size(96, 48);
			this.groupBox_Time.TabIndex = 10;
			this.groupBox_Time.TabStop = false;
			this.groupBox_Time.Text = "Elapsed Time:";
			this.groupBox_Time.Visible = false;
			this.textBox_AppOut.Location = new System.Drawing.Point(8, 16);
			this.textBox_AppOut.Name = "textBox_AppOut";
			this.textBox_AppOut.Size = new System.Drawing.Size(384, 152);
			this.textBox_AppOut.TabIndex = 0;
			this.textBox_AppOut.Text = "";
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(416, 327);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.groupBox_Time,
																		  this.pictureBox_Done,
																		  this.button_Run,
																		  this.groupBox2,
																		  this.groupBox1,
																		  this.pictureBox_Running,
																		  this.button_Stop});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAppLauncher";
			this.Text = "FormAppLauncher";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormAppLauncher_Closing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox_Time.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion


		private void button_Stop_Click(object sender, System.EventArgs e) {

			// The button text doubles as run state. "Cancel" means nothing is running (the
			// designer default, or after Stop), "Stop" means running, and "Done" means finished.
			if (button_Stop.Text == "Cancel") {
				this.DialogResult = DialogResult.Cancel;
				this.Close();
			} else {
				if (!AppFinished) {
					if (_launcher != null && _workerThread != null && _workerThread.IsAlive) {
						// Join waits until the aborted worker has ended, so the controls below
						// reset only once no more progress can start.
						_workerThread.Abort();
						_workerThread.Join();
					}
					// With the text back at "Cancel", the next click closes the dialog instead of
					// trying to stop a run.
					button_Stop.Text = "Cancel";
					button_Run.Enabled = true;
					pictureBox_Running.Visible = false;
					label_Time.Visible = false;
					groupBox_Time.Visible = false;
					timer1.Stop();
				} else {
					// Closing runs the Closing handler, which sets OK again because AppFinished is
					// true.
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
			}

		}

		private void button_Run_Click(object sender, System.EventArgs e) {
			// Resets the output and starts a fresh worker thread on the same launcher.
			Run();
		}

		private void timer1_Tick(object sender, System.EventArgs e) {
			TimeSpan elapsed = DateTime.Now - _startTime;
			string elapsedString = elapsed.ToString();
			// TimeSpan text has the form hh:mm:ss.fffffff, and dropping everything after the dot
			// leaves whole seconds: 00:01:05.1234567 shows as "00:01:05".
			string[] elapsedSplit = elapsedString.Split('.');
			label_Time.Text = elapsedSplit[0];
		}

		private void FormAppLauncher_Closing(object sender, System.ComponentModel.CancelEventArgs e) {

			// Closing overrides any earlier DialogResult. An unfinished run is aborted and joined
			// so the worker does not outlive the form.
			if (AppFinished) {
				this.DialogResult = DialogResult.OK;
			} else {
				this.DialogResult = DialogResult.Cancel;
				// Uses the same guard as the Stop button: the worker is aborted only if it was
				// started and is still running.
				if (_launcher != null && _workerThread != null && _workerThread.IsAlive) {
					_workerThread.Abort();
					_workerThread.Join();
				}
			}
		}
		#endregion

	}

}
