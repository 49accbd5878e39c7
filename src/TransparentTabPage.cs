/*
 * Draws a tab page through an off-screen bitmap, and provides helpers that lay out its child
 * controls. Each paint copies the owning form's background into the buffer, tints it with a fill
 * colour and strokes a left-edge border with a triangular notch placed from the tab control's
 * values. The finished buffer is then copied to the screen in one call. The buffer is created in
 * OnResize or lazily on first paint, and freed in Dispose. The protected Add helpers build content
 * top to bottom: the caller keeps a running y in a ref int, each helper places a control at the
 * left margin and that y, and most advance y past it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Security.Cryptography;
using static GALMEREX.NET.WinMonitors;
using GALMEREX.NET;
namespace GALMEREX.NET
{
    class TransparentTabPage : TabPage
    {
        /// <summary>
        /// Form whose background is painted behind this page; when null, PaintTransparentBackground
        /// draws nothing.
        /// </summary>
        protected GALMEREXForm _BackgroundControl;
        /// <summary>
        /// Owning tab control, read on every paint for the minimised state, notch position and
        /// size, border thickness and colours.
        /// </summary>
        protected TransparentTabControl _TabControl;
        /// <summary>
        /// Left margin in pixels for every control the Add helpers create; widths subtract it twice
        /// so there is an equal margin on the right.
        /// </summary>
        protected int _XPosition = 25;
        /// <summary>
        /// Gap between side-by-side controls; only its Width is read, by AddButtonPair.
        /// </summary>
        protected System.Drawing.Size _Spacing = new Size(25, 25);

        /// <summary>
        /// Chooses the colour scheme of a button made by the Add helpers; DISABLED only changes
        /// colours and does not set Enabled.
        /// </summary>
        public enum ButtonType : int
        {
            CONTROL,
            DISABLED,
            NAVIGATION
        }

        /// <summary>
        /// The fill colour is copied from the tab control once here, so later changes to the tab
        /// control's FillColour don't reach this page's fill. The border notch's fill still reads
        /// the tab control directly.
        /// </summary>
        public TransparentTabPage(TransparentTabControl Control, GALMEREXForm BackgroundControl) 
        {
            _TabControl = Control;
            _FillColour = _TabControl.FillColour;
            _BackgroundControl = BackgroundControl;

            // UserPaint with AllPaintingInWmPaint and the empty OnPaintBackground route all
            // drawing through CustomPaint; DoubleBuffer removes the remaining flicker.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        /// Same as the other constructor, but also sets the tab caption.
        /// </summary>
        public TransparentTabPage(string Title, TransparentTabControl Control, GALMEREXForm BackgroundControl) 
        {
            Text = Title;
            _TabControl = Control;
            _FillColour = _TabControl.FillColour;
            _BackgroundControl = BackgroundControl;

            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }
        /// <summary>
        /// Page-sized bitmap every paint is composed into, with the Graphics bound to it; both are
        /// replaced together whenever the page size changes.
        /// </summary>
        private Bitmap _PageBackgroundBuffer = null;
        private Graphics _PageBackgroundGraphics = null;
        private Color _FillColour;
        /// <summary>
        /// Vertical position of the border notch in page coordinates; DrawPageBorder recomputes it
        /// on every paint, so a value set from outside lasts only until the next paint.
        /// </summary>
        private Int32 _Spike = 220;

        /// <summary>
        /// The base is disposed first, then the buffer bitmap and its Graphics, only on the managed
        /// disposing path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (_PageBackgroundBuffer != null)
                {
                    _PageBackgroundBuffer.Dispose();
                }
                if (_PageBackgroundGraphics != null)
                {
                    _PageBackgroundGraphics.Dispose();
                }
            }
        }


        public Int32 Spike
        {
            get { return _Spike; }
            set { _Spike = value; }
        }

        public Color FillColour
        {
            get { return _FillColour; }
            set { _FillColour = value; }
        }

        /// <summary>
        /// Frees the current buffer pair without clearing the fields; OnResize assigns fresh
        /// objects straight after calling it.
        /// </summary>
        private void DisposeDoubleBuffers()
        {
            if (_PageBackgroundGraphics != null)
            {
                _PageBackgroundGraphics.Dispose();
            }
            if (_PageBackgroundBuffer != null)
            {
                _PageBackgroundBuffer.Dispose();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Zero or negative sizes occur while minimising or during layout, and a Bitmap cannot
            // be created with a zero dimension, so the old buffer is kept until a usable size
            // arrives.
            if ((Width > 0) && (Height > 0))
            {
                DisposeDoubleBuffers();
                _PageBackgroundBuffer = new Bitmap(Width, Height);
                _PageBackgroundGraphics = Graphics.FromImage(_PageBackgroundBuffer);
            }
            base.OnResize(e);
        }

        /// <summary>
        /// All drawing goes through CustomPaint; base.OnPaint is not called, so handlers on this
        /// page's Paint event are not raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            CustomPaint(e.Graphics);
        }

        /// <summary>
        /// Composes the whole page into the buffer, then copies it to the screen. The order is
        /// background, then fill, then border, and each layer is drawn over the one before.
        /// </summary>
        private void CustomPaint(Graphics ScreenGraphics)
        {
            if ((Width <= 0) || (Height <= 0))
            {
                return;
            }
            // Covers a paint that comes before any resize with a positive size.
            if (_PageBackgroundBuffer == null)
            {
                _PageBackgroundBuffer = new Bitmap(Width, Height);
                _PageBackgroundGraphics = Graphics.FromImage(_PageBackgroundBuffer);
            }
            // Clears the buffer and copies in the form's background first, so anything drawn later
            // lies over it.
            PaintTransparentBackground(_PageBackgroundGraphics, ClientRectangle);
            // A minimised tab control gets only the notch, with no fill and no vertical border
            // lines.
            if (_TabControl.Minimised)
            {
                DrawPageBorder(_PageBackgroundGraphics, true);
            }
            else
            {
                int overlap = 4;
                // Fills the whole client area over the copied background; how much of the form
                // still shows through depends on the alpha of the fill colour.
                SolidBrush Brush = new SolidBrush(_FillColour);
                _PageBackgroundGraphics.FillRectangle(Brush, ClientRectangle);
                Brush.Dispose();
                Rectangle r = DisplayRectangle;
                r.Inflate(-10, -10);
                r.X += overlap / 2;
                r.Y += overlap / 2;
                r.Width -= overlap;
                r.Height -= overlap;
                DrawPageBorder(_PageBackgroundGraphics, false);
            }
            // One unscaled blit at the origin; the buffer is always page-sized, so it covers the
            // client area exactly.
            ScreenGraphics.DrawImageUnscaled(_PageBackgroundBuffer, 0, 0);
        }

        /// <summary>
        /// Draws the notch on the left edge: a filled triangle pointing into the page at height
        /// _Spike, stroked on its two right-hand sides. Unless minimised, it also strokes the
        /// vertical edge lines above and below the notch.
        /// </summary>
        private void DrawPageBorder(Graphics Graphics, bool Minimised)
        {
            // Converts the tab control's notch height to page coordinates by taking off the tab
            // header height and 10 pixels. For example, a tab control Spike of 300 with 40-pixel
            // headers gives 250.
            this.Spike = _TabControl.Spike - _TabControl.ItemSize.Height - 10;
            // Only the exact value -1 together with the minimised state skips drawing; other
            // values, including other negatives, still draw the notch.
            if (((this.Spike == -1) & Minimised))
            {
                return;
            }
            GraphicsPath path = new GraphicsPath();
            GraphicsPath midpath = new GraphicsPath();
            Rectangle r = ClientRectangle;
            // Half the border thickness, at least 1. A thickness of 3 gives 1, and a thickness of
            // 1 gives 0, which is raised to 1.
            int tabOffset = _TabControl.BorderThickness / 2;
            if (tabOffset < 1)
            {
                tabOffset = 1;
            }
            // Moves the left edge out by that half thickness, so a stroke of the full thickness is
            // centred on the page's edge.
            r.X -= tabOffset;
            r.Width += _TabControl.BorderThickness;
            r.Height += tabOffset;
            // This local shadows the Spike property: it is the notch's half-height and depth, not
            // its position.
            int Spike = _TabControl.SpikeSize;
            // The two strokes run from the lower tip to the point and back up past the upper tip
            // by 2 pixels. With left -1, _Spike 250 and size 10, they go from (-1,260) to (9,250)
            // to (-3,238).
            path.AddLine(r.Left, _Spike + Spike, r.Left + Spike, _Spike);
            path.AddLine(r.Left + Spike, _Spike, r.Left - 2, _Spike - Spike - 2);

            // The filled triangle uses the same three corners without the 2-pixel overshoot, in
            // the tab control's fill colour, not this page's copy.
            SolidBrush FillBrush = new SolidBrush(_TabControl.FillColour);
            List<Point> Points = new List<Point>();
            Points.Add(new Point(r.Left, _Spike + Spike));
            Points.Add(new Point(r.Left + Spike, _Spike));
            Points.Add(new Point(r.Left, _Spike - Spike));
            Graphics.FillPolygon(FillBrush, Points.ToArray());
            FillBrush.Dispose();

            // The vertical lines are drawn only when the notch lies below the top of the page.
            if (!Minimised & (_Spike > 0))
            {
                // Each line stops tabOffset short of its notch tip, so its thick stroke meets the
                // notch's diagonal stroke instead of running past it. AddPath with false keeps
                // each line a separate figure.
                midpath.AddLine(r.Left, r.Bottom - tabOffset, r.Left, _Spike + Spike - tabOffset);
                path.AddPath(midpath, false);
                midpath.Dispose();
                midpath = new GraphicsPath();
                // The upper line runs up to tabOffset above the client top, so the stroke's end is
                // clipped off at the edge.
                midpath.AddLine(r.Left, _Spike - Spike + tabOffset, r.Left, r.Top - tabOffset);
                path.AddPath(midpath, false);
            }
            using (Pen Pen = new Pen(_TabControl.BorderColorSelected, _TabControl.BorderThickness))
            {
                // Only the start cap is rounded, which smooths the first point of each figure: the
                // lower notch tip and the lower end of each vertical line.
                Pen.StartCap = LineCap.Round;
                Graphics.DrawPath(Pen, path);
            }
            midpath.Dispose();
            path.Dispose();
        }

        /// <summary>
        /// Left empty on purpose: the default background erase would flash the page's BackColor
        /// before CustomPaint covers it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        /// <summary>
        /// Makes the page look transparent by having the background form paint itself into the
        /// given Graphics, shifted so that the part of the form behind this page lands at the
        /// page's origin.
        /// </summary>
        protected void PaintTransparentBackground(Graphics Graphics, Rectangle ClipRect)
        {
            if ((_BackgroundControl != null))
            {
                // The saved state is restored at the end, so the translation and smoothing mode
                // set here don't leak into the fill and border drawing that follow.
                GraphicsState Gs = Graphics.Save();
                Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                // Starts from fully transparent pixels, so areas the form doesn't paint stay empty
                // instead of keeping the previous frame.
                Graphics.Clear(Color.Transparent);
                // The page's offset is its own Location plus the tab control's Location, which
                // places it in the coordinates of the tab control's parent. The form's background
                // lines up only if that parent shares the form's client coordinates.
                ClipRect.Offset(Parent.Location.X + Location.X, Parent.Location.Y + Location.Y);
                // Moves the drawing origin back by the same offset, so the form's pixel at the
                // page's position is drawn at (0,0) in the buffer.
                Graphics.TranslateTransform(-Parent.Location.X - Location.X, -Parent.Location.Y - Location.Y);
                PaintEventArgs E = new PaintEventArgs(Graphics, ClipRect);
                try
                {
                    // Asks the form to run its background painting into this Graphics with the
                    // shifted clip rectangle.
                    InvokePaintBackground(_BackgroundControl, E);
                }
                finally
                {
                    ClipRect.Offset(-Parent.Location.X - Location.X, -Parent.Location.Y - Location.Y);
                    // Runs even if the form's painting throws, so the buffer's Graphics is never
                    // left translated.
                    Graphics.Restore(Gs);
                }
            }
        }

        /// <summary>
        /// Shows or hides only the page's direct children; controls nested inside them keep their
        /// own Visible value but are hidden along with their parent.
        /// </summary>
        public void ShowControls(bool Show)
        {
            foreach (System.Windows.Forms.Control Control in Controls)
            {
               Control.Visible = Show;
            }
        }

        /// <summary>
        /// Compares the page's own area, not the display's, with 1280×1024 = 1,310,720 pixels. For
        /// example, a 1200×900 page (1,080,000) counts as small.
        /// </summary>
        protected bool IsSmallScreen()
        {
            return (Width * Height) < (1280 * 1024);
        }

        /// <summary>
        /// Both branches add 10 pixels, so the result does not depend on IsSmallScreen.
        /// </summary>
        protected void AddSpace(ref int YPosition)
        {
            if (IsSmallScreen())
            {
                AddSpace(ref YPosition, 10);
            }
            else
            {
                AddSpace(ref YPosition, 10);
            }

        }

        protected void AddSpace(ref int YPosition, int Delta)
        {
            YPosition += Delta;
        }

        /// <summary>
        /// The title label spans the page's width at call time, minus both margins; a 600-pixel
        /// page gives a 550-pixel label. Y advances by one line of the title font.
        /// </summary>
        protected void AddTitle(PhysicalMonitor Monitor, string Title, ref int YPosition)
        {
            int LabelHeight = _BackgroundControl.TitleFont.Height;
            System.Windows.Forms.Label Label = new System.Windows.Forms.Label()
            {
                Location = new Point(_XPosition, YPosition),
                Size = new Size(Width - _XPosition * 2, LabelHeight),
                Text = Title,
                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TITLE),
                BackColor = Color.Transparent,
                Font = _BackgroundControl.TitleFont,
                Visible = true
            };
            Controls.Add(Label);
            YPosition += LabelHeight;
        }

        /// <summary>
        /// Same layout as AddTitle, but with the subtitle font and the normal text colour.
        /// </summary>
        protected void AddSubtitle(PhysicalMonitor Monitor, string Title, ref int YPosition)
        {
            int LabelHeight = _BackgroundControl.SubtitleFont.Height;
            System.Windows.Forms.Label Label = new System.Windows.Forms.Label()
            {
                Location = new Point(_XPosition, YPosition),
                Size = new Size(Width - _XPosition * 2, LabelHeight),
                Text = Title,
                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT),
                BackColor = Color.Transparent,
                Font = _BackgroundControl.SubtitleFont,
                Visible = true
            };
            Controls.Add(Label);
            YPosition += LabelHeight;
        }

        /// <summary>
        /// A single-line label sized to its text, advancing Y by one line of the text font.
        /// </summary>
        protected void AddDescription(PhysicalMonitor Monitor, string Title, ref int YPosition)
        {
            Graphics Graphics = CreateGraphics();
            int LabelHeight = _BackgroundControl.TextFont.Height;
            // Measures the string with a throwaway Graphics, which is disposed before the label is
            // built. AutoSize then lets the label fit its text, so the measured width gives only
            // its starting size.
            int TextLength = Convert.ToInt32(Graphics.MeasureString(Title, _BackgroundControl.TextFont).Width);
            Graphics.Dispose();
            System.Windows.Forms.Label Label = new System.Windows.Forms.Label()
            {
                Location = new Point(_XPosition, YPosition),
                Size = new Size(TextLength - _XPosition * 2, LabelHeight),
                Text = Title,
                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT),
                BackColor = Color.Transparent,
                Font = _BackgroundControl.TextFont,
                AutoSize = true,
                Visible = true
            };
            Controls.Add(Label);
            YPosition += LabelHeight;
        }

        /// <summary>
        /// A borderless, multi-line rich text box as wide as the page minus margins, tall enough
        /// for the wrapped text.
        /// </summary>
        protected void AddText(PhysicalMonitor Monitor, string Title, ref int YPosition)
        {
            Graphics Graphics = CreateGraphics();
            int TextFieldWidth = Width - _XPosition * 2;
            // The height is measured with TextFont, wrapping at the box width, plus 35 pixels of
            // padding; the box itself renders in HelpFont. For example, a measured 48 gives 83.
            int TextFieldHeight = Convert.ToInt32(Graphics.MeasureString(Title, _BackgroundControl.TextFont, TextFieldWidth).Height) + 35;
            Graphics.Dispose();

            System.Windows.Forms.RichTextBox TextBox = new System.Windows.Forms.RichTextBox()
            {
                Location = new Point(_XPosition, YPosition),
                Size = new Size(TextFieldWidth, TextFieldHeight),
                Text = Title,
                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT),
                BackColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.HELP_BACKGROUND),
                Font = _BackgroundControl.HelpFont,
                AutoSize = true,
                Multiline = true,
                Visible = true,
                BorderStyle = BorderStyle.None
            };
            Controls.Add(TextBox);
            // Advances by the box's actual Height after creation, not by the computed value.
            YPosition += TextBox.Height;
        }

        /// <summary>
        /// Unlike the other helpers, this one leaves YPosition unchanged, so the next control goes
        /// on the same row unless the caller adds space.
        /// </summary>
        protected void AddValue(PhysicalMonitor Monitor, string Title, ref int YPosition)
        {
            int LabelHeight = _BackgroundControl.SubtitleFont.Height;
            System.Windows.Forms.Label Label = new System.Windows.Forms.Label()
            {
                Location = new Point(_XPosition, YPosition),
                Size = new Size(Width - _XPosition * 2, LabelHeight),
                Text = Title,
                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT),
                BackColor = Color.Transparent,
                Font = _BackgroundControl.SubtitleFont,
                Visible = true
            };
            Controls.Add(Label);
        }

        /// <summary>
        /// A caption and a number on one row; the number label starts where the caption label ends.
        /// </summary>
        protected void AddLabeledValue(PhysicalMonitor Monitor, string Title, int Amount, ref int YPosition)
        {
            // Zero counts as available; any negative amount shows "Not available" in the disabled
            // text colour instead of the number.
            bool Enabled = Amount >= 0;
            int LabelHeight = _BackgroundControl.TextFont.Height;
            // Only Height is set on the caption, so it keeps the default Label width, and that
            // width is where the value starts.
            System.Windows.Forms.Label Label = new System.Windows.Forms.Label()
            {
                Location = new Point(_XPosition, YPosition),
                Height = LabelHeight,
                Text = Title,
                ForeColor = Enabled ? GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT) : GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.DISABLED_TEXT),
                BackColor = Color.Transparent,
                Font = _BackgroundControl.TextFont,
                Visible = true
            };
            Controls.Add(Label);

            System.Windows.Forms.Label Label2 = new System.Windows.Forms.Label()
            {
                Location = new Point(_XPosition + Label.Width, YPosition),
                Height = LabelHeight,
                Text = Enabled ? Amount.ToString() : "Not available",
                ForeColor = Enabled ? GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT) : GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.DISABLED_TEXT),
                BackColor = Color.Transparent,
                Font = _BackgroundControl.TextFont,
                Visible = true
            };
            Controls.Add(Label2);
            YPosition += LabelHeight;
        }

        /// <summary>
        /// Same row layout as AddLabeledValue, but the second text is shown as given, with no
        /// disabled styling.
        /// </summary>
        protected void AddLabeledString(PhysicalMonitor Monitor, string Title, string Amount, ref int YPosition)
        {
            int LabelHeight = _BackgroundControl.TextFont.Height;
            System.Windows.Forms.Label Label = new System.Windows.Forms.Label()
            {
                Location = new Point(_XPosition, YPosition),
                Height = LabelHeight,
                Text = Title,
                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT),
                BackColor = Color.Transparent,
                Font = _BackgroundControl.TextFont,
                Visible = true
            };
            Controls.Add(Label);
            System.Windows.Forms.Label Label2 = new System.Windows.Forms.Label()
            {
                Location = new Point(_XPosition + Label.Width, YPosition),
                Height = LabelHeight,
                Text = Amount,
                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT),
                BackColor = Color.Transparent,
                Font = _BackgroundControl.TextFont,
                Visible = true
            };
            Controls.Add(Label2);
            YPosition += LabelHeight;
        }

        /// <summary>
        /// A flat, auto-sized button at the left margin, 1.5 times the measured title height. A
        /// measured 20 gives a 30-pixel button.
        /// </summary>
        protected void AddButton(PhysicalMonitor Monitor, string Title, ref int YPosition, ButtonType Type, EventHandler Handler)
        {
            int LabelHeight = _BackgroundControl.TextFont.Height;
            // The font height read above is replaced by the measured height of this title.
            using (Graphics Graphics = CreateGraphics())
                LabelHeight = Convert.ToInt32(Graphics.MeasureString(Title, _BackgroundControl.TextFont).Height);
            System.Windows.Forms.Button Button = new System.Windows.Forms.Button()
            {
                Location = new Point(_XPosition, YPosition),
                Height = LabelHeight * 3 / 2,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Text = Title,
                Font = new System.Drawing.Font(_BackgroundControl.TextFont, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                AutoSize = true,
                Visible = true
            };
            // CONTROL and any other value map to the normal button colours, NAVIGATION to the
            // navigation colours, and DISABLED to the disabled colours.
            Layout.ScreenItem Item = GALMEREX.NET.Layout.ScreenItem.BUTTON;
            switch (Type)
            {
                case ButtonType.NAVIGATION:
                    Item = GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON;
                    break;
                case ButtonType.DISABLED:
                    Item = GALMEREX.NET.Layout.ScreenItem.DISABLED_BUTTON;
                    break;
                case ButtonType.CONTROL:
                    Item = GALMEREX.NET.Layout.ScreenItem.BUTTON;
                    break;
            }
            Button.ForeColor = GALMEREX.NET.Layout.GetItemColour(Item, GALMEREX.NET.Layout.ItemComponent.FOREGROUND);
            Button.BackColor = GALMEREX.NET.Layout.GetItemColour(Item, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
            // The border takes the background colour, so the 1-pixel flat border blends into the
            // button's fill.
            Button.FlatAppearance.BorderColor = GALMEREX.NET.Layout.GetItemColour(Item, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
            Button.FlatAppearance.BorderSize = 1;
            // A null handler leaves the button enabled but without a click action, unlike
            // AddButtonPair, which disables it.
            if (Handler != null)
            {
                Button.Click += new System.EventHandler(Handler);
            }
            Controls.Add(Button);
            // Y advances by the measured text height (20 in the example), not the 30-pixel button
            // height.
            YPosition += LabelHeight;
        }

        /// <summary>
        /// Two buttons on one row. Both take their height from the measured height of the first
        /// title, and the second starts 25 pixels past the first button's width.
        /// </summary>
        protected void AddButtonPair(PhysicalMonitor Monitor, ref int YPosition, string Title1, ButtonType Type1, EventHandler Handler1, string Title2, ButtonType Type2, EventHandler Handler2)
        {
            int LabelHeight = _BackgroundControl.TextFont.Height;
            using (Graphics Graphics = CreateGraphics())
                LabelHeight = Convert.ToInt32(Graphics.MeasureString(Title1, _BackgroundControl.TextFont).Height);
            System.Windows.Forms.Button Button1 = new System.Windows.Forms.Button()
            {
                Location = new Point(_XPosition, YPosition),
                Height = LabelHeight * 3 / 2,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Text = Title1,
                Font = new System.Drawing.Font(_BackgroundControl.TextFont, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                AutoSize = true,
                Visible = true
            };
            Layout.ScreenItem Item1 = GALMEREX.NET.Layout.ScreenItem.BUTTON;
            switch (Type1)
            {
                case ButtonType.NAVIGATION:
                    Item1 = GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON;
                    break;
                case ButtonType.DISABLED:
                    Item1 = GALMEREX.NET.Layout.ScreenItem.DISABLED_BUTTON;
                    break;
                case ButtonType.CONTROL:
                    Item1 = GALMEREX.NET.Layout.ScreenItem.BUTTON;
                    break;
            }
            Button1.ForeColor = GALMEREX.NET.Layout.GetItemColour(Item1, GALMEREX.NET.Layout.ItemComponent.FOREGROUND);
            Button1.BackColor = GALMEREX.NET.Layout.GetItemColour(Item1, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
            Button1.FlatAppearance.BorderColor = GALMEREX.NET.Layout.GetItemColour(Item1, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
            Button1.FlatAppearance.BorderSize = 1;
            // A null handler disables its button here, while the colours still follow the
            // ButtonType.
            if (Handler1 == null)
            {
                Button1.Enabled = false;
            }
            else
            {
                Button1.Enabled = true;
                Button1.Click += new System.EventHandler(Handler1);
            }
            Controls.Add(Button1);
            // Places the second button using Button1.Width as it stands after Button1 has been
            // added, so its position follows the first button's size.
            System.Windows.Forms.Button Button2 = new System.Windows.Forms.Button()
            {
                Location = new Point(_XPosition + _Spacing.Width + Button1.Width, YPosition),
                Height = LabelHeight * 3 / 2,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Text = Title2,
                Font = new System.Drawing.Font(_BackgroundControl.TextFont, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                AutoSize = true,
                Visible = true
            };
            Layout.ScreenItem Item2 = GALMEREX.NET.Layout.ScreenItem.BUTTON;
            switch (Type2)
            {
                case ButtonType.NAVIGATION:
                    Item2 = GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON;
                    break;
                case ButtonType.DISABLED:
                    Item2 = GALMEREX.NET.Layout.ScreenItem.DISABLED_BUTTON;
                    break;
                case ButtonType.CONTROL:
                    Item2 = GALMEREX.NET.Layout.ScreenItem.BUTTON;
                    break;
            }
            Button2.ForeColor = GALMEREX.NET.Layout.GetItemColour(Item2, GALMEREX.NET.Layout.ItemComponent.FOREGROUND);
            Button2.BackColor = GALMEREX.NET.Layout.GetItemColour(Item2, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
            Button2.FlatAppearance.BorderColor = GALMEREX.NET.Layout.GetItemColour(Item2, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
            Button2.FlatAppearance.BorderSize = 1;
            if (Handler2 == null)
            {
                Button2.Enabled = false;
            }
            else
            {
                Button2.Enabled = true;
                Button2.Click += new System.EventHandler(Handler2);
            }
            Controls.Add(Button2);
            YPosition += LabelHeight;
        }

        /// <summary>
        /// A button at the left margin, followed by a caption to its right that is centred on the
        /// button's height. One Graphics serves all three measurements and is disposed after the
        /// last.
        /// </summary>
        protected void AddLabeledButton(PhysicalMonitor Monitor, string LabelTitle, string ButtonTitle, ref int YPosition, ButtonType Type, EventHandler Handler)
        {
            Graphics Graphics = CreateGraphics();
            int LabelHeight = Convert.ToInt32(Graphics.MeasureString(ButtonTitle, _BackgroundControl.TextFont).Height);
            System.Windows.Forms.Button Button = new System.Windows.Forms.Button() {
                Location = new Point(_XPosition, YPosition),
                Height = LabelHeight * 3 / 2,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Text = ButtonTitle,
                Font = new System.Drawing.Font(_BackgroundControl.TextFont, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                AutoSize = true,
                Visible = true
            };
            Layout.ScreenItem Item = GALMEREX.NET.Layout.ScreenItem.BUTTON;
            switch (Type)
            {
                case ButtonType.NAVIGATION:
                    Item = GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON;
                    break;
                case ButtonType.DISABLED:
                    Item = GALMEREX.NET.Layout.ScreenItem.DISABLED_BUTTON;
                    break;
                case ButtonType.CONTROL:
                    Item = GALMEREX.NET.Layout.ScreenItem.BUTTON;
                    break;
            }
            Button.ForeColor = GALMEREX.NET.Layout.GetItemColour(Item, GALMEREX.NET.Layout.ItemComponent.FOREGROUND);
            Button.BackColor = GALMEREX.NET.Layout.GetItemColour(Item, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
            Button.FlatAppearance.BorderColor = GALMEREX.NET.Layout.GetItemColour(Item, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
            Button.FlatAppearance.BorderSize = 1;
            if ((Handler != null))
            {
                Button.Click += new System.EventHandler(Handler);
            }
            Controls.Add(Button);

            LabelHeight = _BackgroundControl.TextFont.Height;
            // The caption's width is its measured width plus a ninth, so a measured 90 gives 100.
            int LabelWidth = Convert.ToInt32(Graphics.MeasureString(LabelTitle, _BackgroundControl.TextFont).Width * 10f / 9f);

            // Re-measures the button title in floating point to get the button's height; a
            // measured 20 gives 30.
            int ButtonHeight = Convert.ToInt32(Graphics.MeasureString(ButtonTitle, _BackgroundControl.TextFont).Height * 3f / 2f);
            Graphics.Dispose();
            // A ninth of the button's width is added as the gap before the caption, so a 90-pixel
            // button places the caption 100 pixels from the margin.
            int ButtonWidth = Button.Width * 10 / 9;

            // Offsets the caption down by half the difference between button height and font
            // height. For example, (30 − 16) / 2 gives 7.
            int BorderHeight = (ButtonHeight - LabelHeight) / 2;
            System.Windows.Forms.Label Label = new System.Windows.Forms.Label()
            {
                Location = new Point(_XPosition + ButtonWidth, YPosition + BorderHeight),
                Height = ButtonHeight,
                Width = LabelWidth,
                Text = LabelTitle,
                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT),
                BackColor = Color.Transparent,
                Font = _BackgroundControl.TextFont,
                Visible = true
            };
            Controls.Add(Label);
            // Y advances by the full button height, so the next row starts below the button.
            YPosition += ButtonHeight;
        }
    }
}
