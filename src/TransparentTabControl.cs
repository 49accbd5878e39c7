/*
 * Draws a tab strip with slanted tab outlines over a see-through background, double-buffered into
 * a bitmap the size of the control. Each paint first copies the parent's background into the
 * buffer. When minimised it then draws only a small notch on the left edge; otherwise it fills the
 * strip and draws the outer frame, the page border and the tabs, unselected ones first and the
 * selected one last. Tab geometry flows from GetTabRectangle into the border, baseline and
 * text-rectangle helpers. The native up-down scroll child is captured from parent-notify messages
 * so that painting can hide or show it with the minimised state.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace GALMEREX.NET
{
    public class TransparentTabControl : TabControl
    {
        /// <summary>
        /// The off-screen bitmap and its Graphics are created together on every non-zero resize and
        /// disposed together. CustomPaint draws everything into them and then copies the bitmap to
        /// the screen in one step.
        /// </summary>
        private Bitmap _TabsBackgroundBuffer;
        private Graphics _TabsBackgroundGraphics;

        /// <summary>
        /// Fill painted over the whole client area when not minimised; its alpha of 220 lets the
        /// parent background copied beforehand show through slightly.
        /// </summary>
        private Color _TabBackColour = Color.FromArgb(220, 57, 57, 57);
        private Point _dragStartPosition = Point.Empty;
        /// <summary>
        /// Vertical centre of the notch on the left border. SpikeSize is its half-height, so the
        /// notch spans _Spike - SpikeSize to _Spike + SpikeSize.
        /// </summary>
        private int _Spike = -1;        
        private bool _Minimised = true;
        private Color _FillColour = Color.FromArgb(220, 57, 57, 57);
        /// <summary>
        /// Last settled horizontal scroll position, passed as OldValue in each ScrollEventArgs
        /// raised for WM_HSCROLL.
        /// </summary>
        private int _OldScrollValue;
        private Color _BorderColor = Color.Gray;
        private Color _BorderColorSelected = Color.White;
        private Color _TextColor = Color.Gray;
        private Color _TextColorSelected = Color.White;
        private int _SpikeSize;
        /// <summary>
        /// Window handle of the native up-down scroll arrows; it stays zero until WM_PARENTNOTIFY
        /// reports their creation.
        /// </summary>
        private IntPtr _TabScrollControl = IntPtr.Zero;       

        public GALMEREXForm _BackgroundControl;
        private int _BorderThickness;
        /// <summary>
        /// Pixels by which a tab rectangle is widened to the left; it is applied only when greater
        /// than zero.
        /// </summary>
        private int _Overlap;

        /// <summary>
        /// Extra pixels added to each tab rectangle's height so that its outline reaches down into
        /// the page.
        /// </summary>
        private const int _TabTextYOffset = 8;
        /// <summary>
        /// Windows message codes: WM_HSCROLL is 0x114 and WM_PARENTNOTIFY is 0x210. WM_CREATE (1)
        /// is compared against the low word of a parent-notify wParam.
        /// </summary>
        public const int  WM_HSCROLL = 276;
        public const int  WM_PARENTNOTIFY = 528;
        public const int  WM_CREATE = 1;

        public TransparentTabControl(GALMEREXForm BackgroundControl)
        {
            _BackgroundControl = BackgroundControl;
            // UserPaint with AllPaintingInWmPaint sends all drawing through OnPaint, where the
            // background is composed by hand. SupportsTransparentBackColor allows a transparent
            // BackColor.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint, true);                  
            AutoScrollOffset = new Point(Width, Height);            
        }



        #region Destructor and dispose

        protected override void Dispose(bool disposing)
        {
            // The bitmap and its Graphics are released only when disposing is true.
            base.Dispose(disposing);
            if (disposing)
            {
                DisposeDoubleBuffers();
            }
        }        

        private void DisposeDoubleBuffers()
        {
            // The Graphics is disposed before the bitmap it draws on.
            if (_TabsBackgroundGraphics != null) _TabsBackgroundGraphics.Dispose();
            if (_TabsBackgroundBuffer != null) _TabsBackgroundBuffer.Dispose();
        }

        #endregion

        #region Public parameter access routines

        public Color FillColour
        {
            get { return _FillColour; }
            set { _FillColour = value; }
        }
        
        public bool Minimised
        {
            get { return _Minimised; }
            set { _Minimised = value; }
        }

        public int Spike
        {
            get { return _Spike; }
            set { _Spike = value; }
        }

        public int SpikeSize
        {
            get { return _SpikeSize; }
            set { _SpikeSize = value; }
        }

        public int BorderThickness
        {
            get { return _BorderThickness; }
            set 
            {
                _BorderThickness = value;
                Invalidate();
            }
        }

        public Color BorderColor
        {
            get { return _BorderColor; }
            set 
            {
                _BorderColor = value;
                Invalidate();
            }
        }

        public Color BorderColorSelected
        {
            get { return _BorderColorSelected; }
            set 
            {
                _BorderColorSelected = value;
                Invalidate();
            }
        }

        public Color TextColor
        {
            get { return _TextColor; }
            set 
            {
                _TextColor = value;
                Invalidate();
            }
        }

        public Color TextColorSelected
        {
            get { return _TextColorSelected; }
            set 
            {
                _TextColorSelected = value;
                Invalidate();
            }
        }
        #endregion

        #region base class overrides

        public override System.Drawing.Rectangle DisplayRectangle
        {
            get
            {

                // The page area is inset by the border thickness on the left, right and bottom,
                // and starts below all tab rows plus a 10-pixel gap. E.g. ItemSize.Height 20, one
                // row, border 2 and a 300x200 control give (2, 30, 296, 168).
                int Left = _BorderThickness;
                int Right = _BorderThickness;
                int Bottom = _BorderThickness;

                int Desired = 10;
                int Top = 0;
                int TabHeight = 0;

                TabHeight = ItemSize.Height;
                Top = Desired + TabHeight * RowCount;

                Rectangle Answer = new Rectangle(Left, Top, Width - Left - Right, Height - Top - Bottom);


                return Answer;
            }
        }

        // Evtl. newly created or resized buffers
        protected override void OnResize(EventArgs e)
        {
            // A zero-sized control keeps its previous buffers; CustomPaint returns early at that
            // size, so they are not drawn.
            if (Width > 0 && Height > 0)
            {
                DisposeDoubleBuffers();

                _TabsBackgroundBuffer = new Bitmap(Width, Height);
                _TabsBackgroundGraphics = Graphics.FromImage(_TabsBackgroundBuffer);

            }
            base.OnResize(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
             // Switching tabs counts as user activity and triggers a repaint, so the selected
             // tab's colours and border gap follow the selection.
             _BackgroundControl.TheData.RegisterActivity();           
            Invalidate();
            base.OnSelectedIndexChanged(e);
        }       
        #endregion

        #region Manage the scroll control

        protected override void WndProc(ref Message m)
        {
           
            switch (m.Msg)
            {
                case WM_HSCROLL:
                    {
                        // The base handles the scroll first. The event then carries the scroll
                        // type from the low word and the position from the high word; e.g. wParam
                        // 0x00320008 gives EndScroll and position 50.
                        base.WndProc(ref m);
                        OnHScroll(new ScrollEventArgs((ScrollEventType)(LoWord(m.WParam)), _OldScrollValue, HiWord(m.WParam), ScrollOrientation.HorizontalScroll));

                    }
                    break;
                case WM_PARENTNOTIFY:
                    // A low word of WM_CREATE means a child window was just created, with lParam
                    // as its handle. Its class name is read to spot the up-down control that tab
                    // controls create for their scroll arrows.
                    if ((m.WParam.ToInt32() & 0xFFFF) == WM_CREATE)
                    {
                        // Capacity 16 holds the 15-character class name plus its terminator.
                        System.Text.StringBuilder wndClass =    new System.Text.StringBuilder(16);
                        WinMonitors.RealGetWindowClass(m.LParam, wndClass, 16);
                        if (wndClass.ToString() == "msctls_updown32")
                        {
                            _TabScrollControl = m.LParam;
                        }
                    }
                    break;
                default:
                    base.WndProc (ref m);
                    break;
            }

        }

        /*
         * The hiword and loword functions are not found in .NET, so we adapted them
         */
        public static int LoWord(IntPtr dWord)
        {
            // Keeps the low 16 bits; e.g. 0x00320008 gives 8.
            return dWord.ToInt32() & 0xFFFF;
        }

        public static int HiWord(IntPtr dWord)
        {
            // When bit 31 is set, the arithmetic shift keeps the sign and the result is negative;
            // otherwise the upper 16 bits are returned as an unsigned value.
            if ((((long)dWord) & 0x80000000) == 0x80000000)
                return dWord.ToInt32()>>16;
            else
                return (dWord.ToInt32() >> 16) & 0xFFFF;
        }

        event ScrollEventHandler HScroll;
        
        /// <summary>
        /// Repaints on every scroll step and notifies any HScroll subscribers. The position is
        /// stored only on EndScroll, so the next event's OldValue is the last settled position.
        /// </summary>
        protected virtual void OnHScroll(ScrollEventArgs e)
        {
            Invalidate();
            if(HScroll!=null)
                HScroll(this,e);
            if (e.Type == ScrollEventType.EndScroll)
                _OldScrollValue = e.NewValue;
        }


        #endregion

        #region Paint routine


        // Paint event raised don't paint background
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        /*
         * Trick wait. Because of the clipping on the edges of the update rectangle give an uneven effect to the background,
         * whenever a control is to be redrawn, no matter how small force the whole thing to update.
         * Doesn't seem to cause any real overhead and removes artefacts on the edges of the control
         */
        protected override void OnPaint(PaintEventArgs e)
        {
            // Only a paint that covers the whole client area draws. A smaller clip just
            // invalidates the whole control, which leads to a full-area paint.
            if (e.ClipRectangle.Equals(ClientRectangle))
            {
                CustomPaint(e.Graphics);
            }
            else
            {
                Invalidate();
            }         
        }


        //// Take care of painting double buffer background and tabs/borders
        public void CustomPaint(Graphics ScreenGraphics)
        {
            
            // Nothing is drawn at zero size, matching OnResize, which builds buffers only for a
            // positive size.
            if (Width <= 0 || Height <= 0)
            {
                return;
            }
            ScreenGraphics.SmoothingMode = SmoothingMode.AntiAlias;

            // The up-down arrows follow the minimised state once their handle is known: hidden
            // while minimised and shown otherwise.
            if (_Minimised)
            {
                if (_TabScrollControl != IntPtr.Zero)
                {
                    WinMonitors.ShowWindow(_TabScrollControl, WinMonitors.ShowWindowCommands.Hide);
                }               
            }
            else if (_TabScrollControl != IntPtr.Zero)
            {
                WinMonitors.ShowWindow(_TabScrollControl, WinMonitors.ShowWindowCommands.Show);
            }

            // The parent's background goes into the buffer first so that the later
            // semi-transparent fill blends over it.
            PaintTransparentBackground(_TabsBackgroundGraphics, ClientRectangle); 

          
            if (_Minimised)
            {
                // When minimised, only the left-edge notch marks are drawn, with no fill, frame or
                // tabs.
                DrawBorderHack(_TabsBackgroundGraphics, true);
            }
            else
            {

                Brush WindowColourBrush = new SolidBrush(_TabBackColour);
                _TabsBackgroundGraphics.FillRectangle(WindowColourBrush, ClientRectangle);
                WindowColourBrush.Dispose();
                

          
                // Draw border of the total control; the frame and the page border are placed by
                // the first tab and page, so there are none without pages.
                if (TabCount > 0)
                {
                    DrawTabControlFrame(_TabsBackgroundGraphics);

                    // The page border goes on after the frame; the line that blanks the notch is
                    // drawn only in the minimised case.
                    DrawBorderHack(_TabsBackgroundGraphics, false);
                }


                if (TabCount > 0)
                {
                    int Index;
                    for (Index = 0; Index < TabCount; Index++)
                    {

                        // Unselected tabs are drawn first and the selected tab last, so its
                        // outline ends up on top where outlines overlap.
                        if (Index != SelectedIndex)
                        {
                            DrawTab(Index, _TabsBackgroundGraphics); // Styled the unselected tabs
                        }
                    }

                    if (SelectedIndex > -1)
                    {
 
                            DrawTab(SelectedIndex, _TabsBackgroundGraphics); // Styled the selected tab                    
                    }
                }
            }

            // Copying the finished buffer in one call keeps partial drawing off the screen.
            ScreenGraphics.DrawImageUnscaled(_TabsBackgroundBuffer, 0, 0);
        }

        // Code to translate a portion of the parents background into double buffer
        protected void PaintTransparentBackground(Graphics Graphics, Rectangle ClipRect)
        {
            // Without a parent nothing is copied or cleared, and the buffer keeps what the
            // previous paint left in it.
            if (Parent != null)
            {
                GraphicsState state = Graphics.Save();
                Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                Graphics.Clear(Color.Transparent);
                
                // Offsetting the clip and translating by the control's location lets the parent
                // paint its own background as if onto itself. The part under this control lands at
                // the buffer's origin.
                ClipRect.Offset(Location);
                Graphics.TranslateTransform(-Location.X, -Location.Y);

                PaintEventArgs pe = new PaintEventArgs(Graphics, ClipRect);
                try
                {

                    InvokePaintBackground(Parent, pe);

                }
                finally
                {
                    // The finally block undoes the transform and restores the saved state even if
                    // the parent's painting throws.
                    ClipRect.Offset(-Location.X, -Location.Y);
                    Graphics.Restore(state);
                }
            }
        }

        #endregion

        #region Auxiliary Drawing Routines

        // Draw box for single tab header
        private void DrawTab(int Index, Graphics Graphics)
        {
                        
            // The outline is drawn after the text, so it covers any text pixels it crosses.
            DrawTabText(Index, Graphics);
            DrawTabBorder(Index, Graphics);            
        }

        // Draw text label of tab header
        private void DrawTabText(int Index, Graphics Graphics)
        {
           
            Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
        
            Rectangle Bounds = GetTabTextRect(Index);
            // The selected tab uses the selected text colour; the brush and the format are
            // disposed right after drawing.
            Brush Fill = new SolidBrush(SelectedIndex == Index ? TextColorSelected : TextColor);
            StringFormat Format = GetStringFormat();
            Graphics.DrawString(TabPages[Index].Text, Font, Fill, Bounds, Format);
            Format.Dispose();
            Fill.Dispose();
        }
        private void DrawTabBorder(int Index, Graphics Graphics)
        {
            GraphicsPath Border = GetTabControlBorder(Index);
            // The pen width is BorderThickness. The path holds the tab shape plus the page-top
            // segments beside it, taken from GetTabControlBorder.
            Pen Pen = new Pen(Index == SelectedIndex ? _BorderColorSelected : _BorderColor, BorderThickness);
            Pen.StartCap = LineCap.Round;
            Graphics.DrawPath(Pen, Border);
            Pen.Dispose();
            Border.Dispose();
        }

        private void DrawBorderHack(Graphics Graphics, bool Minimised)
        {
            // Half the border width, at least 1, insets the lines so a thick pen stays inside the
            // control; e.g. thickness 3 gives 1, and thickness 0 also gives 1.
            int xAdjust = _BorderThickness / 2;
            if (xAdjust < 1)
            {
                xAdjust = 1;
            }

            // Antialiasing is off for these straight lines and is turned back on at the end for
            // the rest of the painting.
            Graphics.SmoothingMode = SmoothingMode.None;
            Pen Pen = new Pen(_BorderColorSelected, _BorderThickness);
            Pen ClearerPen = new Pen(_FillColour, _BorderThickness);
            Pen.StartCap = LineCap.Round;
            GraphicsPath Border = GetPageBorder(Minimised);
            if (Minimised)
            {

                // The left edge is painted in the fill colour over the notch span before the notch
                // marks go on top.
                Graphics.DrawLine(ClearerPen, xAdjust, _Spike + SpikeSize, xAdjust, _Spike - SpikeSize);
            }
            Graphics.DrawPath(Pen, Border);

            if (Minimised == false)
            {
                // With the first tab selected, a vertical line runs from the top down to just
                // below that tab's rectangle, joining its left side to the page's left edge.
                if (SelectedIndex == 0)
                {
                    Rectangle TabRect = GetTabRectangle(0);
                    Graphics.DrawLine(Pen, xAdjust, 0, xAdjust, TabRect.Bottom + xAdjust);
                }
            }
            Pen.Dispose();
            ClearerPen.Dispose();
            Border.Dispose();
            Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        }

        private void DrawTabControlFrame(Graphics Graphics)
        {

            GraphicsPath BorderOutline = new GraphicsPath();
            // The frame uses the unselected border colour at the full border thickness.
            Pen Pen = new Pen(_BorderColor, _BorderThickness);
            Pen.StartCap = LineCap.Round;
            AddTabOutsideline(BorderOutline);
            Graphics.DrawPath(Pen, BorderOutline);
            Pen.Dispose();
            BorderOutline.Dispose();




        }

        #endregion

        #region Tabs Paths



        public Rectangle GetPageBoundary()
        {

            // Takes the first page's bounds grown by the border thickness on every side, so at
            // least one page must exist. E.g. page (2,30,296,168) with thickness 2 becomes
            // (0,28,300,172).
            Rectangle Bounds = TabPages[0].Bounds;
            Bounds.Width += _BorderThickness * 2;
            Bounds.Height += _BorderThickness * 2;
            Bounds.X -= _BorderThickness;
            Bounds.Y -= _BorderThickness;          
            return Bounds;
        }

        // Get the bounds of a tab header as a rectangle
        private Rectangle GetTabRectangle(int Index)
        {

            // A negative index, such as SelectedIndex when nothing is selected, gives an empty
            // rectangle at the origin.
            if (Index < 0)
            {
                return new Rectangle();
            }
            // Get tab header bounds
            Rectangle Bounds = GetTabRect(Index);

            // Adjust Y-axis   
            if (Bounds.Y == 2)
            {
                // A top row reported at Y 2 is moved to 0 so that the tab outline starts at the
                // very top of the control.
                Bounds.Y = 0;
            }

            // Adjust X-axis and allow overlap (if any and if applicable)
            if (RightToLeftLayout)
            {
                // Mirrors the tab horizontally for right-to-left layout.
                Bounds.X = Width - Bounds.Right;
            }


            // Widening by _Overlap applies to every tab except index 0, and to index 0 as well
            // under right-to-left layout.
            bool Selected = (Index == 0);
            Bounds.Height += TransparentTabControl._TabTextYOffset;    // add a few pixels at the bottom for nice overlap with tab-page


            // If we're not the selected tab, or we're the first selected tab, don't add the 'extender'
            if (!Selected || RightToLeftLayout)
            {
                if (_Overlap > 0)
                {
                    Bounds.X -= _Overlap;
                    Bounds.Width += _Overlap;
                }
            }

            // return tab header bounds
            return Bounds;
        }

        private Rectangle GetTabTextRect(int Index)
        {            

            // Starts from the bounds of the tab's full outline, which also holds its page-top
            // segments. The right edge then moves left, and the left edge moves right, until each
            // top corner lies inside the outline's filled area, keeping the text within the
            // slanted sides. The Width check stops both loops at zero.
            GraphicsPath Background = GetTabControlBorder(Index);
            RectangleF Bounds = Background.GetBounds();

            Rectangle TextBounds = new Rectangle((int)Bounds.X, (int)Bounds.Y, (int)Bounds.Width, (int)Bounds.Height);

            // Adjust height
            TextBounds.Y += 4;
            TextBounds.Height -= 2;


            // Adjust right boundry
            while (!Background.IsVisible(TextBounds.Right, TextBounds.Y) && TextBounds.Width > 0) TextBounds.Width--;

            // Adjust left boundry
            while (!Background.IsVisible(TextBounds.X, TextBounds.Y) && TextBounds.Width > 0)
            {
                TextBounds.X++;
                TextBounds.Width--;
            }


            Background.Dispose();
            // Return text bounds
            return TextBounds;
        }

        private GraphicsPath GetTabControlBorder(int Index)
        {
            // The tab outline and its baseline segments share one path, so the text rectangle and
            // the drawn border come from the same shape.
            GraphicsPath Background = new GraphicsPath();

            AddTabBorder(Background, Index);
            AddTabBaseline(Background, Index, SelectedIndex);
            return Background;
        }

        public void AddTabBorder(GraphicsPath Path, int Index)
        {
            // Get the tab header bounds for the specified tab page index
            Rectangle Bounds = GetTabRectangle(Index);

           
            // Corners are shifted by half the border width, at least 1, so that a thick pen stays
            // on the tab's edge.
            int xAdjust = BorderThickness / 2;
            if (xAdjust < 1)
            {
                xAdjust = 1;
            }

            int Top = Bounds.Top + xAdjust;
            int Bottom = Bounds.Bottom + xAdjust;
            int Right = Bounds.Right - xAdjust;
            int Left = Bounds.Left - xAdjust;                       

            // The slant equals the tab height, so both sides lean at 45 degrees in the same
            // direction. The left side leans out at the top and the right side leans in, giving a
            // parallelogram.
            int Slant = Bounds.Height;
            int SlantOffset = Slant;

            // A tab too close to the left edge for its slant gets a vertical left side at x =
            // xAdjust; e.g. X 0, height 28 and thickness 2 put it at x 1.
            if (Bounds.X < SlantOffset)
            {
                SlantOffset = 0;
                Left = xAdjust;
            }


            Path.AddLine(Left, Bottom, Left - SlantOffset, Top);
            Path.AddLine(Left - SlantOffset, Top, Right - Slant, Top);
            Path.AddLine(Right - Slant, Top, Right, Bottom);            
        }

        private void AddTabBaseline(GraphicsPath Path, int Index, int SelectedIndex)
        {
            // Draws the page's top edge in pieces, leaving gaps under this tab and under the
            // selected tab so that each opens into the page. All x values are clamped to the
            // page's inset left and right edges.
            Rectangle PageBounds = GetPageBoundary();
            Rectangle TabBounds = GetTabRectangle(Index);
            Rectangle SelectedTabBounds = GetTabRectangle(SelectedIndex);
            int xAdjust = BorderThickness / 2;
            if (xAdjust < 1)
            {
                xAdjust = 1;
            }

            int Top = PageBounds.Top + xAdjust;
            int Right = PageBounds.Right - xAdjust;
            int Left = PageBounds.Left + xAdjust;

            int TabRight = TabBounds.Right + +xAdjust;
            if (TabRight > Right)
            {
                TabRight = Right;
            }
            int TabLeft = TabBounds.Left - xAdjust;
            if (TabLeft < Left)
            {
                TabLeft = Left;
            }

            int SelectedTabRight = SelectedTabBounds.Right + +xAdjust;
            if (SelectedTabRight > Right)
            {
                SelectedTabRight = Right;
            }
            int SelectedTabLeft = SelectedTabBounds.Left - xAdjust;
            if (SelectedTabLeft < Left)
            {
                SelectedTabLeft = Left;
            }

            // If the tab is the active tab
            if (SelectedTabBounds.X == TabBounds.X)
            {

                // The first segment continues the tab outline's current figure from its
                // bottom-right corner. The other pieces go into separate paths added with connect
                // false, so no line joins them to that figure.
                Path.AddLine(TabRight, Top, Right, Top);
                GraphicsPath Test = new GraphicsPath();
                Test.AddLine(Left, Top, TabLeft, Top);
                Path.AddPath(Test, false);
                Test.Dispose();
                return;
            }


            // If the tab we're drawing is after the tab painted
            // as active (selected)

            if (SelectedTabBounds.X < TabBounds.X)
            {
                // We are on the right side of the selected tab
                Path.AddLine(TabRight, Top, Right, Top);
                // For a tab to the right of the selected one, the edge runs from the page's left
                // side to the selected tab, and from this tab to the page's right side.
                GraphicsPath Test = new GraphicsPath();
                Test.AddLine(Left, Top, SelectedTabLeft, Top);
                Path.AddPath(Test, false);
                Test.Dispose();




                // Draw a line between, if we're not just right of
                // the selected tab.
                if (SelectedTabBounds.Right != TabBounds.Left)
                {
                    // The piece between the selected tab and this one is skipped when the two
                    // touch, since there is no gap to cover.
                    Test = new GraphicsPath();
                    Test.AddLine(SelectedTabRight, Top, TabLeft, Top);
                    Path.AddPath(Test, false);
                    Test.Dispose();
                }

            }
            else // If the tab we're drawing is before the tab painted
            //  as active (selected)
            {
                // We are on the left side of the selected tab
                // draw a line to the selected page's left
                // if we're not directly to the left of it
                if (TabBounds.Right != SelectedTabBounds.Left)
                {
                    // For a tab to the left of the selected one, the piece between them is drawn
                    // unless they touch. The edge then runs from the selected tab to the right
                    // side, and from the page's left side to this tab.
                    Path.AddLine(TabRight, Top, SelectedTabLeft, Top);
                }

                GraphicsPath Test = new GraphicsPath();
                Test.AddLine(SelectedTabRight, Top, Right, Top);
                Path.AddPath(Test, false);
                Test.Dispose();

                // Draw the line to the current tabs left
                Test = new GraphicsPath();
                Test.AddLine(Left, Top, TabLeft, Top);
                Path.AddPath(Test, false);
                Test.Dispose();
            }

        }

        private GraphicsPath GetPageBorder(bool Minimised)
        {

            // Second holds a separate figure, so the parts on each side of the notch are not
            // joined across it.
            GraphicsPath Answer = new GraphicsPath();
            GraphicsPath Second = new GraphicsPath();

            if (Minimised)
            {
                int xAdjust = _BorderThickness / 2;
                if (xAdjust < 1)
                {
                    xAdjust = 1;
                }

                // When minimised, two short diagonal strokes are drawn at the left edge, one just
                // below the notch span and one just above it.
                Answer.AddLine(0, _Spike + _SpikeSize + xAdjust, _BorderThickness, _Spike + _SpikeSize - xAdjust);
                Second.AddLine(-xAdjust, _Spike - _SpikeSize - _BorderThickness, _BorderThickness + xAdjust, _Spike - _SpikeSize + _BorderThickness);

                Answer.AddPath(Second, false);
                Second.Dispose();
            }
            else
            {
                Rectangle Bounds = GetPageBoundary();

                int xAdjust = _BorderThickness / 2;
                if (xAdjust < 1)
                {
                    xAdjust = 1;
                }

                int Top = Bounds.Top + xAdjust;
                int Bottom = Bounds.Bottom - xAdjust;
                int Right = Bounds.Right - xAdjust;
                int Left = Bounds.Left + xAdjust;


                // Draws the right, bottom and left edges of the page, with the left edge broken at
                // the notch by a step of xAdjust inward. The top edge is left to the tab
                // baselines.
                Answer.AddLine(Right, Top, Right, Bottom);
                Answer.AddLine(Right, Bottom, Left, Bottom);
                Answer.AddLine(Left, Bottom, Left, _Spike + _SpikeSize);
                Answer.AddLine(Left, _Spike + _SpikeSize, Left + xAdjust, _Spike + _SpikeSize - xAdjust);
                Second.AddLine(Left + xAdjust, _Spike - _SpikeSize + xAdjust, Left, _Spike - _SpikeSize);
                Second.AddLine(Left, _Spike - _SpikeSize, Left, Top);
                Answer.AddPath(Second, false);
                Second.Dispose();
            }

            return Answer;
        }
        private void AddTabOutsideline(GraphicsPath Path)
        {
            // Draws the top edge of the control and the right edge down to the bottom of the first
            // tab's rectangle, framing the tab strip. Here the half-width is not raised to 1.
            int xAdjust = _BorderThickness / 2;

            Rectangle Tab0 = GetTabRectangle(0);
            Rectangle Bounds = ClientRectangle;

            int Top = Bounds.Top + xAdjust;
            int Bottom = Tab0.Bottom;
            int Right = Bounds.Right - xAdjust;
            int Left = Bounds.Left + xAdjust;
            GraphicsPath Temp = new GraphicsPath();
           
            Temp.AddLine(Left, Top, Right, Top);
            Temp.AddLine(Right, Top, Right, Bottom);
            Path.AddPath(Temp, false);
            Temp.Dispose();
        }
        #endregion

        # region Additional other routines


        private StringFormat GetStringFormat()
        {
            // Centres text both ways; the caller owns the returned format and disposes it, as
            // DrawTabText does.
            StringFormat Format = null;




            Format = new StringFormat();
            Format.Alignment = StringAlignment.Center;
            Format.LineAlignment = StringAlignment.Center;

            // Mnemonic underlines are shown only when the containing form has KeyPreview set.
            if (FindForm() != null && FindForm().KeyPreview)
            {
                Format.HotkeyPrefix = HotkeyPrefix.Show;
            }
            else
            {
                Format.HotkeyPrefix = HotkeyPrefix.Hide;
            }

            if (RightToLeft == RightToLeft.Yes)
            {
                Format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }

            return Format;
        }

 
     #endregion
    }
}
