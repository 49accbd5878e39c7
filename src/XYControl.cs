using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALMEREX.NET
{
    /// <summary>
    /// One collapsible adjustment panel for the picture's position, with a slider for the
    /// horizontal position and one for the vertical position. The icon sits in the right-hand icon
    /// column, and clicking it or its close icon goes through ClickControl.
    /// </summary>
    class XYControl : GALMEREXControl
    {
        PictureBox XYIcon;
        PictureBox XYCloseIcon;
        Label XYTitle;
        Label XYTopSeparator;
        Label XYBottomSeparator;

        Label XLabel;
        Label YLabel;
        TransparentTrackBar XTrack;
        TransparentTrackBar YTrack;
        /// <summary>
        /// Y coordinate of this panel's icon row, recorded by PositionIcon and reused by
        /// EnablePanel.
        /// </summary>
        int _Position;

        public XYControl(GALMEREXControlPanel Parent)
        {
            Bitmap Image = null;
            Color TextColour = Layout.GetItemColour(Layout.ScreenItem.MIDDLE_PANEL, Layout.ItemComponent.TEXT);

            ParentPanel = Parent;
            Mode = ControlMode.XY;

            System.Reflection.Assembly Assemb;
            Assemb = System.Reflection.Assembly.GetExecutingAssembly();

            Image = new Bitmap(Assemb.GetManifestResourceStream("GALMEREX.NET.Images.xy_button.bmp"));
            XYIcon = new PictureBox { Name = "XY", Image = Image, Size = new Size(Image.Width, Image.Height), BackColor = Color.Transparent, Visible = true };
            XYIcon.Click += new EventHandler(ClickControl);
            ParentPanel.Controls.Add(XYIcon);

            Image = new Bitmap(Assemb.GetManifestResourceStream("GALMEREX.NET.Images.adjustment_button_close.bmp"));
            XYCloseIcon = new PictureBox { Name = "XYClose", Image = Image, Size = new Size(Image.Width, Image.Height), BackColor = Color.Transparent, Visible = false };
            XYCloseIcon.Click += new EventHandler(ClickControl);
            ParentPanel.Controls.Add(XYCloseIcon);

            XYTitle = new Label
            {
                ForeColor = TextColour,
                BackColor = Layout.GetItemColour(Layout.ScreenItem.RIGHT_PANEL, Layout.ItemComponent.PURPLE_ICON),
                Size = new Size(ParentPanel.Width + (ParentPanel.Thickness * 2), XYIcon.Height),
                Text = "  Position Adjustment",
                Font = ParentPanel.TitleFont,
                TextAlign = ContentAlignment.MiddleLeft,
                Visible = false,
            };

            XYTopSeparator = new Label { BackColor = Color.White, Visible = false };
            XYBottomSeparator = new Label { BackColor = Color.White, Visible = false };

            ParentPanel.Controls.Add(XYTitle);
            ParentPanel.Controls.Add(XYTopSeparator);
            ParentPanel.Controls.Add(XYBottomSeparator);

            XLabel = new Label { ForeColor = TextColour, Text = "Horizontal Position", Font = ParentPanel.TextFont, Visible = false };
            YLabel = new Label { ForeColor = TextColour, Text = "Vertical Position", Font = ParentPanel.TextFont, Visible = false };

            // Maximum of 255 is only a placeholder until UpdateControls sets the reported range.
            XTrack = new TransparentTrackBar { Size = new Size(250, 100), ForeColor = TextColour, BackColor = ParentPanel.BackColour, Maximum = 255,
                                               TickStyle = TickStyle.None, TickSpacing = 255, Font = ParentPanel.TextFont, Visible = false };
            YTrack = new TransparentTrackBar { Size = new Size(250, 100), ForeColor = TextColour, BackColor = ParentPanel.BackColour, Maximum = 255,
                                               TickStyle = TickStyle.None, TickSpacing = 255, Font = ParentPanel.TextFont, Visible = false };

            // One write per drag or key press, as on the other panels.
            XTrack.MouseUp += new MouseEventHandler(SendData);
            XTrack.KeyUp += new KeyEventHandler(SendData);
            YTrack.MouseUp += new MouseEventHandler(SendData);
            YTrack.KeyUp += new KeyEventHandler(SendData);

            ParentPanel.Controls.Add(XLabel);
            ParentPanel.Controls.Add(XTrack);
            ParentPanel.Controls.Add(YLabel);
            ParentPanel.Controls.Add(YTrack);
        }

        /// <summary>
        /// Places the icon at IconPosition and advances IconPosition by the icon height.
        /// </summary>
        public override void PositionIcon(ref int IconPosition)
        {
            _Position = IconPosition;

            Rectangle WindowRect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);

            int Thickness = ParentPanel.Thickness;
            int PanelWidth = ParentPanel.Width;
            int IconWidth = XYIcon.Width;
            int IconHeight = XYIcon.Height;

            XYIcon.Location = new Point(WindowRect.Width - IconWidth, IconPosition);
            IconPosition = IconPosition + XYIcon.Height;

            XYCloseIcon.Location = new Point(WindowRect.Width - IconWidth, IconPosition);
            XYCloseIcon.Visible = false;

            XYTitle.Location = new Point(IconWidth + Thickness, _Position);
            XYTitle.Width = PanelWidth + (Thickness * 2);

            int WidthToSpace = ParentPanel.Width - (XYCloseIcon.Width + XYIcon.Width);
            XYTitle.Text = ParentPanel.TruncateTextToSpace(XYTitle.Text, WidthToSpace, ParentPanel.TitleFont);

            XYTopSeparator.Location = new Point(IconWidth + Thickness, _Position);
            XYTopSeparator.Size = new Size(PanelWidth + (Thickness * 2), 1);

            XYBottomSeparator.Location = new Point(IconWidth + Thickness, _Position + IconHeight - 1);
            XYBottomSeparator.Size = new Size(PanelWidth + (Thickness * 2), 1);

            XYTopSeparator.BringToFront();
            XYBottomSeparator.BringToFront();
            XYCloseIcon.BringToFront();
        }

        /// <summary>
        /// Lays out each slider with its caption 5 px under it, the vertical pair below the
        /// horizontal one.
        /// </summary>
        public override void PositionControls()
        {
            int ControlSpacing = Layout.GetItemInt(Layout.ScreenItem.GENERAL, Layout.ItemComponent.CONTROL_SPACING);
            int PanelWidth = ParentPanel.Width;
            int Y = ControlPosition + ControlSpacing;

            XTrack.Location = new Point(ControlSpacing, Y);
            XTrack.Size = new Size(PanelWidth - ControlSpacing * 2, 100);
            Y = Y + XTrack.Height + 5;
            XLabel.Location = new Point(ControlSpacing, Y);
            XLabel.Size = new Size(PanelWidth - ControlSpacing * 2, XLabel.Font.Height);

            Y = Y + XLabel.Height + ControlSpacing;
            YTrack.Location = new Point(ControlSpacing, Y);
            YTrack.Size = new Size(PanelWidth - ControlSpacing * 2, 100);
            Y = Y + YTrack.Height + 5;
            YLabel.Location = new Point(ControlSpacing, Y);
            YLabel.Size = new Size(PanelWidth - ControlSpacing * 2, YLabel.Font.Height);
        }

        /// <summary>
        /// Shows or hides the expanded panel, moving the icons as the phase panel does.
        /// </summary>
        public override void EnablePanel(bool On)
        {
            Rectangle WindowRect = Layout.GetItemRectangle(ParentPanel._BackgroundControl, Layout.ScreenItem.RIGHT_PANEL);
            int Thickness = ParentPanel.Thickness;

            XYTitle.Visible = On;
            XYTopSeparator.Visible = On;
            XYBottomSeparator.Visible = On;
            XTrack.Visible = On;
            XLabel.Visible = On;
            YTrack.Visible = On;
            YLabel.Visible = On;

            XYCloseIcon.Visible = On;

            if (On == true)
            {
                XYIcon.Location = new Point(Thickness, _Position);
                XYCloseIcon.Location = new Point(WindowRect.Width - XYCloseIcon.Width, _Position);
                XTrack.Focus();
            }
            else
            {
                XYIcon.Location = new Point(WindowRect.Width - XYCloseIcon.Width, _Position);
            }
        }

        /// <summary>
        /// Reads both positions from the current monitor.
        /// </summary>
        public override void UpdateControls()
        {
            UpdateTrack(XTrack, GALMEREXData.VCPCodes.HORIZONTAL_POS);
            UpdateTrack(YTrack, GALMEREXData.VCPCodes.VERTICAL_POS);
        }

        /// <summary>
        /// A slider is enabled with the range the monitor reports for Code, and disabled when it
        /// reports none or no monitor is defined.
        /// </summary>
        void UpdateTrack(TransparentTrackBar Track, GALMEREXData.VCPCodes Code)
        {
            int CurValue = -1;
            int MaxValue = -1;

            WinMonitors.PhysicalMonitor CurrentMonitor = ParentPanel._BackgroundControl.CurrentMonitor;

            if (CurrentMonitor.Defined == true)
            {
                ParentPanel._BackgroundControl.TheData.GetVCPData(CurrentMonitor.hPhysicalMonitor, Convert.ToInt32(Code), ref CurValue, ref MaxValue);
            }

            if (MaxValue > 0)
            {
                Track.Enabled = true;
                Track.Maximum = MaxValue;
                Track.Minimum = 0;
                Track.Value = CurValue;
                Track.KeyLineDelta = 1;
                Track.KeyPageDelta = MaxValue / 10;
            }
            else
            {
                Track.Enabled = false;
                Track.Value = CurValue;
                Track.Maximum = 100;
                Track.Minimum = 0;
            }
        }

        /// <summary>
        /// Sends the moved slider's position to the monitor, then refreshes all panels.
        /// </summary>
        void SendData(object Sender, EventArgs EArgs)
        {
            WinMonitors.PhysicalMonitor CurrentMonitor = ParentPanel._BackgroundControl.CurrentMonitor;
            if (CurrentMonitor.Defined == false)
            {
                return;
            }

            TransparentTrackBar Track = (TransparentTrackBar)Sender;
            GALMEREXData.VCPCodes Code = Track.Equals(XTrack) ? GALMEREXData.VCPCodes.HORIZONTAL_POS : GALMEREXData.VCPCodes.VERTICAL_POS;
            ParentPanel._BackgroundControl.TheData.SaveSetVCP(CurrentMonitor, Convert.ToByte(Code), Track.Value, true);

            ParentPanel._BackgroundControl.UpdateData();
        }
    }
}
