/*
 * Loads a tree from an XML file into a graph of Branch and Leaf vertices, lays it out in pixels,
 * and paints it by letting the vertices draw themselves. LoadTree reads the properties, builds the
 * vertices recursively while numbering leaves and measuring depth, then makes two coordinate
 * passes: one to measure the widest label and one after scaling the tree to the parent's width.
 * Every vertex subscribes to the control's draw, mouse-down and mouse-move events, so each paint
 * or mouse event reaches the whole tree. Zoom, height and width methods change the scale or
 * spacing, recompute coordinates and sizes, then resize the control. SaveXml writes the same XML
 * layout back out.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace TALLENEX.Controls.DndControl
{
	/// <summary>
	/// Summary description for DendrogramControl.
	/// </summary>
	public class InnerDendrogramControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Each vertex's Draw is added here while the tree is built, root first, so one raise
		/// paints every vertex in pre-order.
		/// </summary>
		public delegate void DrawEventHandler(object sender, DendrogramEventArgs e);
		public event DrawEventHandler NodeDrawEvent;


		public delegate void NodeMouseDownEventHandler(object sender, MouseEventArgs e);
		/// <summary>
		/// Declared with the framework MouseEventHandler; the mouse-down handler of every vertex is
		/// added to it.
		/// </summary>
		public event MouseEventHandler NodeMouseDownEvent;

		public delegate void NodeMouseMoveHandler(object sender, MouseEventArgs e);
		public event NodeMouseMoveHandler NodeMouseMoveEvent;


		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set true only once LoadTree has built the tree; while false, layout, paint, zoom and
		/// mouse handlers return early or draw only the background.
		/// </summary>
		protected bool _treeIsCreated = false;

		public int LabelHeight = 50;
		public int Padding = 20;
		/// <summary>
		/// ComputeCoordinates sizes the control with this field, while painting and the zoom
		/// methods use Properties.ZoomFactor.
		/// </summary>
		public double ZoomFactor = 1.0;

		/// <summary>
		/// Must be assigned before LoadTree, which writes loaded settings into it and reads font,
		/// padding and spacing from it during layout; painting does nothing while it is null.
		/// </summary>
		public PropertiesContainer Properties;
		protected XmlDocument _xmlDoc;

		/// <summary>
		/// Counter handing out the next leaf index in document order, reset to 0 before each build
		/// or renumbering.
		/// </summary>
		protected int _firstLeafIndex;
		/// <summary>
		/// Largest distance from the root to any leaf in branch-length units, kept up by
		/// BuildRecursiveTree.
		/// </summary>
		protected double _treeDepth;
		protected double _currTreeDepth;
		protected bool _isDepthComputed;
		/// <summary>
		/// Pixels per unit of branch length chosen so the shortest branch spans five circle radii;
		/// XScalingFactor is the scale actually used for layout, and XScalingDelta the step for the
		/// width methods.
		/// </summary>
		protected double NormalXScalingFactor;
		protected double XScalingDelta;
		protected double XScalingFactor;

		protected Vertex _rootVertex;
		/// <summary>
		/// Smallest positive length read from a branch node, starting at 100000.0 before each load.
		/// </summary>
		protected double _minBranchLength;
		/// <summary>
		/// Graphics on a fixed 300 by 300 bitmap; in this class it is only used to measure label
		/// text, and both are disposed in Dispose.
		/// </summary>
		protected Graphics _g;
		protected Bitmap _offScreenBitmap;

		protected ToolTip AnnotationTip;

		/// <summary>
		/// Checked and cleared by the mouse-down handler, which repaints only when it is true.
		/// </summary>
		public bool IsSelectionChanged = false;


		public InnerDendrogramControl()
		{
			_isDepthComputed = false;
			_treeIsCreated = false;
			// With double buffering, user painting and all painting in WM_PAINT, the control
			// paints itself without a separate background erase, which avoids flicker.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			_offScreenBitmap = new Bitmap(300, 300);
			_g = Graphics.FromImage(_offScreenBitmap);

			InitializeComponent();
			
			AnnotationTip = new ToolTip();

			// Tooltips appear 10 milliseconds after hover and stay up for 10 seconds.
			AnnotationTip.InitialDelay = 10;
			AnnotationTip.AutoPopDelay = 10000;
		}			

		/// <summary>
		/// Preconditions are a non-null Parent and an assigned Properties. The steps run in a fixed
		/// order: build the vertices, derive the normal scale from the shortest branch, measure
		/// labels in a first coordinate pass, compute the fit-to-width scale from those label
		/// widths, then lay out again with the final scale.
		/// </summary>
		public void LoadTree(string fileNameAndPath)
		{
			_treeIsCreated = false;
			_isDepthComputed = false;
			_rootVertex = null;
			// Dropping all handlers unsubscribes the previous tree's vertices so they no longer
			// draw or respond to the mouse.
			NodeDrawEvent = null;
			NodeMouseDownEvent = null;
			NodeMouseMoveEvent = null;

			// The control starts at its parent's size, which the first coordinate pass receives.
			Width = Parent.Width;
			Height = Parent.Height;

			_xmlDoc = new XmlDocument( ); 
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			_xmlDoc.XmlResolver = null;
			_xmlDoc.Load(fileNameAndPath);
			LoadProperties(_xmlDoc);
			XmlElement rootElement = _xmlDoc.DocumentElement;
			// Only the first node child of the document element is read as the root; properties
			// come from dnd/properties.
			XmlNode rootNode = rootElement.SelectSingleNode("node");

			// The root is always created as a Branch, labelled root until BuildRecursiveTree
			// replaces that from a label or id attribute.
			_rootVertex = new Branch(this, null, Properties);
			_rootVertex.ShowAnnotation = new Vertex.ShowAnnotationDelegate(ShowAnnotation);
			_rootVertex.Label = "root";

			NodeDrawEvent  += new DrawEventHandler(_rootVertex.Draw);
			NodeMouseDownEvent += new MouseEventHandler(_rootVertex.OnMouseDown);
			NodeMouseMoveEvent += new NodeMouseMoveHandler(_rootVertex.OnMouseMove);

			_firstLeafIndex = 0;
			// Starts high so any real positive branch length replaces it; if none is found, the
			// normal scale is computed against this value.
			_minBranchLength = 100000.0;
			_treeDepth = 0.0;

			BuildRecursiveTree(rootNode, _rootVertex, 0.0);
			_treeIsCreated = true;

			CalculateNormalXScalingFactor();
			XScalingFactor = NormalXScalingFactor;
			// Reset so the next pass records only the widest label of this tree, which the fit
			// calculation subtracts from the available width.
			Properties.LabelWidth = 0;

			ComputeRecursiveCoordinates(_rootVertex, Width, Height);

			double xScalingFactor = CalculateFitToWidthXScalingFactor(Parent.Width);
			XScalingFactor = xScalingFactor * NormalXScalingFactor;
			// Width steps are a tenth of the fitted scale, so ten IncreaseWidth calls roughly
			// double it.
			XScalingDelta = 0.1*XScalingFactor;

			// Second pass places the vertices with the fitted scale.
			ComputeRecursiveCoordinates(_rootVertex, Width, Height);
			ComputeNormalSize();
			
			NormalZoom();
			Invalidate();
		}

		/// <summary>
		/// Each child element of dnd/properties is optional, but once an element is present all of
		/// its attributes are read without checks, so a missing one throws. Numbers are parsed with
		/// the current culture, like the strings SaveProperties writes.
		/// </summary>
		public void LoadProperties(XmlDocument doc)
		{
			XmlNode xmlProperties = doc.SelectSingleNode("dnd/properties");
			if (xmlProperties != null)
			{
				XmlNode fontNode = xmlProperties.SelectSingleNode("font");
				if (fontNode != null)
				{
					double fontSize = double.Parse(fontNode.Attributes["size"].Value);
					string fontFamily = fontNode.Attributes["family"].Value;
					FontStyle fontStyle = FontStyle.Regular;
					bool isBold = bool.Parse(fontNode.Attributes["bold"].Value);
					bool isItalic = bool.Parse(fontNode.Attributes["italic"].Value);
					bool isStrikeOut = bool.Parse(fontNode.Attributes["strikeout"].Value);
					bool isUnderline = bool.Parse(fontNode.Attributes["underline"].Value);

					// The four flags are OR-ed into one FontStyle; for example bold and underline
					// give Bold | Underline.
					if (isBold)
					{
						fontStyle = fontStyle | FontStyle.Bold;
					}
					if (isItalic)
					{
						fontStyle = fontStyle | FontStyle.Italic;
					}
					if (isStrikeOut)
					{
						fontStyle = fontStyle | FontStyle.Strikeout;
					}
					if (isUnderline)
					{
						fontStyle = fontStyle | FontStyle.Underline;
					}
					Properties.LabelFont = new Font(fontFamily, (float)fontSize, fontStyle);
				}		

				XmlNode lineWidthNode = xmlProperties.SelectSingleNode("line_width");
				if (lineWidthNode != null)
				{
					Properties.LineWidth = int.Parse(lineWidthNode.Attributes["width"].Value);
				}

				XmlNode lineWidthSelectedNode = xmlProperties.SelectSingleNode("line_width_selected");
				if (lineWidthSelectedNode != null)
				{
					Properties.LineWidthSelected = int.Parse(lineWidthSelectedNode.Attributes["width"].Value);
				}

				XmlNode circleRadiusNode = xmlProperties.SelectSingleNode("circle_radius");
				if (circleRadiusNode != null)
				{
					Properties.CircleRadius = int.Parse(circleRadiusNode.Attributes["radius"].Value);
				}

				XmlNode drawSelectionBoxesNode = xmlProperties.SelectSingleNode("draw_selection_boxes");
				if (drawSelectionBoxesNode != null)
				{
					Properties.DrawSelectionBoxes = bool.Parse(drawSelectionBoxesNode.Attributes["val"].Value);
				}

				XmlNode lineColorNode = xmlProperties.SelectSingleNode("line_color");
				if (lineColorNode != null)
				{
					int r = int.Parse(lineColorNode.Attributes["r"].Value);
					int g = int.Parse(lineColorNode.Attributes["g"].Value);
					int b = int.Parse(lineColorNode.Attributes["b"].Value);
					// Color.FromArgb with three values gives an opaque color and throws if any
					// value is outside 0 to 255.
					Properties.LineColor = Color.FromArgb(r, g, b);
				}

				XmlNode lineColorSelectedNode = xmlProperties.SelectSingleNode("line_color_selected");
				if (lineColorSelectedNode != null)
				{
					int r = int.Parse(lineColorSelectedNode.Attributes["r"].Value);
					int g = int.Parse(lineColorSelectedNode.Attributes["g"].Value);
					int b = int.Parse(lineColorSelectedNode.Attributes["b"].Value);
					Properties.LineColorSelected = Color.FromArgb(r, g, b);
				}

				XmlNode bgColorNode = xmlProperties.SelectSingleNode("bg_color");
				if (bgColorNode != null)
				{
					int r = int.Parse(bgColorNode.Attributes["r"].Value);
					int g = int.Parse(bgColorNode.Attributes["g"].Value);
					int b = int.Parse(bgColorNode.Attributes["b"].Value);
					Properties.BgColor = Color.FromArgb(r, g, b);
				}
			}
		}

		/// <summary>
		/// Writes the same layout LoadTree reads: a dnd root holding a properties element and then
		/// the node tree, with the root vertex as its first node.
		/// </summary>
		public void SaveXml(string fileNameAndPath)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlProcessingInstruction xmlDec = xmlDoc.CreateProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
			xmlDoc.AppendChild(xmlDec);
			XmlElement rootNode = xmlDoc.CreateElement("dnd");
			xmlDoc.AppendChild(rootNode);
			XmlElement propertiesNode = xmlDoc.CreateElement("properties");
			rootNode.AppendChild(propertiesNode);
			SaveProperties(propertiesNode, xmlDoc);
			SaveNodes(_rootVertex, rootNode, xmlDoc);
			xmlDoc.Save(fileNameAndPath);
		}

		/// <summary>
		/// Writes every property element LoadProperties reads, with the same element and attribute
		/// names, so a saved file loads back with the same settings; booleans become True or False,
		/// which bool.Parse accepts.
		/// </summary>
		public void SaveProperties(XmlElement parentNode, XmlDocument xmlDoc)
		{
			XmlElement fontElement = xmlDoc.CreateElement("font");
			fontElement.SetAttribute("size", Properties.LabelFont.Size.ToString());
			fontElement.SetAttribute("family", Properties.LabelFont.FontFamily.Name);
			fontElement.SetAttribute("bold", Properties.LabelFont.Bold.ToString());
			fontElement.SetAttribute("italic", Properties.LabelFont.Italic.ToString());
			fontElement.SetAttribute("strikeout", Properties.LabelFont.Strikeout.ToString());
			fontElement.SetAttribute("underline", Properties.LabelFont.Underline.ToString());
			parentNode.AppendChild(fontElement);

			XmlElement lineWidthNode = xmlDoc.CreateElement("line_width");
			lineWidthNode.SetAttribute("width", Properties.LineWidth.ToString());
			parentNode.AppendChild(lineWidthNode);

			XmlElement lineWidthSelectedNode = xmlDoc.CreateElement("line_width_selected");
			lineWidthSelectedNode.SetAttribute("width", Properties.LineWidthSelected.ToString());
			parentNode.AppendChild(lineWidthSelectedNode);

			XmlElement circleRadiusNode = xmlDoc.CreateElement("circle_radius");
			circleRadiusNode.SetAttribute("radius", Properties.CircleRadius.ToString());
			parentNode.AppendChild(circleRadiusNode);

			XmlElement drawSelectionBoxesNode = xmlDoc.CreateElement("draw_selection_boxes");
			drawSelectionBoxesNode.SetAttribute("val", Properties.DrawSelectionBoxes.ToString());
			parentNode.AppendChild(drawSelectionBoxesNode);

			XmlElement lineColorNode = xmlDoc.CreateElement("line_color");
			string r = Properties.LineColor.R.ToString();
			string g = Properties.LineColor.G.ToString();
			string b = Properties.LineColor.B.ToString();
			lineColorNode.SetAttribute("r", r);
			lineColorNode.SetAttribute("g", g);
			lineColorNode.SetAttribute("b", b);
			parentNode.AppendChild(lineColorNode);

			XmlElement lineColorSelectedNode = xmlDoc.CreateElement("line_color_selected");
			r = Properties.LineColorSelected.R.ToString();
			g = Properties.LineColorSelected.G.ToString();
			b = Properties.LineColorSelected.B.ToString();
			lineColorSelectedNode.SetAttribute("r", r);
			lineColorSelectedNode.SetAttribute("g", g);
			lineColorSelectedNode.SetAttribute("b", b);
			parentNode.AppendChild(lineColorSelectedNode);

			XmlElement bgColorNode = xmlDoc.CreateElement("bg_color");
			r = Properties.BgColor.R.ToString();
			g = Properties.BgColor.G.ToString();
			b = Properties.BgColor.B.ToString();
			bgColorNode.SetAttribute("r", r);
			bgColorNode.SetAttribute("g", g);
			bgColorNode.SetAttribute("b", b);
			parentNode.AppendChild(bgColorNode);
		}

		/// <summary>
		/// Writes one node element per vertex in pre-order, nesting children inside their parent so
		/// BuildRecursiveTree rebuilds the same shape; the annotation element is written only when
		/// its text is non-empty.
		/// </summary>
		public void SaveNodes(Vertex treeNode, XmlElement parentNode, XmlDocument xmlDoc)
		{
			XmlElement node = xmlDoc.CreateElement("node");
			node.SetAttribute("id", treeNode.UnirefID);
			node.SetAttribute("label", treeNode.Label);
			// Length is written for every vertex, including the root, whose length
			// BuildRecursiveTree reads for a branch only to update the shortest branch length.
			node.SetAttribute("length", treeNode.DistToParent.ToString());
			node.SetAttribute("selected", treeNode.IsSelected.ToString());

			string r = treeNode.ColorSelected.R.ToString();
			string g = treeNode.ColorSelected.G.ToString();
			string b = treeNode.ColorSelected.B.ToString();
			node.SetAttribute("r", r);
			node.SetAttribute("g", g);
			node.SetAttribute("b", b);

			if (treeNode.AnnotationString != "")
			{
				XmlElement annotation = xmlDoc.CreateElement("annotation");
				annotation.InnerText = treeNode.AnnotationString;
				node.AppendChild(annotation);
			}

			parentNode.AppendChild(node);

			ArrayList childrenArray = treeNode.ChildrenArray;
			foreach (Vertex child in childrenArray)
			{
				SaveNodes(child, node, xmlDoc);
			}
		}

		/// <summary>
		/// Re-lays out the whole tree after a label change, since the widest label sets the drawing
		/// width.
		/// </summary>
		public void UpdateLabel(string label)
		{
			ComputeRecursiveCoordinates(_rootVertex, Width, Height);
			ComputeNormalSize();
			// ComputeCoordinates resets LabelWidth and measures again; the second
			// ComputeNormalSize then replaces the NormalWidth it set from the control width.
			ComputeCoordinates();
			ComputeNormalSize();
			NormalZoom();
			UpdateSize();
			Invalidate();
		}

		public void RecalculateTreeCoordinates()
		{
			ComputeRecursiveCoordinates(_rootVertex, Width, Height);
		}


		/// <summary>
		/// Recomputes the scale so the deepest leaf plus the widest label fit within the parent
		/// width minus padding on both sides, then re-lays out at zoom 1.
		/// </summary>
		public void FitToWidth()
		{
			double xScalingFactor = CalculateFitToWidthXScalingFactor(Parent.Width);
			XScalingFactor = xScalingFactor * NormalXScalingFactor;
			XScalingDelta = 0.1*XScalingFactor;
			ComputeRecursiveCoordinates(_rootVertex, Width, Height);
			ComputeNormalSize();

			ComputeCoordinates();
			ComputeNormalSize();
			NormalZoom();
			UpdateSize();
			Invalidate();
		}

		/// <summary>
		/// Example: a circle radius of 4 and a shortest branch of 0.5 give 40 pixels per unit, so
		/// that branch spans 20 pixels.
		/// </summary>
		protected void CalculateNormalXScalingFactor()
		{
			NormalXScalingFactor = 5*Properties.CircleRadius/ _minBranchLength;
		}

		protected double CalculateFitToWidthXScalingFactor(int width)
		{
			// Example: width 800, padding 20 and labels 100 wide leave 660 pixels; with depth 3
			// and a normal scale of 40 the factor is 660 / 120 = 5.5, so the final scale 220 draws
			// depth 3 across 660 pixels. A depth of zero gives a non-finite result from this
			// floating-point division.
			double factor =(double)(width - 2 * Properties.Padding- Properties.LabelWidth)/(_treeDepth*NormalXScalingFactor);
			return factor;
		}


		public void ComputeNormalSize()
		{
			if (!_treeIsCreated)
			{
				return;
			}
			// Each leaf gets one row of font height plus spacing; for example 3 leaves, font
			// height 13, spacing 4 and padding 20 give 40 + 3 × 17 = 91 pixels.
			Properties.NormalHeight = 2 * Properties.Padding + _rootVertex.NoOfLeaves 
				* (Properties.LabelFont.Height + Properties.VertDistBwLeaves);

			// Width is the deepest leaf's x offset plus room for the widest label and padding on
			// both sides.
			Properties.NormalWidth = (int)(XScalingFactor*_treeDepth +  Properties.LabelWidth + 2 * Properties.Padding);
		}

		/// <summary>
		/// Lays out again from a zero label width, then sizes the control with the zoom field.
		/// Callers in this class follow with ComputeNormalSize, which overwrites NormalWidth with
		/// the layout width.
		/// </summary>
		public void ComputeCoordinates()
		{
			if (!_treeIsCreated)
			{
				return;
			}

			Properties.LabelWidth = 0;

			ComputeRecursiveCoordinates(_rootVertex, Width, Height);

			Properties.NormalHeight = 2 * Properties.Padding + _rootVertex.NoOfLeaves 
				* (Properties.LabelFont.Height + Properties.VertDistBwLeaves);
			Properties.NormalWidth = Width;

			Height = (int)(Properties.NormalHeight * ZoomFactor);
			Width =  (int)(Properties.NormalWidth  * ZoomFactor);
		}

		/// <summary>
		/// Summary a subtree returns to its parent during a build or renumbering: its leaf count,
		/// the lowest leaf index in it, and the distance value taken from its first child.
		/// </summary>
		public struct LeafStats
		{
			public int NoOfLeaves;
			public int FirstLeafIndex;
			public double DistFromLeaves;
		}

		/// <summary>
		/// Copies the node's attributes onto the vertex, then either builds its children or, for a
		/// leaf, hands out the next leaf index and records depth. Leaves are numbered in document
		/// order, so for a root with a leaf A and a branch B holding leaves C and D, A gets 0, C 1,
		/// D 2, B has 2 leaves starting at 1, and the root 3 starting at 0. LoadTree resets
		/// _firstLeafIndex, _minBranchLength and _treeDepth before calling it.
		/// </summary>
		public LeafStats BuildRecursiveTree(XmlNode xmlNode, Vertex treeNode, double distFromRoot)
		{
			// examine ' selected ' attribute
			if (xmlNode.Attributes["selected"] != null)
			{
				treeNode.IsSelected = bool.Parse(xmlNode.Attributes["selected"].Value);
			}

			if (xmlNode.Attributes["r"] != null 
				&& xmlNode.Attributes["g"] != null 
				&& xmlNode.Attributes["b"] != null)
			{
				int r = int.Parse(xmlNode.Attributes["r"].Value);
				int g = int.Parse(xmlNode.Attributes["g"].Value);
				int b = int.Parse(xmlNode.Attributes["b"].Value);
				Color nodeColor = Color.FromArgb(r, g, b);
				treeNode.ColorSelected = nodeColor;
			}

			if (xmlNode.Attributes["id"] != null)
			{
				treeNode.UnirefID = xmlNode.Attributes["id"].Value;
			}

			// The label falls back to the id when no label attribute exists; with neither, the
			// vertex keeps its existing label.
			if (xmlNode.Attributes["label"] != null)
			{
				treeNode.Label = xmlNode.Attributes["label"].Value;
			}
			else if (xmlNode.Attributes["id"] != null)
			{
				treeNode.Label = xmlNode.Attributes["id"].Value;
			}

			// examine ' annotation ' element
			XmlNode annotationElement = xmlNode.SelectSingleNode("annotation");
			if (annotationElement != null)
			{
				treeNode.AnnotationString = annotationElement.InnerText;
			}

			Vertex child = null;
			LeafStats childLeafStats = new LeafStats();

			XmlNodeList nodeList = xmlNode.SelectNodes("node");
			if (nodeList.Count != 0)  //branch
			{
				// This value is only used to lower the shortest branch length; the vertex's own
				// DistToParent was set by its parent's loop.
				double distToParent = 10000000;

				if (xmlNode.Attributes["length"] != null)
				{
					distToParent = double.Parse(xmlNode.Attributes["length"].Value);
					if (distToParent > 0)
					{
						if (distToParent < _minBranchLength)
						{
							_minBranchLength = distToParent;
						}
					}
				}
				int childNo = 0;

				foreach (XmlNode xmlChildNode in nodeList)
				{
					// A child is a Leaf when it has no node children of its own, matching the
					// branch and leaf split below.
					XmlNodeList testChildNodeList = xmlChildNode.SelectNodes("node");
					if (testChildNodeList.Count == 0)
					{
						child = new Leaf(this, treeNode, Properties);
					}
					else
					{
						child = new Branch(this, treeNode, Properties);
					}

					// Subscribing here, before the recursive call, keeps the event order parent
					// first.
					this.NodeDrawEvent  += new DrawEventHandler(child.Draw);
					this.NodeMouseDownEvent += new MouseEventHandler(child.OnMouseDown);
					this.NodeMouseMoveEvent += new NodeMouseMoveHandler(child.OnMouseMove);
					child.ShowAnnotation = new Vertex.ShowAnnotationDelegate(ShowAnnotation);

					// A missing length counts as 1 and a zero or negative one as 0, so a distance
					// is never negative.
					if (xmlChildNode.Attributes["length"] != null)
					{
						double childDist = double.Parse(xmlChildNode.Attributes["length"].Value);
						if (childDist > 0)
						{
							child.DistToParent = childDist;
						}
						else
						{
							child.DistToParent = 0;
						}
					}
					else
					{
						child.DistToParent = 1;
					}
					treeNode.ChildrenArray.Add(child);

					// Distance from the root accumulates down the recursion and becomes a leaf's
					// depth candidate.
					double distFromRootToChild = distFromRoot + child.DistToParent;
					LeafStats leafStats = BuildRecursiveTree(xmlChildNode, child, distFromRootToChild);
					int childNoOfLeaves = leafStats.NoOfLeaves;
					int childFirstLeafIndex = leafStats.FirstLeafIndex;
					treeNode.NoOfLeaves += childNoOfLeaves;

					// The branch's first leaf index is the minimum over its children, combined
					// with whatever value the vertex held before.
					treeNode.FirstLeafIndex = MinInt(treeNode.FirstLeafIndex, childFirstLeafIndex);

					// Only the first child's distance from leaves is added to this branch.
					if (childNo == 0)
					{
						treeNode.DistFromLeaves += leafStats.DistFromLeaves;
					}
					childNo++;
				}
				childLeafStats.FirstLeafIndex = treeNode.FirstLeafIndex;
				childLeafStats.NoOfLeaves = treeNode.NoOfLeaves;
				childLeafStats.DistFromLeaves = treeNode.DistFromLeaves;
			}
			else     // leaf
			{
				treeNode.NoOfLeaves = 1;
				treeNode.FirstLeafIndex = _firstLeafIndex ;

				childLeafStats.NoOfLeaves = 1;
				childLeafStats.FirstLeafIndex = _firstLeafIndex ;
				childLeafStats.DistFromLeaves = 0;

				// Advancing the shared counter gives the next leaf visited the next index.
				_firstLeafIndex++;
				_currTreeDepth = distFromRoot;

				if (_currTreeDepth > _treeDepth)
				{
					_treeDepth = _currTreeDepth;
				}
			}
			return childLeafStats;
		}

		/// <summary>
		/// Renumbers every leaf in child order and recounts leaves for all branches, for use after
		/// the vertex graph has changed.
		/// </summary>
		public void RecalculateLeafIndex()
		{
			_firstLeafIndex = 0;
			_rootVertex.NoOfLeaves = 0;
			CalculateRecursiveLeafIndex(_rootVertex);
		}

		/// <summary>
		/// Same numbering as the build, but it walks ChildrenArray instead of XML and leaves
		/// DistFromLeaves untouched.
		/// </summary>
		public LeafStats CalculateRecursiveLeafIndex(Vertex node)
		{
			LeafStats leafStats = new LeafStats();
			if (node.ChildrenArray.Count != 0)
			{
				// A branch's FirstLeafIndex is reset before the minimum is taken, so no old
				// smaller value carries over.
				node.NoOfLeaves = 0;
				node.FirstLeafIndex = int.MaxValue;

				foreach (Vertex child in node.ChildrenArray)
				{
					LeafStats childLeafStats = CalculateRecursiveLeafIndex(child);
					int childNoOfLeaves = childLeafStats.NoOfLeaves;
					int childFirstLeafIndex = childLeafStats.FirstLeafIndex;
					node.NoOfLeaves += childNoOfLeaves;
					node.FirstLeafIndex = MinInt(node.FirstLeafIndex, childFirstLeafIndex);
				}
				leafStats.FirstLeafIndex = node.FirstLeafIndex;
				leafStats.NoOfLeaves = node.NoOfLeaves;
			}
			else
			{
				node.NoOfLeaves = 1;
				node.FirstLeafIndex = _firstLeafIndex;

				leafStats.NoOfLeaves = 1;
				leafStats.FirstLeafIndex = _firstLeafIndex;
				_firstLeafIndex++;
			}
			return leafStats;
		}

		public struct XYCoords
		{
			public double x;
			public double y;
		}

		/// <summary>
		/// Sets StartX and StartY on every vertex in a subtree and returns the given vertex's
		/// position. Each branch sets its own StartX before recursing, because its children add
		/// their scaled DistToParent to it. Leaves sit in rows by leaf index, and a branch sits
		/// vertically midway between its highest and lowest child.
		/// </summary>
		public XYCoords ComputeRecursiveCoordinates(Vertex node, int width, int height)
		{
			XYCoords xyCoords;
			xyCoords.x = 0;
			xyCoords.y = 0;

			if (!_treeIsCreated)
			{
				return xyCoords;
			}


			if (node.ChildrenArray.Count != 0)     // BRANCH
			{
				if (node.Parent != null)
				{
					node.StartX = node.Parent.StartX + node.DistToParent * XScalingFactor ;
					xyCoords.x = node.Parent.StartX + node.DistToParent * XScalingFactor ;
				}
				else
				{
					// The root starts at the left padding.
					xyCoords.x = Properties.Padding;
					node.StartX = Properties.Padding;
				}

				// Start values chosen so the first child replaces both bounds.
				double minY = 100000000000.0d;
				double maxY = 0.0d;

				foreach (Vertex child in node.ChildrenArray)
				{
					XYCoords childCoords = ComputeRecursiveCoordinates(child, width, height);
					double childY = childCoords.y;
					if (childY < minY)
					{
						minY = childY;
					}
					if (childY > maxY)
					{
						maxY = childY;
					}
				}

				// Example: children at y 28.5 and 62.5 put the branch at 45.5.
				node.StartY = (minY + maxY) / 2.0;
				xyCoords.y = node.StartY;
				return xyCoords;
			}
			else                                    // LEAF
			{
				double leafHeight = Properties.LabelFont.Height + Properties.VertDistBwLeaves;

				// Example: font height 13 and spacing 4 make rows of 17 pixels; leaf index 2 with
				// padding 20 gives 34 + 20 + 8.5 = 62.5, the row's center.
				node.StartY = node.FirstLeafIndex*leafHeight + Properties.Padding + leafHeight/2.0;
				node.StartX = node.Parent.StartX + node.DistToParent*XScalingFactor;

				xyCoords.x = node.StartX;
				xyCoords.y = node.StartY;

				// LabelWidth only grows here, so callers reset it to 0 before a pass that should
				// measure afresh.
				SizeF textSize = _g.MeasureString(node.Label, Properties.LabelFont);
				if (textSize.Width > Properties.LabelWidth)
				{
					Properties.LabelWidth = (int)textSize.Width;
				}
				return xyCoords;
			}
		}

		protected int MinInt(int a, int b) 
		{
			if (a < b)
			{
				return a;
			}
			else
			{
				return b;
			}
		}
		protected int MaxInt(int a, int b) 
		{
			if (a > b)
			{
				return a;
			}
			else
			{
				return b;
			}
		}

		/// <summary>
		/// Also releases the measuring Graphics and its bitmap created in the constructor.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				_g.Dispose();
				_offScreenBitmap.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Puts the control back into the unbuilt state, so painting shows only the parent's back
		/// color and the mouse handlers return early; the vertices stay referenced until the next
		/// load.
		/// </summary>
		public void Reset()
		{
			_treeIsCreated = false;
			Invalidate();
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.AutoScroll = true;
			this.Name = "DendrogramControl";
			this.Size = new System.Drawing.Size(224, 200);
			this.Resize += new System.EventHandler(this.DendrogramControl_Resize);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.DendrogramControl_Paint);
			this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.DendrogramControl_MouseWheel);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DendrogramControl_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.InnerDendrogramControl_MouseMove);
		}
		#endregion

		/// <summary>
		/// Fills the zoomed drawing area, draws the optional frame, then lets each vertex draw
		/// itself through NodeDrawEvent on the same Graphics.
		/// </summary>
		private void DendrogramControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (this.Properties == null)
			{
				return;
			}

			int offscreenWidth = (int)(Properties.NormalWidth*Properties.ZoomFactor);
			int offscreenHeight = (int)(Properties.NormalHeight*Properties.ZoomFactor);

			Graphics g = e.Graphics;

			// Before a tree exists, only the area is filled with the parent's back color.
			if (!_treeIsCreated)
			{
				Color bgColor = this.Parent.BackColor;
				SolidBrush solidBrush = new SolidBrush(bgColor);
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				g.FillRectangle(solidBrush, 0, 0, offscreenWidth, offscreenHeight);
				solidBrush.Dispose();
				return;
			}

			SolidBrush solidBrush2 = new SolidBrush(Properties.BgColor);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			g.FillRectangle(solidBrush2, 0, 0, offscreenWidth, offscreenHeight);
			solidBrush2.Dispose();

			if (Properties.DrawFrame)
			{
				Pen framePen = new Pen(Properties.FrameColor);
				// One pixel is subtracted so the right and bottom edges of the frame fall inside
				// the filled area.
				g.DrawRectangle(framePen, 0, 0, offscreenWidth-1, offscreenHeight-1);
				framePen.Dispose();
			}

			RaiseNodeDrawEvent(e.Graphics, offscreenWidth, offscreenHeight);
		}

		/// <summary>
		/// Passes the zoomed width and height along with the Graphics to every subscribed vertex.
		/// </summary>
		protected void RaiseNodeDrawEvent(Graphics g, int width, int height)
		{
			if (NodeDrawEvent != null)
			{
				DendrogramEventArgs ea = new DendrogramEventArgs();
				ea.g = g;
				ea.width = width;
				ea.height = height;
				NodeDrawEvent(this, ea);
			}
		}

		private void DendrogramControl_Resize(object sender, System.EventArgs e)
		{
			if (!_treeIsCreated)
			{
				return;
			}
			Invalidate();
		}

		/// <summary>
		/// The wheel only zooms while Alt is held. A standard notch of 120 changes the zoom by 0.1,
		/// and the result is clamped between 1.0 and 5.0 before the control is resized.
		/// </summary>
		private void DendrogramControl_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!_treeIsCreated)
			{
				return;
			}
			if ((Control.ModifierKeys & Keys.Alt) != 0)            // zooming with alt key
			{
				double zoomDelta = (double)e.Delta/1200;
				Properties.ZoomFactor += zoomDelta;

				if (Properties.ZoomFactor < 1.0) 
				{
					Properties.ZoomFactor = 1.0;
				}
				if (Properties.ZoomFactor > 5.0) 
				{
					Properties.ZoomFactor = 5.0;
				}

				Width  =  (int)(Properties.NormalWidth  * Properties.ZoomFactor);
				Height =  (int)(Properties.NormalHeight * Properties.ZoomFactor);
			}
		}

		/// <summary>
		/// Resets zoom to 1, sizing the control to the unzoomed drawing.
		/// </summary>
		public void NormalZoom()
		{
			Properties.ZoomFactor = 1.0;
			Width  =  (int)(Properties.NormalWidth  * Properties.ZoomFactor);
			Height =  (int)(Properties.NormalHeight * Properties.ZoomFactor);
		}

		/// <summary>
		/// Each step adds 0.25, up to 5.0; DecreaseZoom mirrors this down to 1.0. Only the control
		/// size changes; vertex coordinates are not recomputed here.
		/// </summary>
		public void IncreaseZoom()
		{
			if (!_treeIsCreated)
			{
				return;
			}
			Properties.ZoomFactor += 0.25;
			if (Properties.ZoomFactor > 5.0) 
			{
				Properties.ZoomFactor = 5.0;
			}
			Width  =  (int)(Properties.NormalWidth  * Properties.ZoomFactor);
			Height =  (int)(Properties.NormalHeight * Properties.ZoomFactor);
		}

		public void DecreaseZoom()
		{
			if (!_treeIsCreated)
			{
				return;
			}
			Properties.ZoomFactor -= 0.25;
			if (Properties.ZoomFactor < 1.0) 
			{
				Properties.ZoomFactor = 1.0;
			}
			Width  =  (int)(Properties.NormalWidth  * Properties.ZoomFactor);
			Height =  (int)(Properties.NormalHeight * Properties.ZoomFactor);
		}

		/// <summary>
		/// Broadcasts the click to every vertex, then repaints once if IsSelectionChanged was set
		/// during that broadcast or earlier, and clears it.
		/// </summary>
		private void DendrogramControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!_treeIsCreated)
			{
				return;
			}
			if (NodeMouseDownEvent != null)
			{
				NodeMouseDownEvent(sender, e);
			}

			if (IsSelectionChanged)
			{
				Invalidate();
				IsSelectionChanged = false;
			}
		}

		/// <summary>
		/// Row spacing grows by 5 pixels, capped at 100; DecreaseHeight shrinks it by 5 down to 1.
		/// Both re-lay out and resize.
		/// </summary>
		public void IncreaseHeight()
		{
			if (!_treeIsCreated)
			{
				return;
			}
			Properties.VertDistBwLeaves += 5;
			if (Properties.VertDistBwLeaves > 100)
			{
				Properties.VertDistBwLeaves = 100;
			}
			ComputeCoordinates();
			ComputeNormalSize();
			UpdateSize();
			Invalidate();
		}

		public void DecreaseHeight()
		{
			if (!_treeIsCreated)
			{
				return;
			}
			Properties.VertDistBwLeaves -= 5;
			if (Properties.VertDistBwLeaves < 1)
			{
				Properties.VertDistBwLeaves = 1;
			}
			ComputeCoordinates();
			ComputeNormalSize();
			UpdateSize();
			Invalidate();
		}

		public void IncreaseWidth()
		{
			if (!_treeIsCreated)
			{
				return;
			}
			XScalingFactor += this.XScalingDelta;
			// XScalingDelta is a tenth of the scale set at load or fit, so the width stays between
			// a tenth (the lower bound in DecreaseWidth) and ten times that scale.
			if (XScalingFactor > 100*this.XScalingDelta)
			{
				XScalingFactor = 100*this.XScalingDelta;
			}

			ComputeCoordinates();
			ComputeNormalSize();
			UpdateSize();
		}

		/// <summary>
		/// Example: a fitted scale of 220 gives steps of 22, so the scale moves 220, 198, 176 and
		/// so on, stopping at 22.
		/// </summary>
		public void DecreaseWidth()
		{
			if (!_treeIsCreated)
			{
				return;
			}
			XScalingFactor -= this.XScalingDelta;
			if (XScalingFactor < this.XScalingDelta)
			{
				XScalingFactor = this.XScalingDelta;
			}

			ComputeCoordinates();
			ComputeNormalSize();
			UpdateSize();
		}

		/// <summary>
		/// Restores the scale derived from the shortest branch and a row spacing of 4, then re-lays
		/// out and resizes.
		/// </summary>
		public void NormalScaling()
		{
			XScalingFactor = NormalXScalingFactor;
			Properties.VertDistBwLeaves = 4;

			ComputeCoordinates();
			ComputeNormalSize();
			UpdateSize();
		}

		/// <summary>
		/// Sizes the control to the normal drawing scaled by the current Properties zoom.
		/// </summary>
		public void UpdateSize()
		{
			Width  =  (int)(Properties.NormalWidth  * Properties.ZoomFactor);
			Height =  (int)(Properties.NormalHeight * Properties.ZoomFactor);
		}

		/// <summary>
		/// Re-lays out after the label font changed, since row height and label widths both depend
		/// on it.
		/// </summary>
		public void ChangeFont()
		{
			if (!_treeIsCreated)
			{
				return;
			}
			ComputeCoordinates();
			ComputeNormalSize();
			UpdateSize();
			Invalidate();
		}

		/// <summary>
		/// Forwards mouse movement to every vertex with this control as sender, whereas mouse-down
		/// passes on the sender it received.
		/// </summary>
		private void InnerDendrogramControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!_treeIsCreated)
			{
				return;
			}
			if (NodeMouseMoveEvent != null)
			{
				NodeMouseMoveEvent(this, e);
			}
		}

		/// <summary>
		/// Handed to every vertex as its ShowAnnotation delegate; the tooltip text is set for the
		/// whole control rather than per vertex.
		/// </summary>
		protected void ShowAnnotation(string text)
		{
			AnnotationTip.SetToolTip(this, text);
		}

		/// <summary>
		/// Runs the same painting as the Paint handler on the Graphics inside the given
		/// PaintEventArgs.
		/// </summary>
		public void Capture(object sender, PaintEventArgs e)
		{
			DendrogramControl_Paint(sender, e);
		}
	}


	/// <summary>
	/// Carries the Graphics to draw on and the zoomed drawing size to each vertex's Draw handler.
	/// </summary>
	public class DendrogramEventArgs: EventArgs
	{
		// width and height of all the drawn nodes
		public Graphics g;
		public int width;
		public int height;


		public DendrogramEventArgs()
		{
		}
	}
}
