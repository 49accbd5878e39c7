using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace GALMEREX.NET
{
    /// <summary>
    /// Borderless full-screen form holding the monitor menu on the left, the pages about the chosen
    /// monitor (or the list of EDIDs) in the middle and the adjustment panels on the right.
    /// </summary>
    public class GALMEREXForm : Form
    {
        /// <summary>
        /// Web site of the company whose logo sits at the foot of the menu.
        /// </summary>
        public const string WebsiteURL = "https://www.welvenix.com";

        //*******************************************************************
        #region Class Members

        private GALMEREXData _TheData;
        private WinMonitors.PhysicalMonitor _CurrentMonitor = new WinMonitors.PhysicalMonitor();
        // The pages size their labels to Font.Height, so these sizes are ones whose line height
        // is no taller than Font.Height where Verdana is not installed and another font stands in.
        private Font _TextFont = new Font("Verdana", 10.5F);
        private Font _TitleFont = new Font("Verdana", 15F, FontStyle.Bold);
        private Font _SubtitleFont = new Font("Verdana", 12F, FontStyle.Bold);
        private Font _HelpFont = new Font("Verdana", 8F);
        private Font _MenuFont = new Font("Verdana", 12F);

        private GALMEREXMenuPanel MenuPanel;
        private GALMEREXControlPanel ControlPanel;
        private TransparentTabControl Tabs;
        private DisplayDetailsPage DetailsPage;
        private DeviceTypePage TypePage;
        private FirmwarePage VersionPage;
        private RestorePage DefaultsPage;
        private EDIDPage ClonePage;
        private ListEDIDsPage EDIDsPage;
        private TabPage[] MonitorPages;
        /// <summary>
        /// The menu item that the spikes of the menu and of the tab control point at.
        /// </summary>
        private Control SpikeItem;

        public GALMEREXData TheData { get { return _TheData; } }
        public WinMonitors.PhysicalMonitor CurrentMonitor { get { return _CurrentMonitor; } set { _CurrentMonitor = value; } }
        public Font TextFont { get { return _TextFont; } }
        public Font TitleFont { get { return _TitleFont; } }
        public Font SubtitleFont { get { return _SubtitleFont; } }
        public Font HelpFont { get { return _HelpFont; } }

        #endregion
        //*******************************************************************
        #region Constructor

        public GALMEREXForm()
        {
            _TheData = new GALMEREXData(UpdateData);

            Text = "GALMEREX.NET";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.Bounds;
            BackColor = Color.Black;
        }

        /// <summary>
        /// Scans the monitors and builds the three panels once the form has its window, so that
        /// the pages have their size when they are laid out. The menu comes last, since building
        /// its monitor list shows the first monitor in the other two.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            TheData.ScanMonitors();

            Tabs = new TransparentTabControl(this)
            {
                Bounds = GALMEREX.NET.Layout.GetItemRectangle(this, GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL),
                Font = TextFont,
                BorderThickness = GALMEREX.NET.Layout.GetItemInt(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.BORDER),
                SpikeSize = GALMEREX.NET.Layout.GetItemInt(GALMEREX.NET.Layout.ScreenItem.MIDDLE_PANEL, GALMEREX.NET.Layout.ItemComponent.SPIKE_SIZE)
            };
            DetailsPage = new DisplayDetailsPage("Details", Tabs, this);
            TypePage = new DeviceTypePage("Device Type", Tabs, this);
            VersionPage = new FirmwarePage("Firmware", Tabs, this);
            DefaultsPage = new RestorePage("Restore", Tabs, this);
            ClonePage = new EDIDPage("EDID", Tabs, this);
            EDIDsPage = new ListEDIDsPage("EDIDs", Tabs, this);
            MonitorPages = new TabPage[] { DetailsPage, TypePage, VersionPage, DefaultsPage, ClonePage };
            Tabs.TabPages.AddRange(MonitorPages);
            Controls.Add(Tabs);

            ControlPanel = new GALMEREXControlPanel(this)
            {
                Bounds = GALMEREX.NET.Layout.GetItemRectangle(this, GALMEREX.NET.Layout.ScreenItem.RIGHT_PANEL),
                Edge = GALMEREXPanel.EdgeType.RIGHT,
                TextFont = TextFont,
                TitleFont = TitleFont
            };
            Controls.Add(ControlPanel);
            ControlPanel.InitialiseCustomComponents();
            ControlPanel.RepositionLayout();

            MenuPanel = new GALMEREXMenuPanel(this)
            {
                Bounds = GALMEREX.NET.Layout.GetItemRectangle(this, GALMEREX.NET.Layout.ScreenItem.LEFT_PANEL),
                Edge = GALMEREXPanel.EdgeType.LEFT,
                Minimised = false,
                MenuFont = _MenuFont,
                _MonitorData = TheData
            };
            MenuPanel._ShowTab += new EventHandler(ShowTab);
            MenuPanel._ScanEvent += new EventHandler(Scan);
            MenuPanel._EDIDEvent += new EventHandler(ShowEDIDs);
            MenuPanel._WebEvent += new EventHandler(OpenWebsite);
            MenuPanel._Minimise += new EventHandler(Minimise);
            MenuPanel._DoneEvent += new EventHandler(Done);
            Controls.Add(MenuPanel);
            MenuPanel.InitialiseCustomComponents();
            MenuPanel.RepositionLayout();
            MenuPanel.RecreateMonitorMenu();
        }

        /// <summary>
        /// The data's thread keeps the process alive until it is disposed.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            TheData.Dispose();
            base.OnFormClosed(e);
        }

        #endregion
        //*******************************************************************
        #region Menu events

        /// <summary>
        /// A monitor's label was clicked: its Tag becomes the current monitor, whose pages are laid
        /// out afresh.
        /// </summary>
        void ShowTab(object Sender, EventArgs EArgs)
        {
            CurrentMonitor = (WinMonitors.PhysicalMonitor)((Label)Sender).Tag;
            ShowPages((Control)Sender, MonitorPages);
            LayoutPages(true);
            ControlPanel.UpdateControls();
        }

        void Scan(object Sender, EventArgs EArgs)
        {
            Rescan();
        }

        void ShowEDIDs(object Sender, EventArgs EArgs)
        {
            ShowPages((Control)Sender, EDIDsPage);
            EDIDsPage.PageLayout(true);
        }

        void OpenWebsite(object Sender, EventArgs EArgs)
        {
            // The shell opens the URL in the browser.
            Process.Start("explorer.exe", WebsiteURL);
        }

        void Minimise(object Sender, EventArgs EArgs)
        {
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Offers to commit the changes made on any DVA to its flash, then closes.
        /// </summary>
        void Done(object Sender, EventArgs EArgs)
        {
            if (TheData.ThereAreDVAChanges())
            {
                if (MessageBox.Show("Do you want to commit the changes to flash?", "Commit changes to flash", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    TheData.CommitVCPData();
                }
            }
            Close();
        }

        #endregion
        //*******************************************************************
        #region Refreshing

        /// <summary>
        /// Clears the data, scans again and rebuilds the menu, which shows the first monitor.
        /// </summary>
        public void Rescan()
        {
            TheData.ClearData();
            TheData.ScanMonitors();
            CurrentMonitor = new WinMonitors.PhysicalMonitor();
            MenuPanel.RecreateMonitorMenu();
        }

        /// <summary>
        /// Re-reads what a write changed. The data's inactivity thread calls it too, so it hands
        /// itself to the UI thread. It must not register activity, or a write is never confirmed.
        /// </summary>
        public void UpdateData()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateData));
                return;
            }

            ControlPanel.UpdateControls();
            if (Tabs.TabPages.Contains(EDIDsPage))
            {
                EDIDsPage.PageLayout(false);
            }
            else if (CurrentMonitor.Defined)
            {
                LayoutPages(false);
            }
            PointSpikes();
        }

        public void RefocusControlPanel()
        {
            ControlPanel.FocusControlPanel();
        }

        /// <summary>
        /// Puts Pages in the tab control unless they are there already, since changing the pages
        /// changes the selected tab, which counts as activity. The pages taken out are hidden
        /// first: out of the tab control they have no parent to paint their background from.
        /// </summary>
        void ShowPages(Control Item, params TabPage[] Pages)
        {
            if (!Tabs.TabPages.Contains(Pages[0]))
            {
                foreach (TabPage Page in Tabs.TabPages)
                {
                    Page.Hide();
                }
                Tabs.TabPages.Clear();
                Tabs.TabPages.AddRange(Pages);
            }
            Tabs.Minimised = false;
            SpikeItem = Item;
            PointSpikes();
        }

        void PointSpikes()
        {
            if (SpikeItem == null)
            {
                return;
            }
            MenuPanel.Spike = SpikeItem.Top + SpikeItem.Height / 2;
            Tabs.Spike = MenuPanel.Top + MenuPanel.Spike - Tabs.Top;
            MenuPanel.Invalidate();
            Tabs.Invalidate(true);
        }

        void LayoutPages(bool Reset)
        {
            DetailsPage.PageLayout(Reset);
            TypePage.PageLayout();
            VersionPage.PageLayout();
            DefaultsPage.PageLayout();
            ClonePage.PageLayout(Reset);
        }

        #endregion
        //*******************************************************************
    }
}
