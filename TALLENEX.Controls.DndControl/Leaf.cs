/*
 * Hit-tests and draws one leaf of a dendrogram in unzoomed coordinates, with every drawn or tested
 * value multiplied by ZoomFactor. The label box starts at StartX, is centred on StartY, and is
 * LabelWidth wide and one font height tall. Draw writes the label, then joins the leaf to its
 * parent. A horizontal line runs to the parent's x, and a vertical line runs from there toward the
 * parent's y. It optionally writes the distance to the parent.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TALLENEX.Controls.DndControl
{
	public class Leaf : Vertex
	{
		public Leaf(InnerDendrogramControl parentControl, Vertex parent, PropertiesContainer properties) : base(parentControl,parent,properties)
		{
		}
		
        public override bool IsInside(MouseEventArgs e)
        {
            // Height/2 is integer division, and the borders are strict. Worked example: StartX 10,
            // LabelWidth 50 and zoom 2 accept x only in the open range (20, 120). With a font
            // height of 13, the box top is StartY−6, while Draw places the text at StartY−6.5.
            if (e.X > StartX * Properties.ZoomFactor && e.Y > (StartY - Properties.LabelFont.Height / 2) * Properties.ZoomFactor && e.X < StartX * Properties.ZoomFactor + Properties.LabelWidth * Properties.ZoomFactor &&
                e.Y < (StartY - Properties.LabelFont.Height / 2) * Properties.ZoomFactor + Properties.LabelFont.Height * Properties.ZoomFactor)
            {
                return true;
            }

            return false;
		}
		
		public override void Draw(object sender, DendrogramEventArgs e)
		{
			base.Draw(sender,e);
			// The font is rescaled on every draw so the text size follows the zoom. It is disposed
			// at the end of Draw.
			Font font=new Font(Properties.LabelFont.FontFamily,(float)(Properties.LabelFont.Size*Properties.ZoomFactor),Properties.LabelFont.Style);
			Graphics g=e.g;
			Pen myPen;
			SolidBrush solidBrush;
			// A selected leaf uses ColorSelected and LineWidthSelected for both its text and its
			// lines. Otherwise it uses LineColor and LineWidth.
			if(IsSelected)
			{
                myPen = new Pen(ColorSelected,(float)(Properties.LineWidthSelected*Properties.ZoomFactor));
                solidBrush = new SolidBrush(ColorSelected);
			}
			else
            {
                myPen = new Pen(Properties.LineColor, (float)(Properties.LineWidth * Properties.ZoomFactor));
                solidBrush = new SolidBrush(Properties.LineColor);
            }			

			g.DrawString(Label,font,solidBrush,(float)(StartX*Properties.ZoomFactor),(float)((StartY-Properties.LabelFont.Height/2.0)*Properties.ZoomFactor));
			
			if(IsSelected && Properties.DrawSelectionBoxes)
			{
				g.DrawRectangle(myPen,(float)(StartX*Properties.ZoomFactor),(float)((StartY-Properties.LabelFont.Height/2)*Properties.ZoomFactor),(float)(Properties.LabelWidth*Properties.ZoomFactor),(float)(Properties.LabelFont.Height*Properties.ZoomFactor));
			}
			//draw horizontal line on leaf
			if(Parent!=null)
			{
				g.DrawLine(myPen,(float)(StartX*Properties.ZoomFactor),(float)(StartY*Properties.ZoomFactor),(float)(Parent.StartX*Properties.ZoomFactor),(float)(StartY*Properties.ZoomFactor));
				
				// A parent with a smaller y sits above this leaf. In that case the vertical line
				// stops CircleRadius below the parent's centre, and the distance text goes just
				// below the horizontal line. Otherwise the line stops CircleRadius above the
				// centre, and the text goes one font height higher. A DistToParent of 1.5 prints
				// as "1.50".
				if(Parent.StartY<StartY)
				{
					g.DrawLine(myPen,(float)(Parent.StartX*Properties.ZoomFactor),(float)(StartY*Properties.ZoomFactor),(float)(Parent.StartX*Properties.ZoomFactor),(float)((Parent.StartY+Properties.CircleRadius)*Properties.ZoomFactor));
					if(Properties.DisplayDistances)
					{
						string drawString=string.Format("{0:0.00}",DistToParent);
						g.DrawString(drawString,font,solidBrush,(float)(Parent.StartX*Properties.ZoomFactor),(float)(StartY*Properties.ZoomFactor));
					}
				}
				else
				{
				
					g.DrawLine(myPen,(float)(Parent.StartX*Properties.ZoomFactor),(float)(StartY*Properties.ZoomFactor),(float)(Parent.StartX*Properties.ZoomFactor),(float)((Parent.StartY-Properties.CircleRadius)*Properties.ZoomFactor));
					if(Properties.DisplayDistances)
					{
						string drawString=string.Format("{0:0.00}",DistToParent);
						g.DrawString(drawString,font,solidBrush,(float)(Parent.StartX*Properties.ZoomFactor),(float)((StartY-Properties.LabelFont.Height)*Properties.ZoomFactor));
					}
				}
			}
			// The pen, brush and font are created on every call, so they are all released here.
			font.Dispose();
			myPen.Dispose();
			solidBrush.Dispose();
		}
	}
}
