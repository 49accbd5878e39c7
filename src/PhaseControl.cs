/*
 * Provides the clock-phase (sharpness) adjuster for the right-hand control panel. It consists of a
 * clickable icon that expands into a title strip, a slider and a caption, all created hidden and
 * added to the parent panel. PositionIcon stacks the icon in the icon column and records its row.
 * PositionControls lays out the slider below the inherited ControlPosition, and EnablePanel reuses
 * the recorded row to switch between the collapsed and expanded looks, so PositionIcon must run
 * before EnablePanel. UpdateControls reads the monitor's current and maximum phase, and SendData
 * writes the slider value back when the user releases the mouse or a key.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALMEREX.NET
{
    class PhaseControl : GALMEREXControl
    {
        PictureBox PhaseIcon;
        PictureBox PhaseCloseIcon;
        Label PhaseTitle;
        Label PhaseTopSeparator;
        Label PhaseBottomSeparator;

        Label PhaseLabel;
        TransparentTrackBar PhaseTrack;
        /// <summary>
        /// Top of this control's row in the icon column, saved by PositionIcon and reused by
        /// EnablePanel to place the icons.
        /// </summary>
        int _Position;

        public PhaseControl(GALMEREXControlPanel Parent)
        {
            Bitmap Image = null;
            Color TextColour = Layout.GetItemColour(Layout.ScreenItem.MIDDLE_PANEL, Layout.ItemComponent.TEXT);

            ParentPanel = Parent;
            Mode = ControlMode.PHASE;

            System.Reflection.Assembly Assemb;
            Assemb = System.Reflection.Assembly.GetExecutingAssembly();
            
            // Bitmaps come from resources embedded in the running assembly, and each PictureBox is
            // sized to its bitmap so box and image match exactly.
            Image = new Bitmap(Assemb.GetManifestResourceStream("GALMEREX.NET.Images.phase_button.bmp"));
            PhaseIcon = new PictureBox { Name = "Phase", Image = Image, Size = new Size(Image.Width, Image.Height), BackColor = Color.Transparent, Visible = true };
            // The open and close icons share the inherited ClickControl handler and differ only by
            // their Name values, "Phase" and "PhaseClose".
            PhaseIcon.Click += new EventHandler(ClickControl);
            ParentPanel.Controls.Add(PhaseIcon);

            Image = new Bitmap(Assemb.GetManifestResourceStream("GALMEREX.NET.Images.adjustment_button_close.bmp"));
            PhaseCloseIcon = new PictureBox { Name = "PhaseClose", Image = Image, Size = new Size(Image.Width, Image.Height), BackColor = Color.Transparent, Visible = false };
            PhaseCloseIcon.Click += new EventHandler(ClickControl);
            ParentPanel.Controls.Add(PhaseCloseIcon);

            // The title strip is as wide as the panel plus its border on both sides and as tall as
            // the icon, so it lines up with the icon row when expanded.
            PhaseTitle = new Label
            {
                ForeColor = TextColour,
                BackColor = Layout.GetItemColour(Layout.ScreenItem.RIGHT_PANEL, Layout.ItemComponent.PURPLE_ICON),
                Size = new Size(ParentPanel.Width + (ParentPanel.Thickness * 2), PhaseIcon.Height),
                Text = "  Phase Adjustment",
                Font = ParentPanel.TitleFont,
                TextAlign = ContentAlignment.MiddleLeft,
                Visible = false,
            };

            // PositionIcon sizes and places these as 1-pixel lines along the top and bottom edges
            // of the title strip.
            PhaseTopSeparator = new Label { BackColor = Color.White, Visible = false };
            PhaseBottomSeparator = new Label { BackColor = Color.White, Visible = false };

            ParentPanel.Controls.Add(PhaseTitle);
            ParentPanel.Controls.Add(PhaseTopSeparator);
            ParentPanel.Controls.Add(PhaseBottomSeparator);


            PhaseLabel = new Label
            {
                ForeColor = TextColour,
                Text = "Clock Phase (Sharpness)",
                Font = ParentPanel.TextFont,
                Visible = false,
            };

            // The 0..255 range is only a starting value; UpdateControls replaces it with the
            // maximum the monitor reports.
            PhaseTrack = new TransparentTrackBar
            {
                Size = new Size(250, 100),
                ForeColor = TextColour,
                BackColor = ParentPanel.BackColour,
                Maximum = 255,
                TickStyle = TickStyle.None,
                TickSpacing = 255,
                Font = ParentPanel.TextFont,
                Visible = false,
            };

            // Sending on MouseUp and KeyUp writes one value when the user lets go; SendData's
            // (object, EventArgs) signature fits both delegate types through parameter
            // contravariance.
            PhaseTrack.MouseUp += new MouseEventHandler(SendData);
            PhaseTrack.KeyUp += new KeyEventHandler(SendData);

            ParentPanel.Controls.Add(PhaseLabel);
            ParentPanel.Controls.Add(PhaseTrack);
        }

        /// <summary>
        /// Receives the running Y of the icon column and places the icon flush with the right
        /// panel's right edge. IconPosition is advanced by the icon height so the next control's
        /// icon stacks beneath it. Example: called with 40 and a 32-pixel icon, the icon sits at y
        /// 40 and the caller gets back 72.
        /// </summary>
        public override void PositionIcon(ref int IconPosition)
        {
            _Position = IconPosition;

            Rectangle WindowRect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int ControlSpacing = Layout.GetItemInt(Layout.ScreenItem.GENERAL, Layout.ItemComponent.CONTROL_SPACING);

            int Thickness = ParentPanel.Thickness;
            int PanelWidth = ParentPanel.Width;
            int IconWidth = PhaseIcon.Width;
            int IconHeight = PhaseIcon.Height;

            PhaseIcon.Location = new Point(WindowRect.Width - IconWidth, IconPosition);
            IconPosition = IconPosition + PhaseIcon.Height;

            // The close icon waits hidden one row lower; EnablePanel moves it onto this control's
            // row when the panel opens.
            PhaseCloseIcon.Location = new Point(WindowRect.Width - IconWidth, IconPosition);
            PhaseCloseIcon.Visible = false;

            // Title and separators start just right of where the icon sits once expanded (x =
            // Thickness).
            PhaseTitle.Location = new Point(IconWidth + Thickness, _Position);
            PhaseTitle.Width = PanelWidth + (Thickness * 2);

            // The title is shortened to the space left between the two icons, measured in the
            // title font.
            int WidthToSpace = ParentPanel.Width - (PhaseCloseIcon.Width + PhaseIcon.Width);
            PhaseTitle.Text = ParentPanel.TruncateTextToSpace(PhaseTitle.Text, WidthToSpace, ParentPanel.TitleFont);

            PhaseTopSeparator.Location = new Point(IconWidth + Thickness, _Position);
            PhaseTopSeparator.Size = new Size(PanelWidth + (Thickness * 2), 1);

            // The bottom line sits on the strip's last pixel row: with _Position 40 and a 32-pixel
            // icon it lands at y 71.
            PhaseBottomSeparator.Location = new Point(IconWidth + Thickness, _Position + IconHeight - 1);
            PhaseBottomSeparator.Size = new Size(PanelWidth + (Thickness * 2), 1);

            // In WinForms, controls added later sit lower in the z-order, so the separators are
            // raised above the title strip that was added before them.
            PhaseTopSeparator.BringToFront();
            PhaseBottomSeparator.BringToFront();
            PhaseCloseIcon.BringToFront();
        }

        /// <summary>
        /// With panel width 300 and spacing 10, the slider is 280 wide at x 10 and starts 10 pixels
        /// below ControlPosition; the caption sits 5 pixels below the slider.
        /// </summary>
        public override void PositionControls()
        {
            Rectangle WindowRect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int ControlSpacing = Layout.GetItemInt(Layout.ScreenItem.GENERAL, Layout.ItemComponent.CONTROL_SPACING);
            int Thickness = ParentPanel.Thickness;
            int PanelWidth = ParentPanel.Width;
            int Y = 0;

            int IconWidth = PhaseIcon.Width;
            int IconHeight = PhaseIcon.Height;

            Y = ControlPosition + ControlSpacing;
            PhaseTrack.Location = new Point(ControlSpacing, Y);
            PhaseTrack.Size = new Size(PanelWidth - ControlSpacing * 2, 100);

            Y = Y + PhaseTrack.Height + 5;
            PhaseLabel.Location = new Point(ControlSpacing, Y);
            PhaseLabel.Size = new Size(PanelWidth - ControlSpacing * 2, 100);

            Y = Y + ControlSpacing;
        }

        /// <summary>
        /// Shows or hides all expanded parts together. When opening, the icon moves to the left
        /// edge and the close icon takes the right end of the same row.
        /// </summary>
        public override void EnablePanel(bool On)
        {
            Rectangle WindowRect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int Thickness = ParentPanel.Thickness;

            PhaseTitle.Visible = On;
            PhaseTopSeparator.Visible = On;
            PhaseBottomSeparator.Visible = On;
            PhaseTrack.Visible = On;
            PhaseLabel.Visible = On;
           
            PhaseCloseIcon.Visible = On;

            if (On == true)
            {
                if (PhaseIcon != null)
                {             
                    PhaseIcon.Location = new Point(Thickness, _Position);
                }

                if (PhaseCloseIcon != null)
                {
                    PhaseCloseIcon.Location = new Point(WindowRect.Width - PhaseCloseIcon.Width, _Position);
                }

                // Focus lets the arrow keys change the phase at once, and each key release sends
                // the value through SendData.
                PhaseTrack.Focus();
            }
            else
            {
                // This returns the icon to the right edge; it matches PositionIcon's x when both
                // bitmaps have the same width.
                PhaseIcon.Location = new Point(WindowRect.Width - PhaseCloseIcon.Width, _Position);
            }
        }    

        /// <summary>
        /// Both values start at -1 and are filled only when a monitor is defined, so an undefined
        /// monitor, or a reported maximum of 0 or less, takes the disabled branch.
        /// </summary>
        public override void UpdateControls()
        {
            int CurValue = -1;
            int MaxValue = -1;

            WinMonitors.PhysicalMonitor CurrentMonitor = new WinMonitors.PhysicalMonitor();

            CurrentMonitor = ParentPanel._BackgroundControl.CurrentMonitor;

            if (CurrentMonitor.Defined == true)
            {
                ParentPanel._BackgroundControl.TheData.GetVCPData(CurrentMonitor.hPhysicalMonitor, Convert.ToInt32(GALMEREXData.VCPCodes.CLOCK_PHASE), ref CurValue, ref MaxValue);
            }

            if (MaxValue > 0)
            {
                PhaseTrack.Enabled = true;
                PhaseTrack.Maximum = MaxValue;
                PhaseTrack.Minimum = 0;
                PhaseTrack.Value = CurValue;
                PhaseTrack.KeyLineDelta = 1;
                // Page steps are a tenth of the range by integer division: a maximum of 255 gives
                // steps of 25.
                PhaseTrack.KeyPageDelta = MaxValue / 10;
            }
            else
            {
                PhaseTrack.Enabled = false;
                PhaseTrack.Value = CurValue;
                PhaseTrack.Maximum = 100;
                PhaseTrack.Minimum = 0;
            }
        }

        /// <summary>
        /// Returns without writing or refreshing when no monitor is defined. Otherwise it writes
        /// the slider value under the clock-phase VCP code and then asks the background control to
        /// UpdateData.
        /// </summary>
        void SendData(object Sender, EventArgs EArgs)
        {
            byte Code = 0;
            int NewValue = 0;
            WinMonitors.PhysicalMonitor CurrentMonitor = new WinMonitors.PhysicalMonitor();
            TransparentTrackBar Track = default(TransparentTrackBar);

            CurrentMonitor = ParentPanel._BackgroundControl.CurrentMonitor;
            if (CurrentMonitor.Defined == false)
            {
                return;
            }

            Track = (TransparentTrackBar)Sender;

            NewValue = Track.Value;
            if (Track.Equals(PhaseTrack) == true)
            {
                Code = Convert.ToByte(GALMEREXData.VCPCodes.CLOCK_PHASE);
                ParentPanel._BackgroundControl.TheData.SaveSetVCP(CurrentMonitor, Code, NewValue, true);
            }

            ParentPanel._BackgroundControl.UpdateData();
        }
    }
}
