/*
 * Defines a dendrogram tree node that reacts to mouse events on its parent control. Moving the
 * pointer calls the ShowAnnotation delegate once on entering and once on leaving. A right click
 * opens a dialog to edit the label and annotation. A left click selects or deselects the node's
 * whole subtree, then updates ancestors through ChildrenArray. Draw, FindLeafPositions and
 * IsInside are virtual hooks for subclasses.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

namespace TALLENEX.Controls.DndControl
{

	public class Vertex
	{

		#region Data
		public InnerDendrogramControl ParentControl;
		public Vertex Parent;
		public Vertex[] Children = new Vertex[2];
		public ArrayList ChildrenArray;
		public double DistToParent;
		public double DistFromLeaves;
		public int NoOfLeaves;
		public int FirstLeafIndex;
		public double StartX;
		public double StartY;
		public int Width;
		public int Height;
		public string UnirefID;
		public string Label;
		public PropertiesContainer Properties;

		public int LabelWidth;
		public int LabelHeight;
		public bool IsSelected = false;
		protected int _childIndex;
		public Color ColorSelected;
		/// <summary>
		/// Must be assigned before any mouse event reaches this vertex, since OnMouseMove invokes
		/// it directly.
		/// </summary>
		public ShowAnnotationDelegate ShowAnnotation;
		public string AnnotationString;

		/// <summary>
		/// Remembers whether the pointer was inside on the previous move, so the delegate fires
		/// only on entering and leaving.
		/// </summary>
		protected bool IsAnnotationDisplayed = false;
		#endregion 


		#region Constructor
		public Vertex(InnerDendrogramControl parentControl, Vertex parent, PropertiesContainer properties) {
			ParentControl = parentControl;
			Parent = parent;
			Properties = properties;
			Children[0] = null;
			Children[1] = null;
			FirstLeafIndex = 10000000;
			LabelWidth = 100;
			LabelHeight = 15;
			AnnotationString = "";

			ChildrenArray = new ArrayList();
		}
		#endregion

		public virtual void Draw(object sender, DendrogramEventArgs e)
		{
		}

		public virtual void OnMouseMove(object sender, MouseEventArgs e)
		{
			if(IsInside(e)) {
				if(IsAnnotationDisplayed == false) {
					IsAnnotationDisplayed = true;
					// An empty annotation falls back to UnirefID; leaving passes null to clear the
					// display.
					if(AnnotationString.Length != 0) {
						ShowAnnotation(AnnotationString);
					}
					else {
						ShowAnnotation(UnirefID);
					}
				}
			}
			else {
				if(IsAnnotationDisplayed == true) {
					IsAnnotationDisplayed = false;
					ShowAnnotation(null);
				}
			}

		}

		public virtual void FindLeafPositions()
		{
		}

		public virtual void OnMouseDown(object sender, MouseEventArgs e)
		{
			if(IsInside(e)) {
				if(e.Button == MouseButtons.Left) {
					LeftClick(e);
				}
				if(e.Button == MouseButtons.Right) {
					ChangeLabelForm clForm = new ChangeLabelForm(Label, AnnotationString);
					Point point = ParentControl.PointToScreen(new Point(e.X, e.Y));
					clForm.Top = point.Y;
					clForm.Left = point.X;
					clForm.Location = new Point(point.X, point.Y);
					clForm.StartPosition = FormStartPosition.Manual;
					DialogResult result = clForm.ShowDialog();
					if(result == DialogResult.OK) {
						// Every '>' and '<' is removed before storing, so '<a>b' is stored as
						// 'ab'.
						String annotation = clForm.Annotation.Replace(">", "");
						annotation = annotation.Replace("<", "");

						AnnotationString = annotation;

						// The control is told about the label only when it actually changed.
						if(Label != clForm.Label) {
							Label = clForm.Label;
							ParentControl.UpdateLabel(Label);
						}
					}
					// The dialog is disposed whether it returned OK or not.
					clForm.Dispose();
				}
			}
		}

		public virtual bool IsInside(MouseEventArgs e)
		{
			// The base vertex treats every point as inside; subclasses narrow this.
			return true;
		}

		/// <summary>
		/// The new state is the opposite of this node's own IsSelected, applied to its subtree
		/// first and then to its ancestors.
		/// </summary>
		public virtual void LeftClick(MouseEventArgs e) {
			if(IsSelected == true) {
				ToggleAllChildren(this, false);
				ToggleAllAncestors(this, false);
			}
			else {
				ToggleAllChildren(this, true);
				ToggleAllAncestors(this, true);
			}
			ParentControl.IsSelectionChanged = true;
		}

		/// <summary>
		/// Deselecting clears every ancestor up to the root. Selecting marks a parent only when all
		/// entries of its ChildrenArray are selected, then continues upward, stopping at the first
		/// parent with an unselected child. For a parent with two children where one is already
		/// selected, selecting the other gives a count of 2 equal to 2, so the parent is selected.
		/// The parent gets LineColorSelected only if all children share one ColorSelected,
		/// otherwise LineColor. The parent's ChildrenArray must be non-empty for index 0.
		/// </summary>
		protected void ToggleAllAncestors(Vertex node, bool onOffValue) {
			if(node.Parent != null) {
				if(onOffValue == false) {
					node.Parent.IsSelected = false;
					ToggleAllAncestors(node.Parent, false);
				}
				else {
					bool sameColors = true;
					Vertex firstChild = (Vertex)node.Parent.ChildrenArray[0];
					Color firstChildColor = firstChild.ColorSelected;
					int noOfSelectedChildren = 0;
					Color childColor;
					foreach(Vertex child in node.Parent.ChildrenArray) {
						if(child.IsSelected == true) {
							noOfSelectedChildren++;
						}
						childColor = child.ColorSelected;
						if(firstChildColor != childColor) {
							sameColors = false;
						}
					}
					if(noOfSelectedChildren == node.Parent.ChildrenArray.Count) {
						node.Parent.IsSelected = true;
						if(sameColors == true) {
							node.Parent.ColorSelected = Properties.LineColorSelected;
						}
						else {
							node.Parent.ColorSelected = Properties.LineColor;
						}
						ToggleAllAncestors(node.Parent, onOffValue);
					}
				}
			}
		}

		/// <summary>
		/// Sets this node and every descendant, and resets their color to LineColorSelected even
		/// when deselecting.
		/// </summary>
		protected void ToggleAllChildren(Vertex node, bool onOffValue) {
			node.IsSelected = onOffValue;
			node.ColorSelected = Properties.LineColorSelected;
			if(node.ChildrenArray.Count != 0) {
				foreach(Vertex child in node.ChildrenArray) { 
					ToggleAllChildren(child, onOffValue); 
				}
			}
		}

		public delegate void ShowAnnotationDelegate(string text);
	}
}
