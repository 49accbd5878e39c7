/*
 * Builds the EDID tab for the current monitor. When the monitor is IsDVA, its dongle model is DVA
 * and it reports EDID clone mode, the page offers a Clone button whose handler writes the
 * EDID_CLONE VCP code; otherwise it shows a message naming the dongle. AddEDIDDetails lays out the
 * lines of one EDID from TheData in the same paged one- or two-column format as the parameter
 * list, with _Page choosing the slice and _DisplayedEDID choosing the EDID. LastMonitor ties
 * _DisplayedEDID to the monitor it was chosen for, and NextEDID and the page handlers change that
 * state and call PageLayout again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace GALMEREX.NET
{
    class EDIDPage : TransparentTabPage
    {
        /// <summary>
        /// Zero-based page of EDID lines. PageLayout(true) sets it to zero, and only the page
        /// handlers change it.
        /// </summary>
        private int _Page;
        /// <summary>
        /// Index into TheData.EDIDInfo of the EDID whose lines are shown. It is reset to 0 when the
        /// monitor changes and advanced by NextEDID.
        /// </summary>
        private int _DisplayedEDID;

        /// <summary>
        /// The monitor seen by the last layout, compared with the current one to detect a change.
        /// </summary>
        private WinMonitors.PhysicalMonitor LastMonitor;

        public EDIDPage(TransparentTabControl Control, GALMEREXForm BackgroundControl)
            : base(Control, BackgroundControl)
        {
        }

        public EDIDPage(string Title, TransparentTabControl Control, GALMEREXForm BackgroundControl)
            : base(Title, Control, BackgroundControl)
        {
        }

        /// <summary>
        /// Rebuilds the page; pass true to go back to the first page of lines. The EDID index is
        /// reset separately from this flag whenever the current monitor has changed.
        /// </summary>
        public void PageLayout(Boolean Reset)
        {
            int DescPosition = 25;
            WinMonitors.PhysicalMonitor Monitor;

            // Starts again from the first EDID when the monitor differs, so an index chosen for
            // one monitor is not applied to another.
            if ((LastMonitor == null) || (LastMonitor != _BackgroundControl.CurrentMonitor))
            {
                _DisplayedEDID = 0;
                LastMonitor = _BackgroundControl.CurrentMonitor;
            }

            Monitor = _BackgroundControl.CurrentMonitor;

            if (Reset)
            {
                _Page = 0;
            }

            this.Controls.Clear();

            AddTitle(Monitor, _BackgroundControl.TheData.GetMonitorName(Monitor.hPhysicalMonitor, false), ref DescPosition);
            AddSubtitle(Monitor, "EDID", ref DescPosition);

            // All three checks must pass: IsDVA, the DVA dongle model and clone-mode support.
            if ((_BackgroundControl.TheData.IsDVA(Monitor)) && 
                (_BackgroundControl.TheData.GetDongleModel(Monitor.hPhysicalMonitor) == GALMEREXData.DongleModel.DVA) &&
                (_BackgroundControl.TheData.HasEDIDCloneMode(Monitor.hPhysicalMonitor)))
            {
                AddDescription(Monitor, 
                                String.Format("Click the button to read and clone the EDID from the monitor attached to the {0}.", 
                                                _BackgroundControl.TheData.GetDongleName(Monitor.hPhysicalMonitor, false)),
                                ref DescPosition);

                // The layout's control spacing is added above and below the button.
                DescPosition = DescPosition + GALMEREX.NET.Layout.GetItemInt(GALMEREX.NET.Layout.ScreenItem.GENERAL, GALMEREX.NET.Layout.ItemComponent.CONTROL_SPACING);

                AddButton(Monitor, "Clone", ref DescPosition, ButtonType.CONTROL, new EventHandler(ReadEDID));

                DescPosition = DescPosition + GALMEREX.NET.Layout.GetItemInt(GALMEREX.NET.Layout.ScreenItem.GENERAL, GALMEREX.NET.Layout.ItemComponent.CONTROL_SPACING);
                
                this.Invalidate();
            }
            else
            {
                // Every other monitor, including IsDVA ones lacking the DVA model or clone mode,
                // gets only this message.
                AddDescription(Monitor, 
                                String.Format("EDID read and clone is only available for {0} connected monitors.", _BackgroundControl.TheData.GetDongleName(Monitor.hPhysicalMonitor, true)),
                                ref DescPosition);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Writes the lines of the selected EDID into one or two label columns below Position. It
        /// uses the same column sizes, 500 px threshold, paging rule and Previous and Next buttons
        /// as the parameter list. The EDID data is fetched again on every call.
        /// </summary>
        private void AddEDIDDetails(WinMonitors.PhysicalMonitor Monitor, ref int Position)
        {
            String DisplayedText = "";

            Boolean EDIDPresent;

            int YPos;
            int DisplayHgt;
            int DisplayWdt;
            int DisplayWdt2;
            int LeftCount=0;
            int RightCount=0;
            int Count = 0;
            int CountData = 0;
            Boolean SingleOnly = false;

            YPos = Position;
            DisplayHgt = this.Height - YPos - _XPosition*2;
            DisplayWdt = (this.Width - _XPosition*3) / 2;
            DisplayWdt2 = (this.Width - _XPosition*3) / 2;

            if (DisplayWdt < 500)
            {
                SingleOnly = true;
                DisplayWdt = this.Width - _XPosition*2;
            }

            // Define the labels
            // Left hand label
            Label lbLeft = new Label() { Location = new Point(_XPosition, YPos), Size = new Size(DisplayWdt, DisplayHgt),
                                        ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT), 
                                        BackColor = Color.Transparent, Font = _BackgroundControl.TextFont, Visible = true };


            if (SingleOnly)
            {
                // Calculate the number of lines which can be displayed in the space
                CountData = (DisplayHgt - lbLeft.Font.Height * 3) / lbLeft.Font.Height;
            }
            else
            {
                // Here the doubling happens before the division. With 400 px and a 16 px font,
                // (400 - 48) * 2 / 16 = 44 lines per page, split 22 and 22 between the columns by
                // the CountData / 2 limits below.
                CountData = ((DisplayHgt - lbLeft.Font.Height * 3) * 2 / lbLeft.Font.Height);
            }

            //Calculate the line to start displaying from
            LeftCount = CountData * _Page;

            // Cached EDID information is cleared before GetEDID is called for this monitor's name,
            // so the test below sees only this read.
            _BackgroundControl.TheData.ClearEDIDInfo();
            _BackgroundControl.TheData.GetEDID(Monitor.MonitorName);

            // EDID counts as present only when EDIDInfo exists and holds at least one entry.
            EDIDPresent = (_BackgroundControl.TheData.EDIDInfo != null) && (_BackgroundControl.TheData.EDIDInfo.Count > 0);

            // Text to be displayed
            if (!EDIDPresent)
            {
                // Returns before any label is added and without moving Position.
                DisplayedText = "There is no EDID for this monitor.";
                return;
            }

            // MaxLines, the line count of the selected EDID, decides the page buttons below.
            // _DisplayedEDID must be a valid index into EDIDInfo here.
            int MaxLines = _BackgroundControl.TheData.EDIDInfo[_DisplayedEDID].Data.Count;
            int FirstCount = LeftCount;
            // Same skip-and-count scheme as the parameter list: lines at or below LeftCount belong
            // to earlier pages, and the left column stops after its share.
            foreach (String NextLine in _BackgroundControl.TheData.EDIDInfo[_DisplayedEDID].Data)
            {
                Count++;
                if (Count <= LeftCount)
                    continue;

                // Add the item to the list
                if (!BuildEDID(NextLine, ref DisplayedText, lbLeft))
                {
                    // No more space
                    break;
                }
                LeftCount++;

                // When it reached the current count of the data then stop
                if ((LeftCount-FirstCount) >= (SingleOnly ? CountData : CountData / 2))
                {
                    break;
                }
            }
                
            lbLeft.Text = DisplayedText;
            this.Controls.Add(lbLeft);

            if (!SingleOnly)
            {
                // Right hand label
                Label lbRight = new Label() { Location = new Point(_XPosition *2 + DisplayWdt2, YPos), Size = new Size(DisplayWdt, DisplayHgt), 
                                                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT), 
                                                BackColor = Color.Transparent, Font = _BackgroundControl.TextFont, Visible = true };

                // Text to be displayed
                DisplayedText="";

                if (EDIDPresent)
                {
                    // The right column carries on after the left column's last line, adding up to
                    // CountData / 2 more.
                    int TempCount = LeftCount;
                    RightCount = 0;
                    foreach (String NextLine in _BackgroundControl.TheData.EDIDInfo[_DisplayedEDID].Data)
                    {
                        RightCount++;
                        if (RightCount <= LeftCount)
                            continue;

                        // Add the item to the list
                        if (!BuildEDID(NextLine, ref DisplayedText, lbRight))
                        {
                            // No more space
                            break;
                        }
                        LeftCount++;

                        // When it reached the current count of the data then stop
                        if ((LeftCount-TempCount) >= (CountData / 2))
                        {
                            break;
                        }
                    }
                }
                
                lbRight.Text = DisplayedText;
                this.Controls.Add(lbRight);
            }

            // Moves Position past the list area so the page buttons sit below it.
            Position = Position + DisplayHgt;

            // Add the buttons required - based upon the count
            if (CountData < MaxLines)
            {
                // It is the first page when the lines shown so far fit within one page, and the
                // last page once the line count is reached. Any other page is a middle page with
                // both buttons enabled.
                if (LeftCount <= CountData)
                {
                    // On the first page
                    AddButtonPair(Monitor, ref Position, "Previous", ButtonType.DISABLED, null,
                                                        "Next", ButtonType.NAVIGATION, new EventHandler(IncrementPage));
                }
                else if (LeftCount >= MaxLines)
                {
                    // On the last page
                    AddButtonPair(Monitor, ref Position, "Previous", ButtonType.NAVIGATION, new EventHandler(DecrementPage),
                                                        "Next", ButtonType.DISABLED, null);
                }
                else
                {
                    // On a middle page
                    AddButtonPair(Monitor, ref Position, "Previous", ButtonType.NAVIGATION, new EventHandler(DecrementPage),
                                                        "Next", ButtonType.NAVIGATION, new EventHandler(IncrementPage));
                }
            }
        }

        /// <summary>
        /// Appends one EDID line to DisplayedText, cutting it and adding an ellipsis when it is
        /// wider than the label less a 20 px margin. A line that fits is appended exactly as given,
        /// so any line break has to come with the string. A cut line always ends with a newline
        /// after the ellipsis.
        /// </summary>
        private Boolean BuildEDID(String NextLine, ref String DisplayedText, Label label)
        {
            String RetVal;

            RetVal = DisplayedText + NextLine;

            int buffer = 20;
            using (Graphics g = this.CreateGraphics())
            {
                String sEllipsis = "...";
                SizeF sizeEllipsis = g.MeasureString(sEllipsis, label.Font);

                // Measure the size of the string plus new string
                SizeF size1 = g.MeasureString(NextLine, label.Font);

                if (size1.Width > label.Width - buffer)
                {
                    // Trims one character at a time until the line plus the ellipsis fits,
                    // stopping at an empty string, where Substring would throw.
                    while (size1.Width > label.Width - buffer - sizeEllipsis.Width)
                    {
                        // Limit where we look
                        if (NextLine.Length <= 0)
                        {
                            break;
                        }

                        // Get the next substring and see its size
                        NextLine = NextLine.Substring(0, (NextLine.Length - 1));
                        size1 = g.MeasureString(NextLine, label.Font);
                    }

                    // Add ellipsis and new line
                    NextLine = NextLine + "...\n";
                }

                RetVal = RetVal + NextLine;
                SizeF size = g.MeasureString(RetVal, label.Font);
            }
            DisplayedText = DisplayedText + NextLine;
            return (true);
        }

        /// <summary>
        /// Writes 1, with the final flag set, to the EDID_CLONE VCP code of the current monitor,
        /// the action the Clone button's description promises. An undefined monitor is ignored.
        /// </summary>
        private void ReadEDID(Object sender, EventArgs e)
        {
            Byte VCPGain;

            WinMonitors.PhysicalMonitor Monitor = _BackgroundControl.CurrentMonitor;

            if (!Monitor.Defined)
            {
                return;
            }

            VCPGain = Convert.ToByte(GALMEREXData.VCPCodes.EDID_CLONE);
            _TabControl._BackgroundControl.TheData.RegisterActivity();
            _TabControl._BackgroundControl.TheData.SaveSetVCP(Monitor, VCPGain, 1, true);
        }

        /// <summary>
        /// Steps to the next EDID and wraps after passing TheData.NextMonitor: with NextMonitor 2,
        /// the index runs 0, 1, 2 and then back to 0. The layout is then reset to the first page,
        /// since the old page number belonged to another EDID.
        /// </summary>
        private void NextEDID(Object sender, EventArgs e)
        {
            _TabControl._BackgroundControl.TheData.RegisterActivity();
            _DisplayedEDID++;
            if (_DisplayedEDID > _BackgroundControl.TheData.NextMonitor)
            {
                _DisplayedEDID = 0;
            }

            PageLayout(true);
        }

        /// <summary>
        /// Moves one page forward. The Next button is disabled on the last page, which keeps _Page
        /// in range.
        /// </summary>
        private void IncrementPage(Object Sender, EventArgs EArgs)
        {
            _TabControl._BackgroundControl.TheData.RegisterActivity();
            _Page++;
            PageLayout(false);
        }

        /// <summary>
        /// Moves one page back. Previous is disabled on the first page.
        /// </summary>
        private void DecrementPage(Object Sender, EventArgs EArgs)
        {
            _TabControl._BackgroundControl.TheData.RegisterActivity();
            _Page--;
            PageLayout(false);
        }
    }
}
