/*
 * Draws a Windows Forms slider over a copy of its parent's background, with a circular thumb that
 * shows the current value and optional tick and label rows on either side of the track. Property
 * setters store the new state, clamp it, and call ResizeControl to fix the control's thickness
 * from the tick rows, label rows and thumb size, then request a repaint. OnPaint stacks the rows
 * across the control's thickness and stores the thumb's layout rectangle in _TrackerRect. The
 * mouse handlers use that rectangle to start a drag, or jump to a clicked spot, and map the cursor
 * back to a value. Keys change the value through ProcessCmdKey, and the background bitmap is
 * captured on the first paint and dropped when the size or the parent's back colour changes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
namespace GALMEREX.NET
{
    /// <summary>
    /// Create a trackbar with transparent background
    /// </summary>
    public class TransparentTrackBar : Control
    {
        #region Variable Definitions

        /// <summary>
        /// Length in pixels of each tick mark across the track. Each tick row takes this plus a 1
        /// px gap, both in ResizeControl and in OnPaint.
        /// </summary>
        private const int _TickLength = 4;
        /// <summary>
        /// Horizontal margin in pixels. OnPaint insets the client area by it, and the mouse mapping
        /// subtracts it at both ends of the track.
        /// </summary>
        private const int _IndentWidth = 6;
        /// <summary>
        /// Vertical margin in pixels. It is also the offset of the first row in OnPaint and the end
        /// margin in vertical mouse mapping.
        /// </summary>
        private const int _IndentHeight = 6;
        /// <summary>
        /// Shared by the thumb text and the tick labels. Centre alignment on both axes makes each
        /// DrawString call centre its text on the given point. Disposed in Dispose.
        /// </summary>
        private StringFormat _TrackerTextFormat;

        /// <summary>
        /// Width is the thumb's extent along the track and Height its extent across it. In vertical
        /// layout, OnPaint swaps the two when it builds _TrackerRect.
        /// </summary>
        private Size _TrackerSize = new Size(16, 16);

        private Orientation _Orientation;
        private int _TickSpacing = 1;
        private TickStyle _TickStyle = TickStyle.BottomRight;
        private TickStyle _TextTickStyle = TickStyle.BottomRight;
        private int _Maximum = 10;
        private int _Minimum = 0;
        private int _KeyLineDelta = 1;
        private int _KeyPageDelta = 2;
        /// <summary>
        /// Kept within Minimum..Maximum by the setters and the key and mouse paths.
        /// </summary>
        private int _Value = 0;
        /// <summary>
        /// The thumb's layout box from the most recent paint, used for hit testing in
        /// OnMouseDownSlider. Until the first paint it is empty, so its Contains test fails and a
        /// click takes the jump path.
        /// </summary>
        private RectangleF _TrackerRect = RectangleF.Empty;
        /// <summary>
        /// Distance along the track from the thumb's leading edge to the cursor when a drag began.
        /// It is -1 until a drag starts.
        /// </summary>
        private float _MousePositionAtClick = -1;
        /// <summary>
        /// Bitmap of the parent's background, sized to the control. OnPaint creates it lazily and
        /// blits it first on every paint.
        /// </summary>
        private Bitmap _BackgroundBuffer;
        /// <summary>
        /// When true, the arrow and page keys are not handled in ProcessCmdKey but passed to the
        /// base class, and IsInputKey reports the arrows as input keys.
        /// </summary>
        private bool _OverrideArrowKeys;

        /// <summary>
        /// Raised only by OnMouseDownSlider and OnMouseMoveSlider, and only when the value actually
        /// changed. The key paths and the Value setter do not raise it.
        /// </summary>
        public event System.EventHandler Scroll;

        /// <summary>
        /// Colour used for lines, ticks, labels and the thumb while Enabled is false.
        /// </summary>
        private Color _ForeOffColor = Color.Black;

        #endregion Variable Definitions

        #region Initializations

        public TransparentTrackBar()
        {
            // UserPaint, AllPaintingInWmPaint and DoubleBuffer put all drawing in OnPaint, done
            // off screen. SupportsTransparentBackColor allows the Transparent BackColor set below,
            // and ResizeRedraw repaints after each resize.
            SetStyle(ControlStyles.UserPaint |
              ControlStyles.ResizeRedraw |
              ControlStyles.SupportsTransparentBackColor |
              ControlStyles.AllPaintingInWmPaint |
              ControlStyles.DoubleBuffer, true);

            _TrackerTextFormat = new StringFormat();
            _TrackerTextFormat.FormatFlags = StringFormatFlags.NoWrap;
            _TrackerTextFormat.LineAlignment = StringAlignment.Center;
            _TrackerTextFormat.Alignment = StringAlignment.Center;
            _TrackerTextFormat.Trimming = StringTrimming.EllipsisCharacter;
            _TrackerTextFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

            // The first thickness is measured with the font in effect at this point, which is
            // before Font is assigned below.
            ResizeControl();

            ForeColor = Color.White;
            ForeOffColor = Color.FromArgb(255, 100, 100, 100);
            BackColor = Color.Transparent;
            Font = new Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));

            // The control subscribes to its own mouse events instead of overriding OnMouseDown and
            // the related methods.
            MouseDown += new MouseEventHandler(OnMouseDownSlider);
            MouseUp += new MouseEventHandler(OnMouseUpSlider);
            MouseMove += new MouseEventHandler(OnMouseMoveSlider);
        }

        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first, then the bitmap and the StringFormat that this
            // control owns.
            base.Dispose(disposing);
            if (disposing)
            {
                DisposeBackgroundBuffer();
                _TrackerTextFormat.Dispose();
            }
        }

        /// <summary>
        /// Drops the captured parent background, so the next paint captures it anew.
        /// </summary>
        private void DisposeBackgroundBuffer()
        {
            // The null check and reset let this run any number of times. OnPaint treats a null
            // buffer as the signal to capture the background again.
            if (_BackgroundBuffer != null)
            {
                _BackgroundBuffer.Dispose();
                _BackgroundBuffer = null;
            }
        }

        #endregion Initializations

        #region Map Member Visibility

        /// <summary>
        /// The setter does not repaint, so a new colour shows at the next paint.
        /// </summary>
        public Color ForeOffColor
        {
            get
            {
                return _ForeOffColor;
            }
            set
            {
                _ForeOffColor = value;
            }
        }

        public bool OverrideArrowKeys
        {
            get
            {
                return _OverrideArrowKeys;
            }
            set
            {
                _OverrideArrowKeys = value;
            }
        }

        #endregion Map Member Visibility

        #region Public Properties

        /// <summary>
        /// The current value of the trackbar in the range of Minimum..Maximum
        /// </summary>
        public int Value
        {
            set
            {
                // Clamps before storing. With range 0..10, assigning 15 stores 10 and assigning -4
                // stores 0. No Scroll event is raised here.
                if (_Value != value)
                {
                    _Value = value < _Minimum ? _Minimum : (value > _Maximum ? _Maximum : value);

                    DoValueChanged(_Value);
                    Invalidate();
                }
            }
            get
            {
                return _Value;
            }
        }

        /// <summary>
        /// Minimum value for the trackbar
        /// </summary>
        public int Minimum
        {
            // Pushes Maximum and Value up when needed. With range 0..10 and value 3, setting
            // Minimum to 12 gives range 12..12 and value 12.
            set
            {
                _Minimum = value;
                if (_Minimum > _Maximum)
                {
                    _Maximum = _Minimum;
                }
                if (_Minimum > _Value)
                {
                    _Value = _Minimum;
                }
                // Thickness depends on the measured text of Maximum, which may have changed here,
                // so the size is recomputed.
                ResizeControl();
                Invalidate();
            }
            get
            {
                return _Minimum;
            }
        }

        /// <summary>
        /// Maximum value for the trackbar
        /// </summary>
        public int Maximum
        {
            // Pulls Value down first, then Minimum. With range 0..10 and value 8, setting Maximum
            // to 5 gives value 5. Setting it to -3 instead gives value -3 and Minimum -3.
            set
            {
                _Maximum = value;
                if (_Maximum < _Value)
                {
                    _Value = _Maximum;
                }
                if (_Maximum < _Minimum)
                {
                    _Minimum = _Maximum;
                }
                ResizeControl();
                Invalidate();
            }
            get
            {
                return _Maximum;
            }
        }

        /// <summary>
        /// Orientation of the trackbar: Horizontal or Vertical
        /// </summary>
        public Orientation Orientation
        {
            // Swaps the width and height. Each assignment raises OnSizeChanged, whose
            // ResizeControl call resets the new thickness axis to the computed size. A 200 x 46
            // horizontal bar therefore ends 200 tall, with a computed width.
            set
            {
                if (value != _Orientation)
                {
                    _Orientation = value;
                    int OldWidth = Width;
                    int OldHeight = Height;
                    Width = OldHeight;
                    Height = OldWidth;

                    Invalidate();
                }
            }
            get
            {
                return _Orientation;
            }
        }

        /// <summary>
        /// Specifies if and where the trackbar ticks are drawn
        /// </summary>
        public TickStyle TickStyle
        {
            // Changing the tick placement changes how many tick rows the thickness must hold.
            set
            {
                if (_TickStyle != value)
                {
                    _TickStyle = value;
                    ResizeControl();
                    Invalidate();
                }
            }
            get
            {
                return _TickStyle;
            }
        }

        /// <summary>
        /// Placement of the value labels, using the same enum as the ticks. TickStyle.None leaves
        /// out all label rows.
        /// </summary>
        public TickStyle TextTickStyle
        {
            set
            {
                if (_TextTickStyle != value)
                {
                    _TextTickStyle = value;
                    ResizeControl();
                    Invalidate();
                }
            }
            get
            {
                return _TextTickStyle;
            }
        }

        /// <summary>
        /// Spacing between the tick values
        /// </summary>
        public int TickSpacing
        {
            set
            {
                // Clamped to at least 1, so the division and modulo by the spacing in DrawTickLine
                // and DrawTickTextLine never get zero. Setting 0 or a negative value stores 1.
                if (_TickSpacing != value)
                {
                    _TickSpacing = value;
                    if (_TickSpacing < 1)
                    {
                        _TickSpacing = 1;
                    }
                    Invalidate();
                }
            }
            get
            {
                return _TickSpacing;
            }
        }

        /// <summary>
        /// The amount of change produced when the arrow keys are pressed
        /// </summary>
        public int KeyLineDelta
        {
            // Step used by the arrow keys, clamped to at least 1. No repaint is needed because
            // nothing visible changes.
            set
            {
                _KeyLineDelta = value;
                if (_KeyLineDelta < 1)
                {
                    _KeyLineDelta = 1;
                }
            }
            get
            {
                return _KeyLineDelta;
            }
        }

        /// <summary>
        /// The amount of change produced when the PageUp/Down keys are pressed
        /// </summary>
        public int KeyPageDelta
        {
            // Step used by PageUp and PageDown, clamped to at least 1.
            set
            {
                _KeyPageDelta = value;
                if (_KeyPageDelta < 1)
                {
                    _KeyPageDelta = 1;
                }
            }
            get
            {
                return _KeyPageDelta;
            }
        }

        /// <summary>
        /// Size of the trackbar element
        /// </summary>
        public Size TrackerSize
        {
            // Height is raised to match Width when Width is larger: 20 x 10 becomes 20 x 20, while
            // 10 x 20 stays as it is.
            set
            {
                if (_TrackerSize != value)
                {
                    _TrackerSize = value;
                    if (_TrackerSize.Width > _TrackerSize.Height)
                    {
                        _TrackerSize.Height = _TrackerSize.Width;
                    }
                    ResizeControl();
                    Invalidate();
                }
            }
            get
            {
                return _TrackerSize;
            }
        }

        #endregion Public Properties

        #region Protected/Private Methods

        /// <summary>
        /// This function will adjsut the size of the control based on where
        /// the trackbar ticks are drawn.
        /// </summary>
        private void ResizeControl()
        {
            // A Graphics object is created only to measure the Maximum text, and it is disposed at
            // the end.
            Graphics G = CreateGraphics();
            float TextSize = 0;
            float NewSize = 0;

            if (_Orientation == Orientation.Horizontal)
            {
                // Control thickness is 12 px of fixed padding, one tick row if any ticks are
                // shown, one text row if any labels are shown, and the thumb height. Example:
                // TickStyle BottomRight, TextTickStyle BottomRight, a 13 px text height and a 16
                // px thumb give 12+5+13+16 = 46 px. Both counts the row on each side, as OnPaint
                // draws both sides.
                NewSize = 6 + _IndentHeight;
                // Label row height is measured on the Maximum's digits.
                TextSize = G.MeasureString(_Maximum.ToString(), Font).Height;

                if (_TickStyle == TickStyle.TopLeft || _TickStyle == TickStyle.BottomRight)
                {
                    NewSize += _TickLength + 1;
                }
                else if (_TickStyle == TickStyle.Both)
                {
                    NewSize += (_TickLength + 1) * 2;
                }

                if (_TextTickStyle == TickStyle.TopLeft || _TextTickStyle == TickStyle.BottomRight)
                {
                    NewSize += TextSize;
                }
                else if (TextTickStyle == TickStyle.Both)
                {
                    NewSize += TextSize * 2;
                }

                NewSize += _TrackerSize.Height;
                // Resizing raises OnSizeChanged, which calls this method again. The nested pass
                // computes the same size from unchanged state, so no further resize follows.
                Size = new Size(ClientRectangle.Width, (int)NewSize);
                Height = (int)NewSize;
            }
            else
            {
                NewSize = 6 + _IndentHeight;
                // Vertical labels sit beside the track, so their row takes the text's width rather
                // than its height.
                TextSize = G.MeasureString(_Maximum.ToString(), Font).Width;

                if (_TickStyle == TickStyle.TopLeft || _TickStyle == TickStyle.BottomRight)
                {
                    NewSize += _TickLength + 1;
                }
                else if (TickStyle == TickStyle.Both)
                {
                    NewSize += (_TickLength + 1) * 2;
                }

                if (_TextTickStyle == TickStyle.TopLeft || _TextTickStyle == TickStyle.BottomRight)
                {
                    NewSize += TextSize;
                }
                else if (TextTickStyle == TickStyle.Both)
                {
                    NewSize += TextSize * 2;
                }

                // Vertical thickness also uses the thumb's Height, the extent that OnPaint lays
                // across the track.
                NewSize += _TrackerSize.Height;
                Size = new Size((int)NewSize, ClientRectangle.Height);
                Width = (int)NewSize;
            }
            G.Dispose();
        }

        /// <summary>
        /// Adds the step to the field directly, clamps at Maximum, then repaints. Value 9 with
        /// Maximum 10 and a step of 2 gives 10.
        /// </summary>
        private void DoIncrement(int Amount)
        {
            _Value += Amount;

            if (_Value > _Maximum)
            {
                _Value = _Maximum;
            }

            DoValueChanged(_Value);
        }

        /// <summary>
        /// Subtracts through the Value property, whose setter clamps at Minimum and repaints. Value
        /// 1 with Minimum 0 and a step of 2 gives 0.
        /// </summary>
        private void DoDecrement(int Amount)
        {
            Value -= Amount;

            if (_Value < _Minimum)
            {
                _Value = _Minimum;
            }

            DoValueChanged(_Value);
        }

        private delegate void ValueChangedHandler(Object sender, decimal value);

        /// <summary>
        /// Repaints the control after a value change
        /// </summary>
        private void DoValueChanged(int Value)
        {
            Invalidate();
        }

        /// <summary>
        /// Raises Scroll Event
        /// </summary>
        private void DoScroll()
        {
            // The null check covers the case where no handler is attached.
            if (Scroll != null)
            {
                Scroll(this, new EventArgs());
            }
        }

        #endregion Protected/Private Methods

        #region Control's Protected Events/Overrides

        /// <summary>
        /// The old bitmap no longer matches the new size. ResizeControl then reimposes the computed
        /// thickness, so a resize only changes the length of the track.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            DisposeBackgroundBuffer();
            base.OnSizeChanged(e);
            ResizeControl();
        }

        /// <summary>
        /// The captured bitmap holds the old parent colour, so it is dropped and recaptured on the
        /// next paint.
        /// </summary>
        protected override void OnParentBackColorChanged(EventArgs e)
        {
            DisposeBackgroundBuffer();
            base.OnParentBackColorChanged(e);
        }

        /// <summary>
        /// Starts dragging the tracker or jumps to the clicked position
        /// </summary>
        private void OnMouseDownSlider(object sender, MouseEventArgs e)
        {
            int NewValue = 0;
            PointF MousePosition = new PointF(e.X, e.Y);
            int Range = _Maximum - _Minimum;

            // The hit test uses the thumb box from the last paint, not the drawn circle, which can
            // be larger.
            if (_TrackerRect.Contains(MousePosition))
            {
                // Only the first press of a drag records the grab offset.
                if (!Capture)
                {
                    Capture = true;

                    switch (_Orientation)
                    {
                        case Orientation.Horizontal:
                            // The offset is from the thumb's left edge, so OnMouseMoveSlider keeps
                            // the thumb at the same spot under the cursor.
                            _MousePositionAtClick = MousePosition.X - _TrackerRect.X;
                            break;

                        case Orientation.Vertical:
                            // In vertical layout the offset is from the thumb's top edge.
                            _MousePositionAtClick = MousePosition.Y - _TrackerRect.Y;
                            break;
                    }
                }
            }
            else
            {

                // A click off the thumb jumps the value to the clicked position.
                switch (_Orientation)
                {
                    case Orientation.Horizontal:
                        // Clicks whose half-thumb span reaches either end margin snap to the full
                        // range or to zero.
                        if (MousePosition.X + _TrackerSize.Width / 2 >= Width - _IndentWidth)
                        {
                            NewValue = Range;
                        }
                        else if (MousePosition.X - _TrackerSize.Width / 2 <= _IndentWidth)
                        {
                            NewValue = 0;
                        }
                        else
                        {
                            // Maps the thumb centre onto the travel span, with rounding. With
                            // Width 200, a 16 px thumb and Range 10, a click at X 110 gives
                            // (110-6-8)*10/172 + 0.5 = 6.08, which becomes 6.
                            NewValue = (int)((MousePosition.X - _IndentWidth - (_TrackerSize.Width / 2)) * Range / (Width - (2 * _IndentWidth) - _TrackerSize.Width) + 0.5);
                        }
                        break;
                    case Orientation.Vertical:
                        // The vertical axis is inverted, so the bottom end means Minimum and the
                        // top end means Maximum.
                        if (MousePosition.Y + _TrackerSize.Width / 2 >= Height - _IndentHeight)
                        {
                            NewValue = 0;
                        }
                        else if (MousePosition.Y - _TrackerSize.Width / 2 <= _IndentHeight)
                        {
                            NewValue = _Maximum - _Minimum;
                        }
                        else
                        {
                            // With Height 200, a 16 px thumb and Range 10, a click at Y 60 gives
                            // (200-60-6-8)*10/172 + 0.5 = 7.83, which becomes 7.
                            NewValue = (int)((Height - MousePosition.Y - _IndentHeight - (_TrackerSize.Width / 2)) * Range / (Height - (2 * _IndentHeight) - _TrackerSize.Width) + 0.5);
                        }
                        break;
                }

                int OldValue = _Value;
                // The field is written directly, and Scroll fires only if the value differs from
                // the one before the click.
                _Value = _Minimum + NewValue;
                Invalidate();

                if (OldValue != _Value)
                {
                    DoScroll();
                    DoValueChanged(_Value);
                }
            }
        }

        /// <summary>
        /// Ends dragging the tracker
        /// </summary>
        private void OnMouseUpSlider(object sender, MouseEventArgs e)
        {
            // Releasing capture ends the drag, since OnMouseMoveSlider acts only while Capture is
            // set.
            Capture = false;
        }

        /// <summary>
        /// Follows the cursor only while the control holds mouse capture, which a press on the
        /// thumb sets. The grab offset recorded on that press keeps the thumb fixed relative to the
        /// cursor.
        /// </summary>
        private void OnMouseMoveSlider(object sender, MouseEventArgs e)
        {
            int NewValue = 0;
            PointF MousePosition = new PointF(e.X, e.Y);
            int Range = _Maximum - _Minimum;

            if (Capture)
            {
                try
                {

                    switch (_Orientation)
                    {
                        case Orientation.Horizontal:
                            // The thumb's right edge is the cursor minus the offset plus the thumb
                            // width. Reaching the right margin gives the full range.
                            if ((MousePosition.X + _TrackerSize.Width - _MousePositionAtClick) >= Width - _IndentWidth)
                            {
                                NewValue = Range;
                            }
                            else if ((MousePosition.X - _MousePositionAtClick) <= _IndentWidth)
                            {
                                NewValue = 0;
                            }
                            else
                            {
                                // With Width 200, an offset of 8, a 16 px thumb and Range 10, X
                                // 100 gives (100-8-6)*10/172 + 0.5 = 5.5, which becomes 5.
                                NewValue = (int)(((float)(MousePosition.X - _MousePositionAtClick - _IndentWidth)) * Range / (Width - (2 * _IndentWidth) - _TrackerSize.Width) + 0.5);
                            }
                            break;

                        case Orientation.Vertical:
                            // The thumb's bottom edge reaching the bottom margin gives Minimum,
                            // and its top edge reaching the top margin gives Maximum.
                            if ((MousePosition.Y + _TrackerSize.Width - _MousePositionAtClick) >= Height - _IndentHeight)
                            {
                                NewValue = 0;
                            }
                            else if ((MousePosition.Y - _MousePositionAtClick) <= _IndentHeight)
                            {
                                NewValue = Range;
                            }
                            else
                            {
                                // The thumb's top edge is the cursor minus the grab offset, and
                                // its height above the lowest position is mapped onto the same
                                // travel span that OnPaint uses.
                                NewValue = (int)(((float)(Height - MousePosition.Y + _MousePositionAtClick - _TrackerSize.Width - _IndentHeight)) * Range / (Height - (2 * _IndentHeight) - _TrackerSize.Width) + 0.5);
                            }
                            break;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    int OldValue = _Value;
                    // Assigning through the Value property clamps the result, and Scroll fires
                    // only when the value changed.
                    Value = _Minimum + NewValue;
                    Invalidate();

                    if (OldValue != _Value)
                    {
                        DoScroll();
                        DoValueChanged(_Value);
                    }
                }
            }
        }

        /// <summary>
        /// Input keys that should be recognized by the control
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            // Reporting the arrows as input keys while the override is on makes them reach the
            // control's key events instead of being used for focus navigation.
            if (_OverrideArrowKeys)
            {
                switch (keyData)
                {
                    case Keys.Left:
                    case Keys.Up:
                    case Keys.Right:
                    case Keys.Down:
                        return true;
                }
            }

            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Override to capture some key events
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool ret = true;

            // Only the key-down messages WM_KEYDOWN and WM_SYSKEYDOWN are handled. Any other
            // message returns true without reaching the base class.
            if (msg.Msg == 0x100 || msg.Msg == 0x104)
            {
                // keyData carries the modifier flags, so a combination such as Shift+Left matches
                // no case and goes to the default branch.
                switch (keyData)
                {
                    case Keys.Left:
                    case Keys.Down:
                        if (!_OverrideArrowKeys)
                        {
                            DoDecrement(_KeyLineDelta);
                        }
                        else
                        {
                            ret = base.ProcessCmdKey(ref msg, keyData);
                        }
                        break;

                    case Keys.Up:
                    case Keys.Right:
                        if (!_OverrideArrowKeys)
                        {
                            DoIncrement(_KeyLineDelta);
                        }
                        else
                        {
                            ret = base.ProcessCmdKey(ref msg, keyData);
                        }
                        break;

                    // Keys.Prior is PageUp and raises the value by the page step. Keys.Next is
                    // PageDown and lowers it.
                    case Keys.Prior:
                        if (!_OverrideArrowKeys)
                        {
                            DoIncrement(_KeyPageDelta);
                        }
                        else
                        {
                            ret = base.ProcessCmdKey(ref msg, keyData);
                        }
                        break;

                    case Keys.Next:
                        if (!_OverrideArrowKeys)
                        {
                            DoDecrement(_KeyPageDelta);
                        }
                        else
                        {
                            ret = base.ProcessCmdKey(ref msg, keyData);
                        }
                        break;

                    // Home and End jump to Maximum and Minimum whether or not OverrideArrowKeys is
                    // set.
                    case Keys.Home:
                        Value = _Maximum;
                        break;
                    case Keys.End:
                        Value = _Minimum;
                        break;

                    default:
                        ret = base.ProcessCmdKey(ref msg, keyData);
                        break;
                }
            }
            // Returning true marks the key as handled.
            return ret;
        }

        /// <summary>
        /// Main painting routine that will delegate the trackbar
        /// drawing to the appropriate routines
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            float TextSize = 0;
            float NewSize = 0;
            RectangleF ElementRect;
            // The drawing area is the client area inset by both margins on every side. The travel
            // span is this width or height minus the thumb width.
            Rectangle _Drawingrect = System.Drawing.Rectangle.Inflate(ClientRectangle, -_IndentWidth, -_IndentHeight);
            int Range = _Maximum - _Minimum;

            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

            // The parent background is captured into a buffer with the current size, and later
            // paints reuse it until the size or the parent's background colour changes.
            if (_BackgroundBuffer == null)
            {
                _BackgroundBuffer = new Bitmap(Width, Height);
                using (Graphics BufferGraphics = Graphics.FromImage(_BackgroundBuffer))
                    PaintTransparentBackground(BufferGraphics, ClientRectangle);
            }
            e.Graphics.DrawImageUnscaled(_BackgroundBuffer, 0, 0);

            // NewSize is a cursor across the thickness that advances row by row. With bottom ticks
            // and labels, 13 px text and a 16 px thumb, the thumb sits at 6, the track line at 14,
            // the ticks at 23..27 and the labels at 27..40.
            if (_Orientation == Orientation.Horizontal)
            {
                NewSize = _IndentHeight;
                TextSize = e.Graphics.MeasureString(_Maximum.ToString(), Font).Height;

                //Top Text String
                if (_TextTickStyle == TickStyle.TopLeft || _TextTickStyle == TickStyle.Both)
                {
                    ElementRect = new RectangleF(_Drawingrect.Left, NewSize, _Drawingrect.Width, TextSize);
                    // The row is narrowed by half a thumb width on each side, so the first and
                    // last ticks line up with the thumb's centre at Minimum and Maximum.
                    ElementRect.Inflate(-_TrackerSize.Width / 2, 0);
                    NewSize += TextSize;
                    DrawTickTextLine(e.Graphics, ElementRect);
                }

                //Top Ticks
                if (_TickStyle == TickStyle.TopLeft || _TickStyle == TickStyle.Both)
                {
                    ElementRect = new RectangleF(_Drawingrect.Left, NewSize, _Drawingrect.Width, _TickLength);
                    ElementRect.Inflate(-_TrackerSize.Width / 2, 0);
                    NewSize += _TickLength + 1;
                    DrawTickLine(e.Graphics, ElementRect);
                }
            }
            else
            {
                NewSize = _IndentHeight;
                TextSize = e.Graphics.MeasureString(_Maximum.ToString(), Font).Width;

                //Left Text String
                if (_TextTickStyle == TickStyle.TopLeft || _TextTickStyle == TickStyle.Both)
                {
                    ElementRect = new RectangleF(NewSize, _Drawingrect.Top, TextSize, _Drawingrect.Height);
                    ElementRect.Inflate(0, -(_TrackerSize.Width / 2));
                    NewSize += TextSize;
                    DrawTickTextLine(e.Graphics, ElementRect);
                }

                //Left Ticks
                if (_TickStyle == TickStyle.TopLeft || _TickStyle == TickStyle.Both)
                {
                    ElementRect = new RectangleF(NewSize, _Drawingrect.Top, _TickLength, _Drawingrect.Height);
                    ElementRect.Inflate(0, -_TrackerSize.Width / 2);
                    NewSize += _TickLength + 1;
                    DrawTickLine(e.Graphics, ElementRect);
                }
            }
            float NewPos;
            // An empty range avoids dividing by Range. The track line is not drawn, and the thumb
            // is skipped at the end of the method.
            if (_Maximum == _Minimum)
            {
                if (_Orientation == Orientation.Horizontal)
                {
                    NewPos = _Drawingrect.Left;
                }
                else
                {
                    NewPos = _Drawingrect.Top;
                }
            }
            else if (_Orientation == Orientation.Horizontal)
            {
                // Integer arithmetic truncates the position. With a 188 px drawing width, a 16 px
                // thumb, range 0..10 and value 3, 172*3/10 gives 51, plus the left margin of 6, so
                // 57.
                NewPos = (((_Drawingrect.Width - _TrackerSize.Width) * (_Value - _Minimum)) / Range) + _Drawingrect.Left;
                _TrackerRect = new RectangleF(NewPos, NewSize, (float)_TrackerSize.Width, (float)_TrackerSize.Height);
                // The track line is a zero-height rectangle through the thumb's centre.
                // DrawTrackLine draws it around the circle.
                ElementRect = new RectangleF((float)_Drawingrect.Left, NewSize + _TrackerSize.Height / 2, _Drawingrect.Width, 0);
                DrawTrackLine(e.Graphics, ElementRect);
                NewSize += _TrackerSize.Height;
            }
            else
            {
                // The position is measured up from the bottom, so Minimum sits at the bottom. The
                // thumb box swaps Width and Height to lie along the vertical track.
                NewPos = (((_Drawingrect.Height - _TrackerSize.Width) * (_Value - _Minimum)) / Range);
                _TrackerRect = new RectangleF(NewSize, _Drawingrect.Bottom - NewPos - _TrackerSize.Width, (float)_TrackerSize.Height, (float)_TrackerSize.Width);
                ElementRect = new RectangleF(NewSize + _TrackerSize.Height / 2, (float)_Drawingrect.Top, 0, _Drawingrect.Height);
                DrawTrackLine(e.Graphics, ElementRect);
                NewSize += _TrackerSize.Height;
            }

            if (_Orientation == Orientation.Horizontal)
            {
                //Bottom Ticks
                if (_TickStyle == TickStyle.BottomRight || _TickStyle == TickStyle.Both)
                {
                    // A 1 px gap before the bottom ticks mirrors the gap left after the top ticks.
                    NewSize++;
                    ElementRect = new RectangleF(_Drawingrect.Left, NewSize, _Drawingrect.Width, _TickLength);
                    ElementRect.Inflate(-_TrackerSize.Width / 2, 0);
                    NewSize += _TickLength;
                    DrawTickLine(e.Graphics, ElementRect);
                }

                //Bottom Text String
                if (_TextTickStyle == TickStyle.BottomRight || _TextTickStyle == TickStyle.Both)
                {
                    ElementRect = new RectangleF(_Drawingrect.Left, NewSize, _Drawingrect.Width, TextSize);
                    ElementRect.Inflate(-_TrackerSize.Width / 2, 0);
                    NewSize += TextSize;
                    DrawTickTextLine(e.Graphics, ElementRect);
                }
            }
            else
            {
                //Right Ticks
                if (_TickStyle == TickStyle.BottomRight || _TickStyle == TickStyle.Both)
                {
                    NewSize++;
                    ElementRect = new RectangleF(NewSize, _Drawingrect.Top, _TickLength, _Drawingrect.Height);
                    ElementRect.Inflate(0, -_TrackerSize.Width / 2);
                    NewSize += _TickLength;
                    DrawTickLine(e.Graphics, ElementRect);
                }

                //Right Text String
                if (_TextTickStyle == TickStyle.BottomRight || _TextTickStyle == TickStyle.Both)
                {
                    ElementRect = new RectangleF(NewSize, _Drawingrect.Top, TextSize, _Drawingrect.Height);
                    ElementRect.Inflate(0, -(_TrackerSize.Width / 2));
                    NewSize += TextSize;
                    DrawTickTextLine(e.Graphics, ElementRect);
                }
            }

            DrawBorder(e.Graphics);

            // With no range, no thumb is drawn.
            if (Range != 0)
            {
                DrawTracker(e.Graphics);
            }
        }

        /// <summary>
        /// Shifts the drawing surface by the control's location, so the parent paints its
        /// background in its own coordinates. Only the part lying under this control lands in the
        /// bitmap. Nothing is drawn when there is no parent.
        /// </summary>
        protected void PaintTransparentBackground(Graphics Graphics, Rectangle ClipRect)
        {
            if ((Parent != null))
            {
                // The saved state is restored in the finally block, so the translation does not
                // stay on the Graphics even if the parent's painting throws.
                System.Drawing.Drawing2D.GraphicsState state = Graphics.Save();
                Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                ClipRect.Offset(Location);
                Graphics.TranslateTransform(-Location.X, -Location.Y);

                PaintEventArgs e = new PaintEventArgs(Graphics, ClipRect);
                try
                {
                    InvokePaintBackground(Parent, e);
                }
                finally
                {
                    ClipRect.Offset(-Location.X, -Location.Y);
                    Graphics.Restore(state);
                }
            }
        }

        #endregion Control's Protected Events/Overrides

        #region Additional Functions

        /// <summary>
        /// The circle's size comes from the width of Maximum's text, or of 100 when Maximum is
        /// smaller. It is a square of that width, shifted up and left by a quarter of it from the
        /// thumb box. If that text measures 24 px, the circle is 24 x 24 and starts 6 px left of
        /// and above the box.
        /// </summary>
        private RectangleF GetTrackerRect(Graphics g, RectangleF TrackerRect)
        {
            string str = System.Convert.ToString((_Maximum > 100) ? _Maximum : 100, 10);
            SizeF size = g.MeasureString(str, Font);
            float ex = size.Width / 4;

            return new RectangleF(TrackerRect.Left - ex, TrackerRect.Top - ex, size.Width, size.Width);
        }

        private void DrawTrackLine(Graphics g, RectangleF DrawRect)
        {
            // Draws the track in two segments that stop at the circle's edges, so the line does
            // not pass through the value text.
            Pen FrPen = new System.Drawing.Pen(Enabled ? ForeColor : ForeOffColor);
            RectangleF TrackerRect = GetTrackerRect(g, _TrackerRect);

            if (_Orientation == Orientation.Vertical)
            {
                // Vertical track: a segment from the top down to the circle's top edge, and
                // another from its bottom edge to the bottom.
                if (TrackerRect.Top > DrawRect.Top)
                {
                    g.DrawLine(FrPen, (DrawRect.Left + DrawRect.Right) / (float)2, DrawRect.Top, (DrawRect.Left + DrawRect.Right) / (float)2, TrackerRect.Top);
                }

                if (TrackerRect.Bottom < DrawRect.Bottom)
                {
                    g.DrawLine(FrPen, (DrawRect.Left + DrawRect.Right) / (float)2, TrackerRect.Bottom, (DrawRect.Left + DrawRect.Right) / (float)2, DrawRect.Bottom);
                }
                FrPen.Dispose();
                return;
            }

            // Horizontal track: a segment from the start to the circle's left edge, and another
            // from its right edge to the end.
            if (TrackerRect.Left > _TrackerRect.Width / (float)2)
            {
                g.DrawLine(FrPen, DrawRect.Left, (DrawRect.Top + DrawRect.Bottom) / (float)2, TrackerRect.Left, (DrawRect.Top + DrawRect.Bottom) / (float)2);
            }

            if (TrackerRect.Right < DrawRect.Width)
            {
                g.DrawLine(FrPen, TrackerRect.Right, (DrawRect.Top + DrawRect.Bottom) / (float)2, DrawRect.Right, (DrawRect.Top + DrawRect.Bottom) / (float)2);
            }
            FrPen.Dispose();
        }

        private void DrawTracker(Graphics g)
        {
            // Draws the circle outline, then the value text centred by _TrackerTextFormat on a
            // point 2 px left of and 1 px above the thumb box's centre.
            Pen FrPen = new Pen(Enabled ? ForeColor : ForeOffColor);
            Brush StrBrush = new SolidBrush(Enabled ? ForeColor : ForeOffColor);

            string str = System.Convert.ToString(_Value, 10);

            RectangleF TrackerRect = GetTrackerRect(g, _TrackerRect);
            g.DrawEllipse(FrPen, TrackerRect);
            g.DrawString(str, Font, StrBrush, (_TrackerRect.Left + _TrackerRect.Right) / (float)2 - 2, _TrackerRect.Top + _TrackerRect.Height / (float)2 - 1, _TrackerTextFormat);
            FrPen.Dispose();
            StrBrush.Dispose();
        }

        /// <summary>
        /// Writes labels at Minimum plus each multiple of TickSpacing, then always one for Maximum
        /// at the far end.
        /// </summary>
        private void DrawTickTextLine(Graphics g, RectangleF ElementRect)
        {
            Brush StrBrush = new SolidBrush(Enabled ? ForeColor : ForeOffColor);
            string str = "";
            float tempPos = 0;
            int Range = _Maximum - _Minimum;

            if (Range == 0)
            {
                StrBrush.Dispose();
                return;
            }

            // When the spacing divides the range evenly, the last multiple would land on Maximum,
            // so it is dropped. Range 10 with spacing 3 gives 0, 3, 6, 9 and 10, while spacing 5
            // gives 0, 5 and 10.
            int n = (System.Int32)(Range / _TickSpacing);
            if ((Range % _TickSpacing) == 0)
            {
                n = n - 1;
            }

            if (_Orientation == Orientation.Horizontal)
            {
                // Pixel distance between labels. A 172 px row, spacing 5 and Range 10 give 86 px.
                tempPos = ((ElementRect.Width * _TickSpacing) / Range);
                for (int i = 0; i <= n; i++)
                {
                    str = System.Convert.ToString((_Minimum + (_TickSpacing * i)), 10);
                    g.DrawString(str, Font, StrBrush, ElementRect.Left + tempPos * i, ElementRect.Top + ElementRect.Height, _TrackerTextFormat);
                }

                str = System.Convert.ToString(_Maximum, 10);
                g.DrawString(str, Font, StrBrush, ElementRect.Right, ElementRect.Top + ElementRect.Height, _TrackerTextFormat);
            }
            else
            {
                tempPos = (((ElementRect.Height * _TickSpacing) / Range));
                for (int i = 0; i <= n; i++)
                {
                    str = System.Convert.ToString((_Minimum + _TickSpacing * i), 10);
                    // Vertical labels are centred in their column and climb from the bottom, with
                    // Maximum written at the top.
                    g.DrawString(str, Font, StrBrush, ElementRect.Left + (ElementRect.Width / (float)2), ElementRect.Bottom - tempPos * i, _TrackerTextFormat);
                }

                str = System.Convert.ToString(_Maximum, 10);
                g.DrawString(str, Font, StrBrush, ElementRect.Left + ElementRect.Width / (float)2, ElementRect.Top, _TrackerTextFormat);
            }
            StrBrush.Dispose();
        }

        /// <summary>
        /// Counts ticks the same way as DrawTickTextLine, so each tick lines up with its label.
        /// Every tick spans the full row, and the last is always at Maximum's end.
        /// </summary>
        private void DrawTickLine(Graphics g, RectangleF ElementRect)
        {
            float tempPos;
            Pen FrPen = new Pen(Enabled ? ForeColor : ForeOffColor);
            int Range = _Maximum - _Minimum;

            if (Range == 0)
            {
                FrPen.Dispose();
                return;
            }

            int n = (System.Int32)(Range / _TickSpacing);
            if ((Range % _TickSpacing) == 0)
            {
                n = n - 1;
            }

            if (_Orientation == Orientation.Horizontal)
            {
                tempPos = ((ElementRect.Width * _TickSpacing) / Range);
                for (int i = 0; i <= n; i++)
                {
                    g.DrawLine(FrPen, ElementRect.Left + tempPos * i, ElementRect.Top, ElementRect.Left + tempPos * i, ElementRect.Bottom);
                }

                g.DrawLine(FrPen, ElementRect.Right, ElementRect.Top, ElementRect.Right, ElementRect.Bottom);
            }
            else
            {
                // Vertical ticks run across the row and are placed upward from the bottom, so
                // Minimum's tick is the lowest.
                tempPos = (((ElementRect.Height * _TickSpacing) / Range));
                for (int i = 0; i <= n; i++)
                {
                    g.DrawLine(FrPen, ElementRect.Left, ElementRect.Bottom - tempPos * i, ElementRect.Right, ElementRect.Bottom - tempPos * i);
                }

                g.DrawLine(FrPen, ElementRect.Left, ElementRect.Top, ElementRect.Right, ElementRect.Top);
            }
            FrPen.Dispose();
        }

        private void DrawBorder(Graphics g)
        {
        }
        #endregion Additional Functions
    }

}
