/*
 * Opens each adjustment panel on the right by clicking its icon, moves its slider and lets go,
 * then checks the value the DVA reads back and the text on the Details page. Panels and sliders
 * are private fields reached by name through reflection, so renaming one breaks these tests when
 * they run. The last test leaves a write unconfirmed and waits out the inactivity dialog to check
 * that the write is undone.
 */
using System.Windows.Forms;
using Xunit;

namespace GALMEREX.NET.Tests
{
    /// <summary>
    /// The jobs of the adjustment panels on the right, and the inactivity dialog behind each write.
    /// </summary>
    public class PanelTests : FormTest
    {
        /// <summary>
        /// Opens a panel by its icon and gives its slider.
        /// </summary>
        TransparentTrackBar Open(string Panel, string Icon, string Track)
        {
            Control ControlPanel = Part<Control>("ControlPanel");
            Click(Find<PictureBox>(ControlPanel, Icon, true));
            // The panel is taken as object and its slider by field name, so the test needs no
            // access to the panel's type.
            TransparentTrackBar Slider = Field<TransparentTrackBar>(Field<object>(ControlPanel, Panel), Track);
            // A hidden or disabled slider means the icon click did not open the panel.
            Assert.True(Slider.Visible && Slider.Enabled);
            return Slider;
        }

        /// <summary>
        /// Read again on each use, so it reflects the page after the latest write.
        /// </summary>
        string Details { get { return Texts(Part<TabPage>("DetailsPage")); } }

        /// <summary>
        /// The DVA's red, green and blue gains.
        /// </summary>
        int[] Gains()
        {
            return new[] { Read(Monitor(0), GALMEREXData.VCPCodes.RED_GAIN), Read(Monitor(0), GALMEREXData.VCPCodes.GREEN_GAIN), Read(Monitor(0), GALMEREXData.VCPCodes.BLUE_GAIN) };
        }

        [Fact]
        public void XYWritesTheHorizontalAndVerticalPositions()
        {
            Start();
            TransparentTrackBar X = Open("XYPanel", "XY", "XTrack");
            // The slider starts at the monitor's horizontal position, 50 in the sample.
            Assert.Equal(50, X.Value);

            Slide(X, 73);
            // The Y slider sits in the same panel, which is already open.
            Slide(Field<TransparentTrackBar>(Field<object>(Part<Control>("ControlPanel"), "XYPanel"), "YTrack"), 20);

            Assert.Equal(73, Read(Monitor(0), GALMEREXData.VCPCodes.HORIZONTAL_POS));
            Assert.Equal(20, Read(Monitor(0), GALMEREXData.VCPCodes.VERTICAL_POS));
            Assert.Contains("X Position: \n73\nY Position: \n20", Details);
        }

        [Fact]
        public void BrightnessMovesTheThreeGainsTogether()
        {
            Start();

            Slide(Open("BrightnessPanel", "Brightness", "BrightnessTrack"), 70);

            // From the sample's gains of red 50, green 60 and blue 40, brightness 70 moves all
            // three up by 10, keeping red and blue 10 either side of green.
            Assert.Equal(new[] { 60, 70, 50 }, Gains());
            Assert.Contains("Brightness: \n70", Details);
        }

        [Fact]
        public void PhaseWritesTheClockPhase()
        {
            Start();

            Slide(Open("PhasePanel", "Phase", "PhaseTrack"), 12);

            Assert.Equal(12, Read(Monitor(0), GALMEREXData.VCPCodes.CLOCK_PHASE));
            Assert.Contains("Clock phase: \n12", Details);
        }

        [Fact]
        public void WarmthSetsRedAndBlueAroundGreen()
        {
            Start();
            TransparentTrackBar Warmth = Open("RGBPanel", "RGB", "RGBTrack");
            // The slider starts at 2 for the sample's gains.
            Assert.Equal(2, Warmth.Value);

            // Warmth 1, shown as Normal, sets red and blue equal to green: 60 each.
            Slide(Warmth, 1);

            Assert.Equal(new[] { 60, 60, 60 }, Gains());
            Assert.Contains("Warmth: \nNormal", Details);

            Slide(Warmth, 0);

            // Warmth 0 puts red 2 above green and blue 2 below: 62 and 58 around 60.
            Assert.Equal(new[] { 62, 60, 58 }, Gains());
            Assert.Equal(0, Warmth.Value);
        }

        [Fact]
        public void UndoingAWarmthChangeRestoresGreenToo()
        {
            // Raises the starting value on the vcp 18 line from 60 to 99; the test then reads that
            // value back as green.
            Start(Sample().Replace("vcp 18 60 100", "vcp 18 99 100"));

            Slide(Open("RGBPanel", "RGB", "RGBTrack"), 0);
            // At warmth 0 green moves as well, here from 99 to 98.
            Assert.Equal(98, Read(Monitor(0), GALMEREXData.VCPCodes.GREEN_GAIN));
            // RestoreSavedVCP puts back each saved value, green included, which gives the file's
            // 50, 99 and 40.
            Form.TheData.RestoreSavedVCP();

            Assert.Equal(new[] { 50, 99, 40 }, Gains());
        }

        [Fact]
        public void EDIDModeWritesTheDVAsMode()
        {
            Start();

            Slide(Open("EDIDPanel", "EDID", "EDIDTrack"), 3);

            // The slider position is written to the DVA unchanged, so 3 on the slider reads back
            // as 3.
            Assert.Equal(3, Read(Monitor(0), GALMEREXData.VCPCodes.EDID_MODE));
            Assert.Contains("EDID Mode: \n3", Details);
        }

        [Fact]
        public void AnUnconfirmedWriteIsUndoneWhenTheDialogTimesOut()
        {
            Start();
            TransparentTrackBar X = Open("XYPanel", "XY", "XTrack");

            Slide(X, 73);
            // The write reaches the monitor at once, before any confirmation.
            Assert.Equal(73, Read(Monitor(0), GALMEREXData.VCPCodes.HORIZONTAL_POS));

            // 5 s without confirmation bring the dialog, which closes itself 15 s later.
            WaitFor(() => X.Value == 50, 40);
            // Once the dialog closes unanswered, both the monitor and the Details page return to
            // 50.
            Assert.Equal(50, Read(Monitor(0), GALMEREXData.VCPCodes.HORIZONTAL_POS));
            Assert.Contains("X Position: \n50", Details);
        }
    }
}
