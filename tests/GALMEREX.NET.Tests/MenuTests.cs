/*
 * Drives the left-hand menu of a shown form, started on a fresh copy of a monitors file, and
 * checks what each entry does to the chosen monitor, the tab pages, the scanned data and the
 * process. Private parts are reached by field name through reflection, so renaming MenuPanel,
 * Tabs, MonitorMenu, window_state or UserTimeoutThread breaks these tests when they run, not when
 * they build. A test that must answer a message box arms Answer before the click, because the box
 * runs its own modal loop and Click returns only after the box has closed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GALMEREX.NET.Tests
{
    /// <summary>
    /// The jobs of the menu on the left.
    /// </summary>
    public class MenuTests : FormTest
    {
        /// <summary>
        /// Looked up again on each use, so it always gives the field's current value.
        /// </summary>
        Control Menu { get { return Part<Control>("MenuPanel"); } }
        TransparentTabControl Tabs { get { return Part<TransparentTabControl>("Tabs"); } }

        [Fact]
        public void StartListsTheMonitorsAndShowsTheFirst()
        {
            Start();

            // Menu labels number the monitors from 1 in scan order; these three names come from
            // the default sample file.
            Assert.Equal(new[] { "1: WelveNix DVA", "2: Ordinary LCD Monitor", "3: Legacy VGA Display" },
                         Field<System.Collections.Generic.List<Label>>(Menu, "MonitorMenu").Select(L => L.Text));
            Assert.Same(Monitor(0), Form.CurrentMonitor);
            Assert.False(Tabs.Minimised);
            // The first page shows one name with the monitor's own name in brackets, both here
            // from the first sample monitor.
            Assert.Contains("WelveNix DVA (WelveNix DVA Monitor)", Texts(Tabs.SelectedTab));
        }

        [Fact]
        public void ChoosingAMonitorShowsItsPages()
        {
            Start();

            Click(Find<Label>(Menu, "2: Ordinary LCD Monitor"));

            Assert.Same(Monitor(1), Form.CurrentMonitor);
            // A monitor that is not a DVA still gets five pages; the Firmware and Restore pages
            // show explanations instead of values, as the asserts below check.
            Assert.Equal(new[] { "Details", "Device Type", "Firmware", "Restore", "EDID" }, Tabs.TabPages.Cast<TabPage>().Select(P => P.Text));
            Assert.Contains("Ordinary LCD Monitor", Texts(Tabs.TabPages[0]));
            Assert.Contains("Ordinary LCD Monitor", Texts(Tabs.TabPages[1]));
            Assert.Contains("did not report a firmware version", Texts(Tabs.TabPages[2]));
            Assert.Contains("only available on WelveNix Video Device connected monitors", Texts(Tabs.TabPages[3]));
        }

        [Fact]
        public void MonitorsScansAgain()
        {
            Start();

            // UseMonitors only repoints the environment variable, so nothing changes until the
            // Monitors label is clicked; a count of 4 proves that the click scans again.
            UseMonitors(Sample() + "\ndisplay\nmonitor Spare LED Monitor\ncaps (vcp(10))\nvcp 10 20 100\n");
            Click(Find<Label>(Menu, "Monitors"));

            Assert.Equal(4, Form.TheData.ListOfPhysicalMonitors.Count);
            Assert.Contains("4: Spare LED Monitor", Texts(Menu));
            // After a rescan the chosen monitor is the first one in the new list.
            Assert.Same(Monitor(0), Form.CurrentMonitor);
        }

        [Fact]
        public void EDIDsListsTheEDIDsOfAllMonitors()
        {
            Start();

            Click(Find<Label>(Menu, "EDIDs"));

            // The EDIDs view replaces every monitor page with a single page that steps through the
            // monitors' EDIDs with Next.
            Assert.Equal(new[] { "EDIDs" }, Tabs.TabPages.Cast<TabPage>().Select(P => P.Text));
            Assert.Contains("WLX0D1A/WelveNix DVA/WLX00001001", Texts(Tabs.SelectedTab));
            Assert.Contains("Monitor name: WelveNix DVA.", Texts(Tabs.SelectedTab));

            Click(Find<Button>(Tabs.SelectedTab, "Next"));
            Assert.Contains("EDID information from the Windows registry for Ordinary LCD Monitor.", Texts(Tabs.SelectedTab));

            Click(Find<Label>(Menu, "1: WelveNix DVA"));
            // Choosing a monitor brings back its five pages, so leaving the EDID view needs no
            // separate step.
            Assert.Equal(5, Tabs.TabPages.Count);
        }

        [Fact]
        public void NoEDIDAtAllShowsTheMessage()
        {
            // Drops every line that starts with edid, so no monitor has an EDID at all.
            Start(string.Join("\n", Sample().Split('\n').Where(Line => !Line.StartsWith("edid"))));

            Click(Find<Label>(Menu, "EDIDs"));

            Assert.Contains("There is no EDID for this monitor.", Texts(Tabs.SelectedTab));
        }

        [Fact]
        public void WebsiteOpensTheCompanySiteThroughTheShell()
        {
            // Puts a script named explorer.exe first on PATH that writes its arguments to a file
            // beside itself, so the test sees what the form hands to the shell; chmod and the ':'
            // separator tie this test to a Unix-like system.
            string Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "explorer.exe"), "#!/bin/sh\necho \"$@\" > \"$0.url\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(Dir, "explorer.exe")).WaitForExit();
            string OldPath = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Dir + ":" + OldPath);
            try
            {
                Start();
                Click(Find<Label>(Menu, "Website"));

                string UrlFile = Path.Combine(Dir, "explorer.exe.url");
                // The script runs as its own process, so the test polls for up to 10 seconds until
                // the file holds text.
                WaitFor(() => File.Exists(UrlFile) && File.ReadAllText(UrlFile).Length > 0, 10);
                Assert.Equal(GALMEREXForm.WebsiteURL, File.ReadAllText(UrlFile).Trim());
            }
            finally
            {
                // PATH is shared by the whole process and tests run one at a time, so it is put
                // back even when an assert fails.
                Environment.SetEnvironmentVariable("PATH", OldPath);
            }
        }

        [Fact]
        public void TheLogoMinimisesTheWindow()
        {
            Start();

            // The logo has no text, so it is found by its control name.
            Click(Find<PictureBox>(Menu, "VCP Logo", true));

            // The state the form asked the window system for: with no window manager on Xvfb, the
            // X window itself stays as it is.
            Assert.Equal(FormWindowState.Minimized, Field<FormWindowState>(Form, "window_state"));
        }

        [Fact]
        public void QuitOffersToCommitDVAChangesAndEndsTheDataThread()
        {
            Start();
            // Makes a saved change on the DVA so that Quit finds DVA changes to offer.
            Form.TheData.SaveSetVCP(Monitor(0), (byte)GALMEREXData.VCPCodes.HORIZONTAL_POS, 60, true);
            // Taken before Quit so that the thread can still be joined after the form is disposed;
            // Join then proves it ends within 5 seconds.
            System.Threading.Thread DataThread = Field<System.Threading.Thread>(Form.TheData, "UserTimeoutThread");

            // Armed before the click, because Quit shows the box modally and Click returns only
            // after it closes.
            Answer("Commit changes to flash", "Yes");
            Click(Find<Label>(Menu, "Quit"));

            // A SETTINGS value of 1 read back from the monitor shows the commit reached it.
            Assert.Equal(1, Read(Monitor(0), GALMEREXData.VCPCodes.SETTINGS));
            Assert.False(Form.TheData.ThereAreDVAChanges());
            Assert.True(Form.IsDisposed);
            Assert.True(DataThread.Join(5000));
        }

        [Fact]
        public void PreviousAndNextScrollALongMonitorList()
        {
            // Sixteen monitors, more than the menu shows at once, so the Previous and Next buttons
            // appear.
            Start(Sample("monitors-many.txt"));
            Button Previous = Find<Button>(Menu, "Previous");
            Button Next = Find<Button>(Menu, "Next");
            Label First = Find<Label>(Menu, "1: Wall Panel Alpha");

            Assert.True(Next.Visible && Next.Enabled);
            Assert.False(Previous.Enabled);
            Assert.True(First.Visible);

            // A single Next hides the first label, so the list moves by at least one entry.
            Click(Next);
            Assert.False(First.Visible);
            Assert.True(Previous.Enabled);

            // Steps on until Next is disabled, which brings the last monitor into view.
            while (Next.Enabled)
                Click(Next);
            Assert.True(Find<Label>(Menu, "16: Wall Panel Sigma").Visible);

            Click(Previous);
            Assert.True(Next.Enabled);

            // A scan that finds fewer monitors shows them all from the first, with no buttons
            UseMonitors();
            Click(Find<Label>(Menu, "Monitors"));
            Assert.True(Find<Label>(Menu, "1: WelveNix DVA").Visible);
            Assert.False(Next.Visible);
        }
    }
}
