/*
 * Lays out a tab page about the currently selected monitor: a title, a summary of position, gain,
 * clock phase and EDID mode values read by VCP queries, Identify and Save buttons, and a paged
 * listing of every entry in the monitor's control list in one or two columns. PageLayout rebuilds
 * the whole page each time, and the Save, IncrementPage and DecrementPage handlers call it again
 * so the page reflects the new state. _Page is the only state kept between layouts, and it picks
 * which slice of the list is shown. A running vertical position is passed by reference through
 * every Add call, so items stack top to bottom in call order.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace GALMEREX.NET
{
    class DisplayDetailsPage : TransparentTabPage
    {
        /// <summary>
        /// Zero-based page of the control list now shown. Only the page handlers change it, and
        /// PageLayout(true) sets it back to zero. Nothing here bounds it, so keeping it in range
        /// depends on the Previous and Next buttons being disabled on the first and last pages.
        /// </summary>
        private int _Page;

        public DisplayDetailsPage(TransparentTabControl Control, GALMEREXForm BackgroundControl)
            : base(Control, BackgroundControl)
        {
        }

        public DisplayDetailsPage(string Title, TransparentTabControl Control, GALMEREXForm BackgroundControl)
            : base(Title, Control, BackgroundControl)
        {
        }

        /// <summary>
        /// Rebuilds the page for whichever monitor is current on the background form. Pass true to
        /// go back to the first page of the list, or false to redraw the same page after a save or
        /// a page change.
        /// </summary>
        public void PageLayout(Boolean Reset)
        {
            // Starts 25 pixels down, and each Add call below receives it by reference, so the
            // order of the calls is the top-to-bottom order on screen.
            int DescPosition = 25;
            WinMonitors.PhysicalMonitor Monitor;

            Monitor = _BackgroundControl.CurrentMonitor;

            if (Reset)
            {
                _Page = 0;
            }

            // Removes the labels and buttons from the previous layout. Every redraw adds a fresh
            // set, so without this the old controls would stay on the page under the new ones.
            this.Controls.Clear();

            AddTitle(Monitor, _BackgroundControl.TheData.GetMonitorName(Monitor.hPhysicalMonitor, false), ref DescPosition);
            AddSubtitle(Monitor, "GALMEREX/CI Parameters", ref DescPosition);

            AddSpecificInformation(Monitor, ref DescPosition);

            // Add half the spacing so that it is not too cluttered
            DescPosition = DescPosition + (_Spacing.Height / 2);

            // Only add the button if can be controlled
            if ((Monitor.ListOfControls != null) && (Monitor.ListOfControls.Count > 0))
            {
                // Save is offered only for IsDVA monitors, and it is enabled only while the
                // monitor reports HasChanged. Otherwise it is drawn disabled next to Identify.
                if (_BackgroundControl.TheData.IsDVA(Monitor))
                {
                    ButtonType Typ = ButtonType.DISABLED;
                    if (Monitor.HasChanged)
                        Typ = ButtonType.CONTROL;

                    AddButtonPair(Monitor, ref DescPosition, "Identify", ButtonType.CONTROL, new EventHandler(Identify),
                                                        "Save", Typ, new EventHandler(Save));
                }
                else
                {
                    AddButton(Monitor, "Identify", ref DescPosition, ButtonType.CONTROL, new EventHandler(Identify));
                }

                // A full spacing step separates the buttons from the list below.
                DescPosition = DescPosition + _Spacing.Height;
            }
            else
            {
                // Reached when ListOfControls is null or empty. AddListOfVCP still runs: it
                // returns at once for null, and for an empty list it draws empty columns with no
                // page buttons.
                AddDescription(Monitor, "GALMEREX/CI is not supported for this monitor - all controls will be disabled.", ref DescPosition);
            }

            // The list fills the rest of the page height below the current position.
            AddListOfVCP(Monitor, ref DescPosition);
            

            // Requests a repaint so the rebuilt controls are drawn.
            this.Invalidate();
        }

        /// <summary>
        /// Reads the current values for horizontal and vertical position, red, green and blue gain
        /// and clock phase, plus EDID mode on IsDVA monitors, and adds one labelled line for each,
        /// together with a Warmth line derived from the three gains. Every value starts at -1, so a
        /// value that is still negative after its query is treated as not read. Only current values
        /// are kept, and MaxVal is scratch space that each query overwrites.
        /// </summary>
        private void AddSpecificInformation(WinMonitors.PhysicalMonitor Monitor, ref int Position)
        {
            int MinVal, MaxVal;
            int CurVal, CurValRed;
            int CurValVert;
            int CurValGreen;
            int CurValBlue;
            int CurValClock;
            int CurEDID;

            MinVal = MaxVal = CurVal = CurValVert = CurValRed = CurValGreen = CurValBlue = CurValClock = -1;

            // CurEDID needs its own -1 start because it is queried only for IsDVA monitors. For
            // other monitors it stays -1, which the all-missing test below relies on.
            MinVal = MaxVal = CurEDID = -1;

            // Information we want to show
            _BackgroundControl.TheData.GetVCPData(Monitor.hPhysicalMonitor,
                        Convert.ToInt32(GALMEREXData.VCPCodes.HORIZONTAL_POS), ref CurVal, ref MaxVal);
            _BackgroundControl.TheData.GetVCPData(Monitor.hPhysicalMonitor,
                        Convert.ToInt32(GALMEREXData.VCPCodes.VERTICAL_POS), ref CurValVert, ref MaxVal);
            _BackgroundControl.TheData.GetVCPData(Monitor.hPhysicalMonitor,
                        Convert.ToInt32(GALMEREXData.VCPCodes.RED_GAIN), ref CurValRed, ref MaxVal);
            _BackgroundControl.TheData.GetVCPData(Monitor.hPhysicalMonitor,
                        Convert.ToInt32(GALMEREXData.VCPCodes.GREEN_GAIN), ref CurValGreen, ref MaxVal);
            _BackgroundControl.TheData.GetVCPData(Monitor.hPhysicalMonitor,
                        Convert.ToInt32(GALMEREXData.VCPCodes.BLUE_GAIN), ref CurValBlue, ref MaxVal);
            _BackgroundControl.TheData.GetVCPData(Monitor.hPhysicalMonitor,
                        Convert.ToInt32(GALMEREXData.VCPCodes.CLOCK_PHASE), ref CurValClock, ref MaxVal);
            // EDID mode is read only on IsDVA monitors.
            if (_BackgroundControl.TheData.IsDVA(Monitor))
            {
                _BackgroundControl.TheData.GetVCPData(Monitor.hPhysicalMonitor,
                            Convert.ToInt32(GALMEREXData.VCPCodes.EDID_MODE), ref CurEDID, ref MaxVal);
            }

            // When every value, EDID mode included, is still negative, nothing is added and
            // Position is left unchanged. If any one value was read, all the lines are added,
            // including those still at -1.
            if ((CurVal < 0) && (CurValVert < 0) && (CurValRed < 0) && (CurValGreen < 0) && (CurValBlue < 0) && (CurValClock < 0)
                    && (CurEDID < 0))
            {
                // If there is no data to display just return without displaying anything
                return;
            }

            AddLabeledValue(Monitor, "X Position: ", CurVal, ref Position);
            AddLabeledValue(Monitor, "Y Position: ", CurValVert, ref Position);
            // The Brightness line shows the green gain reading.
            AddLabeledValue(Monitor, "Brightness: ", CurValGreen, ref Position);
            AddLabeledValue(Monitor, "Clock phase: ", CurValClock, ref Position);
            // Warmth is derived only when the green gain was read, by comparing it with red and
            // blue. Equal gains leave it at Normal.
            if (CurValGreen >= 0)
            {
                // May or may not be valid
                String Temperature = "Normal";
                // Red below green, or green below blue, gives Cool; for example red 40, green 50,
                // blue 50.
                if ((CurValRed < CurValGreen) || (CurValGreen < CurValBlue))
                {
                    Temperature = "Cool";
                }
                // This test runs after the Cool check, so it wins when both hold. Red 40, green
                // 50, blue 30 first becomes Cool and then Warm, while red 50, green 50, blue 40
                // gives Warm directly.
                if ((CurValBlue < CurValGreen) || (CurValGreen < CurValRed))
                {
                    Temperature = "Warm";
                }
                AddLabeledString(Monitor, "Warmth: ", Temperature, ref Position);
            }
            else
            {
                AddLabeledString(Monitor, "Warmth: ", "Not available", ref Position);
            }
            // For monitors that are not IsDVA, this passes the -1 start value.
            AddLabeledValue(Monitor, "EDID Mode: ", CurEDID, ref Position);
        }

        // Add the list of VCP lines to the display.
        private void AddListOfVCP(WinMonitors.PhysicalMonitor Monitor, ref int Position)
        {
            // Fills the space below Position with the monitor's control list, one formatted line
            // per control. It uses one column on narrow pages or two side by side, shows only the
            // slice chosen by _Page, and adds Previous and Next buttons when the list is longer
            // than one page. DisplayedText collects each column's lines before they become a
            // label's text.
            String DisplayedText = "";

            int YPos;
            int DisplayHgt;
            int DisplayWdt;
            int DisplayWdt2;
            int LeftCount=0;
            int RightCount=0;
            int Count = 0;
            int CountData=0;
            Boolean SingleOnly = false;

            YPos = Position;
            // The height runs from Position to the bottom of the page, less two margins. For
            // example, a 600 px tall page with Position 180 and _XPosition 20 gives 600 - 180 - 40
            // = 380.
            DisplayHgt = this.Height - YPos - _XPosition*2;
            // The column width leaves three margins: left, middle and right. A 1100 px page with
            // _XPosition 20 gives (1100 - 60) / 2 = 520.
            DisplayWdt = (this.Width - _XPosition*3) / 2;
            // Keeps the half width for placing the right column, even after DisplayWdt is widened
            // for single mode.
            DisplayWdt2 = (this.Width - _XPosition*3) / 2;

            // With no list, nothing is added and Position does not move.
            if (Monitor.ListOfControls == null)
            {
                return;
            }

            // If this would be too small then use a single panel
            if (DisplayWdt < 500)
            {
                // Under 500 px per column, the list uses a single column spanning the page less
                // two margins. For example, a 1000 px page gives (1000 - 60) / 2 = 470, so it gets
                // one 960 px column.
                SingleOnly = true;
                DisplayWdt = this.Width - _XPosition*2;
            }

            // Define the labels
            // Left hand label
            Label lbLeft = new Label() { Location = new Point(_XPosition, YPos), Size = new Size(DisplayWdt, DisplayHgt), 
                                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT), 
                                BackColor = Color.Transparent, Font = _BackgroundControl.TextFont, Visible = true };

            // CountData is the number of lines per page, keeping three font heights spare.
            // Two-column mode doubles the per-column count after the division: with a 16 px font,
            // (380 - 48) / 16 = 20 per column, so 40 per page. LeftCount = CountData * _Page is
            // then the number of items used by earlier pages, e.g. 80 on page 2.
            if (SingleOnly)
            {
                // Calculate the number of lines which can be displayed in the space
                CountData = (DisplayHgt - lbLeft.Font.Height * 3) / lbLeft.Font.Height;
            }
            else
            {
                // Calculate the number of lines which can be displayed in the space
                CountData = (DisplayHgt - lbLeft.Font.Height * 3) / lbLeft.Font.Height * 2;
            }

            //Calculate the line to start displaying from
            LeftCount = CountData * _Page;

            // Text to be displayed
            if (Monitor.ListOfControls == null)
            {
                DisplayedText = "There are no parameters for this monitor.";
            }
            else
            {
                // TempCount remembers where this page starts, so the column can stop after its
                // share.
                int TempCount = LeftCount;
                foreach (WinMonitors.Control C in Monitor.ListOfControls)
                {
                    // Count is the 1-based position of C in the list. Items at or below LeftCount
                    // belong to earlier pages and are skipped.
                    Count++;
                    if (Count <= LeftCount)
                    {
                        continue;
                    }

                    // Add the item to the list
                    if (!BuildVCP(C, ref DisplayedText, lbLeft))
                    {
                        // No more space
                        break;
                    }

                    // After the loop, LeftCount is the 1-based position of the last item shown.
                    LeftCount++;

                    // When it reached the current count of the data then stop
                    if ((LeftCount-TempCount) >= (SingleOnly ? CountData : CountData / 2))
                    {
                        // Single mode fills CountData lines and two-column mode fills half of
                        // them. For example, page 0 with 40 per page puts items 1 to 20 on the
                        // left and leaves LeftCount at 20.
                        break;
                    }
                }
            }          
                
            // Lines are separated by the newline that BuildVCP ends each one with.
            lbLeft.Text = DisplayedText;
            this.Controls.Add(lbLeft);

            // The right column sits after the left margin, the half width and the middle margin,
            // and has the same size as the left one.
            if (!SingleOnly)
            {
                // Right hand label
                Label lbRight = new Label() { Location = new Point((_XPosition *2)+ DisplayWdt2, YPos), Size = new Size(DisplayWdt, DisplayHgt), 
                                ForeColor =  GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT),
                                BackColor = Color.Transparent, Font = _BackgroundControl.TextFont, Visible = true };

                // Text to be displayed
                DisplayedText="";

                if (Monitor.ListOfControls != null)
                {
                    // Skips everything already shown, including the left column, and adds up to
                    // CountData / 2 more, e.g. items 21 to 40, leaving LeftCount at 40.
                    int TempCount = LeftCount;
                    RightCount = 0;
                    foreach (WinMonitors.Control C in Monitor.ListOfControls)
                    {
                        RightCount++;
                        
                        if (RightCount <= LeftCount)
                        {
                            continue;
                        }

                        // Add the item to the list
                        if (!BuildVCP(C, ref DisplayedText, lbRight))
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

            // Position moves past the whole list area so the page buttons go below it.
            Position = Position + DisplayHgt;

            // Add the buttons required - based upon the count
            if (CountData < Monitor.ListOfControls.Count)
            {
                // Buttons appear only when the list is longer than one page. With 40 per page and
                // 60 items, page 0 ends at LeftCount 40, which is not above CountData, so only
                // Next is enabled. Page 1 shows items 41 to 60 and reaches the list count, so only
                // Previous is enabled. Any page in between enables both.
                if (LeftCount <= CountData)
                {
                    // On the first page
                    AddButtonPair(Monitor, ref Position, "Previous", ButtonType.DISABLED, null,
                                                        "Next", ButtonType.NAVIGATION, new EventHandler(IncrementPage));
                }
                else if (LeftCount >= Monitor.ListOfControls.Count)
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

        // Create the text for the VCP
        private Boolean BuildVCP(WinMonitors.Control C, ref String DisplayedText, Label label)
        {
            // Formats one control as a text line with its code in two-digit lowercase hex, its
            // name from CodeNames indexed by the code, and its value and maximum. For example,
            // code 0x1a with value 50 and maximum 100 reads "VCP(1a) <name> = 50 (Max = 100).". A
            // line wider than the label allows is cut and given an ellipsis, and the result is
            // appended to DisplayedText.
            String NextLine;
            String RetVal;

            NextLine = string.Format("VCP({0,2:x2}) {1} = {2} (Max = {3}).\n", 
                                            C.Code, WinMonitors.CodeNames[C.Code], C.Value, C.Max);
            RetVal = DisplayedText + NextLine;

            int buffer = 10;
            // A Graphics is created from the page for each line and disposed at the end of the
            // using block. Widths are measured with the label's font.
            using (Graphics g = this.CreateGraphics())
            {
                String sEllipsis = "...";
                SizeF sizeEllipsis = g.MeasureString(sEllipsis, label.Font);

                // Measure the size of the string plus new string
                SizeF size1 = g.MeasureString(NextLine, label.Font);

                // Lines are shortened only when they are wider than the label less a 10 px margin.
                if (size1.Width > label.Width - buffer)
                {
                    // Trims one character at a time until the line also leaves room for the
                    // ellipsis. The first cut removes the trailing newline, which is why a newline
                    // is added back after the ellipsis.
                    while (size1.Width > label.Width - buffer - sizeEllipsis.Width)
                    {
                        // Limit where we look
                        if (NextLine.Length <= 0)
                        {
                            // Stops at an empty string, since Substring with a negative length
                            // would throw.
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
                
            // Only the new, possibly shortened, line is appended to the caller's text.
            DisplayedText = DisplayedText + NextLine;
            return (true);
        }

        /// <summary>
        /// Makes the monitor visibly flash by writing its blue gain to 0, waiting one second,
        /// writing the maximum, waiting another second and then writing the original value back.
        /// The sleeps run on the thread handling the button click, so the window does not respond
        /// for about two seconds.
        /// </summary>
        private void Identify(Object Sender, EventArgs EArgs)
        {
            int bResult;

            WinMonitors.PhysicalMonitor Monitor = _BackgroundControl.CurrentMonitor;

            // An undefined monitor is left alone.
            if (!Monitor.Defined)
            {
                return;
            }

            Byte Code = Convert.ToByte(GALMEREXData.VCPCodes.BLUE_GAIN);

            int Delay = 1000;
            int CurVal = 0;
            int MaxVal = 0;
            int Rtn;

            _TabControl._BackgroundControl.TheData.RegisterActivity();
            // The read supplies the original value to restore and the maximum to flash to. A
            // maximum still at 0, its start value, means the read gave nothing usable, and nothing
            // is written.
            bResult = _BackgroundControl.TheData.GetVCPData(Monitor.hPhysicalMonitor, Convert.ToInt32(Code), ref CurVal, ref MaxVal);

            if (MaxVal <= 0)
            {
                return;
            }

            // The final argument is true only on the first and last of the four writes; the two
            // writes in between pass false.
            Rtn = _TabControl._BackgroundControl.TheData.SaveSetVCP(Monitor, Code, 0, true);
            Thread.Sleep(Delay);
            Rtn = _TabControl._BackgroundControl.TheData.SaveSetVCP(Monitor, Code, MaxVal, false);

            Thread.Sleep(Delay);
            // Restores the value read at the start.
            Rtn = _TabControl._BackgroundControl.TheData.SaveSetVCP(Monitor, Code, CurVal, false);
            Rtn = _TabControl._BackgroundControl.TheData.SaveSetVCP(Monitor, Code, CurVal, true);
        }

        /// <summary>
        /// Commits pending changes when the monitor reports HasChanged. A Yes/No box names the
        /// dongle, and Yes calls CommitVCPData. With either answer the page is then redrawn on the
        /// same list page and focus returns to the control panel. With no pending change it does
        /// nothing, in line with the disabled Save button.
        /// </summary>
        private void Save(Object Sender, EventArgs EArgs)
        {
            WinMonitors.PhysicalMonitor CurrentMonitor = _BackgroundControl.CurrentMonitor;

            _TabControl._BackgroundControl.TheData.RegisterActivity();

            if (CurrentMonitor.HasChanged)
            {
                DialogResult Choice;

                Choice = MessageBox.Show( 
                            String.Format("Do you want to commit the changes to the {0} flash?", 
                                        _BackgroundControl.TheData.GetDongleName(CurrentMonitor.hPhysicalMonitor, true)),
                            "Commit changes to flash", 
                            MessageBoxButtons.YesNo);

                if (Choice == DialogResult.Yes)
                {
                    _TabControl._BackgroundControl.TheData.CommitVCPData(CurrentMonitor);
                }

                // cause the display to be refreshed
                PageLayout(false);

                // Runs after both answers. The redraw re-evaluates HasChanged, which decides
                // whether Save stays enabled.
                _TabControl._BackgroundControl.RefocusControlPanel();

            }
        }

        /// <summary>
        /// Moves one page forward and redraws without reset, so _Page survives the layout. The Next
        /// button is disabled on the last page, which keeps the index in range.
        /// </summary>
        private void IncrementPage(Object Sender, EventArgs EArgs)
        {
            _TabControl._BackgroundControl.TheData.RegisterActivity();
            _Page++;
            PageLayout(false);
        }

        /// <summary>
        /// Moves one page back. Previous is disabled on the first page, which keeps _Page from
        /// going below zero.
        /// </summary>
        private void DecrementPage(Object Sender, EventArgs EArgs)
        {
            _TabControl._BackgroundControl.TheData.RegisterActivity();
            _Page--;
            PageLayout(false);
        }
    }
}
