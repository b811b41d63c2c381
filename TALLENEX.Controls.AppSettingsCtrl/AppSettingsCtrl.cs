/*
 * Shows one application's launcher settings as a list of command/value rows and lets the user edit
 * values in place, add or delete parameters, change the program path and write everything back to
 * a settings file. LoadSettings, called directly or through the two file-loading methods, fills
 * the list with rows whose Tag is the Parameter object itself. Selecting a row places a borderless
 * text box over its value cell, plus a browse button for "file" and "dir" types. The value is
 * committed on Enter, on the next selection change, or before New and SaveSettings. _prevParam,
 * _prevValue and _prevItemIndex carry the open edit between these handlers, while
 * AreSettingsChanged and the Save button's Enabled state track unsaved changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TALLENEX.AppLauncher;
using System.IO;
using System.Xml;
namespace TALLENEX.Controls.AppSettingsCtrl
{
	public class AppSettingsCtrl : System.Windows.Forms.UserControl
	{
		private ACListView listView1;
		private System.Windows.Forms.TextBox _textBoxValue_Overlapped;
		private System.Windows.Forms.Button _button_Browse;
		private System.Windows.Forms.GroupBox groupBox_Description;
		private System.Windows.Forms.Button button_Delete;
		private System.Windows.Forms.Button button_New;
		/// <summary>
		/// Parameter of the row whose value is open in the overlapped editor, or null when no edit
		/// is pending.
		/// </summary>
		protected TALLENEX.AppLauncher.Parameter _prevParam;
		/// <summary>
		/// Value of that Parameter when its row was selected; the editor text is compared with it
		/// to decide whether anything changed.
		/// </summary>
		protected string _prevValue;
		private System.Windows.Forms.Label label_Description;
		protected int _prevItemIndex;
		private System.Windows.Forms.GroupBox groupBox_App;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button button_BrowseAppPath;
		private System.Windows.Forms.TextBox textBox_AppPath;
		private System.Windows.Forms.Label label_Name;
		private System.Windows.Forms.Label label_AppName;
		/// <summary>
		/// Set by every handler that alters the settings and cleared only after
		/// UpdateSettingsToFile runs.
		/// </summary>
		public bool AreSettingsChanged = false;
		protected TALLENEX.AppLauncher.Parameter _param;
		/// <summary>
		/// Cleared only by Escape; while it is false, the next selection change skips its commit
		/// and then sets it back to true.
		/// </summary>
		protected bool _allowValueChange;
		protected TALLENEX.AppLauncher.AppSettings _appSettings;
		protected XmlDocument _xmlDocFile;
		/// <summary>
		/// Target of both save paths; LoadDefaultSettingsFromFile does not change it, so defaults
		/// read from one file are saved to whatever file was set before.
		/// </summary>
		protected string _settingsFileName;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button button_SaveSettings;
		protected string _appName;

		/// <summary>
		/// The editor and browse button are added to this user control, not to the list, so their
		/// positions below are in the control's coordinates. listView1 must already exist, so this
		/// runs after InitializeComponent and SetupList.
		/// </summary>
		protected void SetUpOverlappedCtrls()
		{
			// textBox
			_textBoxValue_Overlapped = new TextBox();
			_textBoxValue_Overlapped.Visible = false;
			_textBoxValue_Overlapped.BorderStyle = BorderStyle.None;
			_textBoxValue_Overlapped.ForeColor = Color.Blue;
			_textBoxValue_Overlapped.Font = new Font("Microsoft Sans Serif",8.25f,FontStyle.Bold);
			_textBoxValue_Overlapped.TabStop = true;
			_textBoxValue_Overlapped.TabIndex = 3;
			listView1.Ctrl = _textBoxValue_Overlapped;
			this.Controls.Add(_textBoxValue_Overlapped);
			_textBoxValue_Overlapped.KeyPress += new KeyPressEventHandler(_textBoxValue_Overlapped_KeyPress);

			//button
			_button_Browse = new Button();
			_button_Browse.Visible = false;
			_button_Browse.Text = "...";
			_button_Browse.Width = 22;
			_button_Browse.Height = 18;
			_button_Browse.TabIndex = 4;
			_button_Browse.TabStop = true;
			listView1.BrowseButton = _button_Browse;
			this.Controls.Add(_button_Browse);

			// Starts true so the first selection change may commit an edit.
			_allowValueChange = true;
			listView1.PrevParam = _prevParam;
			listView1.PrevItemIndex= _prevItemIndex;   
			listView1.TabStop= true;  
			listView1.TabIndex= 2;
		}

		private System.ComponentModel.Container components = null;

		public AppSettingsCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.SetupList();


			this.SetUpOverlappedCtrls();

		}
		public AppSettingsCtrl(AppSettings appSettings)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.SetupList();

			this.SetUpOverlappedCtrls();

			// Only this constructor fills the list; the others leave _appSettings unset until
			// LoadSettingsFromFile or LoadSettings is called, and the save and path handlers read
			// _appSettings.
			this.LoadSettings(appSettings);
			
		}

		public AppSettingsCtrl(string settingsFileName,string appName)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.SetupList();

			this.SetUpOverlappedCtrls();
			
		
			_settingsFileName = settingsFileName;
		}

		public AppSettingsCtrl(XmlDocument doc, string appName)
		{
			InitializeComponent();
			this.SetupList();

			this.SetUpOverlappedCtrls();

			
			_xmlDocFile = doc;
			
		}

		
		public void LoadSettingsFromFile(string settingsFileName, string appName)
		{
			// Clear removes the columns as well as the rows, so SetupList must run again before
			// the rows are added.
			listView1.Clear();
			this.SetupList();

			// Hiding the editor and dropping _prevParam stops an edit from the previous settings
			// being written into the new list on the next selection change.
			_textBoxValue_Overlapped.Visible = false;
			_button_Browse.Visible = false;
			_prevParam = null;
		
			_settingsFileName = settingsFileName;
			_appName = appName;
			
			_appSettings = new AppSettings(settingsFileName,appName); 
			this.LoadSettings(_appSettings);
		}

		public void LoadDefaultSettingsFromFile(string settingsFileName, string appName)
		{
			listView1.Clear();
			this.SetupList();


			_textBoxValue_Overlapped.Visible = false;
			_button_Browse.Visible = false;
			_prevParam = null;
		
			
			_appName = appName;
			
			_appSettings = new AppSettings(settingsFileName,appName); 
			this.LoadSettings(_appSettings);

			// Defaults are marked as changed at once, so Save is enabled and writes them to
			// _settingsFileName.
			this.AreSettingsChanged = true;
			this.button_SaveSettings.Enabled = true;
		}

		/// <summary>
		/// Both tables are keyed by the command string and hold Parameter values. Each row's Tag
		/// holds its Parameter, and edits write back through the Tag. The shown settings are the
		/// ones that the control edits and saves.
		/// </summary>
		public void LoadSettings(AppSettings appSettings)
		{
			// _appSettings is assigned before the path text is set because setting the text raises
			// textBox_AppPath_TextChanged, which reads _appSettings.
			_appSettings = appSettings;
			this.label_AppName.Text = appSettings.AppName;
			this.textBox_AppPath.Text = appSettings.AppPath;

			// Command parameters are listed first, then set-up parameters, so row indices follow
			// that order.
			foreach(string s in appSettings.CmdParameters.Keys)
			{
				string[] str = new string[2];
				str[0] = s;
				TALLENEX.AppLauncher.Parameter param = (TALLENEX.AppLauncher.Parameter)appSettings.CmdParameters[s];
				str[1] = param.Value;
				
					
				ListViewItem lvi = new ListViewItem(str);
				lvi.Tag = param;
				listView1.Items.Add(lvi);
			}

			foreach(TALLENEX.AppLauncher.Parameter param in appSettings.SetUpParameters.Values)
			{
				
				string[] str = new string[2];
				str[0] = param.Cmd;
				str[1] = param.Value;
				
					
				ListViewItem lvi = new ListViewItem(str);
				lvi.Tag = param;
				listView1.Items.Add(lvi);
				
			}

		}

		protected void SetupList()
		{
			ColumnHeader ch1 = new ColumnHeader();
			ch1.Text = "Parameter";
			ch1.Width = 50;
			ColumnHeader ch2 = new ColumnHeader();
			ch2.Text = "Value";
			// A width of -2 makes the ListView size this last column to fill the remaining width;
			// the selection handler reads it to size the editor.
			ch2.Width = -2;
			this.listView1.Columns.AddRange(new ColumnHeader[] {ch1, ch2});
			
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listView1 = new ACListView();
			this.groupBox_Description = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label_Description = new System.Windows.Forms.Label();
			this.button_Delete = new System.Windows.Forms.Button();
			this.button_New = new System.Windows.Forms.Button();
			this.groupBox_App = new System.Windows.Forms.GroupBox();
			this.label_AppName = new System.Windows.Forms.Label();
			this.button_BrowseAppPath = new System.Windows.Forms.Button();
			this.textBox_AppPath = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label_Name = new System.Windows.Forms.Label();
			this.button_SaveSettings = new System.Windows.Forms.Button();
			this.groupBox_Description.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox_App.SuspendLayout();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.BrowseButton = null;
			this.listView1.Ctrl = null;
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.LabelEdit = true;
			this.listView1.Location = new System.Drawing.Point(8, 88);
			this.listView1.Name = "listView1";
			this.listView1.Param = null;
			this.listView1.PrevItemIndex = 0;
			this.listView1.PrevParam = null;
			this.listView1.Size = new System.Drawing.Size(384, 208);
			this.listView1.TabIndex = 3;
			this.listView1.Tag = "";
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listView1_KeyPress);
			this.listView1.Click += new System.EventHandler(this.listView1_Click);
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			this.listView1.MouseUp += new MouseEventHandler(this.listView1_MouseUp);
			
			// 
			// groupBox_Description
			// 
			this.groupBox_Description.Controls.Add(this.groupBox1);
			this.groupBox_Description.Controls.Add(this.button_Delete);
			this.groupBox_Description.Controls.Add(this.button_New);
			this.groupBox_Description.Location = new System.Drawing.Point(8, 304);
			this.groupBox_Description.Name = "groupBox_Description";
			this.groupBox_Description.Size = new System.Drawing.Size(384, 128);
			this.groupBox_Description.TabIndex = 0;
			this.groupBox_Description.TabStop = false;
			this.groupBox_Description.Text = "Parameter";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label_Description);
			this.groupBox1.Location = new System.Drawing.Point(8, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(368, 72);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// label_Description
			// 
			this.label_Description.Location = new System.Drawing.Point(8, 16);
			this.label_Description.Name = "label_Description";
			this.label_Description.Size = new System.Drawing.Size(352, 48);
			this.label_Description.TabIndex = 0;
			// 
			// button_Delete
			// 
			this.button_Delete.Location = new System.Drawing.Point(88, 96);
			this.button_Delete.Name = "button_Delete";
			this.button_Delete.TabIndex = 6;
			this.button_Delete.Text = "Delete";
			this.button_Delete.Click += new System.EventHandler(this.button_Delete_Click);
			// 
			// button_New
			// 
			this.button_New.Location = new System.Drawing.Point(176, 96);
			this.button_New.Name = "button_New";
			this.button_New.TabIndex = 7;
			this.button_New.Text = "New";
			this.button_New.Click += new System.EventHandler(this.button_New_Click);
			// 
			// groupBox_App
			// 
			this.groupBox_App.Controls.Add(this.label_AppName);
			this.groupBox_App.Controls.Add(this.button_BrowseAppPath);
			this.groupBox_App.Controls.Add(this.textBox_AppPath);
			this.groupBox_App.Controls.Add(this.label5);
			this.groupBox_App.Controls.Add(this.label_Name);
			this.groupBox_App.Location = new System.Drawing.Point(8, 8);
			this.groupBox_App.Name = "groupBox_App";
			this.groupBox_App.Size = new System.Drawing.Size(384, 64);
			this.groupBox_App.TabIndex = 0;
			this.groupBox_App.TabStop = false;
			this.groupBox_App.Text = "Application";
			// 
			// label_AppName
			// 
			this.label_AppName.Location = new System.Drawing.Point(56, 16);
			this.label_AppName.Name = "label_AppName";
			this.label_AppName.Size = new System.Drawing.Size(176, 16);
			this.label_AppName.TabIndex = 0;
			// 
			// button_BrowseAppPath
			// 
			this.button_BrowseAppPath.Location = new System.Drawing.Point(352, 40);
			this.button_BrowseAppPath.Name = "button_BrowseAppPath";
			this.button_BrowseAppPath.Size = new System.Drawing.Size(22, 18);
			this.button_BrowseAppPath.TabIndex = 2;
			this.button_BrowseAppPath.Text = "...";
			this.button_BrowseAppPath.Click += new System.EventHandler(this.button_BrowseAppPath_Click);
			// 
			// textBox_AppPath
			// 
			this.textBox_AppPath.Location = new System.Drawing.Point(56, 40);
			this.textBox_AppPath.Name = "textBox_AppPath";
			this.textBox_AppPath.Size = new System.Drawing.Size(288, 20);
			this.textBox_AppPath.TabIndex = 1;
			this.textBox_AppPath.Text = "textBox1";
			this.textBox_AppPath.TextChanged += new System.EventHandler(this.textBox_AppPath_TextChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 40);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(48, 16);
			this.label5.TabIndex = 0;
			this.label5.Text = "Path:";
			// 
			// label_Name
			// 
			this.label_Name.Location = new System.Drawing.Point(8, 16);
			this.label_Name.Name = "label_Name";
			this.label_Name.Size = new System.Drawing.Size(40, 16);
			this.label_Name.TabIndex = 0;
			this.label_Name.Text = "Name:";
			// 
			// button_SaveSettings
			// 
			this.button_SaveSettings.Enabled = false;
			this.button_SaveSettings.Location = new System.Drawing.Point(272, 440);
			this.button_SaveSettings.Name = "button_SaveSettings";
			this.button_SaveSettings.Size = new System.Drawing.Size(120, 23);
			this.button_SaveSettings.TabIndex = 8;
			this.button_SaveSettings.Text = "Save Settings";
			this.button_SaveSettings.Click += new System.EventHandler(this.button_SaveSettings_Click);
			// 
			// AppSettingsCtrl
			// 
			this.Controls.Add(this.button_SaveSettings);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.groupBox_App);
			this.Controls.Add(this.groupBox_Description);
			this.Name = "AppSettingsCtrl";
			this.Size = new System.Drawing.Size(400, 472);
			this.groupBox_Description.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox_App.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Commits any pending edit from the previously selected row, then opens the editor over
		/// the newly selected row. The event also fires when the selection is cleared; in that case
		/// only the commit part runs.
		/// </summary>
		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//remove any handlers for _button_Browse
			_button_Browse.Click -= new EventHandler(this.BrowseFilePath);
			// Both browse handlers are detached first so at most one is attached when the button
			// is shown again below.
			_button_Browse.Click -= new EventHandler(this.BrowseDir);
			_button_Browse.Visible = false;

			if(_prevParam!=null)
			{
				if(_allowValueChange)
				{
					if(_prevValue != _textBoxValue_Overlapped.Text)
					{
						this.AreSettingsChanged = true;
						this.button_SaveSettings.Enabled = true;
						
						_prevParam.Value = _textBoxValue_Overlapped.Text;
						// The cell text and the Tag's Parameter are both updated, so the list and
						// _appSettings stay in step.
						listView1.Items[_prevItemIndex].SubItems[1].Text = _textBoxValue_Overlapped.Text;
						ListViewItem lvi = listView1.Items[_prevItemIndex];
						TALLENEX.AppLauncher.Parameter param = (TALLENEX.AppLauncher.Parameter)lvi.Tag;
						param.Value = _textBoxValue_Overlapped.Text;

						
					}
					_prevParam = null;
				}	
				_allowValueChange = true;
			}	

				
			if(listView1.SelectedItems.Count != 0)
			{
				
				_prevItemIndex = this.listView1.SelectedIndices[0];
				_param = (TALLENEX.AppLauncher.Parameter) listView1.SelectedItems[0].Tag;
				listView1.Param = _param;
				// The list receives the old Parameter before _prevParam moves to the new one.
				listView1.PrevParam = _prevParam;
				_prevParam = _param;
				_prevValue = _param.Value;
				
				
				// Bounds are relative to the list, which sits at (8, 88) in this control, so a row
				// at Top 40 puts the editor at 40 + 90 = 130. Rows above 19 or below 173 are
				// clamped to fixed positions instead.
				Rectangle rect = listView1.SelectedItems[0].Bounds;
				int paramWidth = listView1.Columns[0].Width;
				int valueWidth = listView1.Columns[1].Width;

				//position the control that overlaps the value for editing
				if(rect.Top < 19)
				{
					_textBoxValue_Overlapped.Top = 109;
					
				}
				else if(rect.Top > 173)
				{
					if(listView1.Items.Count > 13)
					{
						_textBoxValue_Overlapped.Top = 263;
					}
					else
					{
						
						_textBoxValue_Overlapped.Top = 277;
					}
				}
				else
				{
					_textBoxValue_Overlapped.Top = rect.Top + 90;
				}
				
				
				// With the first column 50 wide, the editor starts at x = 60, just right of the
				// command column.
				_textBoxValue_Overlapped.Left = paramWidth + 10;
				_textBoxValue_Overlapped.Height = rect.Height - 8;
				_textBoxValue_Overlapped.Width =  valueWidth + 5;
				_textBoxValue_Overlapped.Text = _param.Value;
			
				_textBoxValue_Overlapped.BringToFront();
				_textBoxValue_Overlapped.Visible = true;
				//set cursor at the end of the text
				_textBoxValue_Overlapped.Select(_param.Value.Length, _param.Value.Length);
        
				if(_param.Description != null)
				{
					label_Description.Text = _param.Description;
				}
				else
				{
					label_Description.Text = "";
				}
			

				if(_param.Type == "file" || _param.Type == "dir")
				{

					// The editor is made 22 pixels narrower, the width of the browse button placed
					// after it.
					_textBoxValue_Overlapped.Width = valueWidth  + 5 - 22;
					if(rect.Top < 19)
					{
						_button_Browse.Top = 107;
					}
					else if(rect.Top > 173)
					{
						_button_Browse.Top = 261;
					}
					else
					{
						// The button sits two pixels above the editor (88 against 90) because it
						// is taller than the text box.
						_button_Browse.Top = rect.Top + 88;
					}

					if(listView1.Items.Count > 13)
					{
						// With the list 384 wide, the button's left edge is 353 when there are
						// more than 13 rows, otherwise 357.
						_button_Browse.Left = listView1.Width - 31;
					}
					else
					{
						_button_Browse.Left = listView1.Width - 27;
					}

					if(_param.Type == "file")
					{
						_button_Browse.Click += new EventHandler(this.BrowseFilePath);
					}
					else
					{
						_button_Browse.Click += new EventHandler(this.BrowseDir);
					}

					_button_Browse.BringToFront();
					_button_Browse.Visible = true;
    
				}
				else
				{
					_button_Browse.Visible = false;
				}

				
			}
		}

		/// <summary>
		/// The dialog starts from the Parameter's stored value, not from the editor text. A chosen
		/// file only goes into the editor and is committed later by Enter or a selection change.
		/// </summary>
		protected void BrowseFilePath(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.FileName = _param.Value;
			DialogResult result = openFileDialog.ShowDialog();
			if(result == DialogResult.OK)
			{
				_textBoxValue_Overlapped.Text= openFileDialog.FileName;
			}
			
			// The caret moves to the end and focus returns to the editor, so Enter can commit the
			// chosen path.
			_textBoxValue_Overlapped.Select(_textBoxValue_Overlapped.Text.Length, _textBoxValue_Overlapped.Text.Length);
			_textBoxValue_Overlapped.Focus();
		}

		protected void BrowseDir(object sender, System.EventArgs e)
		{
			FolderBrowser browser = new FolderBrowser();
			DialogResult result = browser.ShowDialog();
			if(result == DialogResult.OK)
			{
				// As with files, the chosen directory only reaches the editor until the edit is
				// committed.
				_textBoxValue_Overlapped.Text= browser.DirectoryPath;
			}

			_textBoxValue_Overlapped.Select(_textBoxValue_Overlapped.Text.Length, _textBoxValue_Overlapped.Text.Length);
			_textBoxValue_Overlapped.Focus();
		}

		private void listView1_MouseUp(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// Character 13 is Enter and 27 is Escape; any other key is left for the text box to handle
		/// as usual.
		/// </summary>
		private void _textBoxValue_Overlapped_KeyPress(object sender, KeyPressEventArgs e)
		{
			switch(e.KeyChar)
			{
				case (char)13:
				{
					if(_prevParam!= null)
					{
						if(_prevValue != _textBoxValue_Overlapped.Text)
						{
							this.AreSettingsChanged = true;
							this.button_SaveSettings.Enabled = true;
						}
					
						// Enter always writes the text back, but it raises the change flags only
						// when the text differs from the value at selection.
						_prevParam.Value = _textBoxValue_Overlapped.Text;
		
						listView1.Items[_prevItemIndex].SubItems[1].Text = _textBoxValue_Overlapped.Text;

						ListViewItem lvi = listView1.Items[_prevItemIndex];
						TALLENEX.AppLauncher.Parameter param = (TALLENEX.AppLauncher.Parameter)lvi.Tag;
						param.Value = _textBoxValue_Overlapped.Text;

						_prevParam = null;		
					}
					_textBoxValue_Overlapped.Visible = false;
					label_Description.Text = "";
					// Focus returns to the list, whose KeyPress handler sends later typing back to
					// the editor.
					this.listView1.Focus();
					break;
				}
				// Escape restores the cell and the editor from the Parameter, whose value is still
				// unchanged. _allowValueChange stays false so the next selection change leaves the
				// value as it is.
				case (char)27:
				{
					listView1.Items[_prevItemIndex].SubItems[1].Text = _prevParam.Value;
					_textBoxValue_Overlapped.Text = _prevParam.Value;
					_prevParam = null;
					_textBoxValue_Overlapped.Visible = false;
					label_Description.Text = "";
					this.listView1.Focus();
					_allowValueChange = false;		
					break;
				}
			}
		}

		private void listView1_Click(object sender, System.EventArgs e)
		{
			
		}

		

		private void button_BrowseAppPath_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.FileName = textBox_AppPath.Text;
			// Each filter entry is a display text and a pattern, separated by "|".
			openFileDialog.Filter= "*.exe |*.exe|*.com|*.com|*.bat|*.bat";
			DialogResult result = openFileDialog.ShowDialog();
			if(result == DialogResult.OK)
			{
				// Setting the text raises TextChanged, which also updates AppPath and
				// AreSettingsChanged.
				this.textBox_AppPath.Text= openFileDialog.FileName;
				_appSettings.AppPath = openFileDialog.FileName;
				this.button_SaveSettings.Enabled = true;
			}
		}

		private void button_Delete_Click(object sender, System.EventArgs e)
		{
			if(listView1.SelectedIndices.Count != 0)
			{
				// Each removed row's command text is used as the key in both tables, which are
				// both keyed by the command string.
				foreach(ListViewItem lvi in listView1.SelectedItems)
				{
					listView1.Items.Remove(lvi);
					_appSettings.SetUpParameters.Remove(lvi.SubItems[0].Text);
					_appSettings.CmdParameters.Remove(lvi.SubItems[0].Text);
				}

			}
			// These lines run whether or not a row was selected, so Delete always enables Save.
			_textBoxValue_Overlapped.Visible = false;
			_button_Browse.Visible = false;
			_prevParam = null;
			this.AreSettingsChanged = true;
			this.button_SaveSettings.Enabled = true;
		}

		/// <summary>
		/// Unlike SaveSettings, this writes _appSettings as it stands, without first copying the
		/// open editor's text.
		/// </summary>
		private void button_SaveSettings_Click(object sender, System.EventArgs e)
		{
			_appSettings.UpdateSettingsToFile(_settingsFileName);
			this.AreSettingsChanged = false;
			this.button_SaveSettings.Enabled = false;
		}
		/// <summary>
		/// Copies the editor text into the selected row's Parameter, even if it is unchanged, and
		/// then writes the settings to _settingsFileName.
		/// </summary>
		public void SaveSettings()
		{
			if(listView1.SelectedIndices.Count != 0)
			{

				listView1.Items[listView1.SelectedIndices[0]].SubItems[1].Text = _textBoxValue_Overlapped.Text;

				ListViewItem lvi = listView1.Items[listView1.SelectedIndices[0]];
				TALLENEX.AppLauncher.Parameter param = (TALLENEX.AppLauncher.Parameter)lvi.Tag;
				param.Value = _textBoxValue_Overlapped.Text;
				_prevParam = null;	
				_textBoxValue_Overlapped.Visible = false;
			}


			
			_appSettings.UpdateSettingsToFile(_settingsFileName);
			this.AreSettingsChanged = false;
			this.button_SaveSettings.Enabled = false;
		}

		/// <summary>
		/// Commits the open edit first because the list is cleared and rebuilt after the dialog.
		/// </summary>
		private void button_New_Click(object sender, System.EventArgs e)
		{
			//save changes
			if(listView1.SelectedIndices.Count != 0)
			{

				listView1.Items[listView1.SelectedIndices[0]].SubItems[1].Text = _textBoxValue_Overlapped.Text;

				ListViewItem lvi = listView1.Items[listView1.SelectedIndices[0]];
				TALLENEX.AppLauncher.Parameter param = (TALLENEX.AppLauncher.Parameter)lvi.Tag;
				param.Value = _textBoxValue_Overlapped.Text;
				_prevParam = null;	
				_textBoxValue_Overlapped.Visible = false;
			}

			FormNewParameter formNewParam = new FormNewParameter();
			DialogResult result = formNewParam.ShowDialog();

			if(result == DialogResult.OK)
			{
				TALLENEX.AppLauncher.Parameter newParam = new TALLENEX.AppLauncher.Parameter(formNewParam.CmdLine,formNewParam.Type,formNewParam.Value);
				newParam.Description = formNewParam.Description;
				// A null lookup result is taken as "no parameter with this command yet". A new
				// parameter is added only to CmdParameters.
				if(_appSettings.CmdParameters[formNewParam.CmdLine] == null)
				{
					
					_appSettings.CmdParameters.Add(formNewParam.CmdLine,newParam);
				}
				else
				{
					string message = "The parameter " + formNewParam.CmdLine + " already exists.";
					MessageBox.Show(this,message,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				}

				// The list is rebuilt and marked as changed even when a duplicate was rejected.
				listView1.Clear();
				this.SetupList();
				listView1.SuspendLayout();
				this.LoadSettings(_appSettings);
				listView1.ResumeLayout();
				this.AreSettingsChanged = true;
				this.button_SaveSettings.Enabled = true;
			}
		}

		private void listView1_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Any key other than Enter or Escape moves focus to the open value editor.
			if(e.KeyChar != 13 && e.KeyChar != 27)
			{
				_textBoxValue_Overlapped.Focus();
			}
		}

		/// <summary>
		/// Loading sets the text to the path that the settings already hold, which is no change.
		/// </summary>
		private void textBox_AppPath_TextChanged(object sender, System.EventArgs e)
		{
			if(_appSettings.AppPath != textBox_AppPath.Text)
			{
				_appSettings.AppPath = textBox_AppPath.Text;
				this.AreSettingsChanged = true;
				this.button_SaveSettings.Enabled = true;
			}
		}
	}
}
