/*
 * Checks the dendrogram control: conversion of Newick .dnd files to .dndxml, loading and saving
 * that XML, and selection by mouse click. It also covers the toolbar's zoom, height, width, fit
 * and distance buttons, and export to PNG. Each test gets its own folder named after it and a
 * shown 600x400 form holding the control, closed in TearDown. Private parts are reached by
 * reflection: the inner drawing control by name, its root vertex from a non-public field, and the
 * toolbar and mouse handlers through their protected On methods. Toolbar buttons are addressed by
 * index, so their order matters to these tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using NUnit.Framework;
using TALLENEX.Controls.DndControl;

namespace TreeViewer2.Tests
{
	[TestFixture]
	public class DndControlTest
	{
		/// <summary>
		/// seqA and seqC sit under an inner node of length 0.2, and seqC has a negative branch
		/// length. Line breaks fall between tokens, so the parser must skip them.
		/// </summary>
		const string Newick = "(\n(\nseqA:0.10000,\nseqC:-0.04545)\n:0.20000,\nseqB:0.30000,\nseqD:0.03030);\n";
		const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

		string _dir;
		Form _form;
		DndControl _dnd;

		[SetUp]
		public void Init()
		{
			// A folder per test keeps each test's .dnd, .dndxml and FASTA files apart.
			_dir = Path.Combine(TestContext.CurrentContext.TestDirectory, "dnd_" + TestContext.CurrentContext.Test.Name);
			Directory.CreateDirectory(_dir);
			_form = new Form();
			_form.ClientSize = new Size(600, 400);
			_dnd = new DndControl();
			_dnd.Dock = DockStyle.Fill;
			_form.Controls.Add(_dnd);
			// The form is shown so the control has a handle and a real size before trees are
			// loaded and painted.
			_form.Show();
		}

		[TearDown]
		public void TearDown()
		{
			_form.Close();
			_form.Dispose();
		}

		string WriteDnd(string name, string newick)
		{
			string file = Path.Combine(_dir, name + ".dnd");
			File.WriteAllText(file, newick);
			return file;
		}

		/// <summary>
		/// ConvertToXml writes its result beside the input with the .dndxml extension, which is
		/// read back here.
		/// </summary>
		XmlDocument Convert(string dndFile)
		{
			new Tree().ConvertToXml(dndFile);
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.ChangeExtension(dndFile, ".dndxml"));
			return doc;
		}

		InnerDendrogramControl Inner
		{
			get { return (InnerDendrogramControl)_dnd.Controls.Find("innerDendrogramControl1", true)[0]; }
		}

		Vertex Root
		{
			get { return (Vertex)typeof(InnerDendrogramControl).GetField("_rootVertex", Hidden).GetValue(Inner); }
		}

		void PressToolButton(int index)
		{
			ToolBar toolBar = (ToolBar)_dnd.Controls.Find("toolBar1", true)[0];
			// OnButtonClick is protected, so the click is invoked by reflection with the button at
			// the given index.
			typeof(ToolBar).GetMethod("OnButtonClick", Hidden).Invoke(toolBar, new object[] { new ToolBarButtonClickEventArgs(toolBar.Buttons[index]) });
		}

		void ClickOn(Vertex vertex)
		{
			double zoom = _dnd.Properties.ZoomFactor;
			// Vertex positions are unzoomed, so they are scaled by ZoomFactor to give pixel
			// coordinates. The press lands 2 units right of the vertex start.
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, (int)((vertex.StartX + 2) * zoom), (int)(vertex.StartY * zoom), 0);
			typeof(Control).GetMethod("OnMouseDown", Hidden).Invoke(Inner, new object[] { e });
		}

		[Test]
		public void ConvertsClustalTreeWithFastaAnnotations()
		{
			// The headers differ on purpose: seqC has no description, seqD has a space after the
			// marker, and seqE is not in the tree.
			File.WriteAllText(Path.Combine(_dir, "set.fasta"), ">seqA protein alpha\nMKT\n>seqB beta\nMKA\n>seqC\nMKC\n> seqD delta\nMKD\n> seqE\nMKE\n");
			XmlDocument doc = Convert(WriteDnd("set", Newick));

			// Only leaves carry an id, so four id nodes show that seqE from the FASTA added no
			// node.
			XmlNodeList leaves = doc.SelectNodes("//node[@id]");
			Assert.AreEqual(4, leaves.Count);
			XmlElement seqA = (XmlElement)doc.SelectSingleNode("/dnd/node/node/node[@id='seqA']");
			Assert.AreEqual("seqA", seqA.GetAttribute("label"));
			Assert.AreEqual("0.10000", seqA.GetAttribute("length"));
			// An annotation is the header up to and including the id, then CR LF, then the rest of
			// the header. The leading space of seqD is kept. With no description, as for seqC,
			// only the id is stored.
			Assert.AreEqual(">seqA\r\nprotein alpha", seqA.SelectSingleNode("annotation").InnerText);
			Assert.AreEqual("-0.04545", ((XmlElement)doc.SelectSingleNode("//node[@id='seqC']")).GetAttribute("length"));
			Assert.AreEqual("seqC", doc.SelectSingleNode("//node[@id='seqC']/annotation").InnerText);
			Assert.AreEqual("> seqD\r\ndelta", doc.SelectSingleNode("//node[@id='seqD']/annotation").InnerText);
			// node[1] is the root's first child, the inner node; its 0.20000 comes from the
			// :0.20000 after the closing bracket.
			Assert.AreEqual("0.20000", ((XmlElement)doc.SelectSingleNode("/dnd/node/node[1]")).GetAttribute("length"));

			_dnd.LoadXmlTree(Path.Combine(_dir, "set.dndxml"));
			Assert.AreEqual(4, Root.NoOfLeaves);
			Vertex seqCVertex = (Vertex)((Vertex)Root.ChildrenArray[0]).ChildrenArray[1];
			// The XML keeps -0.04545, yet the loaded seqC vertex has DistToParent 0, so the
			// negative length is set to zero on load rather than during conversion.
			Assert.AreEqual(0.0, seqCVertex.DistToParent);
		}

		[Test]
		public void ConvertsWithoutFastaAndRejectsMalformedNewick()
		{
			XmlDocument doc = Convert(WriteDnd("plain", "(x:1,y:2);"));
			Assert.AreEqual("x", doc.SelectSingleNode("//node[@id='x']/annotation").InnerText);
			Assert.AreEqual("y", doc.SelectSingleNode("//node[@id='y']/annotation").InnerText);
			doc = Convert(WriteDnd("rooted", "(x:1,y:2):0.5;"));
			// A length after the outermost bracket is placed on the root node.
			Assert.AreEqual("0.5", ((XmlElement)doc.SelectSingleNode("/dnd/node")).GetAttribute("length"));
			Assert.AreEqual("2", ((XmlElement)doc.SelectSingleNode("//node[@id='y']")).GetAttribute("length"));

			// An unclosed tree makes the conversion throw; Assert.Catch accepts any exception
			// type.
			Assert.Catch(delegate { Convert(WriteDnd("bad", "(x:1,y")); });
		}

		[Test]
		public void SaveXmlKeepsPropertiesSelectionColoursAndAnnotations()
		{
			string file = Path.Combine(_dir, "in.dndxml");
			// Each display property gets a non-default value so SaveXml has to write each one
			// back. The font family is taken from the system default font so it exists on the
			// machine.
			File.WriteAllText(file, "<dnd><properties><font size='10' family='" + SystemFonts.DefaultFont.FontFamily.Name
				+ "' bold='True' italic='False' strikeout='False' underline='False' />"
				+ "<line_width width='2' /><line_width_selected width='3' /><circle_radius radius='4' />"
				+ "<draw_selection_boxes val='False' /><line_color r='1' g='2' b='3' />"
				+ "<line_color_selected r='4' g='5' b='6' /><bg_color r='7' g='8' b='9' /></properties>"
				+ "<node id='root'><node id='a' label='A' length='1' selected='True' r='10' g='20' b='30'><annotation>note a</annotation></node>"
				+ "<node id='b' label='B' length='2' /></node></dnd>");

			_dnd.LoadXmlTree(file);
			string saved = Path.Combine(_dir, "out.dndxml");
			_dnd.SaveXml(saved);

			XmlDocument doc = new XmlDocument();
			doc.Load(saved);
			XmlElement font = (XmlElement)doc.SelectSingleNode("/dnd/properties/font");
			Assert.AreEqual("10", font.GetAttribute("size"));
			Assert.AreEqual("True", font.GetAttribute("bold"));
			Assert.AreEqual("2", ((XmlElement)doc.SelectSingleNode("/dnd/properties/line_width")).GetAttribute("width"));
			Assert.AreEqual("3", ((XmlElement)doc.SelectSingleNode("/dnd/properties/line_width_selected")).GetAttribute("width"));
			Assert.AreEqual("4", ((XmlElement)doc.SelectSingleNode("/dnd/properties/circle_radius")).GetAttribute("radius"));
			Assert.AreEqual("False", ((XmlElement)doc.SelectSingleNode("/dnd/properties/draw_selection_boxes")).GetAttribute("val"));
			Assert.AreEqual("9", ((XmlElement)doc.SelectSingleNode("/dnd/properties/bg_color")).GetAttribute("b"));
			Assert.AreEqual("5", ((XmlElement)doc.SelectSingleNode("/dnd/properties/line_color_selected")).GetAttribute("g"));
			XmlElement a = (XmlElement)doc.SelectSingleNode("/dnd/node/node[@id='a']");
			Assert.AreEqual("A", a.GetAttribute("label"));
			Assert.AreEqual("True", a.GetAttribute("selected"));
			Assert.AreEqual("20", a.GetAttribute("g"));
			Assert.AreEqual("note a", a.SelectSingleNode("annotation").InnerText);
			XmlElement b = (XmlElement)doc.SelectSingleNode("/dnd/node/node[@id='b']");
			// A node without a selected attribute is saved with False, and no annotation element
			// is written for a node that had none.
			Assert.AreEqual("False", b.GetAttribute("selected"));
			Assert.IsNull(b.SelectSingleNode("annotation"));
		}

		[Test]
		public void ClickSelectsSubtreeAndParentsOnlyWhenAllChildrenAre()
		{
			WriteDnd("sel", "((A:1,B:1):1,C:2);");
			_dnd.LoadXmlTree(ConvertPath("sel"));
			Vertex ab = (Vertex)Root.ChildrenArray[0];
			Vertex a = (Vertex)ab.ChildrenArray[0];
			Vertex b = (Vertex)ab.ChildrenArray[1];
			Vertex c = (Vertex)Root.ChildrenArray[1];

			// Clicking a leaf selects only it. A parent becomes selected once each of its children
			// is, so B completes AB and then C completes the root. Clicking A again clears A and
			// each ancestor while B and C stay selected.
			ClickOn(a);
			Assert.IsTrue(a.IsSelected);
			Assert.IsFalse(ab.IsSelected);
			ClickOn(b);
			Assert.IsTrue(ab.IsSelected);
			Assert.IsFalse(Root.IsSelected);
			ClickOn(c);
			Assert.IsTrue(Root.IsSelected);

			ClickOn(a);
			Assert.IsFalse(a.IsSelected);
			Assert.IsFalse(ab.IsSelected);
			Assert.IsFalse(Root.IsSelected);
			Assert.IsTrue(b.IsSelected);
			Assert.IsTrue(c.IsSelected);
		}

		/// <summary>
		/// Converts name.dnd in the test folder and returns the path of the .dndxml written beside
		/// it.
		/// </summary>
		string ConvertPath(string name)
		{
			new Tree().ConvertToXml(Path.Combine(_dir, name + ".dnd"));
			return Path.Combine(_dir, name + ".dndxml");
		}

		[Test]
		public void ToolbarZoomHeightAndDistances()
		{
			WriteDnd("zoom", "((A:1,B:1):1,C:2);");
			_dnd.LoadXmlTree(ConvertPath("zoom"));
			PropertiesContainer p = _dnd.Properties;
			int normalWidth = p.NormalWidth;

			// Button 10 zooms in by 0.25 and widens the inner control to NormalWidth times the
			// zoom. Zoom stops at 5.0, although 1.25 plus 20 steps of 0.25 would reach 6.25.
			// Button 9 steps down by 0.25, button 11 resets to 1.0, and zooming out from 1.0 stays
			// at 1.0.
			PressToolButton(10);
			Assert.AreEqual(1.25, p.ZoomFactor);
			Assert.AreEqual((int)(normalWidth * 1.25), Inner.Width);
			for (int i = 0; i < 20; i++)
			{
				PressToolButton(10);
			}
			Assert.AreEqual(5.0, p.ZoomFactor);
			PressToolButton(9);
			Assert.AreEqual(4.75, p.ZoomFactor);
			PressToolButton(11);
			Assert.AreEqual(1.0, p.ZoomFactor);
			PressToolButton(9);
			Assert.AreEqual(1.0, p.ZoomFactor);

			int normalHeight = p.NormalHeight;
			// One press of button 8 takes VertDistBwLeaves to 9 and raises NormalHeight by 3 times
			// 5 for this three-leaf tree. Button 8 stops at 100 and button 7 stops at 1.
			PressToolButton(8);
			Assert.AreEqual(9, p.VertDistBwLeaves);
			Assert.AreEqual(normalHeight + 3 * 5, p.NormalHeight);
			for (int i = 0; i < 30; i++)
			{
				PressToolButton(8);
			}
			Assert.AreEqual(100, p.VertDistBwLeaves);
			for (int i = 0; i < 30; i++)
			{
				PressToolButton(7);
			}
			Assert.AreEqual(1, p.VertDistBwLeaves);

			ToolBar toolBar = (ToolBar)_dnd.Controls.Find("toolBar1", true)[0];
			// Pushed is set before each press because the handler reads it to decide whether
			// distances are shown.
			toolBar.Buttons[12].Pushed = true;
			PressToolButton(12);
			Assert.IsTrue(p.DisplayDistances);
			toolBar.Buttons[12].Pushed = false;
			PressToolButton(12);
			Assert.IsFalse(p.DisplayDistances);
		}

		[Test]
		public void ToolbarWidthStaysWithinBounds()
		{
			WriteDnd("width", "((A:1,B:1):1,C:2);");
			_dnd.LoadXmlTree(ConvertPath("width"));
			Vertex ab = (Vertex)Root.ChildrenArray[0];
			Vertex a = (Vertex)ab.ChildrenArray[0];

			for (int i = 0; i < 15; i++)
			{
				// Button 4 narrows the tree; after 15 presses every child must still start right
				// of its parent.
				PressToolButton(4);
			}
			Assert.Greater(a.StartX, ab.StartX);
			Assert.Greater(ab.StartX, Root.StartX);

			for (int i = 0; i < 120; i++)
			{
				// After 120 presses of button 5 the width is at its upper bound, so one more press
				// leaves NormalWidth unchanged.
				PressToolButton(5);
			}
			int widest = _dnd.Properties.NormalWidth;
			PressToolButton(5);
			Assert.AreEqual(widest, _dnd.Properties.NormalWidth);

			// Fit repaints even when the control's width is already the fitted one.
			PressToolButton(6);
			// DoEvents lets the first fit's repaint run before the counter is attached, so only
			// paints caused by the second press are counted.
			Application.DoEvents();
			int paints = 0;
			Inner.Paint += delegate { paints++; };
			PressToolButton(6);
			Application.DoEvents();
			Assert.Greater(paints, 0);
		}

		[Test]
		public void SavePictureWritesZoomedPng()
		{
			WriteDnd("pic", "((A:1,B:1):1,C:2);");
			_dnd.LoadXmlTree(ConvertPath("pic"));
			string png = Path.Combine(_dir, "tree.png");

			// The picture is rendered at 1.5 times NormalWidth and NormalHeight, while the
			// control's own ZoomFactor stays at 1.0.
			_dnd.SavePicture(png, 1.5);

			using (Bitmap bmp = new Bitmap(png))
			{
				Assert.AreEqual((int)(_dnd.Properties.NormalWidth * 1.5), bmp.Width);
				Assert.AreEqual((int)(_dnd.Properties.NormalHeight * 1.5), bmp.Height);
			}
			Assert.AreEqual(1.0, _dnd.Properties.ZoomFactor);
		}
	}
}
