/*
 * Builds and runs a collapsible right-panel section whose three-position slider selects a
 * monitor's EDID mode through a VCP value. The labels under the slider read left to right as "As
 * Monitor", "Fixed" and "Default 1080p". The constructor creates the widgets hidden, except the
 * icon, and adds them to the parent panel. PositionIcon fixes the icon row in _Position, and
 * PositionControls lays out the slider, the three labels and the caption below ControlPosition.
 * UpdateControls enables the slider only when the monitor reports a maximum and IsDVA accepts it.
 * Releasing the slider passes its value to SaveSetVCP and then calls UpdateData on the background
 * control.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System;

namespace GALMEREX.NET
{
    internal class EDIDControl : GALMEREXControl
    {
        #region UI Control Declarations

        PictureBox EDIDIcon;
        PictureBox EDIDCloseIcon;
        Label EDIDTitle;
        Label EDIDTopSeparator;
        Label EDIDBottomSeparator;
        Label EDIDLabel;
        Label EDIDWarmLabel;
        Label EDIDNormalLabel;
        Label EDIDCoolLabel;
        TransparentTrackBar EDIDTrack;
        /// <summary>
        /// Y coordinate of this section's icon row. PositionIcon sets it, and EnablePanel reuses it
        /// to move the icon and close icon along that row.
        /// </summary>
        private int _Position;

        #endregion

        //*******************************************************************
        #region Constructor
        public EDIDControl(GALMEREXControlPanel Parent)
        {
            // One text colour for the title, the caption and the slider. UpdateControls later
            // recolours the three position labels to match the slider's enabled or disabled
            // colour.
            Color Fore = Layout.GetItemColour(Layout.ScreenItem.MIDDLE_PANEL, Layout.ItemComponent.TEXT);
            ParentPanel = Parent;
            Mode = ControlMode.EDID;


            Assembly myAssembly = Assembly.GetExecutingAssembly();
            // Both bitmaps are loaded from resources embedded in this assembly, and the icon is
            // sized from its image.
            Bitmap CloseImage, BitmapImage = new Bitmap(myAssembly.GetManifestResourceStream("GALMEREX.NET.Images.edid_button.bmp"));


            EDIDIcon = new PictureBox
            {
                Name = "EDID",
                Image = BitmapImage,
                Size = new Size(BitmapImage.Width, BitmapImage.Height),
                BackColor = Color.Transparent,
                Visible = true
            };
            // The icon and the close icon both call the base ClickControl, which toggles this
            // section between open and minimised.
            EDIDIcon.Click += new System.EventHandler(this.ClickControl);
            ParentPanel.Controls.Add(EDIDIcon);


            CloseImage = new Bitmap(myAssembly.GetManifestResourceStream("GALMEREX.NET.Images.adjustment_button_close.bmp"));
            EDIDCloseIcon = new PictureBox
            {
                Name = "EDIDClose",
                Image = CloseImage,
                Size = new Size(CloseImage.Width, CloseImage.Height),
                BackColor = Color.Transparent,
                Visible = false
            };
            EDIDCloseIcon.Click += new System.EventHandler(this.ClickControl);
            ParentPanel.Controls.Add(EDIDCloseIcon);

            // The title spans the panel width plus one border thickness on each side, and the row
            // height is the icon's height.
            EDIDTitle = new Label
            {
                ForeColor = Fore,
                BackColor = Layout.GetItemColour(Layout.ScreenItem.RIGHT_PANEL, Layout.ItemComponent.PURPLE_ICON),
                Size = new Size(ParentPanel.Width + (ParentPanel.Thickness * 2), EDIDIcon.Height),
                Text = "  EDID Adjustment",
                Font = ParentPanel.TitleFont,
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
                Visible = false
            };

            EDIDTopSeparator = new Label
            {
                BackColor = System.Drawing.Color.White,
                Visible = false
            };

            EDIDBottomSeparator = new Label
            {
                BackColor = System.Drawing.Color.White,
                Visible = false
            };

            ParentPanel.Controls.Add(EDIDTitle);
            ParentPanel.Controls.Add(EDIDTopSeparator);
            ParentPanel.Controls.Add(EDIDBottomSeparator);

            EDIDLabel = new Label
            {
                ForeColor = Fore,
                Text = "EDID Mode",
                Font = ParentPanel.TextFont,
                Visible = false
            };
            // The 0..2 range and the single-step tick spacing are only starting values.
            // UpdateControls sets the range from the monitor's reported maximum.
            EDIDTrack = new TransparentTrackBar
            {
                Size = new Size(250, 100),
                ForeColor = Fore,
                BackColor = ParentPanel.BackColour,
                Maximum = 2,
                TickSpacing = 1,
                TickStyle = TickStyle.None,
                TextTickStyle = TickStyle.None,
                Font = ParentPanel.TextFont,
                Visible = false
            };
            // Sends only on mouse or key release, so one drag writes one mode change. Any key
            // released while the slider has focus also sends.
            EDIDTrack.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SendData);
            EDIDTrack.KeyUp += new KeyEventHandler(this.SendData);
            // The three labels are left-, centre- and right-aligned so each one sits under its end
            // or the middle of the slider.
            EDIDWarmLabel = new Label
            {
                ForeColor = Fore,
                Text = "As Monitor",
                Font = ParentPanel.TextFont,
                TextAlign = ContentAlignment.MiddleLeft,
                Visible = false
            };
            EDIDNormalLabel = new Label
            {
                ForeColor = Fore,
                Text = "Fixed",
                Font = ParentPanel.TextFont,
                TextAlign = ContentAlignment.MiddleCenter,
                Visible = false
            };
            EDIDCoolLabel = new Label
            {
                ForeColor = Fore,
                Text = "Default 1080p",
                Font = ParentPanel.TextFont,
                TextAlign = ContentAlignment.MiddleRight,
                Visible = false
            };
            ParentPanel.Controls.Add(EDIDTrack);
            ParentPanel.Controls.Add(EDIDWarmLabel);
            ParentPanel.Controls.Add(EDIDNormalLabel);
            ParentPanel.Controls.Add(EDIDCoolLabel);
            ParentPanel.Controls.Add(EDIDLabel);
        }
        #endregion
        //*****************************************************************
        #region Control methods and functions
        //*****************************************************************
        public override void PositionIcon(ref int IconPosition)
        {
            // Records the row before IconPosition advances, so the title, the separators and
            // EnablePanel share the icon's row.
            _Position = IconPosition;
            Rectangle Rect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int ControlSpace = Layout.GetItemInt(Layout.ScreenItem.GENERAL, Layout.ItemComponent.CONTROL_SPACING);
            int Thick = ParentPanel.Thickness;
            int Width = ParentPanel.Width;
            int IconWidth = EDIDIcon.Width;
            int IconHeight = EDIDIcon.Height;
            // While the section is closed, the icon is right-aligned in the right panel.
            EDIDIcon.Location = new Point(Rect.Width - IconWidth, IconPosition);
            // IconPosition is a ref shared with the caller. Advancing it by one icon height stacks
            // the next section's icon below this one.
            IconPosition += EDIDIcon.Height;
            // The close icon waits hidden on the next row until EnablePanel moves it beside the
            // icon.
            EDIDCloseIcon.Location = new Point(Rect.Left, IconPosition);
            EDIDCloseIcon.Visible = false;

            //Title Bar beneath Icon
            EDIDTitle.Location = new Point(IconWidth + Thick, _Position);
            EDIDTitle.Width = Width + (Thick * 2);
            // Title text is cut to fit between the two icons: the panel width minus both icon
            // widths.
            int TitleWidth = ParentPanel.Width - EDIDCloseIcon.Width - EDIDIcon.Width;
            EDIDTitle.Text = ParentPanel.TruncateTextToSpace(EDIDTitle.Text, TitleWidth, ParentPanel.TitleFont);


            // One-pixel white lines frame the top and bottom of the title row; the bottom one sits
            // at _Position + IconHeight - 1.
            EDIDTopSeparator.Location = new Point(IconWidth + Thick, _Position);
            EDIDTopSeparator.Size = new Size(Width + (Thick * 2), 1);
            EDIDBottomSeparator.Location = new Point(IconWidth + Thick, _Position + IconHeight - 1);
            EDIDBottomSeparator.Size = new Size(Width + (Thick * 2), 1);
            // Brought to front so the lines and the close icon draw over the title label on the
            // same row.
            EDIDTopSeparator.BringToFront();
            EDIDBottomSeparator.BringToFront();
            EDIDCloseIcon.BringToFront();
        }
        //*****************************************************************
        public override void PositionControls()
        {
            Rectangle Rect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int ControlSpace = Layout.GetItemInt(Layout.ScreenItem.GENERAL, Layout.ItemComponent.CONTROL_SPACING);
            int Thick = ParentPanel.Thickness;
            int Width = ParentPanel.Width;
            int Height = 0;
            int IconWidth = EDIDIcon.Width;
            int IconHeight = EDIDIcon.Height;
            // Layout starts one spacing below ControlPosition, which is set from outside this
            // class.
            Height = ControlPosition + ControlSpace;

            EDIDTrack.Location = new Point(ControlSpace, Height);
            EDIDTrack.Size = new Size(Width - (ControlSpace * 2), 100);
            Height += EDIDTrack.Height ;
            // Each position label gets a third of the inset width in integer division. For
            // example, width 300 and spacing 10 give 280 / 3 = 93.
            EDIDWarmLabel.Size = new Size((Width - (ControlSpace * 2)) / 3, EDIDWarmLabel.Height);
            EDIDWarmLabel.Location = new Point(ControlSpace, Height);
            // A panel Graphics object is created only to measure label text, and it is disposed
            // once the three checks are done.
            Graphics PanelGraphics = ParentPanel.CreateGraphics();
            int Slop = 5;
            // If the text is wider than the label minus a 5-pixel margin, a shorter text replaces
            // it. The replacement persists, so later layouts measure the short text.
            if (PanelGraphics.MeasureString(EDIDWarmLabel.Text, EDIDWarmLabel.Font).Width > EDIDWarmLabel.Size.Width - Slop)
            {//Truncate Longer Message
                EDIDWarmLabel.Text = "As Mon";
            }
            EDIDNormalLabel.Size = new Size((Width - (ControlSpace * 2)) / 3, EDIDNormalLabel.Height);
            // The middle label is centred on the panel. In the example, 300 / 2 - 93 / 2 = 150 -
            // 46 = 104.
            EDIDNormalLabel.Location = new Point((Width / 2) - (EDIDNormalLabel.Width/2), Height);
            if (PanelGraphics.MeasureString(EDIDNormalLabel.Text, EDIDNormalLabel.Font).Width > EDIDNormalLabel.Size.Width - Slop)
            {//Truncate Longer Message
                EDIDNormalLabel.Text = "Fixed";
            }            
            EDIDCoolLabel.Size = new Size((Width - (ControlSpace * 2)) / 3, EDIDWarmLabel.Height);
            // The right label is placed using the left label's width, which equals its own because
            // all three get the same third. In the example, x = 300 - 93 - 10 = 197.
            EDIDCoolLabel.Location = new Point(Width - EDIDWarmLabel.Width - ControlSpace, Height);                                
            if(PanelGraphics.MeasureString(EDIDCoolLabel.Text, EDIDCoolLabel.Font).Width > EDIDCoolLabel.Size.Width - Slop)
            {//Truncate Longer Message
                EDIDCoolLabel.Text = "1080p";
            }
            PanelGraphics.Dispose();
            // The caption goes below the row of position labels.
            Height += EDIDWarmLabel.Height;
            EDIDLabel.Location = new Point(ControlSpace, Height);
            EDIDLabel.Size = new Size(Width - (ControlSpace * 2), 100);
            Height += ControlSpace;
        }
        //*****************************************************************
        public override void EnablePanel(bool On)
        {
            Rectangle Rect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int Thick = ParentPanel.Thickness;

            // Every part except the icon follows On. The icon stays visible either way and only
            // moves.
            EDIDTitle.Visible = On;
            EDIDTopSeparator.Visible = On;
            EDIDBottomSeparator.Visible = On;
            EDIDTrack.Visible = On;
            EDIDLabel.Visible = On;
            EDIDWarmLabel.Visible = On;
            EDIDNormalLabel.Visible = On;
            EDIDCoolLabel.Visible = On;
            EDIDCloseIcon.Visible = On;

            if (On)
            {


                // While open, the icon moves to the left edge and the close icon takes the right
                // edge of the same row.
                if (EDIDIcon != null)
                {
                    EDIDIcon.Location = new Point(Thick, _Position);
                }
                if (EDIDCloseIcon != null)
                {
                    EDIDCloseIcon.Location = new Point(Rect.Width - EDIDCloseIcon.Width, _Position);
                }
                // Focus goes to the slider so arrow keys move it, and their KeyUp sends the value.
                EDIDTrack.Focus();

            }
            else
            {
                // On close, the icon returns to the right edge of its row.
                EDIDIcon.Location = new Point(Rect.Width - EDIDCloseIcon.Width, _Position);
            }
        }
        //*****************************************************************
        public override void UpdateControls()
        {
            int EDID = 0;
            int HighLimit = 0;
            WinMonitors.PhysicalMonitor P;
            P = ParentPanel._BackgroundControl.CurrentMonitor;

            if (P.Defined)
            {
                // Only a defined monitor is queried. Otherwise HighLimit stays 0 and the slider is
                // disabled below.
                ParentPanel._BackgroundControl.TheData.GetVCPData(P.hPhysicalMonitor, (int)GALMEREXData.VCPCodes.EDID_MODE, ref EDID, ref HighLimit);
            }
            // The slider is enabled only when the monitor reports a positive maximum for the mode
            // and IsDVA accepts this monitor.
            if ((HighLimit > 0)&&(ParentPanel._BackgroundControl.TheData.IsDVA(P)))
            {                
                EDIDTrack.Enabled = true;                
                EDIDCoolLabel.ForeColor = EDIDTrack.ForeColor;
                EDIDNormalLabel.ForeColor = EDIDTrack.ForeColor;
                EDIDWarmLabel.ForeColor = EDIDTrack.ForeColor;
                // The live range is 1..maximum, so the lowest position sends 1. Line and page
                // steps are both 1, so each key press moves one mode.
                EDIDTrack.Maximum = HighLimit;
                EDIDTrack.Minimum = 1;
                EDIDTrack.Value = EDID;
                EDIDTrack.KeyLineDelta = 1;
                EDIDTrack.KeyPageDelta = 1;
            }
            else
            {                
                EDIDTrack.Enabled = false;
                // While disabled, the labels take the slider's off colour so the whole section
                // reads as inactive.
                EDIDCoolLabel.ForeColor = EDIDTrack.ForeOffColor;
                EDIDNormalLabel.ForeColor = EDIDTrack.ForeOffColor;
                EDIDWarmLabel.ForeColor = EDIDTrack.ForeOffColor;
                EDIDTrack.Value = -1;
                EDIDTrack.Maximum = 3;
                EDIDTrack.Minimum = 1;
            }

        }
        //*****************************************************************
        private void SendData(object sender, EventArgs e)
        {
            byte bVCP = 0;
            int Value = 0;
            WinMonitors.PhysicalMonitor P;
            P = ParentPanel._BackgroundControl.CurrentMonitor;
            // With no defined monitor, nothing is sent and UpdateData is not called.
            if (!P.Defined)
            {
                return;
            }
            TransparentTrackBar Track;
            // The cast assumes this handler is wired only to TransparentTrackBar events.
            Track = (TransparentTrackBar)sender;
            Value = Track.Value;


            if (Track.Equals(EDIDTrack))
            {
                bVCP = Convert.ToByte(GALMEREXData.VCPCodes.EDID_MODE);
                // The slider position is sent unchanged as the mode value, so the slider's range
                // bounds what can be sent.
                ParentPanel._BackgroundControl.TheData.SaveSetVCP(P, bVCP, Value, true);
            }
            // Runs after every handled release that has a defined monitor, whichever track raised
            // it.
            ParentPanel._BackgroundControl.UpdateData();
        }

        #endregion
        }
}
