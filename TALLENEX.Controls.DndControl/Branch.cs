/*
 * Draws an inner dendrogram node as a filled circle, together with the elbow-shaped connector to
 * its parent. It also hit-tests the mouse against that circle's bounding square and handles
 * Ctrl+left-click by swapping the node's first two children. Positions are stored unscaled and are
 * multiplied by the shared Properties.ZoomFactor at every use. A swap makes the control recompute
 * leaf indices, mark the selection as changed, and then recompute tree coordinates, in that order.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Controls.DndControl
{
	public class Branch : Vertex
	{
		public Branch(InnerDendrogramControl parentControl, Vertex parent, PropertiesContainer properties) : base(parentControl,parent,properties)
		{
		}
        /// <summary>
        /// The hit area is a square with half-side CircleRadius*LineWidth around (StartX, StartY),
        /// scaled by zoom and truncated to int, and its edges count as inside. For example,
        /// StartX=100, radius 2, width 1.5 and zoom 2 give an x range of 194..206.
        /// </summary>
        public override bool IsInside(MouseEventArgs e)
        {
            int startXScaled = (int)(Properties.ZoomFactor * (StartX - Properties.CircleRadius * Properties.LineWidth));
            int endXScaled = (int)(Properties.ZoomFactor * (StartX + Properties.CircleRadius * Properties.LineWidth));
            
            int startYScaled = (int)(Properties.ZoomFactor * (StartY - Properties.CircleRadius * Properties.LineWidth));
            int endYScaled = (int)(Properties.ZoomFactor * (StartY + Properties.CircleRadius * Properties.LineWidth));
            
            if (e.X >= startXScaled && e.X <= endXScaled && e.Y >= startYScaled && e.Y <= endYScaled)
            {
                return true;
            }
            
            return false;
        }
		public override void Draw(object sender, DendrogramEventArgs e)
		{
			base.Draw(sender,e);
			
			Graphics g=e.g;
			Pen myPen;
			SolidBrush solidBrush;
			// The font is scaled by zoom, like the pen width. It is disposed with the pen and
			// brush on both return paths.
			Font font=new Font(Properties.LabelFont.FontFamily,(float)(Properties.LabelFont.Size*Properties.ZoomFactor),Properties.LabelFont.Style);

            // A selected node is drawn in ColorSelected using LineWidthSelected instead of the
            // normal line colour and width.
            if (IsSelected)
            {
                myPen = new Pen(ColorSelected, (float)(Properties.LineWidthSelected * Properties.ZoomFactor));
                solidBrush = new SolidBrush(ColorSelected);
            }
			else
            {
                myPen = new Pen(Properties.LineColor, (float)(Properties.LineWidth * Properties.ZoomFactor));
                solidBrush = new SolidBrush(Properties.LineColor);
            }
			
            //draw filled ellipse on inner node
            g.FillEllipse(solidBrush, (int)(Properties.ZoomFactor * (StartX - Properties.CircleRadius * Properties.LineWidth)), (int)(Properties.ZoomFactor * (StartY - Properties.CircleRadius * Properties.LineWidth)), (int)(Properties.ZoomFactor * 2.0 * Properties.CircleRadius * Properties.LineWidth), (int)(Properties.ZoomFactor * 2.0 * Properties.CircleRadius * Properties.LineWidth));
			//draw inner horizontal line from inner node

            if(Parent==null)
            {
                // The root has no connector, so only its circle is drawn before the early return.
                font.Dispose();
                myPen.Dispose();
                solidBrush.Dispose();
                return;
            }

            // The horizontal segment runs at the node's own height, from the node to the parent's
            // x position.
            g.DrawLine(myPen, (float)(Properties.ZoomFactor * (StartX)), (float)(Properties.ZoomFactor * (StartY)),
                (float)(Properties.ZoomFactor * (Parent.StartX)),(float)(Properties.ZoomFactor * (StartY)));
            // The vertical segment climbs or drops at the parent's x. It stops CircleRadius short
            // of the parent's centre, on whichever side faces this node.
            if (Parent.StartY < StartY)
            {
                g.DrawLine(myPen, (float)(Properties.ZoomFactor * (Parent.StartX)), (float)(Properties.ZoomFactor * StartY),
                   (float)(Properties.ZoomFactor * (Parent.StartX)), (float)(Properties.ZoomFactor * (Parent.StartY + Properties.CircleRadius)));
                if (Properties.DisplayDistances)
                {
                    string drawString = string.Format("{0:0.00}", DistToParent);
                    g.DrawString(drawString, font, solidBrush, (float)(Parent.StartX * Properties.ZoomFactor), (float)(StartY * Properties.ZoomFactor));
                }
            }
            else
            {
                g.DrawLine(myPen, (float)(Properties.ZoomFactor * (Parent.StartX)), (float)(Properties.ZoomFactor * StartY),
                (float)(Properties.ZoomFactor * (Parent.StartX)), (float)(Properties.ZoomFactor * (Parent.StartY - Properties.CircleRadius)));
                if (Properties.DisplayDistances)
                {
                    string drawString = string.Format("{0:0.00}", DistToParent);
                    // When the child lies above the parent, the distance label is raised by one
                    // font height so it sits above the horizontal line.
                    g.DrawString(drawString, font, solidBrush, (float)(Properties.ZoomFactor * Parent.StartX), (float)((StartY - Properties.LabelFont.Height)*Properties.ZoomFactor));
                }
            }           
            font.Dispose();
            myPen.Dispose();
            solidBrush.Dispose();
		}
		
		public override void LeftClick(MouseEventArgs e)
		{
            // The check is an equality test, so Ctrl combined with another modifier falls through
            // to base handling. Swapping needs at least two children.
            if(Control.ModifierKeys==Keys.Control)
            {
                //swap arms
                Vertex tmp=(Vertex)ChildrenArray[1];
                ChildrenArray[1]=ChildrenArray[0];
                ChildrenArray[0]=tmp;
                ParentControl.RecalculateLeafIndex();
                ParentControl.IsSelectionChanged=true;
                ParentControl.RecalculateTreeCoordinates();
                return;
            }
			base.LeftClick (e);
		}
	}
}
