using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TALLENEX.AuxCommon;
using TALLENEX.Controls.DndControl;

namespace TreeViewer2
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem_File;
		private System.Windows.Forms.MenuItem menuItem_Open;
		private System.Windows.Forms.MenuItem menuItem_Save;
		protected string _fileNameAndPath;
		private System.Windows.Forms.MenuItem menuItem_SeparatorSave;
		private System.Windows.Forms.MenuItem menuItem_SaveAs;
		private System.Windows.Forms.MenuItem menuItem_SeparatorExit;
		private System.Windows.Forms.MenuItem menuItem_Exit;
		private System.Windows.Forms.MenuItem menuItem_SaveAsPicture;
		private System.Windows.Forms.MenuItem menuItem_SeparatorPicture;
		private System.Windows.Forms.MenuItem menuItem_Help;
		private System.Windows.Forms.MenuItem menuItem_About;
		private System.Windows.Forms.MenuItem menuItem_OpenTree;
		private System.Windows.Forms.MenuItem menuItem_Tools;
		private System.Windows.Forms.MenuItem menuItem_Options;
		private System.Windows.Forms.MenuItem menuItem_Muscle;
		private System.Windows.Forms.MenuItem menuItem_OpenSequenceSet;
		private System.Windows.Forms.MenuItem menuItem_NewSequenceSet;
		private System.Windows.Forms.MenuItem menuItem_DisplaySettings;
		protected TALLENEX.Controls.DndControl.PropertiesContainer Properties;
		private System.Windows.Forms.MenuItem menuItem_Contents;
		private TALLENEX.Controls.DndControl.DndControl dndControl1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// A fresh container must exist before LoadProperties, because LoadProperties writes
			// into this instance field by field instead of building a new one.
			Properties = new TALLENEX.Controls.DndControl.PropertiesContainer(); //default

			//Checks if there exist a configuration file past from a previous run of this application
			//If so the information is loaded into the PropertiesContainer and the viewer is set to
			//this configuration

			string configFileNameAndPath = System.Windows.Forms.Application.StartupPath + "\\config.xml";
			System.Xml.XmlDocument configDoc = new System.Xml.XmlDocument();
			// With no resolver, external DTDs and entities named in the file are not fetched
			// during Load.
			configDoc.XmlResolver = null;
			try 
			{
				configDoc.Load(configFileNameAndPath); // Load the XML document
				// The config file's root element is "doc" with "dnd" beneath it, unlike tree
				// files, which are read with "/dnd/properties".
				LoadProperties(configDoc,"doc/dnd/properties"); //load properties with xpath
				
			}
			catch(Exception) //config file does not exist, or whatever happened. in such cases define default properties
			{
				// LoadProperties may throw after some fields are already set, for example if the
				// font is read but line_width is malformed. Replacing the container discards that
				// partial state, so the viewer starts from pure defaults.
				Properties = new TALLENEX.Controls.DndControl.PropertiesContainer(); //default
			}
			dndControl1.Properties = Properties;
		
		}

		public Form1(string fileName)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Properties = new TALLENEX.Controls.DndControl.PropertiesContainer(); //default


			string configFileNameAndPath = System.Windows.Forms.Application.StartupPath + "\\config.xml";
			System.Xml.XmlDocument configDoc = new System.Xml.XmlDocument();
			configDoc.XmlResolver = null;
			try 
			{
				configDoc.Load(configFileNameAndPath); // Load the XML document
				LoadProperties(configDoc,"doc/dnd/properties"); //load properties with xpath
				
			}
			catch(Exception) //config file does not exist, or whatever happened. in such cases define default properties
			{
				Properties = new TALLENEX.Controls.DndControl.PropertiesContainer(); //default
			}
			dndControl1.Properties = Properties;

			//fileName came at program initialization
			// A relative name is made full, because the path is later split at its last '\' or '/'.
			fileName = System.IO.Path.GetFullPath(fileName);
			if (System.IO.File.Exists(fileName))
			{
				// Extensions are matched case-sensitively, so "tree.DND" is ignored. A path that
				// does not exist, or has any other extension, leaves an empty viewer with no
				// message.
				if(fileName.EndsWith(".dndxml") || fileName.EndsWith(".dnd"))
				{
					OpenTree(fileName);
				}
				else if(fileName.EndsWith(".seq") || fileName.EndsWith(".fasta"))
				{
					OpenSequenceSet(fileName);
				}
			}
		
		}

		/// <summary>
		/// Every child element is optional and is skipped when absent. Once an element is present,
		/// all of its attributes are required. A missing attribute throws NullReferenceException
		/// and an unparsable value throws FormatException. Callers catch both, and values applied
		/// before the failure stay applied.
		/// </summary>
		public void LoadProperties(System.Xml.XmlDocument doc, string path)
		{
			// Select single node
			
			System.Xml.XmlNode root;
			root = doc.SelectSingleNode(path);
            if(root != null)
			{
				System.Xml.XmlNode node;

				node = root.SelectSingleNode("font");

				if(node != null) 
				{
					double size;
					string family;
					// The style starts as Regular, which is zero, and flags are ORed in. For
					// example, bold="true" and italic="true" give Bold|Italic.
					FontStyle style = new System.Drawing.FontStyle();
					bool bold, italic, strikeout, underline;

					// Parsed as double and narrowed to float for the Font constructor. Parsing
					// uses the current culture, so a decimal separator that differs from the
					// machine's settings fails.
					size=double.Parse(node.Attributes["size"].Value);
					family=node.Attributes["family"].Value;
						
					bold = bool.Parse(node.Attributes["bold"].Value);
					italic = bool.Parse(node.Attributes["italic"].Value);
					strikeout = bool.Parse(node.Attributes["strikeout"].Value);
					underline = bool.Parse(node.Attributes["underline"].Value);

					if(bold)
						style = style|FontStyle.Bold;

					if(italic)
						style = style|FontStyle.Italic;

					if(strikeout)
						style = style|FontStyle.Strikeout;

					if(underline)
						style = style|FontStyle.Underline;

					Properties.LabelFont = new System.Drawing.Font(family, (float)size, style);
				}

				node = root.SelectSingleNode("line_width");

				if(node != null)
					Properties.LineWidth = int.Parse(node.Attributes["width"].Value);

				node = root.SelectSingleNode("line_width_selected");

				if(node != null)
					Properties.LineWidthSelected = int.Parse(node.Attributes["width"].Value);


				node = root.SelectSingleNode("circle_radius");

				if(node != null)
					Properties.CircleRadius = int.Parse(node.Attributes["radius"].Value);


				node = root.SelectSingleNode("draw_selection_boxes");

				if(node != null)
					Properties.DrawSelectionBoxes = bool.Parse(node.Attributes["val"].Value);


				node = root.SelectSingleNode("line_color");

				if(node != null)
				{
					int r, g, b;
					r = int.Parse(node.Attributes["r"].Value);
					g = int.Parse(node.Attributes["g"].Value);
					b = int.Parse(node.Attributes["b"].Value);		

					// Each component must be between 0 and 255, otherwise FromArgb throws
					// ArgumentException. Alpha is always 255.
					Properties.LineColor = Color.FromArgb(r, g, b);
				}
				
				node = root.SelectSingleNode("line_color_selected");

				if(node != null)
				{
					int r, g, b;
					r = int.Parse(node.Attributes["r"].Value);
					g = int.Parse(node.Attributes["g"].Value);
					b = int.Parse(node.Attributes["b"].Value);		

					Properties.LineColorSelected = Color.FromArgb(r, g, b);
				}

				node = root.SelectSingleNode("bg_color");
				
				if(node != null)
				{
					int r, g, b;
					r = int.Parse(node.Attributes["r"].Value);
					g = int.Parse(node.Attributes["g"].Value);
					b = int.Parse(node.Attributes["b"].Value);		

					Properties.BgColor = Color.FromArgb(r, g, b);
				}
			}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem_File = new System.Windows.Forms.MenuItem();
			this.menuItem_NewSequenceSet = new System.Windows.Forms.MenuItem();
			this.menuItem_Open = new System.Windows.Forms.MenuItem();
			this.menuItem_OpenTree = new System.Windows.Forms.MenuItem();
			this.menuItem_OpenSequenceSet = new System.Windows.Forms.MenuItem();
			this.menuItem_SeparatorSave = new System.Windows.Forms.MenuItem();
			this.menuItem_Save = new System.Windows.Forms.MenuItem();
			this.menuItem_SaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem_SeparatorPicture = new System.Windows.Forms.MenuItem();
			this.menuItem_SaveAsPicture = new System.Windows.Forms.MenuItem();
			this.menuItem_SeparatorExit = new System.Windows.Forms.MenuItem();
			this.menuItem_Exit = new System.Windows.Forms.MenuItem();
			this.menuItem_Tools = new System.Windows.Forms.MenuItem();
			this.menuItem_Options = new System.Windows.Forms.MenuItem();
			this.menuItem_DisplaySettings = new System.Windows.Forms.MenuItem();
			this.menuItem_Muscle = new System.Windows.Forms.MenuItem();
			this.menuItem_Help = new System.Windows.Forms.MenuItem();
			this.menuItem_Contents = new System.Windows.Forms.MenuItem();
			this.menuItem_About = new System.Windows.Forms.MenuItem();
			this.dndControl1 = new TALLENEX.Controls.DndControl.DndControl();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem_File,
																					  this.menuItem_Tools,
																					  this.menuItem_Help});
			// 
			// menuItem_File
			// 
			this.menuItem_File.Index = 0;
			this.menuItem_File.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem_NewSequenceSet,
																					  this.menuItem_Open,
																					  this.menuItem_SeparatorSave,
																					  this.menuItem_Save,
																					  this.menuItem_SaveAs,
																					  this.menuItem_SeparatorPicture,
																					  this.menuItem_SaveAsPicture,
																					  this.menuItem_SeparatorExit,
																					  this.menuItem_Exit});
			this.menuItem_File.Text = "&File";
			// 
			// menuItem_NewSequenceSet
			// 
			this.menuItem_NewSequenceSet.Index = 0;
			this.menuItem_NewSequenceSet.Text = "&New Sequence Set";
			this.menuItem_NewSequenceSet.Click += new System.EventHandler(this.menuItem_NewSequenceSet_Click);
			// 
			// menuItem_Open
			// 
			this.menuItem_Open.Index = 1;
			this.menuItem_Open.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem_OpenTree,
																					   this.menuItem_OpenSequenceSet});
			this.menuItem_Open.Text = "&Open";
			this.menuItem_Open.Click += new System.EventHandler(this.menuItem_Open_Click);
			// 
			// menuItem_OpenTree
			// 
			this.menuItem_OpenTree.Index = 0;
			this.menuItem_OpenTree.Text = "&Tree";
			this.menuItem_OpenTree.Click += new System.EventHandler(this.menuItem_OpenTree_Click);
			// 
			// menuItem_OpenSequenceSet
			// 
			this.menuItem_OpenSequenceSet.Index = 1;
			this.menuItem_OpenSequenceSet.Text = "S&equence Set";
			this.menuItem_OpenSequenceSet.Click += new System.EventHandler(this.menuItem_OpenSequenceSet_Click);
			// 
			// menuItem_SeparatorSave
			// 
			this.menuItem_SeparatorSave.Index = 2;
			this.menuItem_SeparatorSave.Text = "-";
			// 
			// menuItem_Save
			// 
			this.menuItem_Save.Enabled = false;
			this.menuItem_Save.Index = 3;
			this.menuItem_Save.Text = "&Save";
			this.menuItem_Save.Click += new System.EventHandler(this.menuItem_Save_Click);
			// 
			// menuItem_SaveAs
			// 
			this.menuItem_SaveAs.Enabled = false;
			this.menuItem_SaveAs.Index = 4;
			this.menuItem_SaveAs.Text = "S&ave As";
			this.menuItem_SaveAs.Click += new System.EventHandler(this.menuItem_SaveAs_Click);
			// 
			// menuItem_SeparatorPicture
			// 
			this.menuItem_SeparatorPicture.Index = 5;
			this.menuItem_SeparatorPicture.Text = "-";
			// 
			// menuItem_SaveAsPicture
			// 
			this.menuItem_SaveAsPicture.Enabled = false;
			this.menuItem_SaveAsPicture.Index = 6;
			this.menuItem_SaveAsPicture.Text = "Save As &Picture";
			this.menuItem_SaveAsPicture.Click += new System.EventHandler(this.menuItem_SaveAsPicture_Click);
			// 
			// menuItem_SeparatorExit
			// 
			this.menuItem_SeparatorExit.Index = 7;
			this.menuItem_SeparatorExit.Text = "-";
			// 
			// menuItem_Exit
			// 
			this.menuItem_Exit.Index = 8;
			this.menuItem_Exit.Text = "E&xit";
			this.menuItem_Exit.Click += new System.EventHandler(this.menuItem_Exit_Click);
			// 
			// menuItem_Tools
			// 
			this.menuItem_Tools.Index = 1;
			this.menuItem_Tools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem_Options});
			this.menuItem_Tools.Text = "&Tools";
			// 
			// menuItem_Options
			// 
			this.menuItem_Options.Index = 0;
			this.menuItem_Options.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem_DisplaySettings,
																					   this.menuItem_Muscle});
			this.menuItem_Options.Text = "&Options";
			// 
			// menuItem_DisplaySettings
			// 
			this.menuItem_DisplaySettings.Index = 0;
			this.menuItem_DisplaySettings.Text = "&Display Settings";
			this.menuItem_DisplaySettings.Click += new System.EventHandler(this.menuItem_DisplaySettings_Click);
			// 
			// menuItem_Muscle
			// 
			this.menuItem_Muscle.Index = 1;
			this.menuItem_Muscle.Text = "&Muscle";
			this.menuItem_Muscle.Click += new System.EventHandler(this.menuItem_Muscle_Click);
			// 
			// menuItem_Help
			// 
			this.menuItem_Help.Index = 2;
			this.menuItem_Help.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem_Contents,
																					   this.menuItem_About});
			this.menuItem_Help.Text = "&Help";
			// 
			// menuItem_Contents
			// 
			this.menuItem_Contents.Index = 0;
			this.menuItem_Contents.Text = "Contents";
			this.menuItem_Contents.Click += new System.EventHandler(this.menuItem_Contents_Click);
			// 
			// menuItem_About
			// 
			this.menuItem_About.Index = 1;
			this.menuItem_About.Text = "&About";
			this.menuItem_About.Click += new System.EventHandler(this.menuItem_About_Click);
			// 
			// dndControl1
			// 
			this.dndControl1.AutoScroll = true;
			this.dndControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dndControl1.Location = new System.Drawing.Point(0, 0);
			this.dndControl1.Name = "dndControl1";
			this.dndControl1.Size = new System.Drawing.Size(656, 457);
			this.dndControl1.TabIndex = 0;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(656, 457);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.dndControl1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "ArboDraw";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{
			// Only the first argument is used, which is the path passed when the OS opens an
			// associated file. Further arguments are ignored.
			if(args.Length == 0)
				Application.Run(new Form1());
			else
				Application.Run(new Form1(args[0]));
				
		}

		private void menuItem_Open_Click(object sender, System.EventArgs e)
		{
		
		}

		//Save tree file
		private void menuItem_Save_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Saves to the .dndxml path recorded when the tree was opened, never to a source
				// .dnd file. This item is enabled only after a load succeeds.
				dndControl1.SaveXml(this._fileNameAndPath);
			}
			catch(Exception)
			{
				MessageBox.Show(this, "!!! There was an error saving the file. Please check the file name, path and the availability of disk space.", "Error saving file", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		//Save tree file as
		private void menuItem_SaveAs_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog fileDialog = new SaveFileDialog();
			fileDialog.Filter = "XML dendrogram(*.dndxml) |*.dndxml";
			DialogResult res = fileDialog.ShowDialog();
			
			if(res == DialogResult.OK)
			{
				try
				{
					// Save As does not update _fileNameAndPath or the title, so a later Save still
					// writes to the opened file.
					dndControl1.SaveXml(fileDialog.FileName);
				}
				catch(Exception)
				{
					MessageBox.Show(this, "!!! There was an error saving the file. Please check the file name, path and the availability of disk space.", "Error saving file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		//Save as bitmap
		private void menuItem_SaveAsPicture_Click(object sender, System.EventArgs e)
		{
			// The picture dialog is seeded with the tree's normal size, and the chosen Zoom scales
			// from it.
			int w = dndControl1.Properties.NormalWidth;
			int h = dndControl1.Properties.NormalHeight;

			SaveAsPic sap = new SaveAsPic(w, h);
			sap.StartPosition = FormStartPosition.CenterParent;
			DialogResult res = sap.ShowDialog();

			if(res == DialogResult.OK)
			{
				try
				{
					dndControl1.SavePicture(sap.PicFileNameAndPath, sap.Zoom);
				}
				catch(Exception)
				{
					MessageBox.Show(this, "!!! There was an error saving the file. Please check the file name, path and the availability of disk space.", "Error saving file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		//Exit application
		private void menuItem_Exit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		
		//Show about box
		private void menuItem_About_Click(object sender, System.EventArgs e)
		{
			About dialog = new About();
			dialog.StartPosition = FormStartPosition.CenterParent;
			dialog.ShowDialog();
		}

		//Open tree file
		private void menuItem_OpenTree_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.Filter = "XML Dendrogram (*.dndxml)|*.dndxml|Clustal tree(*.dnd)|*.dnd";
			DialogResult res = fileDialog.ShowDialog();

			if(res == DialogResult.Cancel)
				return;

			try
			{
				string xmlFileNameAndPath;

				//If the user has chosen a Clustal .dnd file, convert it
				if(fileDialog.FileName.EndsWith(".dnd"))
				{
					//Check if the XML file name for this dnd file already exists
					//if so ask whether to overwrite it
					int lastSeparatorIndex = fileDialog.FileName.LastIndexOfAny(new char[] { '\\', '/' });
					// Derives the XML name next to the .dnd file, for example "C:\data\tree.dnd"
					// becomes "C:\data\tree.dndxml". A name with no backslash or slash, or a file
					// name with no dot, makes Substring throw. That lands in the outer catch as an
					// open error.
					string path = fileDialog.FileName.Substring(0, lastSeparatorIndex);
					string fName = fileDialog.FileName.Substring(lastSeparatorIndex + 1);
					int dotIndex = fName.LastIndexOf(".");
					string rootName = fName.Substring(0, dotIndex);
					xmlFileNameAndPath = path + "\\" + rootName + ".dndxml";

					if(System.IO.File.Exists(xmlFileNameAndPath))
					{
						string msg = "!!! The XML file " + xmlFileNameAndPath + " already exists. Do you want to overwrite it?";
						DialogResult res2;
						res2 = MessageBox.Show(this, msg, "File exists", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

						// On "No" the existing .dndxml is loaded unchanged and not regenerated
						// from the .dnd file.
						if(res2 == DialogResult.Yes)
						{
							Tree tree = new Tree();
							tree.ConvertToXml(fileDialog.FileName);
						}
					}
					else
					{
						Tree tree = new Tree();
						tree.ConvertToXml(fileDialog.FileName);
					}
				}
				else
					xmlFileNameAndPath = fileDialog.FileName;
				
				_fileNameAndPath = xmlFileNameAndPath;

				

				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.XmlResolver = null;
				try 
				{
					doc.Load(xmlFileNameAndPath); // Load the XML document
					// Display settings stored in the tree file override the current ones. If they
					// are absent or unreadable, the previous settings are kept, including any
					// fields applied before the failure.
					LoadProperties(doc,"/dnd/properties"); //load properties with xpath
				}
				catch(Exception) //config file does not exist, or whatever happened. in such cases define default properties
				{
				}

				dndControl1.LoadXmlTree(xmlFileNameAndPath);

				// The control ends up with this.Properties, which now includes anything
				// LoadProperties read from the tree file.
				dndControl1.Properties = this.Properties;
					
				this.Text = "ArboDraw " + xmlFileNameAndPath;
				menuItem_Save.Enabled = true;
				menuItem_SaveAs.Enabled = true;
				menuItem_SaveAsPicture.Enabled = true;
			}
			catch(Exception)
			{
				// _fileNameAndPath may already point at the failed file. Disabling the save items
				// keeps Save from writing to it until another load succeeds.
				menuItem_Save.Enabled = false;
				menuItem_SaveAsPicture.Enabled = false;
				menuItem_SaveAs.Enabled = false;
				dndControl1.Reset();
				MessageBox.Show(this, "!!! There was an error opening the file. Please check the file name, path and the correctness of file format.", "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		/// <summary>
		/// Method called when a tree file is 'dropped' into the application from the explorer
		/// </summary>
		public void OpenTree(string fileName)
		{
			try
			{
				string xmlFileNameAndPath;

				//If the user has chosen a Clustal .dnd file, convert it
				if(fileName.EndsWith(".dnd"))
				{
					//Check if the XML file name for this dnd file already exists
					//if so ask whether to overwrite it
					int lastSeparatorIndex = fileName.LastIndexOfAny(new char[] { '\\', '/' });
					// Same derivation and overwrite prompt as the Open Tree menu handler, for
					// files passed at start-up.
					string path = fileName.Substring(0, lastSeparatorIndex);
					string fName = fileName.Substring(lastSeparatorIndex + 1);
					int dotIndex = fName.LastIndexOf(".");
					string rootName = fName.Substring(0, dotIndex);
					xmlFileNameAndPath = path + "\\" + rootName + ".dndxml";

					if(System.IO.File.Exists(xmlFileNameAndPath))
					{
						string msg = "!!! The XML file " + xmlFileNameAndPath + " already exists. Do you want to overwrite it?";
						DialogResult res2;
						res2 = MessageBox.Show(this, msg, "File exists", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

						if(res2 == DialogResult.Yes)
						{
							Tree tree = new Tree();
							tree.ConvertToXml(fileName);
						}
					}
					else
					{
						Tree tree = new Tree();
						tree.ConvertToXml(fileName);
					}
				}
				else
					xmlFileNameAndPath = fileName;
				
				_fileNameAndPath = xmlFileNameAndPath;

				

				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.XmlResolver = null;
				try 
				{
					doc.Load(xmlFileNameAndPath); // Load the XML document
					LoadProperties(doc,"/dnd/properties"); //load properties with xpath
				}
				catch(Exception) //config file does not exist, or whatever happened. in such cases define default properties
				{
				}

				dndControl1.LoadXmlTree(xmlFileNameAndPath);

				dndControl1.Properties = this.Properties;
					
				this.Text = "ArboDraw " + xmlFileNameAndPath;
				menuItem_Save.Enabled = true;
				menuItem_SaveAs.Enabled = true;
				menuItem_SaveAsPicture.Enabled = true;
			}
			catch(Exception)
			{
				menuItem_Save.Enabled = false;
				menuItem_SaveAsPicture.Enabled = false;
				menuItem_SaveAs.Enabled = false;
				dndControl1.Reset();
				MessageBox.Show(this, "!!! There was an error opening the file. Please check the file name, path and the correctness of file format.", "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		//end OpenTree

		/// <summary>
		/// Opens a sequence set file of .fasta or .seq format
		/// </summary>
		private void menuItem_OpenSequenceSet_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.Filter = "FASTA(*.fasta)|*.fasta|Sequence(*.seq)|*.seq|All Files(*.*)|*.*";
			DialogResult res = fileDialog.ShowDialog();

			if(res == DialogResult.Cancel)
				return;

			FormSequenceSet frmSeq = new FormSequenceSet(fileDialog.FileName);
			res = frmSeq.ShowDialog();
			
			if(res == DialogResult.OK)
			{
				try
				{
					//Convert to Xml
					Tree tree = new Tree();
					tree.ConvertToXml(frmSeq.OutFileNameAndPath);

					// The loaded path is assembled from OutPath and OutNameRoot rather than
					// returned by ConvertToXml, so it must name the file the conversion writes.
					// Unlike opening a tree, display settings are not read from this file.
					string xmlFileNameAndPath = frmSeq.OutPath + "\\" + frmSeq.OutNameRoot + ".dndxml";
					_fileNameAndPath = xmlFileNameAndPath;
					dndControl1.LoadXmlTree(xmlFileNameAndPath);
					this.Text = "ArboDraw " + xmlFileNameAndPath;
					menuItem_Save.Enabled = true;
					menuItem_SaveAs.Enabled = true;
					menuItem_SaveAsPicture.Enabled = true;
				}
				catch(Exception)
				{
					menuItem_Save.Enabled = false;
					menuItem_SaveAsPicture.Enabled = false;
					menuItem_SaveAs.Enabled = false;
					dndControl1.Reset();
					MessageBox.Show(this, "!!! There was an error opening the file. Please check the file name, path and the correctness of file format.", "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Opens a Sequence Set from program start-up with which the application is associated via file extensions in the file explorer
		/// </summary>
		public void OpenSequenceSet(string fileName)
		{
			FormSequenceSet frmSeq = new FormSequenceSet(fileName);
			DialogResult res = frmSeq.ShowDialog();

			if(res == DialogResult.OK)
			{
				try
				{
					//Convert to Xml
					Tree tree = new Tree();
					tree.ConvertToXml(frmSeq.OutFileNameAndPath);

					string xmlFileNameAndPath = frmSeq.OutPath + "\\" + frmSeq.OutNameRoot + ".dndxml";
					_fileNameAndPath = xmlFileNameAndPath;
					dndControl1.LoadXmlTree(xmlFileNameAndPath);
					this.Text = "ArboDraw " + xmlFileNameAndPath;
					menuItem_Save.Enabled = true;
					menuItem_SaveAs.Enabled = true;
					menuItem_SaveAsPicture.Enabled = true;
				}
				catch(Exception)
				{
					menuItem_Save.Enabled = false;
					menuItem_SaveAsPicture.Enabled = false;
					menuItem_SaveAs.Enabled = false;
					dndControl1.Reset();
					MessageBox.Show(this, "!!! There was an error opening the file. Please check the file name, path and the correctness of file format.", "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		//Create new sequence set
		private void menuItem_NewSequenceSet_Click(object sender, System.EventArgs e)
		{
			//Initialize the sequence set form with no file name.
			//It will automatically change to the create sequence set mode
			FormSequenceSet frmSeq = new FormSequenceSet();
			DialogResult res = frmSeq.ShowDialog();

			if(res == DialogResult.OK)
			{
				try
				{
					//Convert to Xml
					Tree tree = new Tree();
					tree.ConvertToXml(frmSeq.OutFileNameAndPath);
					
					string xmlFileNameAndPath = frmSeq.OutPath + "\\" + frmSeq.OutNameRoot + ".dndxml";
					_fileNameAndPath = xmlFileNameAndPath;
					dndControl1.LoadXmlTree(xmlFileNameAndPath);
					this.Text = "ArboDraw " + xmlFileNameAndPath;
					menuItem_Save.Enabled = true;
					menuItem_SaveAs.Enabled = true;
					menuItem_SaveAsPicture.Enabled = true;
				}
				catch(Exception)
				{
					menuItem_Save.Enabled = false;
					menuItem_SaveAsPicture.Enabled = false;
					menuItem_SaveAs.Enabled = false;
					dndControl1.Reset();
					MessageBox.Show(this, "!!! There was an error opening the file. Please check the file name, path and the correctness of file format.", "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		//Configure the settings of muscle
		private void menuItem_Muscle_Click(object sender, System.EventArgs e)
		{
			string appPath = Application.StartupPath;

			string configFileNameAndPath = appPath + "\\config.xml";
			string defaultFileNameAndPath = appPath + "\\default_config.xml";

			// This edits the "muscle" settings in the same config.xml that the constructors read
			// display properties from. default_config.xml is passed alongside it.
			TALLENEX.Controls.AppSettingsCtrl.FormAppSettings frm = new TALLENEX.Controls.AppSettingsCtrl.FormAppSettings(configFileNameAndPath, defaultFileNameAndPath, "muscle");
			frm.ShowDialog();
		}

		//Configure the dnd viewer
		private void menuItem_DisplaySettings_Click(object sender, System.EventArgs e)
		{
			//Open a form giving the options for configuring de dnd viewer
			
			//Pass the entire properties class
			FormViewerConfig dlg = new FormViewerConfig(this.dndControl1.Properties);
			DialogResult res = dlg.ShowDialog();
			if(res == DialogResult.OK)
			{
				// The control gets a clone, which UpdateDisplaySettings copies onto the options that
				// the tree is drawn with; the form then shares those options with the control.
				dndControl1.Properties = (PropertiesContainer)dlg.Properties.Clone();    

				dndControl1.UpdateDisplaySettings();
				this.Properties = dndControl1.Properties;
			}
		}

		//Open help file
		private void menuItem_Contents_Click(object sender, System.EventArgs e)
		{
			string appPath = System.Windows.Forms.Application.StartupPath;
			string helpfile = System.IO.Path.Combine(appPath, "arbodrawhelp.chm");
			// Opens the .chm with whatever program the system associates with that extension: on
			// Unix through xdg-open, since Mono's Process.Start(file) refuses a file that is not
			// executable.
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				System.Diagnostics.Process.Start("xdg-open", "\"" + helpfile + "\"");
			else
				System.Diagnostics.Process.Start(helpfile);
		}
	}
}//end namespace
