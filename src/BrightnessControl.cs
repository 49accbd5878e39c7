/*
 * Builds and runs a collapsible right-panel section with one slider that shifts a monitor's red,
 * green and blue gains together through VCP reads and writes. The constructor creates the widgets,
 * all hidden except the icon, and adds them to the parent panel. PositionIcon fixes the icon row
 * and stores it in _Position, and PositionControls lays out the slider and caption below
 * ControlPosition. EnablePanel shows or hides the section, moves the icon between the panel edges
 * and reloads the slider through UpdateControls. Releasing the mouse or a key on the slider runs
 * SendData, which saves the new gains and then calls UpdateData on the background control.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System;

namespace GALMEREX.NET
{
    internal class BrightnessControl : GALMEREXControl
    {
        #region UI Control Declarations

        PictureBox BrightnessIcon;
        PictureBox BrightnessCloseIcon;
        Label BrightnessTitle;
        Label BrightnessTopSeparator;
        Label BrightnessBottomSeparator;
        Label BrightnessLabel;
        TransparentTrackBar BrightnessTrack;
        /// <summary>
        /// Y coordinate of this section's icon row. PositionIcon sets it, and EnablePanel reuses it
        /// to move the icon and close icon along that same row.
        /// </summary>
        private int _Position;

        #endregion

        //*******************************************************************
        #region Constructor
        public BrightnessControl(GALMEREXControlPanel Parent)
        {
            // One text colour shared by the title, the caption and the slider.
            Color Fore = Layout.GetItemColour(Layout.ScreenItem.MIDDLE_PANEL, Layout.ItemComponent.TEXT);
            ParentPanel = Parent;
            Mode = ControlMode.BRIGHTNESS;


            Assembly myAssembly = Assembly.GetExecutingAssembly();
            // Both bitmaps come from resources embedded in this assembly, so a renamed resource
            // fails here at construction.
            Bitmap CloseImage, BitmapImage = new Bitmap(myAssembly.GetManifestResourceStream("GALMEREX.NET.Images.brightness_contrast_button.bmp"));

            // The icon is the only widget visible at start. Its size follows the bitmap, and its
            // height also sets the height of the title bar and the row the separators frame.
            BrightnessIcon = new PictureBox
            {
                Name = "Brightness",
                Image = BitmapImage,
                Size = new Size(BitmapImage.Width, BitmapImage.Height),
                BackColor = Color.Transparent,
                Visible = true
            };
            // The icon and the close icon both go to the base ClickControl, which toggles this
            // section between open and minimised.
            BrightnessIcon.Click += new System.EventHandler(this.ClickControl);
            ParentPanel.Controls.Add(BrightnessIcon);

            CloseImage = new Bitmap(myAssembly.GetManifestResourceStream("GALMEREX.NET.Images.adjustment_button_close.bmp"));
            BrightnessCloseIcon = new PictureBox
            {
                Name = "BrightnessClose",
                Image = CloseImage,
                Size = new Size(CloseImage.Width, CloseImage.Height),
                BackColor = Color.Transparent,
                Visible = false
            };
            BrightnessCloseIcon.Click += new System.EventHandler(this.ClickControl);
            ParentPanel.Controls.Add(BrightnessCloseIcon);

            // The title spans the panel width plus one border thickness on each side. For example,
            // width 300 and thickness 2 give 304.
            BrightnessTitle = new Label
            {
                ForeColor = Fore,
                BackColor = Layout.GetItemColour(Layout.ScreenItem.RIGHT_PANEL, Layout.ItemComponent.PURPLE_ICON),
                Size = new Size(ParentPanel.Width + (ParentPanel.Thickness * 2), BrightnessIcon.Height),
                Text = "  Brightness Adjustment",
                Font = ParentPanel.TitleFont,
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
                Visible = false
            };

            BrightnessTopSeparator = new Label
            {
                BackColor = System.Drawing.Color.White,
                Visible = false
            };

            BrightnessBottomSeparator = new Label
            {
                BackColor = System.Drawing.Color.White,
                Visible = false
            };

            ParentPanel.Controls.Add(BrightnessTitle);
            ParentPanel.Controls.Add(BrightnessTopSeparator);
            ParentPanel.Controls.Add(BrightnessBottomSeparator);

            BrightnessLabel = new Label
            {
                ForeColor = Fore,
                Text = "Brightness",
                Font = ParentPanel.TextFont,
                Visible = false
            };
            // The 0..255 range is only a starting value. UpdateControls replaces it with the range
            // the monitor reports for green gain.
            BrightnessTrack = new TransparentTrackBar
            {
                Size = new Size(250, 100),
                ForeColor = Fore,
                BackColor = ParentPanel.BackColour,
                Maximum = 255,
                TickStyle = TickStyle.None,
                TickSpacing = 255,
                Font = ParentPanel.TextFont,
                Visible = false
            };
            // Values are sent only on mouse or key release, so dragging the thumb does not write
            // on every step. Any key release while the slider has focus also sends.
            BrightnessTrack.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SendData);
            BrightnessTrack.KeyUp += new KeyEventHandler(this.SendData);
            ParentPanel.Controls.Add(BrightnessLabel);
            ParentPanel.Controls.Add(BrightnessTrack);
        }
        #endregion
        //*****************************************************************
        #region Control methods and functions
        //*****************************************************************
        public override void PositionIcon(ref int IconPosition)
        {
            // Records the row before IconPosition advances, so the title, the separators and
            // EnablePanel all use the icon's own row.
            _Position = IconPosition;
            Rectangle Rect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int ControlSpace = Layout.GetItemInt(Layout.ScreenItem.GENERAL, Layout.ItemComponent.CONTROL_SPACING);
            int Thick = ParentPanel.Thickness;
            int Width = ParentPanel.Width;
            int IconWidth = BrightnessIcon.Width;
            int IconHeight = BrightnessIcon.Height;
            // While the section is closed, the icon sits against the right edge of the right
            // panel.
            BrightnessIcon.Location = new Point(Rect.Width - IconWidth, IconPosition);
            // IconPosition is passed by ref, so the caller's running y moves down one icon height
            // and the next section's icon stacks below this one.
            IconPosition += BrightnessIcon.Height;
            // The close icon is parked on the following row and hidden; EnablePanel moves it onto
            // the icon row when the section opens.
            BrightnessCloseIcon.Location = new Point(Rect.Left, IconPosition);
            BrightnessCloseIcon.Visible = false;

            //Title Bar beneath Icon
            BrightnessTitle.Location = new Point(IconWidth + Thick, _Position);
            BrightnessTitle.Width = Width + (Thick * 2);
            // Room for the title text is the panel width minus both icons, so the text is cut
            // short to sit between them.
            int TitleWidth = ParentPanel.Width - BrightnessCloseIcon.Width - BrightnessIcon.Width;
            BrightnessTitle.Text = ParentPanel.TruncateTextToSpace(BrightnessTitle.Text, TitleWidth, ParentPanel.TitleFont);

            // The two separators are 1-pixel lines on the top and bottom edges of the title row;
            // the bottom one sits at _Position + IconHeight - 1.
            BrightnessTopSeparator.Location = new Point(IconWidth + Thick, _Position);
            BrightnessTopSeparator.Size = new Size(Width + (Thick * 2), 1);
            BrightnessBottomSeparator.Location = new Point(IconWidth + Thick, _Position + IconHeight - 1);
            BrightnessBottomSeparator.Size = new Size(Width + (Thick * 2), 1);
            // Brought to front so the lines and the close icon draw over the title label, which
            // shares their row.
            BrightnessTopSeparator.BringToFront();
            BrightnessBottomSeparator.BringToFront();
            BrightnessCloseIcon.BringToFront();
        }
        //*****************************************************************
        public override void PositionControls()
        {
            Rectangle Rect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int ControlSpace = Layout.GetItemInt(Layout.ScreenItem.GENERAL, Layout.ItemComponent.CONTROL_SPACING);
            int Thick = ParentPanel.Thickness;
            int Width = ParentPanel.Width;
            int Height = 0;
            int IconWidth = BrightnessIcon.Width;
            int IconHeight = BrightnessIcon.Height;
            // The layout starts one spacing below ControlPosition, which is set from outside this
            // class.
            Height = ControlPosition + ControlSpace;

            // The slider is inset by one spacing on each side. For example, width 300 and spacing
            // 10 give a 280-wide slider at x = 10.
            BrightnessTrack.Location = new Point(ControlSpace, Height);
            BrightnessTrack.Size = new Size(Width - (ControlSpace * 2), 100);
            // The caption goes 5 pixels below the slider's actual height. If the slider keeps
            // height 100 and ControlPosition is 200, the slider sits at y = 210 and the caption at
            // y = 315.
            Height += BrightnessTrack.Height + 5;
            BrightnessLabel.Location = new Point(ControlSpace, Height);
            BrightnessLabel.Size = new Size(Width - (ControlSpace * 2), 100);
            Height += ControlSpace;
        }
        //*****************************************************************
        public override void EnablePanel(bool On)
        {
            Rectangle Rect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int Thick = ParentPanel.Thickness;

            BrightnessTitle.Visible = On;
            BrightnessTopSeparator.Visible = On;
            BrightnessBottomSeparator.Visible = On;
            BrightnessTrack.Visible = On;
            BrightnessLabel.Visible = On;
            BrightnessCloseIcon.Visible = On;

            if (On)
            {
                // Reloads the slider from the current monitor each time the section opens, so it
                // shows gains changed elsewhere.
                UpdateControls();

                if (BrightnessIcon != null)
                {
                    // While open, the icon moves to the left edge and the close icon takes the
                    // right edge of the same row.
                    BrightnessIcon.Location = new Point(Thick, _Position);
                }
                if (BrightnessCloseIcon != null)
                {
                    BrightnessCloseIcon.Location = new Point(Rect.Width - BrightnessCloseIcon.Width, _Position);
                }
                // Focus goes to the slider so arrow keys move it at once, and their KeyUp triggers
                // SendData.
                BrightnessTrack.Focus();
            }
            else
            {
                // On close, the icon returns to the right edge of its row.
                BrightnessIcon.Location = new Point(Rect.Width - BrightnessCloseIcon.Width, _Position);
            }                   
        }
        //*****************************************************************
        public override void UpdateControls()
        {
            // The -1 defaults stay in place when no monitor is defined, which leaves LimitGreen at
            // or below zero and takes the disabled branch.
            int Red = -1;
            int Green = -1;
            int Blue = -1;
            int Value = -1;
            int LimitGreen = -1;
            WinMonitors.PhysicalMonitor P;
            P = ParentPanel._BackgroundControl.CurrentMonitor;

            // The slider reflects green gain, and the maximum that the same call reports becomes
            // the slider's range.
            if (P.Defined)
            {
                ParentPanel._BackgroundControl.TheData.GetVCPData(P.hPhysicalMonitor, (int)GALMEREXData.VCPCodes.GREEN_GAIN, ref Value, ref LimitGreen);
            }

            // A maximum of zero or less means the monitor reported no usable green gain, so the
            // slider is shown disabled on a 0..100 scale.
            if (LimitGreen <= 0)
            {
                BrightnessTrack.Enabled = false;
                BrightnessTrack.Value = Value;
                BrightnessTrack.Maximum = 100;
                BrightnessTrack.Minimum = 0;
            }
            else
            {
                BrightnessTrack.Enabled = true;
                // The range becomes 0..maximum. The page step is a tenth of it in integer
                // division, so 255 gives 25 and any maximum under 10 gives 0.
                BrightnessTrack.Maximum = LimitGreen;
                BrightnessTrack.Minimum = 0;
                BrightnessTrack.Value = Value;
                BrightnessTrack.KeyLineDelta = 1;
                BrightnessTrack.KeyPageDelta = LimitGreen / 10;
            }

            if (P.Defined)
            {
                ParentPanel._BackgroundControl.TheData.GetVCPData(P.hPhysicalMonitor, (int)GALMEREXData.VCPCodes.GREEN_GAIN, ref Green, ref LimitGreen);
                ParentPanel._BackgroundControl.TheData.GetVCPData(P.hPhysicalMonitor, (int)GALMEREXData.VCPCodes.RED_GAIN, ref Red, ref LimitGreen);
                ParentPanel._BackgroundControl.TheData.GetVCPData(P.hPhysicalMonitor, (int)GALMEREXData.VCPCodes.BLUE_GAIN, ref Blue, ref LimitGreen);
            }
        }
        //*****************************************************************
        private void SendData(object sender, EventArgs e)
        {
            byte bVCP = 0;
            int Value = 0;
            WinMonitors.PhysicalMonitor P;
            P = ParentPanel._BackgroundControl.CurrentMonitor;
            // Without a defined monitor there is nothing to write, and UpdateData is not called
            // either.
            if (!P.Defined)
            {
                return;
            }
            TransparentTrackBar Track;
            // The cast assumes the handler is wired only to TransparentTrackBar events.
            Track = (TransparentTrackBar)sender;
            Value = Track.Value;


            if (Track.Equals(BrightnessTrack))
            {
                int Relative = 0;
                int TempG = 0;
                int TempR = 0;
                int TempB = 0;
                int Max = 0;
                int Adjusted = 0;

                ParentPanel._BackgroundControl.TheData.GetVCPData(P.hPhysicalMonitor, (int)GALMEREXData.VCPCodes.GREEN_GAIN, ref TempG, ref Max);
                // The new slider value is read as a target for green gain. Relative is the shift
                // from the current green, and red and blue get the same shift.
                Relative = Value - TempG;
                ParentPanel._BackgroundControl.TheData.GetVCPData(P.hPhysicalMonitor, (int)GALMEREXData.VCPCodes.RED_GAIN, ref TempR, ref Max);
                Adjusted = TempR + Relative;
                // Each GetVCPData call overwrites Max, so red is clamped against red's maximum.
                // The shift shrinks until red + Relative stays within 0..Max.
                if (Adjusted > Max)
                {
                    Relative -= Adjusted - Max;
                }
                else if (Adjusted < 0)
                {
                    Relative -= Adjusted;
                }

                // Blue is clamped the same way against its own maximum. For example, with red 200,
                // blue 50, green 100, both maximums 255 and the slider moved to 180, Relative
                // starts at 80, red caps it at 55, and blue (105) fits.
                ParentPanel._BackgroundControl.TheData.GetVCPData(P.hPhysicalMonitor, (int)GALMEREXData.VCPCodes.BLUE_GAIN, ref TempB, ref Max);
                Adjusted = TempB + Relative;
                if (Adjusted > Max)
                {
                    Relative -= Adjusted - Max;
                }
                else if (Adjusted < 0)
                {
                    Relative -= Adjusted;
                }

                bVCP = Convert.ToByte(GALMEREXData.VCPCodes.GREEN_GAIN);
                // All three gains get the same clamped shift, which keeps their differences
                // unchanged. Only the green write passes true as the last argument.
                ParentPanel._BackgroundControl.TheData.SaveSetVCP(P, bVCP, TempG + Relative, true);

                bVCP = Convert.ToByte(GALMEREXData.VCPCodes.RED_GAIN);
                ParentPanel._BackgroundControl.TheData.SaveSetVCP(P, bVCP, TempR + Relative, false);

                bVCP = Convert.ToByte(GALMEREXData.VCPCodes.BLUE_GAIN);
                ParentPanel._BackgroundControl.TheData.SaveSetVCP(P, bVCP, TempB + Relative, false);

                // The slider snaps to the green value actually sent, which is lower than the
                // dragged value when a clamp applied (155 instead of 180 in the example).
                Track.Value = TempG + Relative;
            }
            // Runs after every handled release that has a defined monitor, including when the
            // sender is not the brightness slider.
            ParentPanel._BackgroundControl.UpdateData();
        }
        #endregion
    }
}
