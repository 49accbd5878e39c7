/*
 * Panel that paints a cached copy of its parent's background, so it looks see-through, and then
 * draws an optional filled outline plus thin horizontal rules on top. On the first paint,
 * PaintTransparentBackground renders the parent's background for this panel's area into a bitmap
 * that later paints reuse. OnResize disposes that bitmap; when drawing it then fails, the catch in
 * CustomPaint rebuilds it at the new size. The outline is drawn only while Minimised is false, and
 * Edge picks its shape: LEFT, with an optional spike pointing right, or RIGHT. Rules added through
 * AddLine and AddMenuLine are drawn whether or not the panel is minimised.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GALMEREX.NET
{
	class GALMEREXPanel : Panel
	{
		public enum EdgeType { NONE, LEFT, RIGHT, TOP, BOTTOM };
		
		/// <summary>
		/// Y coordinate of the spike's tip on the LEFT outline; -1 means no spike.
		/// </summary>
		private int _Spike = -1;
		private int _Thickness = 4;
		private int _SpikeSize = 20;
		/// <summary>
		/// Distance the LEFT outline's right side sits in from the panel's right edge, leaving room
		/// for the spike; it also shortens the rule lines.
		/// </summary>
		private int _Gap = 10;
		 
		protected	Color _BackColour = Color.FromArgb(0,0,0,0);
		/// <summary>
		/// Alpha 220 makes the outline fill partly see-through over the cached background.
		/// </summary>
		private Color _FillColour = Color.FromArgb(220,57,57,57);
		private Color _Colour = Color.White;
		private EdgeType _Edge;
		/// <summary>
		/// Y coordinates of rules drawn from the left edge across to the outline's inner side.
		/// </summary>
		private List<Int32> _Lines = new List<Int32>();
		/// <summary>
		/// Each point holds a start X and a Y for a shorter rule that stops three gaps short of the
		/// right edge.
		/// </summary>
		private List<Point> MenuLines = new List<Point>();
		private	Bitmap _BackgroundBuffer;
		private bool _Minimised = true;

		public List<Int32> Lines { get { return _Lines; } }
		public bool Minimised { get { return _Minimised; }  set { _Minimised = value; } }
		public EdgeType Edge { get { return _Edge; }  set { _Edge = value; } }
		public Int32 Gap { get { return _Gap; }  set { _Gap = value; } }
		public Int32 Spike { get { return _Spike; }  set { _Spike = value; } }
		public Int32 SpikeSize { get { return _SpikeSize; }  set { _SpikeSize = value; } }
		public Int32 Thickness { get { return _Thickness; }  set { _Thickness = value; } }
		public Color Colour { get { return _Colour; }  set { _Colour = value; } }
		public Color BackColour { get { return _BackColour; }  set { _BackColour = value; } }
		public GALMEREXForm _BackgroundControl;

        public GALMEREXPanel(GALMEREXForm BackgroundControl)
        {
			_BackgroundControl = BackgroundControl;
			SetStyle(
                    ControlStyles.UserPaint |
                    ControlStyles.ResizeRedraw |
                    ControlStyles.SupportsTransparentBackColor |
                    ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.DoubleBuffer, true);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                DisposeDoubleBuffers();
            }
        }

        private void DisposeDoubleBuffers()
        {
            if (_BackgroundBuffer != null)
                _BackgroundBuffer.Dispose();
        }

		/// <summary>
		/// Clears both kinds of rule, while ClearMenuLines clears only the menu rules.
		/// </summary>
		public void ClearLines()
		{
			_Lines.Clear();
			MenuLines.Clear();
		}

		public void ClearMenuLines()
		{
			MenuLines.Clear();
		}

		public void AddLine(Int32 value)
		{
			_Lines.Add(value);
		}

		public void AddMenuLine(Int32 offset,Int32 value)
		{
			MenuLines.Add(new Point(offset,value));
		}

		/// <summary>
		/// Drops one character at a time until the text plus "..." fits, then appends "...". With
		/// AvailableWidth 100 and "..." measuring 12, characters are removed until the text is at
		/// most 88 wide. If every character goes, the result is just "...", and text that already
		/// fits comes back unchanged.
		/// </summary>
		public String TruncateTextToSpace(String Text, Int32 AvailableWidth, Font Font)
		{
			Graphics g = this.CreateGraphics();
			String Truncator = "...";
			SizeF TruncatorSize = g.MeasureString(Truncator, Font);
			SizeF TextSize = g.MeasureString(Text, Font);
			Int32 MarginSize = 0;

			if (TextSize.Width > (Int32)(AvailableWidth-MarginSize))
			{
				while ((TextSize.Width + MarginSize) > AvailableWidth - TruncatorSize.Width)
				{
					if (Text.Length <= 0)
						break;

					Text = Text.Substring(0, Text.Length - 1);
					TextSize = g.MeasureString(Text, Font);
				}
				Text = Text + Truncator;
			}
			g.Dispose();

			return Text;
		}

		protected override void OnResize(EventArgs e)
		{
			// A zero size is skipped, so the cached background survives a collapse to nothing;
			// CustomPaint will not draw at that size anyway.
			if (this.Width > 0 && this.Height > 0)
			{
				DisposeDoubleBuffers();
			}
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			CustomPaint(e.Graphics);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Overidden so it doesn't draw the background - we want to transpose the background
		}

		public void CustomPaint(Graphics ScreenGraphics)
		{
			ScreenGraphics.SmoothingMode = SmoothingMode.AntiAlias;
			// A zero-sized Bitmap cannot be created, so painting stops here before the buffer is
			// built.
			if (this.Width <= 0 || this.Height <= 0)
				return;

			if (_BackgroundBuffer == null)
			{
				_BackgroundBuffer = new Bitmap(this.Width, this.Height);
				using (Graphics BufferGraphics = Graphics.FromImage(_BackgroundBuffer))
					PaintTransparentBackground(BufferGraphics, this.ClientRectangle);
			}

			try
			{
				ScreenGraphics.DrawImageUnscaled(_BackgroundBuffer, 0,0);
			}
			catch (ArgumentException)
			{
				// In case the buffer was disposed or the size has changed
				_BackgroundBuffer = new Bitmap(this.Width, this.Height);
				using (Graphics BufferGraphics = Graphics.FromImage(_BackgroundBuffer))
					PaintTransparentBackground(BufferGraphics, this.ClientRectangle);
				ScreenGraphics.DrawImageUnscaled(_BackgroundBuffer, 0, 0);
			}

			if (_Minimised == false)
			{
				BackColor = _BackColour;

				Pen LinePen = new Pen(_Colour, (float)Thickness);
				LinePen.StartCap = LineCap.Square;
				Brush FillBrush = new SolidBrush(_FillColour);

				Int32 Size = _SpikeSize;
				Int32 Gap = _Gap;

				// First the outline
				Int32 LeftEdge = 0;
				// Edges are pulled in by half the pen width because the pen is centred on the
				// path; with Thickness 4 and Height 600, TopEdge is 2 and BottomEdge is 598.
				Int32 RightEdge = Width - (Thickness/2);
				Int32 TopEdge = Thickness/2;
				Int32 BottomEdge = Height - (Thickness/2);

				switch (_Edge)
				{
					case EdgeType.LEFT:
						// With Width 300, Gap 10 and Thickness 4 this is 288, while RightEdge is
						// 298.
						Int32 RightInnerGap = Width - Gap - (Thickness/2);

						// DrawLines on four points strokes only the top, right and bottom sides,
						// so the left side is filled but has no border.
						if (_Spike == -1)
						{
							// No Spike, draw a simple rectangle
							Point[] polyPoints1 = new Point[4] { new Point(LeftEdge, TopEdge), 
																 new Point(Width-Gap-(Thickness/2), TopEdge),
																 new Point(Width-Gap-(Thickness/2), BottomEdge),
																 new Point(LeftEdge, BottomEdge) };
							ScreenGraphics.FillPolygon(FillBrush,polyPoints1);
							ScreenGraphics.DrawLines(LinePen,polyPoints1);
						}
						else
						{
							// We're going to define one polygon for the fill, and two open shapes that make up the border
							List<Point> OpenPolygon = new List<Point>();
							List<Point> OpenPolygon2 = new List<Point>();
							List<Point> ClosedPolygon = new List<Point>();
				
							OpenPolygon.Add(new Point(LeftEdge, TopEdge));
							OpenPolygon.Add(new Point(RightInnerGap, TopEdge));
							// With Spike 300, SpikeSize 20, Gap 10 and Thickness 4, the border
							// runs down the inner side to y 277 and then slants out to (299, 289).
							OpenPolygon.Add(new Point(RightInnerGap, (Int32)(Spike - Size - (Thickness / 2) - 1)));
							OpenPolygon.Add(new Point(RightEdge + 1, (Int32)(Spike - Size + (Gap) - 1)));

							ClosedPolygon.AddRange(OpenPolygon);

							// The fill alone reaches the tip at (299, 300); the strokes stop at y
							// 289 and resume at y 311, so the spike's flat tip has no border.
							ClosedPolygon.Add(new Point(RightEdge + 1, Spike));

							OpenPolygon2.Add(new Point(RightEdge + 1, Spike + Size - Gap + 1));
							OpenPolygon2.Add(new Point(RightInnerGap, Spike + Size + (Thickness / 2) + 1));
							OpenPolygon2.Add(new Point(RightInnerGap, BottomEdge));
							OpenPolygon2.Add(new Point(LeftEdge, BottomEdge));

							ClosedPolygon.AddRange(OpenPolygon2);

							ScreenGraphics.FillPolygon(FillBrush, ClosedPolygon.ToArray());
							// These re-stroke the first 10 pixels of the top and bottom edges.
							ScreenGraphics.DrawLine(LinePen, 0, TopEdge,10, TopEdge);
							ScreenGraphics.DrawLine(LinePen, 0, BottomEdge, 10, BottomEdge);
							ScreenGraphics.DrawLines(LinePen, OpenPolygon.ToArray());
							ScreenGraphics.DrawLines(LinePen, OpenPolygon2.ToArray());
						}
						break;
					case EdgeType.RIGHT:
						// Mirror of the plain LEFT case: the open path starts at the right, so the
						// right side is left without a border.
						Point[] polyPoints = new Point[4] { new Point(Width - (Thickness/2), TopEdge), 
															new Point(Thickness/2, TopEdge), 
															new Point(Thickness/2, BottomEdge),
															new Point(Width - (Thickness/2), BottomEdge) };
						ScreenGraphics.FillPolygon(FillBrush, polyPoints);
						ScreenGraphics.DrawLines(LinePen, polyPoints);
						break;
				}
				LinePen.Dispose();
				FillBrush.Dispose();
			}

			// Then the lines
			foreach (Int32 value in _Lines)
			{
				Pen LinePen = new Pen(_Colour, 1.0f);
				ScreenGraphics.DrawLine(LinePen, 0, value, Width - Gap - (Thickness/2), value);
				LinePen.Dispose();
			}

			// Then the edge points
			foreach(Point edgepoint in MenuLines)
			{
				Pen LinePen = new Pen(_Colour, 1.0f);
				// With Width 300, Gap 10 and Thickness 4, each menu rule ends at x 268.
				ScreenGraphics.DrawLine(LinePen,edgepoint.X, edgepoint.Y, Width - (Gap*3) - (Thickness/2), edgepoint.Y);
				LinePen.Dispose();
			}
		}

        /// <summary>
        /// Shifts the clip into the parent's coordinates and moves the origin by minus Location, so
        /// the parent's background for this panel's area lands at (0, 0). The finally block
        /// restores the graphics state even if the parent's painting throws. Without a parent,
        /// nothing is drawn.
        /// </summary>
        protected void PaintTransparentBackground(Graphics Graphics, Rectangle ClipRect)
        {
            if (Parent != null)
            {
                GraphicsState GS = Graphics.Save();

				Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                ClipRect.Offset(Location);
                Graphics.TranslateTransform(-Location.X, -Location.Y);
                PaintEventArgs PE = new PaintEventArgs(Graphics, ClipRect);

                try
                {
                    InvokePaintBackground(Parent, PE);
                }
                finally
                {
                    ClipRect.Offset(-Location.X, -Location.Y);
                    Graphics.Restore(GS);
                }
            }
		}
	}
}
