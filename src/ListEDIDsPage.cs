/*
 * Shows the text lines of the current monitor's EDID reports, one report at a time, paged across
 * one or two columns of labels sized to the page. PageLayout re-reads the EDID data and rebuilds
 * every control from offset 25. It adds the title, an optional button for stepping between
 * reports, and then the details. The details skip lines according to the page number and add
 * Previous and Next buttons when the text needs more than one page. The button handlers change
 * _Page or _DisplayedEDID, record activity and call PageLayout again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALMEREX.NET
{
	internal class ListEDIDsPage : TransparentTabPage
	{

        /// <summary>
        /// Zero-based page within the current report; set back to 0 whenever a reset layout runs.
        /// </summary>
        private int _Page;
        /// <summary>
        /// Index into EDIDInfo of the report being shown; it is kept across layouts, including
        /// reset ones.
        /// </summary>
        private int _DisplayedEDID;

        public ListEDIDsPage(TransparentTabControl Control, GALMEREXForm BackgroundControl) : base(Control, BackgroundControl)
        {
            
        }

        public ListEDIDsPage(string Title, TransparentTabControl Control, GALMEREXForm BackgroundControl) : base(Title, Control, BackgroundControl)
        {
            
        }

        public void PageLayout(bool Reset)
        {
            int Position = 25;
            // The data is re-read on every layout, so paging and switching reports show the
            // current contents.
            _BackgroundControl.TheData.GetAllEDIDs();
            WinMonitors.PhysicalMonitor M = _BackgroundControl.CurrentMonitor;
            // A reset layout returns to the first page; the page buttons pass false so that _Page
            // is kept.
            if (Reset == true)
            {
                _Page = 0;
            }            
            Controls.Clear();
            // With no EDID read there is no name to show, so the page keeps its own title.
            AddTitle(M, _BackgroundControl.TheData.EDIDInfo.Count > 0 ? _BackgroundControl.TheData.EDIDInfo[_DisplayedEDID].Name : Text, ref Position);
            // The button for stepping between reports appears only when there are two or more
            // reports.
            if (_BackgroundControl.TheData.EDIDInfo != null && _BackgroundControl.TheData.EDIDInfo.Count > 1)
            {
                AddSpace(ref Position);
                AddButton(M, "Next", ref Position, TransparentTabPage.ButtonType.CONTROL, new EventHandler(NextEDID));
                AddSpace(ref Position, 20);
            }
            AddEDIDDetails(M, ref Position);

            Invalidate();
        }

        private void AddEDIDDetails(WinMonitors.PhysicalMonitor Monitor, ref int Position)
        {
            string DisplayedText = "";
            int StartPosition = Position;
            // The label height runs from the current position to the bottom of the page, less two
            // margins.
            int Height = this.Height - StartPosition - _XPosition * 2;
            // The two columns split the width left after three margins; below 500 pixels per
            // column, one full-width column is used instead.
            int LeftWidth = (Width - _XPosition * 3)/2;
            int RightWidth = (Width - _XPosition * 3) / 2;
            int Current = 0;
            int MaxLines = 0;
            int Next = 0;
            int Count = 0;
            bool SingleLine = false;

            if  (LeftWidth < 500)
            {
                SingleLine = true;
                LeftWidth = Width - _XPosition * 2;
            }

            Label LeftLabel = new Label
            {
                Location = new Point(_XPosition, StartPosition),
                Size = new Size(LeftWidth, Height),
                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT),
                BackColor = Color.Transparent,
                Font = _BackgroundControl.TextFont,
                Visible = true
            };

            // Lines per page leave three font heights spare, and two columns double the count.
            // E.g. height 400 and font height 16 give (400-48)/16 = 22 for one column, or 352*2/16
            // = 44 for two columns, 22 each.
            MaxLines = SingleLine ? (Height - LeftLabel.Font.Height * 3) / LeftLabel.Font.Height :  (Height - LeftLabel.Font.Height * 3) * 2 / LeftLabel.Font.Height;
            Current = MaxLines * _Page;

            bool HasEEDID = _BackgroundControl.TheData.EDIDInfo != null && _BackgroundControl.TheData.EDIDInfo.Count > 0;

            if (!HasEEDID)
            {
                DisplayedText = "There is no EDID for this monitor.";
            }
            else
            {
                Count = _BackgroundControl.TheData.EDIDInfo[_DisplayedEDID].Data.Count;
                int TrueCurrent = Current;

                foreach (string NextLine in _BackgroundControl.TheData.EDIDInfo[_DisplayedEDID].Data)
                {
                    // Next counts lines from 1, so lines up to Current are skipped. Each shown
                    // line advances Current, so the right column carries on where the left one
                    // stopped.
                    if (++Next > Current)
                    {
                        if (!BuildEDID(NextLine, ref DisplayedText, LeftLabel))
                        {
                            break;
                        }
                        Current++;
                        // The left column stops after a full page in one-column layout, or after
                        // half a page in two-column layout.
                        if (Current - TrueCurrent >= (SingleLine ? MaxLines : MaxLines / 2))
                        {
                            break;
                        }
                    }
                }                
            }
            LeftLabel.Text = DisplayedText;
            Controls.Add(LeftLabel);

            // The right column exists only in two-column layout and continues from the same
            // Current value.
            if (!SingleLine)
            {
                Label RightLabel = new Label
                    {
                        Location = new Point(_XPosition * 2 + RightWidth, StartPosition),
                        Size = new Size(LeftWidth, Height),
                        ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT),
                        BackColor = Color.Transparent,
                        Font = _BackgroundControl.TextFont,
                        Visible = true
                    };

                DisplayedText = "";

                if (HasEEDID)
                {

                    int TrueCurrent = Current;
                    Next = 0;

                    foreach (string NextLine in _BackgroundControl.TheData.EDIDInfo[_DisplayedEDID].Data)
                    {
                        if (++Next > Current)
                        {
                            if (!BuildEDID(NextLine, ref DisplayedText, RightLabel))
                            {
                                break;
                            }
                            Current++;
                            if (Current - TrueCurrent >= MaxLines / 2)
                            {
                                break;
                            }
                        }
                    }
                }
                RightLabel.Text = DisplayedText;
                Controls.Add(RightLabel);
            }


            // Position moves past the whole label area so that the page buttons go below it.
            Position += Height;

            // Buttons appear only when the report has more lines than a page holds, and Current
            // now counts the lines used. E.g. 100 lines at 44 per page: page 0 ends at 44
            // (Previous disabled), page 1 at 88 (both enabled), page 2 at 100 (Next disabled).
            if (MaxLines < Count)
            {
                if (Current <= MaxLines)
                {
                    AddButtonPair(Monitor, ref Position,
                        "Previous", ButtonType.DISABLED, null,
                        "Next", ButtonType.NAVIGATION, new EventHandler(IncrementPage));
                }
                else if (Current >= Count)
                {
                    AddButtonPair(Monitor, ref Position,
                        "Previous", ButtonType.NAVIGATION, new EventHandler(DecrementPage),
                        "Next", ButtonType.DISABLED, null);

                }
                else
                {
                    AddButtonPair(Monitor, ref Position,
                        "Previous", ButtonType.NAVIGATION, new EventHandler(DecrementPage),
                        "Next", ButtonType.NAVIGATION, new EventHandler(IncrementPage));
                }               
            }            
        }

        /// <summary>
        /// Appends one line to the label text, cut to fit the label width less a 20-pixel margin.
        /// Characters are dropped from the end until the rest plus "..." fits, then "..." and a
        /// newline are added. Lines that already fit are appended unchanged.
        /// </summary>
        private bool BuildEDID(string NextLine, ref string DisplayedText, Label label)
        {
            const int RIGHT_MARGIN = 20;

            string OutputString = NextLine;
            string NewLabel = DisplayedText + OutputString;
            using (Graphics g = CreateGraphics())
            {
                string Ellipses = "...";
                SizeF EllipsesSize = g.MeasureString(Ellipses, label.Font);
                SizeF TextSize = g.MeasureString(OutputString, label.Font);
                if (TextSize.Width > label.Width - RIGHT_MARGIN)
                {
                    while (TextSize.Width > label.Width - RIGHT_MARGIN - EllipsesSize.Width)
                    {
                        // Stops at the empty string when even the ellipsis alone does not fit.
                        if (OutputString.Length <= 0)
                        {
                            break;
                        }
                        OutputString = OutputString.Substring(0, OutputString.Length - 1);
                        TextSize = g.MeasureString(OutputString, label.Font);
                    }
                    OutputString = OutputString + Ellipses + "\n";
                }                   
                NewLabel = NewLabel + OutputString;
                SizeF Size = g.MeasureString(NewLabel, label.Font);
            }
            DisplayedText = DisplayedText + OutputString;
            return true;
        }


        /// <summary>
        /// Does nothing without a defined monitor; otherwise records activity and sends VCP code
        /// EDID_CLONE with the value 1 through SaveSetVCP.
        /// </summary>
        private void ReadEDID(object sender, EventArgs e)
        {
            WinMonitors.PhysicalMonitor Monitor = _BackgroundControl.CurrentMonitor;
            if (Monitor.Defined == false)
            {
                return;
            }
            byte VCPCode = Convert.ToByte(GALMEREXData.VCPCodes.EDID_CLONE);
            _TabControl._BackgroundControl.TheData.RegisterActivity();
            _TabControl._BackgroundControl.TheData.SaveSetVCP(Monitor, VCPCode, 1, true);
            
        }

        /// <summary>
        /// Moves to the next report and wraps to 0 once the index passes TheData.NextMonitor; the
        /// reset layout then returns to page 0.
        /// </summary>
        private void NextEDID(object sender, EventArgs e)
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
        /// Changes the page without a reset, so _Page survives the relayout. The button pair only
        /// enables Previous or Next when that page exists.
        /// </summary>
        private void IncrementPage(object Sender, EventArgs EArgs)
        {
            _TabControl._BackgroundControl.TheData.RegisterActivity();
            _Page++;
            PageLayout(false);
        }

        /// <summary>
        /// Goes back one page; the Previous button is disabled on the first page.
        /// </summary>
        private void DecrementPage(object Sender, EventArgs EArgs)
        {
            _TabControl._BackgroundControl.TheData.RegisterActivity();
            _Page--;
            PageLayout(false);
        }     
	}
}
