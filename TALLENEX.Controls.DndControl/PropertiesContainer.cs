/*
 * Holds the drawing settings that vertices read through their Properties reference: label font and
 * width, line widths and colors, spacing, zoom, background and switches for frame, selection boxes
 * and distances. Clone gives each caller its own copy of these settings.
 */
using System;
using System.Drawing;

namespace TALLENEX.Controls.DndControl
{
	public class PropertiesContainer: ICloneable
	{
		public Font LabelFont = new Font("arial", 8);
		public int LabelWidth;
		public int LineWidth = 1;
		public int LineWidthSelected = 2;
		public int VertDistBwLeaves = 4;
		public int CircleRadius = 3;
		public int Padding = 20;
		public double ZoomFactor = 1;
		public int NormalWidth = 1;
		public int NormalHeight = 1;

		public Color LineColor = Color.Black;
		public Color LineColorSelected = Color.Red;
		public Color FrameColor = Color.Black;
		public Color BgColor = Color.FromArgb(0xFF,0xFB,0xEC);
		
		public bool DrawSelectionBoxes = true;
		public bool DrawFrame = true;
		public bool DisplayDistances = false;

		public PropertiesContainer()
		{
		}


		public object Clone()
		{
			// MemberwiseClone already copies every field, value types by value and LabelFont by
			// reference, so the copy and the original share one Font object; the assignments below
			// leave that result unchanged.
			PropertiesContainer tmp = (PropertiesContainer) this.MemberwiseClone();
			tmp.BgColor = this.BgColor;
			tmp.CircleRadius = this.CircleRadius;
			tmp.DisplayDistances = this.DisplayDistances;
			tmp.DrawSelectionBoxes = this.DrawSelectionBoxes;
			tmp.DrawFrame = this.DrawFrame;
			tmp.FrameColor = this.FrameColor;
			tmp.LabelFont = this.LabelFont;
			tmp.LabelWidth = this.LabelWidth;
			tmp.LineColor = this.LineColor;
			tmp.LineColorSelected = this.LineColorSelected;
			tmp.LineWidth = this.LineWidth;
			tmp.LineWidthSelected = this.LineWidthSelected;
			tmp.NormalHeight = this.NormalHeight;
			tmp.Padding = this.Padding;
			tmp.VertDistBwLeaves = this.VertDistBwLeaves;
			tmp.ZoomFactor = this.ZoomFactor;
			return tmp;
		}

	}
}
