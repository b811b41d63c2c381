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
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		protected string _fileNameAndPath;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem menuItem18;
		protected TALLENEX.Controls.DndControl.PropertiesContainer Properties;
		private System.Windows.Forms.MenuItem menuItem19;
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
					FontStyle style = new System.Drawing.FontStyle();;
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
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.dndControl1 = new TALLENEX.Controls.DndControl.DndControl();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem13,
																					  this.menuItem10});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem17,
																					  this.menuItem2,
																					  this.menuItem5,
																					  this.menuItem3,
																					  this.menuItem6,
																					  this.menuItem9,
																					  this.menuItem4,
																					  this.menuItem7,
																					  this.menuItem8});
			this.menuItem1.Text = "&File";
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 0;
			this.menuItem17.Text = "&New Sequence Set";
			this.menuItem17.Click += new System.EventHandler(this.menuItem17_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem12,
																					   this.menuItem16});
			this.menuItem2.Text = "&Open";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 0;
			this.menuItem12.Text = "&Tree";
			this.menuItem12.Click += new System.EventHandler(this.menuItem12_Click);
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 1;
			this.menuItem16.Text = "S&equence Set";
			this.menuItem16.Click += new System.EventHandler(this.menuItem16_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "-";
			// 
			// menuItem3
			// 
			this.menuItem3.Enabled = false;
			this.menuItem3.Index = 3;
			this.menuItem3.Text = "&Save";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click_1);
			// 
			// menuItem6
			// 
			this.menuItem6.Enabled = false;
			this.menuItem6.Index = 4;
			this.menuItem6.Text = "S&ave As";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 5;
			this.menuItem9.Text = "-";
			// 
			// menuItem4
			// 
			this.menuItem4.Enabled = false;
			this.menuItem4.Index = 6;
			this.menuItem4.Text = "Save As &Picture";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 7;
			this.menuItem7.Text = "-";
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 8;
			this.menuItem8.Text = "E&xit";
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 1;
			this.menuItem13.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem14});
			this.menuItem13.Text = "&Tools";
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 0;
			this.menuItem14.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem18,
																					   this.menuItem15});
			this.menuItem14.Text = "&Options";
			// 
			// menuItem18
			// 
			this.menuItem18.Index = 0;
			this.menuItem18.Text = "&Display Settings";
			this.menuItem18.Click += new System.EventHandler(this.menuItem18_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 1;
			this.menuItem15.Text = "&Muscle";
			this.menuItem15.Click += new System.EventHandler(this.menuItem15_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 2;
			this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem19,
																					   this.menuItem11});
			this.menuItem10.Text = "&Help";
			// 
			// menuItem19
			// 
			this.menuItem19.Index = 0;
			this.menuItem19.Text = "Contents";
			this.menuItem19.Click += new System.EventHandler(this.menuItem19_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 1;
			this.menuItem11.Text = "&About";
			this.menuItem11.Click += new System.EventHandler(this.menuItem11_Click);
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

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
		
		}

		//Save tree file
		private void menuItem3_Click_1(object sender, System.EventArgs e)
		{
			try
			{
				// Saves to the .dndxml path recorded when the tree was opened, never to a source
				// .dnd file. This item is enabled only after a load succeeds.
				dndControl1.SaveXml(this._fileNameAndPath);
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, "!!! There was an error saving the file. Please check the file name, path and the availability of disk space.", "Error saving file", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		//Save tree file as
		private void menuItem6_Click(object sender, System.EventArgs e)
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
				catch(Exception ex)
				{
					MessageBox.Show(this, "!!! There was an error saving the file. Please check the file name, path and the availability of disk space.", "Error saving file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		//Save as bitmap
		private void menuItem4_Click(object sender, System.EventArgs e)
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
				catch(Exception ex)
				{
					MessageBox.Show(this, "!!! There was an error saving the file. Please check the file name, path and the availability of disk space.", "Error saving file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		//Exit application
		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		
		//Show about box
		private void menuItem11_Click(object sender, System.EventArgs e)
		{
			About dialog = new About();
			dialog.StartPosition = FormStartPosition.CenterParent;
			dialog.ShowDialog();
		}

		//Open tree file
		private void menuItem12_Click(object sender, System.EventArgs e)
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
					int lastBackSlashIndex = fileDialog.FileName.LastIndexOfAny(new char[] { '\\', '/' });
					// Derives the XML name next to the .dnd file, for example "C:\data\tree.dnd"
					// becomes "C:\data\tree.dndxml". A name with no backslash or slash, or a file
					// name with no dot, makes Substring throw. That lands in the outer catch as an
					// open error.
					string path = fileDialog.FileName.Substring(0, lastBackSlashIndex);
					string fName = fileDialog.FileName.Substring(lastBackSlashIndex + 1);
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
				menuItem3.Enabled = true;
				menuItem6.Enabled = true;
				menuItem4.Enabled = true;
			}
			catch(Exception)
			{
				// _fileNameAndPath may already point at the failed file. Disabling the save items
				// keeps Save from writing to it until another load succeeds.
				menuItem3.Enabled = false;
				menuItem4.Enabled = false;
				menuItem6.Enabled = false;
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
					int lastBackSlashIndex = fileName.LastIndexOfAny(new char[] { '\\', '/' });
					// Same derivation and overwrite prompt as the Open Tree menu handler, for
					// files passed at start-up.
					string path = fileName.Substring(0, lastBackSlashIndex);
					string fName = fileName.Substring(lastBackSlashIndex + 1);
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
				menuItem3.Enabled = true;
				menuItem6.Enabled = true;
				menuItem4.Enabled = true;
			}
			catch(Exception)
			{
				menuItem3.Enabled = false;
				menuItem4.Enabled = false;
				menuItem6.Enabled = false;
				dndControl1.Reset();
				MessageBox.Show(this, "!!! There was an error opening the file. Please check the file name, path and the correctness of file format.", "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		//end OpenTree

		/// <summary>
		/// Opens a sequence set file of .fasta or .seq format
		/// </summary>
		private void menuItem16_Click(object sender, System.EventArgs e)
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
					menuItem3.Enabled = true;
					menuItem6.Enabled = true;
					menuItem4.Enabled = true;
				}
				catch(Exception)
				{
					menuItem3.Enabled = false;
					menuItem4.Enabled = false;
					menuItem6.Enabled = false;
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
					menuItem3.Enabled = true;
					menuItem6.Enabled = true;
					menuItem4.Enabled = true;
				}
				catch(Exception)
				{
					menuItem3.Enabled = false;
					menuItem4.Enabled = false;
					menuItem6.Enabled = false;
					dndControl1.Reset();
					MessageBox.Show(this, "!!! There was an error opening the file. Please check the file name, path and the correctness of file format.", "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		//Create new sequence set
		private void menuItem17_Click(object sender, System.EventArgs e)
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
					menuItem3.Enabled = true;
					menuItem6.Enabled = true;
					menuItem4.Enabled = true;
				}
				catch(Exception e2)
				{
					menuItem3.Enabled = false;
					menuItem4.Enabled = false;
					menuItem6.Enabled = false;
					dndControl1.Reset();
					MessageBox.Show(this, "!!! There was an error opening the file. Please check the file name, path and the correctness of file format.", "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		//Configure the settings of muscle
		private void menuItem15_Click(object sender, System.EventArgs e)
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
		private void menuItem18_Click(object sender, System.EventArgs e)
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
		private void menuItem19_Click(object sender, System.EventArgs e)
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
