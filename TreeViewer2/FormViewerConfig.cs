/*
 * A modal settings dialog that edits a private clone of a PropertiesContainer holding the label
 * font, three colors, two line widths, a node radius and a selection-box flag, with a live
 * preview. The constructor clones the caller's object and DisplayProperties pushes its values into
 * the controls. Each change handler then writes straight into Properties, and the numeric, check
 * and line-colour handlers invalidate the preview panel, whose Paint handler draws a sample from
 * the current values. LoadProperties and SaveProperties map Properties to and from child elements
 * of doc/dnd/properties, and the Load Default and Save As Default buttons apply them to config.xml
 * in the startup folder. Within this class only the OK button sets DialogResult.OK, after which
 * the caller reads Properties.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;

using TALLENEX.Controls.DndControl;

namespace TreeViewer2
{
	public class FormViewerConfig : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button_ChangeFont;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label_BgColor;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label_DrawingColor;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label_SelColor;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.NumericUpDown numericUpDown_NodeRadius;
		private System.Windows.Forms.Panel panel_DrawingTest;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown numericUpDown_LineWidth;
		private System.Windows.Forms.Button button_ChangeBgColor;
		private System.Windows.Forms.Button button_ChangeDrawingColor;
		private System.Windows.Forms.Button button_ChangeSelColor;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Default;
		private System.Windows.Forms.Button button_Cancel;
		protected TALLENEX.Controls.DndControl.DndControl _dndCtrl;
		private System.Windows.Forms.Label label_FontTest;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown numericUpDown_LineWidthSel;
		private System.Windows.Forms.Button button_SaveDefault;
		private System.Windows.Forms.CheckBox checkBox_DrawBox;
		/// <summary>
		/// Designer container; it is released in Dispose when disposing is true.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Working copy edited by the dialog; the caller reads it after the dialog closes with OK.
		/// </summary>
		public PropertiesContainer Properties;

		
		public FormViewerConfig(PropertiesContainer properties)
		{

			InitializeComponent();

			// Preset so that closing the window any way other than the OK button reports Cancel.
			this.DialogResult = DialogResult.Cancel;

			// Editing a clone keeps the caller's object untouched, so Cancel needs no undo. It
			// must be assigned before DisplayProperties, because setting control values there
			// fires the ValueChanged and CheckedChanged handlers, which write into Properties.
			Properties = (PropertiesContainer) properties.Clone();

            DisplayProperties();

		}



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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormViewerConfig));
            this.label_FontTest = new System.Windows.Forms.Label();
            this.button_ChangeFont = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.button_ChangeSelColor = new System.Windows.Forms.Button();
            this.button_ChangeDrawingColor = new System.Windows.Forms.Button();
            this.button_ChangeBgColor = new System.Windows.Forms.Button();
            this.label_SelColor = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label_DrawingColor = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label_BgColor = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBox_DrawBox = new System.Windows.Forms.CheckBox();
            this.numericUpDown_LineWidthSel = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDown_LineWidth = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.panel_DrawingTest = new System.Windows.Forms.Panel();
            this.numericUpDown_NodeRadius = new System.Windows.Forms.NumericUpDown();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Default = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_SaveDefault = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_LineWidthSel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_LineWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_NodeRadius)).BeginInit();
            this.SuspendLayout();
            // 
            // label_FontTest
            // 
            this.label_FontTest.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label_FontTest.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_FontTest.Location = new System.Drawing.Point(8, 16);
            this.label_FontTest.Name = "label_FontTest";
            this.label_FontTest.Size = new System.Drawing.Size(168, 72);
            this.label_FontTest.TabIndex = 1;
            this.label_FontTest.Text = "Test";
            // 
            // button_ChangeFont
            // 
            this.button_ChangeFont.Location = new System.Drawing.Point(192, 64);
            this.button_ChangeFont.Name = "button_ChangeFont";
            this.button_ChangeFont.Size = new System.Drawing.Size(56, 23);
            this.button_ChangeFont.TabIndex = 2;
            this.button_ChangeFont.Text = "Change";
            this.button_ChangeFont.Click += new System.EventHandler(this.button_ChangeFont_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label_FontTest);
            this.groupBox1.Controls.Add(this.button_ChangeFont);
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(256, 96);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Font";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.button_ChangeSelColor);
            this.groupBox2.Controls.Add(this.button_ChangeDrawingColor);
            this.groupBox2.Controls.Add(this.button_ChangeBgColor);
            this.groupBox2.Controls.Add(this.label_SelColor);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label_DrawingColor);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.label_BgColor);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Location = new System.Drawing.Point(8, 108);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(256, 96);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Colors";
            // 
            // button_ChangeSelColor
            // 
            this.button_ChangeSelColor.Location = new System.Drawing.Point(192, 64);
            this.button_ChangeSelColor.Name = "button_ChangeSelColor";
            this.button_ChangeSelColor.Size = new System.Drawing.Size(56, 23);
            this.button_ChangeSelColor.TabIndex = 8;
            this.button_ChangeSelColor.Text = "Change";
            this.button_ChangeSelColor.Click += new System.EventHandler(this.button_ChangeSelColor_Click);
            // 
            // button_ChangeDrawingColor
            // 
            this.button_ChangeDrawingColor.Location = new System.Drawing.Point(192, 40);
            this.button_ChangeDrawingColor.Name = "button_ChangeDrawingColor";
            this.button_ChangeDrawingColor.Size = new System.Drawing.Size(56, 23);
            this.button_ChangeDrawingColor.TabIndex = 7;
            this.button_ChangeDrawingColor.Text = "Change";
            this.button_ChangeDrawingColor.Click += new System.EventHandler(this.button_ChangeDrawingColor_Click);
            // 
            // button_ChangeBgColor
            // 
            this.button_ChangeBgColor.Location = new System.Drawing.Point(192, 16);
            this.button_ChangeBgColor.Name = "button_ChangeBgColor";
            this.button_ChangeBgColor.Size = new System.Drawing.Size(56, 23);
            this.button_ChangeBgColor.TabIndex = 6;
            this.button_ChangeBgColor.Text = "Change";
            this.button_ChangeBgColor.Click += new System.EventHandler(this.button_ChangeBgColor_Click);
            // 
            // label_SelColor
            // 
            this.label_SelColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_SelColor.Location = new System.Drawing.Point(104, 64);
            this.label_SelColor.Name = "label_SelColor";
            this.label_SelColor.Size = new System.Drawing.Size(64, 20);
            this.label_SelColor.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 64);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(88, 16);
            this.label4.TabIndex = 4;
            this.label4.Text = "Selection Color:";
            // 
            // label_DrawingColor
            // 
            this.label_DrawingColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_DrawingColor.Location = new System.Drawing.Point(104, 40);
            this.label_DrawingColor.Name = "label_DrawingColor";
            this.label_DrawingColor.Size = new System.Drawing.Size(64, 20);
            this.label_DrawingColor.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 40);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "Drawing Color:";
            // 
            // label_BgColor
            // 
            this.label_BgColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_BgColor.Location = new System.Drawing.Point(104, 16);
            this.label_BgColor.Name = "label_BgColor";
            this.label_BgColor.Size = new System.Drawing.Size(64, 20);
            this.label_BgColor.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Background:";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBox_DrawBox);
            this.groupBox3.Controls.Add(this.numericUpDown_LineWidthSel);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.numericUpDown_LineWidth);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.panel_DrawingTest);
            this.groupBox3.Controls.Add(this.numericUpDown_NodeRadius);
            this.groupBox3.Location = new System.Drawing.Point(8, 208);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(256, 128);
            this.groupBox3.TabIndex = 5;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Drawing";
            // 
            // checkBox_DrawBox
            // 
            this.checkBox_DrawBox.Location = new System.Drawing.Point(8, 104);
            this.checkBox_DrawBox.Name = "checkBox_DrawBox";
            this.checkBox_DrawBox.Size = new System.Drawing.Size(224, 16);
            this.checkBox_DrawBox.TabIndex = 6;
            this.checkBox_DrawBox.Text = "Draw Box Around Selected Sequences";
            this.checkBox_DrawBox.CheckedChanged += new System.EventHandler(this.checkBox_DrawBox_CheckedChanged);
            // 
            // numericUpDown_LineWidthSel
            // 
            this.numericUpDown_LineWidthSel.Location = new System.Drawing.Point(104, 48);
            this.numericUpDown_LineWidthSel.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDown_LineWidthSel.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_LineWidthSel.Name = "numericUpDown_LineWidthSel";
            this.numericUpDown_LineWidthSel.Size = new System.Drawing.Size(32, 20);
            this.numericUpDown_LineWidthSel.TabIndex = 1;
            this.numericUpDown_LineWidthSel.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_LineWidthSel.ValueChanged += new System.EventHandler(this.numericUpDown_LineWidthSel_ValueChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 23);
            this.label2.TabIndex = 5;
            this.label2.Text = "Line Width Sel.:";
            // 
            // numericUpDown_LineWidth
            // 
            this.numericUpDown_LineWidth.Location = new System.Drawing.Point(104, 24);
            this.numericUpDown_LineWidth.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDown_LineWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_LineWidth.Name = "numericUpDown_LineWidth";
            this.numericUpDown_LineWidth.Size = new System.Drawing.Size(32, 20);
            this.numericUpDown_LineWidth.TabIndex = 0;
            this.numericUpDown_LineWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_LineWidth.ValueChanged += new System.EventHandler(this.numericUpDown_LineWidth_ValueChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 24);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(64, 16);
            this.label6.TabIndex = 3;
            this.label6.Text = "Line Width:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 72);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(80, 16);
            this.label5.TabIndex = 2;
            this.label5.Text = "Node Radius:";
            // 
            // panel_DrawingTest
            // 
            this.panel_DrawingTest.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_DrawingTest.Location = new System.Drawing.Point(152, 24);
            this.panel_DrawingTest.Name = "panel_DrawingTest";
            this.panel_DrawingTest.Size = new System.Drawing.Size(96, 80);
            this.panel_DrawingTest.TabIndex = 1;
            this.panel_DrawingTest.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_DrawingTest_Paint);
            // 
            // numericUpDown_NodeRadius
            // 
            this.numericUpDown_NodeRadius.Location = new System.Drawing.Point(104, 72);
            this.numericUpDown_NodeRadius.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDown_NodeRadius.Name = "numericUpDown_NodeRadius";
            this.numericUpDown_NodeRadius.Size = new System.Drawing.Size(32, 20);
            this.numericUpDown_NodeRadius.TabIndex = 2;
            this.numericUpDown_NodeRadius.ValueChanged += new System.EventHandler(this.numericUpDown_NodeRadius_ValueChanged);
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(8, 344);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(64, 23);
            this.button_OK.TabIndex = 6;
            this.button_OK.Text = "OK";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Default
            // 
            this.button_Default.Location = new System.Drawing.Point(88, 344);
            this.button_Default.Name = "button_Default";
            this.button_Default.Size = new System.Drawing.Size(88, 23);
            this.button_Default.TabIndex = 7;
            this.button_Default.Text = "Load Default";
            this.button_Default.Click += new System.EventHandler(this.button_Default_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Location = new System.Drawing.Point(192, 344);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(64, 23);
            this.button_Cancel.TabIndex = 8;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_SaveDefault
            // 
            this.button_SaveDefault.Location = new System.Drawing.Point(64, 376);
            this.button_SaveDefault.Name = "button_SaveDefault";
            this.button_SaveDefault.Size = new System.Drawing.Size(152, 23);
            this.button_SaveDefault.TabIndex = 9;
            this.button_SaveDefault.Text = "Save As Default";
            this.button_SaveDefault.Click += new System.EventHandler(this.button_SaveDefault_Click);
            // 
            // FormViewerConfig
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(274, 407);
            this.Controls.Add(this.button_SaveDefault);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_Default);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormViewerConfig";
            this.Text = "Display Settings";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_LineWidthSel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_LineWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_NodeRadius)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion


        /// <summary>
        /// Copies Properties into the controls. BgColor feeds three of them: the font sample, the
        /// colour swatch and the preview panel. Setting a NumericUpDown value outside its range
        /// throws, so widths must lie in 1–5 and the radius in 0–5, the designer minimum being left
        /// at 0.
        /// </summary>
        protected void DisplayProperties()
        {
            label_FontTest.Font = Properties.LabelFont;
            label_FontTest.BackColor = Properties.BgColor;
            label_BgColor.BackColor = Properties.BgColor;
            label_DrawingColor.BackColor = Properties.LineColor;
            label_SelColor.BackColor = Properties.LineColorSelected;
            // The int converts implicitly to decimal. This assignment raises ValueChanged only if
            // the value differs, and that handler writes the same value back.
            numericUpDown_LineWidth.Value = Properties.LineWidth;
            numericUpDown_LineWidthSel.Value = Properties.LineWidthSelected;
            numericUpDown_NodeRadius.Value = Properties.CircleRadius;
            panel_DrawingTest.BackColor = Properties.BgColor;

            // Setting Checked raises CheckedChanged only when the state changes, which then stores
            // the flag and repaints the preview.
            if (Properties.DrawSelectionBoxes)
            {
                checkBox_DrawBox.Checked = true;
            }
            else
            {
                checkBox_DrawBox.Checked = false;
            }

        }
        

        /// <summary>
        /// Overwrites only the settings whose elements are present under doc/dnd/properties, and
        /// leaves the rest as they were. A missing attribute gives a null from Attributes[...] and
        /// so a NullReferenceException, while bad text throws a FormatException. Either exception
        /// propagates, leaving the elements before it already applied, in the order font, widths,
        /// radius, boxes, then colours.
        /// </summary>
        public void LoadProperties(XmlDocument doc)
        {
            // update paramters from XmlConfig file

            XmlNode node = doc.SelectSingleNode("doc/dnd/properties");

            if (node != null)
            {
                // load font
                XmlNode fontNode = node.SelectSingleNode("font");

                if (fontNode != null)
                {
                    // double.Parse uses the current culture, as does the Size.ToString() in
                    // SaveProperties, so the round trip holds on the same culture.
                    double size = double.Parse(fontNode.Attributes["size"].Value);
                    String family = fontNode.Attributes["family"].Value;
                    // Zero is FontStyle.Regular. Each true flag is OR'd in, so bold="True" with
                    // italic="True" gives Bold|Italic.
                    FontStyle fs = 0;
                    // bool.Parse accepts "True" and "False" in any case, which matches what
                    // bool.ToString writes in SaveProperties.
                    Boolean bold = bool.Parse(fontNode.Attributes["bold"].Value);
                    Boolean italic = bool.Parse(fontNode.Attributes["italic"].Value);
                    Boolean strikeout = bool.Parse(fontNode.Attributes["strikeout"].Value);
                    Boolean underline = bool.Parse(fontNode.Attributes["underline"].Value);

                    if (bold)
                        fs |= FontStyle.Bold;
                    if (italic)
                        fs |= FontStyle.Italic;
                    if (strikeout)
                        fs |= FontStyle.Strikeout;
                    if (underline)
                        fs |= FontStyle.Underline;

                    Properties.LabelFont = new Font(family, (float)size, fs);
                }

                // load line width and circle radius
                XmlNode nodeLineWidth = node.SelectSingleNode("line_width");

                if (nodeLineWidth != null)
                {
                    // No range check is made here, so a value outside the NumericUpDown range
                    // makes the next DisplayProperties call throw.
                    Properties.LineWidth = int.Parse(nodeLineWidth.Attributes["width"].Value);
                }

                XmlNode nodeLineWidthSel = node.SelectSingleNode("line_width_selected");

                if (nodeLineWidthSel != null)
                {
                    Properties.LineWidthSelected = int.Parse(nodeLineWidthSel.Attributes["width"].Value);
                }

                XmlNode nodeCircleRadius = node.SelectSingleNode("circle_radius");

                if (nodeCircleRadius != null)
                {
                    Properties.CircleRadius = int.Parse(nodeCircleRadius.Attributes["radius"].Value);
                }

                XmlNode nodeDrawSelBoxes = node.SelectSingleNode("draw_selection_boxes");

                if (nodeDrawSelBoxes != null)
                {
                    Properties.DrawSelectionBoxes = bool.Parse(nodeDrawSelBoxes.Attributes["val"].Value);
                }

                // load line color
                XmlNode nodeLineColor = node.SelectSingleNode("line_color");

                if (nodeLineColor != null)
                {
                    int r = int.Parse(nodeLineColor.Attributes["r"].Value);
                    int g = int.Parse(nodeLineColor.Attributes["g"].Value);
                    int b = int.Parse(nodeLineColor.Attributes["b"].Value);
                    // FromArgb with three arguments gives alpha 255, and a component outside 0–255
                    // throws ArgumentException.
                    Properties.LineColor = Color.FromArgb(r, g, b);
                }

                XmlNode nodeLineColorSel = node.SelectSingleNode("line_color_selected");

                if (nodeLineColorSel != null)
                {
                    int r = int.Parse(nodeLineColorSel.Attributes["r"].Value);
                    int g = int.Parse(nodeLineColorSel.Attributes["g"].Value);
                    int b = int.Parse(nodeLineColorSel.Attributes["b"].Value);
                    Properties.LineColorSelected = Color.FromArgb(r, g, b);
                }

                // load BG color
                XmlNode nodeBGColor = node.SelectSingleNode("bg_color");

                if (nodeBGColor != null)
                {
                    int r = int.Parse(nodeBGColor.Attributes["r"].Value);
                    int g = int.Parse(nodeBGColor.Attributes["g"].Value);
                    int b = int.Parse(nodeBGColor.Attributes["b"].Value);
                    Properties.BgColor = Color.FromArgb(r, g, b);
                }

            }
        }

        /// <summary>
        /// Appends one element per setting to parentNode, with the names and attributes that
        /// LoadProperties reads. It never removes existing children, so the caller must empty
        /// parentNode first or duplicates accumulate. For LoadProperties to read them back,
        /// parentNode must be doc/dnd/properties.
        /// </summary>
        public void SaveProperties(XmlNode parentNode, XmlDocument xmlDoc)
        {
            XmlElement nodeFont = xmlDoc.CreateElement("font");

            // Size is written in the font's own unit, but LoadProperties rebuilds the font with
            // the Font(string, float, FontStyle) constructor, which uses points.
            nodeFont.SetAttribute("size", Properties.LabelFont.Size.ToString());
            nodeFont.SetAttribute("family", Properties.LabelFont.FontFamily.Name);
            nodeFont.SetAttribute("bold", Properties.LabelFont.Bold.ToString());
            nodeFont.SetAttribute("italic", Properties.LabelFont.Italic.ToString());
            nodeFont.SetAttribute("strikeout", Properties.LabelFont.Strikeout.ToString());
            nodeFont.SetAttribute("underline", Properties.LabelFont.Underline.ToString());

            parentNode.AppendChild(nodeFont);



            XmlElement nodeLineWidth = xmlDoc.CreateElement("line_width");
            nodeLineWidth.SetAttribute("width", Properties.LineWidth.ToString());
            parentNode.AppendChild(nodeLineWidth);

            XmlElement nodeLineWidthSel = xmlDoc.CreateElement("line_width_selected");
            nodeLineWidthSel.SetAttribute("width", Properties.LineWidthSelected.ToString());
            parentNode.AppendChild(nodeLineWidthSel);

            XmlElement nodeCircleRadius = xmlDoc.CreateElement("circle_radius");
            nodeCircleRadius.SetAttribute("radius", Properties.CircleRadius.ToString());
            parentNode.AppendChild(nodeCircleRadius);

            XmlElement nodeBoxes = xmlDoc.CreateElement("draw_selection_boxes");
            nodeBoxes.SetAttribute("val", Properties.DrawSelectionBoxes.ToString());
            parentNode.AppendChild(nodeBoxes);



            // colors
            XmlElement nodeLineColor = xmlDoc.CreateElement("line_color");

          // Only R, G and B are stored, so any alpha is lost and LoadProperties rebuilds opaque
          // colours.
          String r = Properties.LineColor.R.ToString();
          String g = Properties.LineColor.G.ToString();
          String b = Properties.LineColor.B.ToString();

            nodeLineColor.SetAttribute("r", r);
            nodeLineColor.SetAttribute("g", g);
            nodeLineColor.SetAttribute("b", b);

            parentNode.AppendChild(nodeLineColor);

            XmlElement nodeLineColorSel = xmlDoc.CreateElement("line_color_selected");

            r = Properties.LineColorSelected.R.ToString();
            g = Properties.LineColorSelected.G.ToString();
            b = Properties.LineColorSelected.B.ToString();

            nodeLineColorSel.SetAttribute("r", r);
            nodeLineColorSel.SetAttribute("g", g);
            nodeLineColorSel.SetAttribute("b", b);

            parentNode.AppendChild(nodeLineColorSel);

            XmlElement nodeBGColor = xmlDoc.CreateElement("bg_color");

            r = Properties.BgColor.R.ToString();
            g = Properties.BgColor.G.ToString();
            b = Properties.BgColor.B.ToString();

            nodeBGColor.SetAttribute("r", r);
            nodeBGColor.SetAttribute("g", g);
            nodeBGColor.SetAttribute("b", b);

            parentNode.AppendChild(nodeBGColor);

        }

        private void button_Cancel_Click(object sender, System.EventArgs e)
        {
            // Edits made so far live only in the clone, so nothing reaches the caller.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Draws a small tree sample: a branch into a node at (40,37), a normal branch down to y=60
        /// and right, and a selected branch up to y=15 and right, optionally boxed.
        /// </summary>
        private void panel_DrawingTest_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            g.SmoothingMode = SmoothingMode.AntiAlias;

            

            SolidBrush brush = new SolidBrush(Properties.BgColor);

            // Fills with Properties.BgColor, inset one pixel on each side of the panel's outer
            // size.
            g.FillRectangle(brush, 1, 1, panel_DrawingTest.Width - 2, panel_DrawingTest.Height - 2); 

            Pen pen = new Pen(Properties.LineColor, Properties.LineWidth);

            Pen penSel = new Pen(Properties.LineColorSelected, Properties.LineWidthSelected);

            // half circle line
            g.DrawLine(pen, 10, 37, 40, 37);

            // circle
            SolidBrush sb = new SolidBrush( Properties.LineColor );

            // Centres the node on (40,37). With radius 3 the ellipse is at (37,34), 6 by 6, and
            // radius 0 gives an empty ellipse.
            g.FillEllipse(sb, 40 - Properties.CircleRadius, 37 - Properties.CircleRadius, 2 * Properties.CircleRadius, 2 * Properties.CircleRadius);

            // vertical line
            g.DrawLine(pen, 40, 37, 40, 60);

            g.DrawLine(pen, 40, 60, 60, 60);


            // draw clade selection (up)
            g.DrawLine(penSel, 40, 37 - Properties.CircleRadius, 40, 15);

            g.DrawLine(penSel, 40, 15, 60, 15);

            if (Properties.DrawSelectionBoxes)
            {
                // The box sits at (60,7), 30 by 15, around the end of the selected line at y=15.
                g.DrawRectangle(penSel, 60, 7, 30, 15);
            }

            // Brushes and pens hold GDI handles, so each one created per paint is released here.
            brush.Dispose();
            pen.Dispose();
            penSel.Dispose();
            sb.Dispose();
        }

        private void numericUpDown_LineWidth_ValueChanged(object sender, System.EventArgs e)
        {
            // The increment is 1, so the decimal is a whole number and the cast loses nothing.
            // Invalidate makes the preview repaint with the new width.
            Properties.LineWidth = (int) numericUpDown_LineWidth.Value;
            panel_DrawingTest.Invalidate();
        }

        private void numericUpDown_NodeRadius_ValueChanged(object sender, System.EventArgs e)
        {
            Properties.CircleRadius = (int) numericUpDown_NodeRadius.Value;
            panel_DrawingTest.Invalidate();
        }

        private void numericUpDown_LineWidthSel_ValueChanged(object sender, System.EventArgs e)
        {
            Properties.LineWidthSelected = (int)numericUpDown_LineWidthSel.Value;
            panel_DrawingTest.Invalidate();

        }

        /// <summary>
        /// The dialog is seeded with the current font. Cancelling it leaves both Properties and the
        /// sample label unchanged.
        /// </summary>
        private void button_ChangeFont_Click(object sender, System.EventArgs e)
        {
            FontDialog fd = new FontDialog();

            // set initial font
            fd.Font = Properties.LabelFont;
            
            DialogResult diaRes = fd.ShowDialog();

            if (diaRes == DialogResult.OK)
            {
                // change label font
                Properties.LabelFont = fd.Font;

                label_FontTest.Font = fd.Font;
            }

            fd.Dispose();
        }

        private void button_OK_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// A new background updates three displays. Setting the panel's BackColor causes a repaint,
        /// so no explicit Invalidate is needed, and Paint fills with the same colour.
        /// </summary>
        private void button_ChangeBgColor_Click(object sender, System.EventArgs e)
        {
            ColorDialog cd = new ColorDialog();

            cd.Color = Properties.BgColor;

            DialogResult diaRes = cd.ShowDialog();

            if (diaRes == DialogResult.OK)
            {
                // change label color
                Properties.BgColor = cd.Color;

                // set label color
                label_BgColor.BackColor = cd.Color;

                // change color of drawing test
                panel_DrawingTest.BackColor = cd.Color;

                // set color of test label
                label_FontTest.BackColor = cd.Color;
            }

            cd.Dispose();
        }

        private void button_ChangeDrawingColor_Click(object sender, System.EventArgs e)
        {
            ColorDialog cd = new ColorDialog();

            // On OK only the swatch changes directly, and Invalidate redraws the preview lines,
            // node and fill with the new colour.
            cd.Color = Properties.LineColor;

            DialogResult diaRes = cd.ShowDialog();

            if (diaRes == DialogResult.OK)
            {
                // change label color
                Properties.LineColor = cd.Color;

                // set label color
                label_DrawingColor.BackColor = cd.Color;

                // refresh test drawing
                panel_DrawingTest.Invalidate();
            }

            cd.Dispose();
        }

        private void button_ChangeSelColor_Click(object sender, System.EventArgs e)
        {
            ColorDialog cd = new ColorDialog();

            // On OK the swatch is updated and the preview repainted so that the selected branch
            // and box use the new colour.
            cd.Color = Properties.LineColorSelected;

            DialogResult diaRes = cd.ShowDialog();

            if (diaRes == DialogResult.OK)
            {
                // change label color pointers
                Properties.LineColorSelected = cd.Color;


                // set label color
                label_SelColor.BackColor = cd.Color;


                // update test drawing
                panel_DrawingTest.Invalidate();

            }

            cd.Dispose();
        }

        /// <summary>
        /// Loads the existing config.xml so that its other content is kept, and replaces only the
        /// contents of doc/dnd/properties. RemoveAll also clears that element's attributes. If the
        /// element is missing, nothing is written and no message appears. Errors from loading,
        /// querying or saving are reported in one message box.
        /// </summary>
        private void button_SaveDefault_Click(object sender, System.EventArgs e)
        {
            XmlDocument doc = new XmlDocument();
            // Setting a null resolver stops the document from fetching external DTDs or entities
            // while loading.
            doc.XmlResolver = null;

            try
            {
                // load
                string cfgFile;
                cfgFile = Application.StartupPath + "\\config.xml";
                doc.Load(cfgFile);

                XmlNode root = doc.SelectSingleNode("doc/dnd/properties");

                if (root != null)
                {
                    // remove old nodes
                    root.RemoveAll();

                    // create new ones                    
                    SaveProperties(root, doc);

                    doc.Save(cfgFile);
                }

            }
            catch (Exception)
            {
                MessageBox.Show(this, "!!! There was an error saving the default settings into config.xml.", "Error saving file", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Applies config.xml onto the working copy only. The caller still sees it only after OK.
        /// </summary>
        private void button_Default_Click(object sender, System.EventArgs e)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string cfgFile;
            cfgFile = Application.StartupPath + "\\config.xml";
            try
            {
                doc.Load(cfgFile);

                LoadProperties(doc);
            }
            catch (Exception)
            {
                MessageBox.Show(this, "!!! There was an error loading the default settings from config.xml.", "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // This runs even after a failed load, so the controls reflect whatever LoadProperties
            // had applied before the exception. It is outside the try, so it can itself throw if a
            // loaded value is out of range.
            DisplayProperties();
            
        }

        /// <summary>
        /// Also fires when DisplayProperties changes Checked, which keeps the flag and the preview
        /// in step.
        /// </summary>
        private void checkBox_DrawBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (checkBox_DrawBox.Checked)
            {
                Properties.DrawSelectionBoxes = true;
            }
            else
            {
                Properties.DrawSelectionBoxes = false;
            }

            //redraw the buffer
            panel_DrawingTest.Invalidate();
        }

     
	}
}
