/*
 * Builds and lays out the left-hand menu panel: embedded images become a top logo, a bottom logo
 * and icons for the Monitors, EDIDs and Website rows, with text labels and a Quit label whose
 * clicks raise the panel's public events. InitialiseCustomComponents creates the controls once,
 * RecreateMonitorMenu builds one label per physical monitor from _MonitorData, and
 * RepositionLayout places everything row by row down the MENU rectangle. When there are more
 * monitors than rows that fit between the two divider lines, Previous and Next buttons page
 * through them by moving FirstItem and laying the panel out again. Event handlers and MenuFont
 * must be set before the controls are created, because both are copied at creation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;

namespace GALMEREX.NET {
    class GALMEREXMenuPanel:GALMEREXPanel {
        PictureBox VCPLogo;
        PictureBox CompanyLogo;
        PictureBox MonitorsIcon;
        Label MonitorsLabel;
        Button MonitorsUpButton;
        Button MonitorsDownButton;
        PictureBox EDIDIcon;
        Label EDIDLabel;
        PictureBox WebIcon;
        Label WebLabel;

        Label QuitLabel;

        Font _MenuFont;
        /// <summary>
        /// Copied into each label when the label is created, so set it before
        /// InitialiseCustomComponents and RecreateMonitorMenu; changing it later does not reach
        /// existing labels. While it is null, RepositionLayout does not shorten monitor names.
        /// </summary>
        public Font MenuFont { get { return _MenuFont; } set { _MenuFont = value; } }

        /// <summary>
        /// Number of menu rows that fit between the two divider lines. RepositionLayout
        /// recalculates it, and 8 is used until then.
        /// </summary>
        int ItemCount = 8;
        /// <summary>
        /// Rows left for monitor labels after two rows go to the Previous and Next buttons; it
        /// equals ItemCount when no paging is needed.
        /// </summary>
        int AvailableItemCount = 8;
        /// <summary>
        /// One label per physical monitor, in the order of _MonitorData.ListOfPhysicalMonitors.
        /// Each label's Tag holds its PhysicalMonitor, and its AccessibleName holds the untruncated
        /// text.
        /// </summary>
        public List<Label> MonitorMenu;
        public GALMEREXData _MonitorData;

        /// <summary>
        /// Index in MonitorMenu of the first label shown. The Previous and Next buttons move it,
        /// and rebuilding the menu resets it to 0.
        /// </summary>
        int FirstItem;
        /// <summary>
        /// Set by RepositionLayout when the monitors outnumber ItemCount.
        /// </summary>
        bool UseButtons;

        /// <summary>
        /// The Click wiring in InitialiseCustomComponents copies each event's handler list as it
        /// stands at that moment. Subscribers must therefore be added before that call; handlers
        /// added afterwards are never invoked by these controls.
        /// </summary>
        public event EventHandler _DoneEvent;
        public event EventHandler _ScanEvent;
        public event EventHandler _ShowTab;
        public event EventHandler _EDIDEvent;
        public event EventHandler _WebEvent;
        public event EventHandler _Minimise;

        /// <summary>
        /// Only stores the form; InitialiseCustomComponents builds the child controls separately.
        /// </summary>
        public GALMEREXMenuPanel(GALMEREXForm BackgroundControl) : base(BackgroundControl) {
            _BackgroundControl = BackgroundControl;
        }
        /// <summary>
        /// Creates every child control once and wires it to the public events. It must run before
        /// RepositionLayout or RecreateMonitorMenu, which position MonitorsIcon, the labels and
        /// both buttons without creating them. Logo sizes are fitted to the panel's Width and
        /// Height at the time of this call.
        /// </summary>
        public void InitialiseCustomComponents() {

            Stream buffer;
            Bitmap bmp;
            Rectangle r;
            Color C = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.LEFT_PANEL, GALMEREX.NET.Layout.ItemComponent.TEXT);
            // Gap between each logo and the divider line drawn beside it.
            int margin = GALMEREX.NET.Layout.GetItemInt(GALMEREX.NET.Layout.ScreenItem.LEFT_PANEL, GALMEREX.NET.Layout.ItemComponent.CONTROL_SPACING);
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();

            buffer = thisExe.GetManifestResourceStream("GALMEREX.NET.Images.logo.png");
            bmp = new Bitmap(buffer);

            // Logo width is capped at the panel width less a Gap on each side, then centred;
            // height is capped at half the panel. For example, a 400 px wide image in a 260 px
            // panel with Gap 10 gets IW 240 and X 10.
            int IW = bmp.Width >= Width - Gap * 2 ? Width - Gap * 2 : bmp.Width;
            int X = (Width - IW) / 2;
            int maxDimension = Height / 2;
            int IH = bmp.Height >= maxDimension ? maxDimension : bmp.Height;
            int Y = 20;
            r = new Rectangle(X, Y, IW, IH);
            VCPLogo = new PictureBox() {
                Name = "VCP Logo",
                Image = bmp,
                Size = new Size(r.Width, r.Height),
                Location = new Point(r.Left, r.Top),
                BackColor = Color.Transparent,
                Visible = true

            };
            VCPLogo.Click += _Minimise;
            Controls.Add(VCPLogo);


            // Upper divider, just below the logo. RepositionLayout uses this line and the lower
            // divider to work out how many menu rows fit, and it does so only when exactly two
            // lines exist.
            AddLine(VCPLogo.Bottom + margin);

            buffer = thisExe.GetManifestResourceStream("GALMEREX.NET.Images.welvenix.png");
            bmp = new Bitmap(buffer);

            IW = bmp.Width >= Width - Gap * 2 ? Width - Gap * 2 : bmp.Width;
            X = (Width - IW) / 2;
            maxDimension = Height / 2;
            IH = bmp.Height >= maxDimension ? maxDimension : bmp.Height;
            // The bottom logo sits margin pixels above the panel's bottom edge.
            Y = Height - IH-margin;
            r = new Rectangle(X, Y, IW, IH);
            CompanyLogo = new PictureBox() {
                Name = "Company Logo",
                Image = bmp,
                Size = new Size(r.Width, r.Height),
                Location = new Point(r.Left, r.Top),
                BackColor = Color.Transparent,
                Visible = true

            };
            Controls.Add(CompanyLogo);
            // Lower divider, margin pixels above the bottom logo.
            AddLine(CompanyLogo.Top- margin);

            buffer = thisExe.GetManifestResourceStream("GALMEREX.NET.Images.monitor.png");
            bmp = new Bitmap(buffer);
            // Only this rectangle's size is used here; RepositionLayout sets the location.
            r = GALMEREX.NET.Layout.GetItemRectangle(_BackgroundControl, GALMEREX.NET.Layout.ScreenItem.MONITORS);

            MonitorsIcon = new PictureBox() {
                Name = "Monitors",
                Image = bmp,
                Size = new Size(r.Width, r.Height),
                BackColor = Color.Transparent,
                Visible = true
            };
            MonitorsLabel = new Label() {
                Text = "Monitors",
                ForeColor = C,
                BackColor = Color.Transparent,
                Font = _MenuFont,
                Visible = true
            };
            MonitorsIcon.Click += _ScanEvent;
            MonitorsLabel.Click += _ScanEvent;

            string buttonText = "Previous";
            // Button height is one and a half times the measured text height. For 14.6 px text,
            // Convert.ToInt32 gives 15 and the integer arithmetic gives 22.
            Graphics g = this.CreateGraphics();
            int h = Convert.ToInt32(g.MeasureString(buttonText, _BackgroundControl.TextFont).Height) * 3 / 2;

            MonitorsUpButton = new Button() {
                Height = h,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = buttonText,
                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON, GALMEREX.NET.Layout.ItemComponent.FOREGROUND),
                BackColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON, GALMEREX.NET.Layout.ItemComponent.BACKGROUND),
                Font = new Font(_BackgroundControl.TextFont, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                AutoSize = true,
                Visible = true
            };
            MonitorsUpButton.FlatAppearance.BorderColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON, GALMEREX.NET.Layout.ItemComponent.BORDER);
            MonitorsUpButton.FlatAppearance.BorderSize = 1;
            // Previous moves the window of visible monitor labels up by one.
            MonitorsUpButton.Click += DecrementMonitor;

            buttonText = "Next";
            h = Convert.ToInt32(g.MeasureString(buttonText, _BackgroundControl.TextFont).Height) * 3 / 2;
            // The Graphics object is disposed once both button heights are measured.
            g.Dispose();
            MonitorsDownButton = new Button() {
                Height = h,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = buttonText,
                ForeColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON, GALMEREX.NET.Layout.ItemComponent.FOREGROUND),
                BackColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON, GALMEREX.NET.Layout.ItemComponent.BACKGROUND),

                Font = new Font(_BackgroundControl.TextFont, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                AutoSize = true,
                Visible = true
            };
            MonitorsDownButton.FlatAppearance.BorderColor = GALMEREX.NET.Layout.GetItemColour(GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON, GALMEREX.NET.Layout.ItemComponent.BORDER);
            MonitorsDownButton.FlatAppearance.BorderSize = 1;
            MonitorsDownButton.Click += IncrementMonitor;
            Controls.Add(MonitorsUpButton);
            Controls.Add(MonitorsDownButton);
            Controls.Add(MonitorsIcon);
            Controls.Add(MonitorsLabel);

            buffer = thisExe.GetManifestResourceStream("GALMEREX.NET.Images.monitorEDID.png");
            bmp = new Bitmap(buffer);
            r = GALMEREX.NET.Layout.GetItemRectangle(_BackgroundControl, GALMEREX.NET.Layout.ScreenItem.WEBSITE);

            EDIDIcon = new PictureBox() {
                Name = "EDID",
                Image = bmp,
                Size = new Size(r.Width, r.Height),
                BackColor = Color.Transparent,
                Visible = true
            };
            EDIDLabel = new Label() {
                Text = "EDIDs",
                ForeColor = C,
                BackColor = Color.Transparent,
                Font = _MenuFont,
                Visible = true
            };
            EDIDIcon.Click += _EDIDEvent;
            EDIDLabel.Click += _EDIDEvent;
            Controls.Add(EDIDIcon);
            Controls.Add(EDIDLabel);
            
            buffer = thisExe.GetManifestResourceStream("GALMEREX.NET.Images.www.png");
            bmp = new Bitmap(buffer);
            r = GALMEREX.NET.Layout.GetItemRectangle(_BackgroundControl, GALMEREX.NET.Layout.ScreenItem.WEBSITE);

            WebIcon = new PictureBox() {
                Name = "Web",
                Image = bmp,
                Size = new Size(r.Width, r.Height),
                BackColor = Color.Transparent,
                Visible = true
            };
            WebLabel = new Label() {
                Text = "Website",
                ForeColor = C,
                BackColor = Color.Transparent,
                Font = _MenuFont,
                Visible = true
            };
            WebIcon.Click += _WebEvent;
            WebLabel.Click += _WebEvent;
            Controls.Add(WebIcon);
            Controls.Add(WebLabel);

            QuitLabel = new Label() {
                Text = "Quit",
                ForeColor = C,
                BackColor = Color.Transparent,
                Font = _MenuFont,
                Visible = true
            };
            // Quit has no icon; clicking its label raises _DoneEvent.
            QuitLabel.Click += _DoneEvent;
            Controls.Add(QuitLabel);



        }
        /// <summary>
        /// Places the panel, then lays out its rows from top to bottom, moving P.Y down by the
        /// MENU_LINE_SPACING value for each row: Monitors, an optional Previous button, the visible
        /// monitor labels, an optional Next button, then EDIDs, Website and Quit. It also shows or
        /// hides each monitor label and redraws the separator lines between them.
        /// </summary>
        public void RepositionLayout() {

            int monitorOffset = GALMEREX.NET.Layout.GetItemInt(GALMEREX.NET.Layout.ScreenItem.LEFT_PANEL, GALMEREX.NET.Layout.ItemComponent.MENU_LINE_SPACING);

            Rectangle r = GALMEREX.NET.Layout.GetItemRectangle(_BackgroundControl, GALMEREX.NET.Layout.ScreenItem.LEFT_PANEL);
            this.Location = new Point(r.Left, r.Top);
            this.Size = new Size(r.Width, r.Height);

            Rectangle P = GALMEREX.NET.Layout.GetItemRectangle(_BackgroundControl, GALMEREX.NET.Layout.ScreenItem.MENU);
            if(Lines.Count==2){
                int m1 = monitorOffset;
                int m2 = monitorOffset*3;
                // Rows between the dividers, after one spacing is kept clear at the top and three
                // at the bottom. With dividers at 150 and 650 and a spacing of 40: (500 - 40 -
                // 120) / 40 = 8.
                ItemCount = (Math.Abs(Lines[0]-Lines[1])-m1-m2)/monitorOffset;
            }


            if (MonitorsIcon != null && MonitorsLabel !=null){
                MonitorsIcon.Location = new Point(P.Left, P.Top);
                MonitorsLabel.Location = new Point(P.Right + 20, P.Top + (MonitorsIcon.Height - MonitorsLabel.Height) / 2);
                
            }
            // Moves to the first row under the Monitors heading.
            P.Y += monitorOffset;

            
            if (MonitorMenu != null)
            {
                AvailableItemCount = ItemCount;
                UseButtons = false;
                // Paging is used only when the monitors outnumber the rows, and then two rows go
                // to the Previous and Next buttons. For example, with ItemCount 8 and 12 monitors,
                // AvailableItemCount becomes 6.
                if (ItemCount < MonitorMenu.Count)
                {
                    UseButtons = true;
                    AvailableItemCount -= 2;
                }
                if (UseButtons)
                {
                    MonitorsUpButton.Visible = true;
                    MonitorsUpButton.Location = new Point(P.Right + 40, P.Top + (MonitorsIcon.Height - MonitorsLabel.Height) / 2);
                    // At the top of the list, Previous is drawn in the inactive colours and
                    // disabled.
                    Layout.ScreenItem s = FirstItem==0?GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON_INACTIVE:GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON;
                    MonitorsUpButton.ForeColor = GALMEREX.NET.Layout.GetItemColour(s, GALMEREX.NET.Layout.ItemComponent.FOREGROUND);
                    MonitorsUpButton.BackColor = GALMEREX.NET.Layout.GetItemColour(s, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
                    MonitorsUpButton.FlatAppearance.BorderColor = GALMEREX.NET.Layout.GetItemColour(s, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
                    MonitorsUpButton.Enabled = FirstItem == 0 ? false : true;
                    P.Y += monitorOffset;
                }
                else
                {
                    MonitorsUpButton.Visible = false;
                }
                // Separator lines from the previous layout are removed before lines for the
                // current window are added.
                ClearMenuLines();
                int cntr = 0;
                // Labels with indexes from FirstItem to FirstItem + AvailableItemCount inclusive
                // are shown, so the window holds AvailableItemCount + 1 labels and the rest are
                // hidden. With FirstItem 0 and AvailableItemCount 6, that is indexes 0 to 6.
                foreach (Label m in MonitorMenu)
                {
                    if(cntr<FirstItem){
                        m.Visible = false;
                        cntr++;
                    }
                    else if (cntr > FirstItem+AvailableItemCount)
                    {
                        if (cntr < MonitorMenu.Count)
                        {
                            m.Visible = false;
                        }
                        cntr++;
                    }
                    else
                    {
                        m.Visible = true;
                        m.Location = new Point(P.Right + 40, P.Top + (MonitorsIcon.Height - MonitorsLabel.Height) / 2);
                        if (_MenuFont != null)
                        {
                            // Space from the label's x position (P.Right + 40) to the panel's
                            // right edge. With a 300 px panel and P.Right of 60, that is 200 px.
                            int maxWidth = r.Width - P.Right-40;

                            // The full text is kept in AccessibleName, so each relayout shortens it
                            // afresh.
                            m.Text = TruncateTextToSpace(m.AccessibleName, maxWidth, _MenuFont);
                        }

                        // A separator goes under each shown label except the last one in the
                        // window and the last monitor overall.
                        if(cntr >= FirstItem && cntr < FirstItem+AvailableItemCount && cntr < MonitorMenu.Count - 1){
                            AddMenuLine(100, P.Top+m.Height+(monitorOffset-m.Height)/2);
                        
                        }
                        P.Y += monitorOffset;
                        cntr++;
                    }
                }
                if (UseButtons)
                {
                    MonitorsDownButton.Visible = true;
                    MonitorsDownButton.Location = new Point(P.Right + 40, P.Top + (MonitorsIcon.Height - MonitorsLabel.Height) / 2);
                    // Next becomes inactive and disabled once the last monitor is inside the
                    // window. With FirstItem 5, AvailableItemCount 6 and 12 monitors, 5 + 6 + 1 =
                    // 12 reaches the count.
                    Layout.ScreenItem s = FirstItem + AvailableItemCount + 1 >= MonitorMenu.Count ? GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON_INACTIVE : GALMEREX.NET.Layout.ScreenItem.NAV_BUTTON;
                    MonitorsDownButton.ForeColor = GALMEREX.NET.Layout.GetItemColour(s, GALMEREX.NET.Layout.ItemComponent.FOREGROUND);
                    MonitorsDownButton.BackColor = GALMEREX.NET.Layout.GetItemColour(s, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
                    MonitorsDownButton.FlatAppearance.BorderColor = GALMEREX.NET.Layout.GetItemColour(s, GALMEREX.NET.Layout.ItemComponent.BACKGROUND);
                    MonitorsDownButton.Enabled = FirstItem + AvailableItemCount + 1 < MonitorMenu.Count ? true : false;
                    P.Y += monitorOffset;
                }
                else
                {
                    MonitorsDownButton.Visible = false;
                }


            }
            // These rows come after the monitor list, so their positions depend on how many
            // monitor rows and buttons were laid out above them.
            if (EDIDIcon != null && EDIDLabel != null) {
                EDIDIcon.Location = new Point(P.Left, P.Top);
                EDIDLabel.Location = new Point(P.Right + 20, P.Top + (WebIcon.Height - WebLabel.Height) / 2);
            }
            P.Y += monitorOffset;
            if (WebIcon != null && WebLabel != null) {
                WebIcon.Location = new Point(P.Left, P.Top);
                WebLabel.Location = new Point(P.Right + 20, P.Top + (WebIcon.Height - WebLabel.Height) / 2);
            }
            P.Y += monitorOffset;
            if (QuitLabel != null) {
                QuitLabel.Location = new Point(P.Right + 20, P.Top);
            }

        }
        Rectangle MonitorMenuRect() {
            Rectangle Leftmenu = new Rectangle(0, Height, Width, Height);
            foreach (int l in Lines) {

                if (l < Leftmenu.Y) {
                    Leftmenu.Y = l;
                }
            }
            foreach (int l in Lines) {
                if ((Leftmenu.Y - l) != 0 && Leftmenu.Y - l < Leftmenu.Height) {
                    Leftmenu.Height = Leftmenu.Y - l;
                }
            }
            return Leftmenu;

        }
        /// <summary>
        /// Rebuilds the monitor labels from _MonitorData.ListOfPhysicalMonitors, removing the old
        /// labels from Controls and returning to the top of the list. Numbering starts at 1, so a
        /// label reads "1: " followed by the name GetMonitorName returns. With at least one
        /// monitor, it lays the panel out again and raises _ShowTab for the first label, which
        /// needs a handler attached; with none, the menu stays empty and no layout is done.
        /// </summary>
        public void RecreateMonitorMenu() {
            if (MonitorMenu == null) {
                MonitorMenu = new List<Label>();
            } else {
                foreach (Label item in MonitorMenu) {
                    Controls.Remove(item);
                }
                MonitorMenu.Clear();
                FirstItem = 0;
            }
            int cntr = 1;
            foreach (WinMonitors.PhysicalMonitor m in _MonitorData.ListOfPhysicalMonitors) {
                string n = _MonitorData.GetMonitorName(m.hPhysicalMonitor, true);
                // Tag carries the PhysicalMonitor so that a _ShowTab handler can find it from the
                // sender.
                Label a = new Label() {
                    Text = cntr.ToString() + ": " + n,
                    Size = new Size(GALMEREX.NET.Layout.GetItemInt(GALMEREX.NET.Layout.ScreenItem.LEFT_PANEL, GALMEREX.NET.Layout.ItemComponent.LABEL_WIDTH), GALMEREX.NET.Layout.GetItemInt(GALMEREX.NET.Layout.ScreenItem.LEFT_PANEL, GALMEREX.NET.Layout.ItemComponent.LABEL_HEIGHT)),
                    ForeColor = Color.White,
                    BackColor = Color.Transparent,
                    Font = _MenuFont,
                    Visible = true,
                    Tag = m
                };
                // Must be set before the first RepositionLayout, which derives the displayed Text
                // from this value.
                a.AccessibleName = a.Text;
                a.Click += _ShowTab;
                MonitorMenu.Add(a);
                Controls.Add(a);

                // The first monitor becomes the form's current monitor only if none is defined
                // yet.
                if (!_BackgroundControl.CurrentMonitor.Defined) {
                    _BackgroundControl.CurrentMonitor = m;
                }
                cntr++;
            }
            if (_MonitorData.ListOfPhysicalMonitors.Count > 0) {
                RepositionLayout();
                _ShowTab(MonitorMenu[0], new EventArgs());
            }

        }
        /// <summary>
        /// Scrolls down by one while FirstItem + ItemCount &lt;= MonitorMenu.Count. Because
        /// ItemCount is AvailableItemCount + 2 when paging, this stops at the same point where Next
        /// is disabled: FirstItem 5 with 8 rows and 12 monitors. Each click counts as user
        /// activity, and after a move the form is asked to refresh its data.
        /// </summary>
        void IncrementMonitor(object sender, EventArgs e)
        {
            _BackgroundControl.TheData.RegisterActivity();
            if (FirstItem + ItemCount <= MonitorMenu.Count)
            {
                FirstItem++;
                RepositionLayout();
                _BackgroundControl.UpdateData();
            }
        }
        /// <summary>
        /// Scrolls up by one unless already at the top, then lays out and refreshes in the same way
        /// as IncrementMonitor.
        /// </summary>
        void DecrementMonitor(object sender, EventArgs e)
        {
            _BackgroundControl.TheData.RegisterActivity();
            if (FirstItem>0)
            {
                FirstItem--;
                RepositionLayout();
                _BackgroundControl.UpdateData();
            }
        }
    }
}
