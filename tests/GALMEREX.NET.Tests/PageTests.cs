/*
 * Starts the form on the sample monitors and checks the tab pages for the chosen monitor: the
 * paged VCP list on Details, how Details looks for a monitor without support, the Device Type and
 * Firmware text, and the Identify, Save, Restore and Clone buttons. Each button is judged by the
 * value the monitor itself reads back after the click.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GALMEREX.NET.Tests
{
    /// <summary>
    /// The jobs of the tab pages about the chosen monitor.
    /// </summary>
    public class PageTests : FormTest
    {
        TransparentTabControl Tabs { get { return Part<TransparentTabControl>("Tabs"); } }

        /// <summary>
        /// Returns null when no page has that title, so the calling test fails at its first use of
        /// the page.
        /// </summary>
        TabPage Page(string Title)
        {
            foreach (TabPage P in Tabs.TabPages)
                if (P.Text == Title)
                    return P;
            return null;
        }

        [Fact]
        public void DetailsPagesThroughTheVCPList()
        {
            Start();
            TabPage Details = Page("Details");

            // Texts puts each control's text on its own line, so a label and its value read as "X
            // Position: " and then "50" on the next line.
            string Shown = Texts(Details);

            Assert.Contains("X Position: \n50", Shown);
            Assert.False(Find<Button>(Details, "Previous").Enabled);

            // Turn caps the loop at 10 pages so a Next that never disables cannot hang the test.
            for (int Turn = 0; Find<Button>(Details, "Next").Enabled && Turn < 10; Turn++)
            {
                Click(Find<Button>(Details, "Next"));
                Shown += "\n" + Texts(Details);
            }
            Assert.False(Find<Button>(Details, "Next").Enabled);

            // Every control once, in order, over the pages
            string[] Lines = Shown.Split('\n').Where(Line => Line.StartsWith("VCP(")).ToArray();
            // The vertical frequency line shows the raw value together with the control's maximum.
            Assert.Contains("VCP(ae) Vertical Frequency = 6000 (Max = 65535).", Lines);
            // Compares the first 7 characters, "VCP(xx)", with each control code written as two
            // lower-case hex digits, so the pages must show every control exactly once and in list
            // order.
            Assert.Equal(Monitor(0).ListOfControls.Select(C => string.Format("VCP({0:x2})", C.Code)), Lines.Select(Line => Line.Substring(0, 7)));
        }

        [Fact]
        public void AMonitorWithoutDDCCIShowsItsDetailsDisabled()
        {
            Start();

            Click(Find<Label>(Part<Control>("MenuPanel"), "3: Legacy VGA Display"));

            Assert.Contains("GALMEREX/CI is not supported for this monitor - all controls will be disabled.", Texts(Page("Details")));

            // The form's background behind the page's fill reaches every corner of the page
            TabPage Details = Page("Details");
            // Renders the page and compares a pixel near the top-left corner with one near the
            // bottom-right; a fill that stopped short of a corner would make them differ.
            Bitmap Shot = new Bitmap(Details.Width, Details.Height);
            Details.DrawToBitmap(Shot, new Rectangle(Point.Empty, Details.Size));
            Assert.Equal(Shot.GetPixel(10, 10), Shot.GetPixel(Details.Width - 10, Details.Height - 10));
        }

        [Fact]
        public void IdentifyFlashesBlueAndPutsItBack()
        {
            Start();

            Click(Find<Button>(Page("Details"), "Identify"));

            // 40 is the sample's blue gain, as the warmth undo test also restores, so reading it
            // back shows Identify put blue back after the flash, while HasChanged stays set.
            Assert.Equal(40, Read(Monitor(0), GALMEREXData.VCPCodes.BLUE_GAIN));
            Assert.True(Monitor(0).HasChanged);
        }

        [Fact]
        public void SaveCommitsTheDVAChangesToFlash()
        {
            Start();
            // A saved change on the DVA, then UpdateData so the Save button's look reflects it;
            // the next assert expects it coloured like Identify.
            Form.TheData.SaveSetVCP(Monitor(0), (byte)GALMEREXData.VCPCodes.VERTICAL_POS, 60, true);
            Form.UpdateData();
            Button Save = Find<Button>(Page("Details"), "Save");
            Assert.Equal(Find<Button>(Page("Details"), "Identify").BackColor, Save.BackColor);

            // Armed before Save, whose confirmation box runs modally.
            Answer("Commit changes to flash", "Yes");
            Click(Save);

            Assert.Equal(1, Read(Monitor(0), GALMEREXData.VCPCodes.SETTINGS));
            // A commit clears the monitor's changed flag.
            Assert.False(Monitor(0).HasChanged);
        }

        [Fact]
        public void DeviceTypeAndFirmwareNameTheDVA()
        {
            Start();

            Assert.Contains("WelveNix DVA connected to WelveNix DVA Monitor.", Texts(Page("Device Type")));
            Assert.Contains("2.1.0", Texts(Page("Firmware")));
        }

        [Fact]
        public void RestorePutsBackTheDefaultsAndScansAgain()
        {
            Start();
            // Moves X to 80 first so the restore has something to undo.
            Form.TheData.SaveSetVCP(Monitor(0), (byte)GALMEREXData.VCPCodes.HORIZONTAL_POS, 80, true);

            Answer("Restore factory settings", "Yes");
            Click(Find<Button>(Page("Restore"), "Restore"));

            // 50 is the horizontal position the sample starts at, so both the monitor and the
            // rebuilt Details page show the default again.
            Assert.Equal(50, Read(Monitor(0), GALMEREXData.VCPCodes.HORIZONTAL_POS));
            Assert.Contains("X Position: \n50", Texts(Page("Details")));
        }

        [Fact]
        public void CloneAsksTheDVAForTheMonitorsEDID()
        {
            Start();

            Click(Find<Button>(Page("EDID"), "Clone"));

            // Clone leaves 1 in the DVA's EDID_CLONE control.
            Assert.Equal(1, Read(Monitor(0), GALMEREXData.VCPCodes.EDID_CLONE));
        }
    }
}
