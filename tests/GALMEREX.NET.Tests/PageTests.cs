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

            Assert.Contains("X Position: \n50", Texts(Details));
            Assert.Contains("VCP(02) New Control Value = 1 (Max = 2).", Texts(Details));
            Assert.DoesNotContain("VCP(e3)", Texts(Details));
            Assert.False(Find<Button>(Details, "Previous").Enabled);

            Click(Find<Button>(Details, "Next"));

            Assert.Contains("VCP(e3) EDID_CLONE = 0 (Max = 1).", Texts(Details));
            Assert.DoesNotContain("VCP(02)", Texts(Details));
            Assert.False(Find<Button>(Details, "Next").Enabled);
        }

        [Fact]
        public void AMonitorWithoutDDCCIShowsItsDetailsDisabled()
        {
            Start();

            Click(Find<Label>(Part<Control>("MenuPanel"), "3: Legacy VGA Display"));

            Assert.Contains("GALMEREX/CI is not supported for this monitor - all controls will be disabled.", Texts(Page("Details")));
        }

        [Fact]
        public void IdentifyFlashesBlueAndPutsItBack()
        {
            Start();

            Click(Find<Button>(Page("Details"), "Identify"));

            Assert.Equal(40, Read(Monitor(0), GALMEREXData.VCPCodes.BLUE_GAIN));
            Assert.True(Monitor(0).HasChanged);
        }

        [Fact]
        public void SaveCommitsTheDVAChangesToFlash()
        {
            Start();
            Form.TheData.SaveSetVCP(Monitor(0), (byte)GALMEREXData.VCPCodes.VERTICAL_POS, 60, true);
            Form.UpdateData();
            Button Save = Find<Button>(Page("Details"), "Save");
            Assert.Equal(Find<Button>(Page("Details"), "Identify").BackColor, Save.BackColor);

            Answer("Commit changes to flash", "Yes");
            Click(Save);

            Assert.Equal(1, Read(Monitor(0), GALMEREXData.VCPCodes.SETTINGS));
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
            Form.TheData.SaveSetVCP(Monitor(0), (byte)GALMEREXData.VCPCodes.HORIZONTAL_POS, 80, true);

            Answer("Restore factory settings", "Yes");
            Click(Find<Button>(Page("Restore"), "Restore"));

            Assert.Equal(50, Read(Monitor(0), GALMEREXData.VCPCodes.HORIZONTAL_POS));
            Assert.Contains("X Position: \n50", Texts(Page("Details")));
        }

        [Fact]
        public void CloneAsksTheDVAForTheMonitorsEDID()
        {
            Start();

            Click(Find<Button>(Page("EDID"), "Clone"));

            Assert.Equal(1, Read(Monitor(0), GALMEREXData.VCPCodes.EDID_CLONE));
        }
    }
}
