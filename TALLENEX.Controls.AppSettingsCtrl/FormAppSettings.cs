/*
 * Wraps an AppSettingsCtrl in a fixed dialog that shares two pieces of state, the default file
 * path and the application name. The constructor stores both and then loads the current settings
 * into the control. Load Default reuses the stored pair to refill the control. OK saves through
 * the control before closing. Cancel closes through its designer DialogResult and saves nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Controls.AppSettingsCtrl
{
	/// <summary>
	/// Dialog around one AppSettingsCtrl that edits the settings of one application in a settings
	/// file. OK saves the changes into that file, Cancel leaves it as it was.
	/// </summary>
	public class FormAppSettings : System.Windows.Forms.Form
	{
		private AppSettingsCtrl appSettingsCtrl1;
		private System.Windows.Forms.Button button_LoadDefault;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;
		protected string _defaultSettingsFile;
		protected string _appName;

		public FormAppSettings(string settingsFile, string defaultSettingsFile, string appName)
		{
			InitializeComponent();

			// Kept because Load Default needs the same file and application name long after
			// construction.
			_defaultSettingsFile = defaultSettingsFile;
			_appName = appName;
			this.Text = "Settings - " + appName;

			appSettingsCtrl1.LoadSettingsFromFile(settingsFile, appName);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.appSettingsCtrl1 = new AppSettingsCtrl();
			this.button_LoadDefault = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// appSettingsCtrl1
			// 
			this.appSettingsCtrl1.Location = new System.Drawing.Point(0, 0);
			this.appSettingsCtrl1.Name = "appSettingsCtrl1";
			this.appSettingsCtrl1.Size = new System.Drawing.Size(400, 472);
			this.appSettingsCtrl1.TabIndex = 0;
			// 
			// button_LoadDefault
			// 
			this.button_LoadDefault.Location = new System.Drawing.Point(8, 476);
			this.button_LoadDefault.Name = "button_LoadDefault";
			this.button_LoadDefault.Size = new System.Drawing.Size(96, 23);
			this.button_LoadDefault.TabIndex = 1;
			this.button_LoadDefault.Text = "Load Default";
			this.button_LoadDefault.Click += new System.EventHandler(this.button_LoadDefault_Click);
			// 
			// button_OK
			// 
			this.button_OK.Location = new System.Drawing.Point(240, 476);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(72, 23);
			this.button_OK.TabIndex = 2;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(320, 476);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(72, 23);
			this.button_Cancel.TabIndex = 3;
			this.button_Cancel.Text = "Cancel";
			// 
			// FormAppSettings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(400, 507);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_LoadDefault);
			this.Controls.Add(this.appSettingsCtrl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAppSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Settings";
			this.ResumeLayout(false);
		}
		#endregion

		private void button_LoadDefault_Click(object sender, System.EventArgs e)
		{
			appSettingsCtrl1.LoadDefaultSettingsFromFile(_defaultSettingsFile, _appName);
		}

		private void button_OK_Click(object sender, System.EventArgs e)
		{
			// Saved even when AreSettingsChanged is false: typed text without Enter does not set it.
			appSettingsCtrl1.SaveSettings();
			// DialogResult must be set before Close so ShowDialog returns OK to the caller.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
