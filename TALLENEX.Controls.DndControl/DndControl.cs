/*
 * A Windows Forms user control that shows a dendrogram. It places an InnerDendrogramControl in an
 * auto-scrolling panel below a toolbar and passes loading, saving, resetting, sizing and zoom
 * requests on to it. This control keeps its own PropertiesContainer of drawing options and hands
 * it to the inner control in the constructor and in LoadXmlTree. Toolbar clicks either open a
 * color or font dialog and write the choice into both option objects, or call a sizing, zoom or
 * distance-display action on the inner control. SavePicture draws the inner control into a bitmap
 * at a requested zoom and writes it as a PNG.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Imaging;

namespace TALLENEX.Controls.DndControl
{
	public class DndControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ToolBarButton Col;
		private System.Windows.Forms.ToolBarButton SelCol;
		private System.Windows.Forms.ToolBarButton BgCol;
		private System.Windows.Forms.ToolBarButton Font;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBarButton WidthPlus;
		private System.Windows.Forms.ToolBarButton WidthMinus;
		private System.Windows.Forms.ToolBarButton HeightMinus;
		private System.Windows.Forms.ToolBarButton HeightPlus;
		private System.Windows.Forms.ToolBarButton ZoomMinus;
		private System.Windows.Forms.ToolBarButton ZoomPlus;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ToolBarButton NormalZoom;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ToolBarButton FitWidth;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Sits inside panel1, whose AutoScroll shows scroll bars when this control is resized
		/// larger than the panel.
		/// </summary>
		private InnerDendrogramControl innerDendrogramControl1;
		private System.Windows.Forms.ToolBarButton ShowDistances;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.ImageList imageList3;
		private System.Windows.Forms.ImageList imageList4;
		/// <summary>
		/// imageList5 is the toolbar's image list, so each button's ImageIndex from 0 to 12 picks
		/// an image from it.
		/// </summary>
		private System.Windows.Forms.ImageList imageList5;

		// PropertiesContainer - container for drawing options - initialized in the constructor to the default values
		public PropertiesContainer Properties;

		/// <summary>
		/// Properties can only be handed over after InitializeComponent, because
		/// innerDendrogramControl1 is created there; Width and Height are then the designer size of
		/// 576 by 400.
		/// </summary>
		public DndControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// setting the draw settings
			Properties = new PropertiesContainer();

			innerDendrogramControl1.Properties = Properties;
			innerDendrogramControl1.Width = Width;
			innerDendrogramControl1.Height = Height;

			// Requests a repaint so that the first paint draws with the options just assigned.
			innerDendrogramControl1.Invalidate();
		}

		// Load xmlTree from the file
		public void LoadXmlTree(string fileNameAndPath) 
		{
			// In case we have already loaded another tree
			// propertis should be transferred to it.
			innerDendrogramControl1.Properties = Properties;
			// A newly loaded tree shows the ShowDistances toggle released.
			ShowDistances.Pushed = false;

			// Loading tree
			innerDendrogramControl1.LoadTree( fileNameAndPath );
		}

		public void SaveXml(string fileNameAndPath) 
		{
			innerDendrogramControl1.SaveXml(fileNameAndPath);
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the image lists and the tooltip, which are created with it; the
			// child controls are disposed by the base class.
			if( disposing )
			{
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DndControl));
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.Col = new System.Windows.Forms.ToolBarButton();
			this.SelCol = new System.Windows.Forms.ToolBarButton();
			this.BgCol = new System.Windows.Forms.ToolBarButton();
			this.Font = new System.Windows.Forms.ToolBarButton();
			this.WidthMinus = new System.Windows.Forms.ToolBarButton();
			this.WidthPlus = new System.Windows.Forms.ToolBarButton();
			this.FitWidth = new System.Windows.Forms.ToolBarButton();
			this.HeightMinus = new System.Windows.Forms.ToolBarButton();
			this.HeightPlus = new System.Windows.Forms.ToolBarButton();
			this.ZoomMinus = new System.Windows.Forms.ToolBarButton();
			this.ZoomPlus = new System.Windows.Forms.ToolBarButton();
			this.NormalZoom = new System.Windows.Forms.ToolBarButton();
			this.ShowDistances = new System.Windows.Forms.ToolBarButton();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.innerDendrogramControl1 = new TALLENEX.Controls.DndControl.InnerDendrogramControl();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.imageList3 = new System.Windows.Forms.ImageList(this.components);
			this.imageList4 = new System.Windows.Forms.ImageList(this.components);
			this.imageList5 = new System.Windows.Forms.ImageList(this.components);
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						 this.Col,
																						 this.SelCol,
																						 this.BgCol,
																						 this.Font,
																						 this.WidthMinus,
																						 this.WidthPlus,
																						 this.FitWidth,
																						 this.HeightMinus,
																						 this.HeightPlus,
																						 this.ZoomMinus,
																						 this.ZoomPlus,
																						 this.NormalZoom,
																						 this.ShowDistances});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList5;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(576, 44);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// Col
			// 
			this.Col.ImageIndex = 0;
			this.Col.ToolTipText = "Drawing Color";
			// 
			// SelCol
			// 
			this.SelCol.ImageIndex = 1;
			this.SelCol.ToolTipText = "Selection Color";
			// 
			// BgCol
			// 
			this.BgCol.ImageIndex = 2;
			this.BgCol.ToolTipText = "Background Color";
			// 
			// Font
			// 
			this.Font.ImageIndex = 3;
			this.Font.ToolTipText = "Font";
			// 
			// WidthMinus
			// 
			this.WidthMinus.ImageIndex = 4;
			this.WidthMinus.ToolTipText = "Decrease Width";
			// 
			// WidthPlus
			// 
			this.WidthPlus.ImageIndex = 5;
			this.WidthPlus.ToolTipText = "Increase Width";
			// 
			// FitWidth
			// 
			this.FitWidth.ImageIndex = 6;
			this.FitWidth.ToolTipText = "Fit To Window Width";
			// 
			// HeightMinus
			// 
			this.HeightMinus.ImageIndex = 7;
			this.HeightMinus.ToolTipText = "Decrease Height";
			// 
			// HeightPlus
			// 
			this.HeightPlus.ImageIndex = 8;
			this.HeightPlus.ToolTipText = "Increase Height";
			// 
			// ZoomMinus
			// 
			this.ZoomMinus.ImageIndex = 9;
			this.ZoomMinus.ToolTipText = "Zoom Out";
			// 
			// ZoomPlus
			// 
			this.ZoomPlus.ImageIndex = 10;
			this.ZoomPlus.ToolTipText = "Zoom In";
			// 
			// NormalZoom
			// 
			this.NormalZoom.ImageIndex = 11;
			this.NormalZoom.ToolTipText = "Normal Size";
			// 
			// ShowDistances
			// 
			this.ShowDistances.ImageIndex = 12;
			this.ShowDistances.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.ShowDistances.ToolTipText = "Show Distances";
			// 
			// imageList2
			// 
			this.imageList2.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 44);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(576, 3);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.AutoScroll = true;
			this.panel1.Controls.Add(this.innerDendrogramControl1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 47);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(576, 353);
			this.panel1.TabIndex = 2;
			// 
			// innerDendrogramControl1
			// 
			this.innerDendrogramControl1.AutoScroll = true;
			this.innerDendrogramControl1.Location = new System.Drawing.Point(0, 0);
			this.innerDendrogramControl1.Name = "innerDendrogramControl1";
			this.innerDendrogramControl1.Size = new System.Drawing.Size(232, 200);
			this.innerDendrogramControl1.TabIndex = 0;
			// 
			// imageList3
			// 
			this.imageList3.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList3.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList3.ImageStream")));
			this.imageList3.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList4
			// 
			this.imageList4.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList4.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList4.ImageStream")));
			this.imageList4.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList5
			// 
			this.imageList5.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList5.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList5.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList5.ImageStream")));
			this.imageList5.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// DndControl
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.toolBar1);
			this.Name = "DndControl";
			this.Size = new System.Drawing.Size(576, 400);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Copies each drawing option onto the inner control's options. ChangeFont runs last so the
		/// new label font is applied. Properties is then the inner control's object again, so that
		/// SavePicture sets the zoom on, and reads the size from, the options that the drawing uses.
		/// </summary>
		public void UpdateDisplaySettings() 
		{
			innerDendrogramControl1.Properties.CircleRadius = Properties.CircleRadius;
			innerDendrogramControl1.Properties.DrawSelectionBoxes = Properties.DrawSelectionBoxes;
			innerDendrogramControl1.Properties.LabelFont = Properties.LabelFont;
			innerDendrogramControl1.Properties.BgColor = Properties.BgColor;
			innerDendrogramControl1.Properties.LineColor = Properties.LineColor;
			innerDendrogramControl1.Properties.LineColorSelected = Properties.LineColorSelected;
			innerDendrogramControl1.Properties.LineWidth = Properties.LineWidth;
			innerDendrogramControl1.Properties.LineWidthSelected = Properties.LineWidthSelected;
			innerDendrogramControl1.ChangeFont();
			Properties = innerDendrogramControl1.Properties;
		}

		public void Reset() 
		{
			innerDendrogramControl1.Reset();
		}

		public void SavePicture(String fileNameAndPath, double zoom) 
		{
			// The bitmap is the normal drawing size scaled by zoom, with fractions truncated by
			// the int cast: 401 by 300 at zoom 1.5 gives 601 by 450. A zoom or normal size that
			// yields a zero dimension makes the Bitmap constructor throw an ArgumentException.
			int width = Properties.NormalWidth;
			int height = Properties.NormalHeight;

			Bitmap bmp = new Bitmap((int)(width*zoom),(int)(height*zoom));

			Graphics g = Graphics.FromImage(bmp);
			// Capture is passed a Graphics that draws into the bitmap, with an empty clip
			// rectangle.
			PaintEventArgs pe = new PaintEventArgs(g, new Rectangle());

			// The export zoom is set on Properties.ZoomFactor only for the Capture call. The
			// previous value is restored after saving, even when saving fails, and Invalidate
			// repaints at that zoom.
			double tmpZoomFactor = Properties.ZoomFactor;
			Properties.ZoomFactor = zoom; 
			try
			{
				innerDendrogramControl1.Capture(this, pe);

				bmp.Save(fileNameAndPath, ImageFormat.Png);
			}
			finally
			{
				// bring it back to the previous state
				Properties.ZoomFactor = tmpZoomFactor; 
				g.Dispose();
				bmp.Dispose();
			}
			Invalidate();
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			ColorDialog colDlg = new ColorDialog();
			DialogResult dr;
			// The case is chosen by the button's position in the AddRange array in
			// InitializeComponent, from Col at 0 to ShowDistances at 12, so reordering that array
			// changes which action each button runs.
			switch(toolBar1.Buttons.IndexOf(e.Button)) 
			{
				case 0: // line color 
					// The dialog opens with the inner control's current color. On OK, the color is
					// written to both option objects so that it persists through a later
					// UpdateDisplaySettings or LoadXmlTree, and Cancel changes nothing.
					colDlg.Color = innerDendrogramControl1.Properties.LineColor; 
					
					dr = colDlg.ShowDialog();
					if (dr == DialogResult.OK) 
					{
						Properties.LineColor = colDlg.Color;
						innerDendrogramControl1.Properties.LineColor = colDlg.Color;
						innerDendrogramControl1.Invalidate();
					}
					break;
				case 1:// Selction Color
					colDlg.Color = innerDendrogramControl1.Properties.LineColorSelected; 
					
					dr = colDlg.ShowDialog();
					if (dr == DialogResult.OK) 
					{
						Properties.LineColorSelected = colDlg.Color;
						innerDendrogramControl1.Properties.LineColorSelected = colDlg.Color;
						innerDendrogramControl1.Invalidate();
					}
					break;
				case 2: // background color
					colDlg.Color = innerDendrogramControl1.Properties.BgColor; 
					
					dr = colDlg.ShowDialog();
					if (dr == DialogResult.OK) 
					{
						Properties.BgColor = colDlg.Color;
						innerDendrogramControl1.Properties.BgColor = colDlg.Color;
						innerDendrogramControl1.Invalidate();
					}
					break;
				case 3: // font
					FontDialog fontDlg = new FontDialog();
					fontDlg.Font = innerDendrogramControl1.Properties.LabelFont;
					
					dr = fontDlg.ShowDialog();
					if (dr == DialogResult.OK) 
					{
						Properties.LabelFont = fontDlg.Font;
						innerDendrogramControl1.Properties.LabelFont = fontDlg.Font;
						// A font change calls ChangeFont rather than Invalidate, the same call
						// UpdateDisplaySettings makes after setting LabelFont.
						innerDendrogramControl1.ChangeFont();
					}
					break;
				case 4: // decrease width
					// The width, height and zoom steps live entirely in the inner control; this
					// class keeps no copy of the resulting size or zoom.
					innerDendrogramControl1.DecreaseWidth();
					break;
				case 5: // increase width
					innerDendrogramControl1.IncreaseWidth();
					break;
				case 6: // fit to width
					innerDendrogramControl1.FitToWidth();
					break;
				case 7: // decrease height
					innerDendrogramControl1.DecreaseHeight();
					break;
				case 8: // increase height
					innerDendrogramControl1.IncreaseHeight();
					break;
				case 9: // decrease zoom
					innerDendrogramControl1.DecreaseZoom();
					break;
				case 10: // increase zoom
					innerDendrogramControl1.IncreaseZoom();
					break;
				case 11: // normal size
					innerDendrogramControl1.NormalZoom();
					break;
				
				case 12: // show distances
					// The toggle's Pushed state becomes DisplayDistances on the inner control's
					// options only, and LoadXmlTree releases the toggle for each new tree.
					if (e.Button.Pushed){
						innerDendrogramControl1.Properties.DisplayDistances = true;
					}
					else 
					{
						innerDendrogramControl1.Properties.DisplayDistances = false;
					}
					innerDendrogramControl1.Invalidate();
					break;
			}
		}
	}
}
