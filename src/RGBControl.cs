/*
 * Provides the colour-warmth adjuster for the right-hand control panel. It follows an icon, title
 * strip and expand/collapse pattern, with a three-step slider and Warm, Normal and Cool captions
 * beneath it. PositionIcon must run first, because it records the row that EnablePanel reuses and
 * advances the shared icon-column position. UpdateControls infers the current step by comparing
 * the monitor's red and blue gains with its green gain. SendData turns a chosen step back into
 * three gain writes that place red and blue 2 above or below green. The comparisons in
 * UpdateControls match the offsets SendData writes, so a written step reads back as the same step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALMEREX.NET
{
    class RGBControl : GALMEREXControl
    {
        PictureBox RGBIcon;
        PictureBox RGBCloseIcon;
        Label RGBTitle;
        Label RGBTopSeparator;
        Label RGBBottomSeparator;

        Label RGBLabel;
        /// <summary>
        /// Captions under the slider's left, centre and right ends; PositionControls may shorten
        /// the centre one when space is tight.
        /// </summary>
        Label RGBWarmLabel;
        Label RGBNormalLabel;
        Label RGBCoolLabel;
        TransparentTrackBar RGBTrack;
        /// <summary>
        /// Top of this control's row in the icon column, saved by PositionIcon for EnablePanel.
        /// </summary>
        int _Position;

        public RGBControl(GALMEREXControlPanel Parent)
        {
            Color TextColour = Layout.GetItemColour(Layout.ScreenItem.MIDDLE_PANEL, Layout.ItemComponent.TEXT);
            Bitmap Image = null;

            ParentPanel = Parent;
            Mode = ControlMode.RGB;

            System.Reflection.Assembly Assemb;
            Assemb = System.Reflection.Assembly.GetExecutingAssembly();
            
            // Icon bitmaps are embedded resources of the running assembly, and each PictureBox
            // takes its bitmap's size.
            Image = new Bitmap(Assemb.GetManifestResourceStream("GALMEREX.NET.Images.adjustment_button.bmp"));
            RGBIcon = new PictureBox { Name = "RGB", Image = Image, Size = new Size(Image.Width, Image.Height), BackColor = Color.Transparent, Visible = true };
            // Both icons route clicks to the inherited ClickControl handler, told apart by their
            // Name values "RGB" and "RGBClose".
            RGBIcon.Click += new EventHandler(ClickControl);
            ParentPanel.Controls.Add(RGBIcon);

            Image = new Bitmap(Assemb.GetManifestResourceStream("GALMEREX.NET.Images.adjustment_button_close.bmp"));
            RGBCloseIcon = new PictureBox { Name = "RGBClose", Image = Image, Size = new Size(Image.Width, Image.Height), BackColor = Color.Transparent, Visible = false };
            RGBCloseIcon.Click += new EventHandler(ClickControl);
            ParentPanel.Controls.Add(RGBCloseIcon);

            // The title strip spans the panel width plus both borders and matches the icon height
            // so it lines up with the icon row.
            RGBTitle = new Label
            {
                ForeColor = TextColour,
                BackColor = Layout.GetItemColour(Layout.ScreenItem.RIGHT_PANEL, Layout.ItemComponent.PURPLE_ICON),
                Size = new Size(ParentPanel.Width + (ParentPanel.Thickness * 2), RGBIcon.Height),
                Text = "  RGB Adjustment",
                Font = ParentPanel.TitleFont,
                TextAlign = ContentAlignment.MiddleLeft,
                Visible = false,
            };

            RGBTopSeparator = new Label { BackColor = Color.White, Visible = false };
            RGBBottomSeparator = new Label { BackColor = Color.White, Visible = false };

            ParentPanel.Controls.Add(RGBTitle);
            ParentPanel.Controls.Add(RGBTopSeparator);
            ParentPanel.Controls.Add(RGBBottomSeparator);


            RGBLabel = new Label
            {
                ForeColor = TextColour,
                Text = "RGB (Warmth)",
                Font = ParentPanel.TextFont,
                Visible = false,
            };

            // A range of 0 to 2 gives exactly three slider positions, one for each caption laid
            // out beneath the slider.
            RGBTrack = new TransparentTrackBar
            {
                Size = new Size(250, 100),
                ForeColor = TextColour,
                BackColor = ParentPanel.BackColour,
                Maximum = 2,
                TickSpacing = 1,
                TickStyle = TickStyle.None,
                TextTickStyle = TickStyle.None,
                Font = ParentPanel.TextFont,
                Visible = false,
            };

            // Values are sent on release of the mouse or a key; the single SendData signature
            // serves both delegate types through parameter contravariance.
            RGBTrack.MouseUp += new MouseEventHandler(SendData);
            RGBTrack.KeyUp += new KeyEventHandler(SendData);

            RGBWarmLabel = new Label
            {
                ForeColor = TextColour,
                Text = "Warm",
                Font = ParentPanel.TextFont,
                TextAlign = ContentAlignment.MiddleLeft,
                Visible = false,
            };

            RGBNormalLabel = new Label
            {
                ForeColor = TextColour,
                Text = "Normal",
                Font = ParentPanel.TextFont,
                TextAlign = ContentAlignment.MiddleCenter,
                Visible = false,
            };

            RGBCoolLabel = new Label
            {
                ForeColor = TextColour,
                Text = "Cool",
                Font = ParentPanel.TextFont,
                TextAlign = ContentAlignment.MiddleRight,
                Visible = false,
            };

            ParentPanel.Controls.Add(RGBTrack);
            ParentPanel.Controls.Add(RGBWarmLabel);
            ParentPanel.Controls.Add(RGBNormalLabel);
            ParentPanel.Controls.Add(RGBCoolLabel);
            ParentPanel.Controls.Add(RGBLabel);
        }

        /// <summary>
        /// Places the icon at the right panel's right edge on the given row and advances
        /// IconPosition by the icon height, so the next control stacks directly below.
        /// </summary>
        public override void PositionIcon(ref int IconPosition)
        {
            _Position = IconPosition;

            Rectangle WindowRect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int ControlSpacing = Layout.GetItemInt(Layout.ScreenItem.GENERAL, Layout.ItemComponent.CONTROL_SPACING);

            int Thickness = ParentPanel.Thickness;
            int PanelWidth = ParentPanel.Width;
            int IconWidth = RGBIcon.Width;
            int IconHeight = RGBIcon.Height;

            RGBIcon.Location = new Point(WindowRect.Width - IconWidth, IconPosition);
            IconPosition = IconPosition + RGBIcon.Height;

            // The hidden close icon is parked at the right panel's left coordinate; EnablePanel
            // moves it before showing it.
            RGBCloseIcon.Location = new Point(WindowRect.Left, IconPosition);
            RGBCloseIcon.Visible = false;

            RGBTitle.Location = new Point(IconWidth + Thickness, _Position);
            RGBTitle.Width = PanelWidth + (Thickness * 2);

            // The title is shortened to fit between the two icons, measured in the title font.
            int WidthToSpace = ParentPanel.Width - (RGBCloseIcon.Width + RGBIcon.Width);
            RGBTitle.Text = ParentPanel.TruncateTextToSpace(RGBTitle.Text, WidthToSpace, ParentPanel.TitleFont);
       
            RGBTopSeparator.Location = new Point(IconWidth + Thickness, _Position);
            RGBTopSeparator.Size = new Size(PanelWidth + (Thickness * 2), 1);

            // The bottom separator lands on the strip's last pixel row: with _Position 40 and a
            // 32-pixel icon, that is y 71.
            RGBBottomSeparator.Location = new Point(IconWidth + Thickness, _Position + IconHeight - 1);
            RGBBottomSeparator.Size = new Size(PanelWidth + (Thickness * 2), 1);
        
            // The separators were added after the title, which left them below it in the WinForms
            // z-order, so they are raised here to show over the strip.
            RGBTopSeparator.BringToFront();
            RGBBottomSeparator.BringToFront();
            RGBCloseIcon.BringToFront();
        }

        /// <summary>
        /// Lays out the expanded panel downward from the inherited ControlPosition: the slider one
        /// spacing below it, then the three step captions side by side, then the main caption.
        /// </summary>
        public override void PositionControls()
        {
            Rectangle WindowRect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int ControlSpacing = Layout.GetItemInt(Layout.ScreenItem.GENERAL, Layout.ItemComponent.CONTROL_SPACING);
            int Thickness = ParentPanel.Thickness;
            int PanelWidth = ParentPanel.Width;
            int Y = 0;

            int IconWidth = RGBIcon.Width;
            int IconHeight = RGBIcon.Height;

            Y = ControlPosition + ControlSpacing;
            RGBTrack.Location = new Point(ControlSpacing, Y);
            RGBTrack.Size = new Size(PanelWidth - ControlSpacing * 2, 100);

            Y = Y + RGBTrack.Height;
            // Each step caption gets a third of the inner width: panel width 300 and spacing 10
            // give 280 / 3 = 93 pixels.
            RGBWarmLabel.Size = new Size((PanelWidth - ControlSpacing * 2) / 3, RGBWarmLabel.Height);
            RGBWarmLabel.Location = new Point(ControlSpacing, Y);

            // A Graphics from the parent panel measures each caption in its own font and is
            // disposed after all three checks.
            Graphics G = ParentPanel.CreateGraphics();
            // Fudge leaves 5 pixels of slack, so a caption is swapped once its measured width
            // exceeds the label width less 5.
            int Fudge = 5;
            if(G.MeasureString(RGBWarmLabel.Text, RGBWarmLabel.Font).Width > (RGBWarmLabel.Size.Width-Fudge))
            {
                RGBWarmLabel.Text = "Warm";
            }

            RGBNormalLabel.Size = new Size((PanelWidth - ControlSpacing * 2) / 3, RGBWarmLabel.Height);
            // The Normal caption is centred on the panel midpoint: with the numbers above, x = 150
            // - 46 = 104.
            RGBNormalLabel.Location = new Point((PanelWidth / 2) - (RGBNormalLabel.Width / 2), Y);
            if(G.MeasureString(RGBNormalLabel.Text, RGBNormalLabel.Font).Width > (RGBNormalLabel.Size.Width-Fudge))
            {
                RGBNormalLabel.Text = "Norm";
            }

            RGBCoolLabel.Size = new Size((PanelWidth - ControlSpacing * 2) / 3, RGBWarmLabel.Height);
            // The Cool caption's right edge sits one spacing in from the panel edge: 300 - 93 - 10
            // = 197.
            RGBCoolLabel.Location = new Point(PanelWidth - RGBWarmLabel.Width - ControlSpacing, Y);
            if(G.MeasureString(RGBCoolLabel.Text, RGBCoolLabel.Font).Width > (RGBCoolLabel.Size.Width-Fudge))
            {
                RGBCoolLabel.Text = "Cool";
            }
            G.Dispose();

            // The main caption goes below the step captions, whose height is taken from the warm
            // label.
            Y = Y + RGBWarmLabel.Height;
            RGBLabel.Location = new Point(ControlSpacing, Y);
            RGBLabel.Size = new Size(PanelWidth - ControlSpacing * 2, 100);

            Y = Y + ControlSpacing;
        }

        /// <summary>
        /// Shows or hides all expanded parts together. When opening, the icon moves to the left
        /// edge and the close icon takes the right end of the row.
        /// </summary>
        public override void EnablePanel(bool On)
        {
            Rectangle WindowRect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int Thickness = ParentPanel.Thickness;

            RGBTitle.Visible = On;
            RGBTopSeparator.Visible = On;
            RGBBottomSeparator.Visible = On;
            RGBTrack.Visible = On;
            RGBLabel.Visible = On;
            RGBWarmLabel.Visible = On;
            RGBNormalLabel.Visible = On;
            RGBCoolLabel.Visible = On;
            RGBCloseIcon.Visible = On;

            if (On == true)
            {
                if (RGBIcon != null)
                {             
                    RGBIcon.Location = new Point(Thickness, _Position);
                }

                if (RGBCloseIcon != null)
                {
                    RGBCloseIcon.Location = new Point(WindowRect.Width - RGBCloseIcon.Width, _Position);
                }

                // Focus lets the arrow keys change the step at once, and each key release sends
                // the new step.
                RGBTrack.Focus();
            }
            else
            {
                // On close, the icon goes back to the right edge, offset by the close icon's
                // width.
                RGBIcon.Location = new Point(WindowRect.Width - RGBCloseIcon.Width, _Position);
            }
        }    

        /// <summary>
        /// The first green read only tests availability: MaxValue stays -1 when no monitor is
        /// defined, and any maximum of 0 or less disables the slider and greys the captions.
        /// </summary>
        public override void UpdateControls()
        {
            int CurValue = -1;
            int MaxValue = -1;
            int CurGreen = -1;
            int CurRed = -1;
            int CurBlue = -1;

            WinMonitors.PhysicalMonitor CurrentMonitor = new WinMonitors.PhysicalMonitor();

            CurrentMonitor = ParentPanel._BackgroundControl.CurrentMonitor;

            if (CurrentMonitor.Defined == true)
            {
                ParentPanel._BackgroundControl.TheData.GetVCPData(CurrentMonitor.hPhysicalMonitor, Convert.ToInt32(GALMEREXData.VCPCodes.GREEN_GAIN), ref CurValue, ref MaxValue);
            }

            if (MaxValue > 0)
            {
                // All three gains are read again into separate variables for the comparison below.
                ParentPanel._BackgroundControl.TheData.GetVCPData(CurrentMonitor.hPhysicalMonitor, Convert.ToInt32(GALMEREXData.VCPCodes.GREEN_GAIN), ref CurGreen, ref MaxValue);
                ParentPanel._BackgroundControl.TheData.GetVCPData(CurrentMonitor.hPhysicalMonitor, Convert.ToInt32(GALMEREXData.VCPCodes.RED_GAIN), ref CurRed, ref MaxValue);
                ParentPanel._BackgroundControl.TheData.GetVCPData(CurrentMonitor.hPhysicalMonitor, Convert.ToInt32(GALMEREXData.VCPCodes.BLUE_GAIN), ref CurBlue, ref MaxValue);

                // Example: green 50, red 48 and blue 52 give step 2; red 52 and blue 48 give step
                // 0; all equal gives 1. Red is tested first, so red and blue both below green
                // still gives 2.
                if (CurRed < CurGreen) //Likely Warm
                {
                    CurValue = 2;
                }
                else
                {
                    if (CurBlue < CurGreen) //Likely Cool
                    {
                        CurValue = 0;
                    }
                    else //Likely Normal
                    {
                        CurValue = 1;
                    }
                }

                RGBTrack.Enabled = true;
                // The step captions take the slider's normal or off colour so they change together
                // with it.
                RGBCoolLabel.ForeColor = RGBTrack.ForeColor;
                RGBNormalLabel.ForeColor = RGBTrack.ForeColor;
                RGBWarmLabel.ForeColor = RGBTrack.ForeColor;
                RGBTrack.Maximum = 2;
                RGBTrack.Minimum = 0;
                RGBTrack.Value = CurValue;
                RGBTrack.KeyLineDelta = 1;
                RGBTrack.KeyPageDelta = 1;
            }
            else
            {
                RGBTrack.Enabled = false;
                RGBCoolLabel.ForeColor = RGBTrack.ForeOffColor;
                RGBNormalLabel.ForeColor = RGBTrack.ForeOffColor;
                RGBWarmLabel.ForeColor = RGBTrack.ForeOffColor;
                RGBTrack.Value = CurValue;
                RGBTrack.Maximum = 2;
                RGBTrack.Minimum = 0;
            }
        }

        /// <summary>
        /// The green gain is read fresh when the slider is released, so red and blue are set around
        /// the monitor's present green level rather than a cached one.
        /// </summary>
        void SendData(object sender, EventArgs e)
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

            Track = (TransparentTrackBar)sender;

            NewValue = Track.Value;
            if (Track.Equals(RGBTrack) == true)
            {
                //The incoming value will be 0, 1, or 2. 0 -> Cool, 1 -> Normal, 2 -> Warm
                int CurGreen = 0;
                int RedToPut = 0;
                int BlueToPut = 0;
                int CurMax = 0;

                ParentPanel._BackgroundControl.TheData.GetVCPData(CurrentMonitor.hPhysicalMonitor, Convert.ToInt32(GALMEREXData.VCPCodes.GREEN_GAIN), ref CurGreen, ref CurMax);

                // For Warm and Cool, green is first kept at least 2 inside each end of its range
                // so the offsets of 2 stay within 0..CurMax. Example: CurMax 100 and green 99
                // become 98, so Warm writes red 96 and blue 100.
                if (NewValue != 1)
                {
                    if (CurGreen < 2)
                    {
                        CurGreen = 2; //avoid blank screen
                    }
                    else
                    {
                        if (CurGreen > (CurMax - 2))
                        {
                            CurGreen = CurMax - 2; //avoid blank screen
                        }
                    }
                }

                switch (NewValue)
                {
                    case 2: //Warm

                        RedToPut = CurGreen - 2;
                        // Because green was already pulled into 2..CurMax-2, this clamp and the
                        // ones below only take effect when CurMax is under 4.
                        if (RedToPut < 0)
                        {
                            RedToPut = 0;
                        }

                        BlueToPut = CurGreen + 2;
                        if (BlueToPut > CurMax)
                        {
                            BlueToPut = CurMax;
                        }
                        break;
                    case 1: //Normal

                        // With red and blue equal to green, UpdateControls reads the result back
                        // as step 1.
                        RedToPut = CurGreen;
                        BlueToPut = CurGreen;
                        break;
                    case 0: //Cool

                        // Example: green 1 is first raised to 2, so Cool writes red 4 and blue 0.
                        RedToPut = CurGreen + 2;
                        if (RedToPut > CurMax)
                        {
                            RedToPut = CurMax;
                        }

                        BlueToPut = CurGreen - 2;
                        if (BlueToPut < 0)
                        {
                            BlueToPut = 0;
                        }
                        break;
                }

                // Green is written for every step, including Normal where its value is unchanged.
                Code = Convert.ToByte(GALMEREXData.VCPCodes.GREEN_GAIN);
                // Only the green write starts a new undo group; red and blue join it, so an undo
                // restores all three gains.
                ParentPanel._BackgroundControl.TheData.SaveSetVCP(CurrentMonitor, Code, CurGreen, true);

                Code = Convert.ToByte(GALMEREXData.VCPCodes.RED_GAIN);
                ParentPanel._BackgroundControl.TheData.SaveSetVCP(CurrentMonitor, Code, RedToPut, false);

                Code = Convert.ToByte(GALMEREXData.VCPCodes.BLUE_GAIN);
                ParentPanel._BackgroundControl.TheData.SaveSetVCP(CurrentMonitor, Code, BlueToPut, false);
            }

            // This refresh runs after every send made with a defined monitor, even when the sender
            // is not RGBTrack.
            ParentPanel._BackgroundControl.UpdateData();
        }
    }
}
