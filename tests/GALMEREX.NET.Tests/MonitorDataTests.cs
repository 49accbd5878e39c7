/*
 * Checks the capabilities-string helpers of WinMonitors directly, then the scan and EDID reading
 * of a GALMEREXData built without a form. The data tests share Scanned, which points the interop
 * at a fresh copy of the sample monitors file, runs one scan and disposes the data even when an
 * assert fails.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace GALMEREX.NET.Tests
{
    /// <summary>
    /// The capabilities parsing, and the scan and EDID reading of GALMEREXData through the
    /// interop.
    /// </summary>
    public class MonitorDataTests
    {
        /// <summary>
        /// Value lists nest two levels deep under code 60, so both helpers must balance brackets
        /// rather than stop at the first closing one.
        /// </summary>
        const string Capabilities = "(prot(monitor)type(lcd)model(X)vcp(02 04 14(05 06 08) 16 60(01 03(0F)) E2)mccs_ver(2.2)firmware_version(2.1.0))";

        [Fact]
        public void GetDataGivesTheGroupAfterItsKeyWithNestedGroups()
        {
            // GetData returns the text inside the brackets that follow the key; an absent key
            // gives an empty string, not null.
            Assert.Equal("2.1.0", WinMonitors.GetData(Capabilities, "firmware_version"));
            // The whole vcp group comes back with its inner groups, so the match ends only at the
            // bracket that balances the opening one.
            Assert.Equal("02 04 14(05 06 08) 16 60(01 03(0F)) E2", WinMonitors.GetData(Capabilities, "vcp"));
            Assert.Equal("", WinMonitors.GetData("(prot(monitor)type(lcd)vcp(10 12))", "firmware_version"));
        }

        [Fact]
        public void VCPToArrayTakesTheCodesAndSkipsTheirValueLists()
        {
            List<byte> Codes = new List<byte>();
            // Each hex pair outside a code's own brackets is one code, so 14(05 06 08) adds 0x14
            // alone and 60(01 03(0F)) adds 0x60 alone.
            WinMonitors.VCPToArray(new StringBuilder(Capabilities), ref Codes);
            Assert.Equal(new byte[] { 0x02, 0x04, 0x14, 0x16, 0x60, 0xE2 }, Codes);

            Codes.Clear();
            // Codes may run together with no spaces: 1012(01)16 still yields 0x10, 0x12 and 0x16.
            WinMonitors.VCPToArray(new StringBuilder("(vcp(1012(01)16))"), ref Codes);
            Assert.Equal(new byte[] { 0x10, 0x12, 0x16 }, Codes);

            Codes.Clear();
            // A string with no vcp group leaves the list empty rather than failing.
            WinMonitors.VCPToArray(new StringBuilder("(prot(monitor)type(crt))"), ref Codes);
            Assert.Empty(Codes);
        }

        /// <summary>
        /// A scan of the sample monitors, as the form makes it.
        /// </summary>
        static void Scanned(System.Action<GALMEREXData> Test)
        {
            FormTest.UseMonitors();
            GALMEREXData Data = new GALMEREXData(delegate { });
            try
            {
                Data.ScanMonitors();
                Test(Data);
            }
            finally
            {
                // In finally so the data is disposed even when Test throws.
                Data.Dispose();
            }
        }

        [Fact]
        public void ScanFindsEachMonitorWithItsControlsAndFirmware()
        {
            Scanned(Data =>
            {
                Assert.Equal(new[] { "WelveNix DVA Monitor", "Ordinary LCD Monitor", "Legacy VGA Display" }, Data.ListOfPhysicalMonitors.Select(M => M.MonitorName));
                WinMonitors.PhysicalMonitor DVA = Data.ListOfPhysicalMonitors[0];
                Assert.Equal("2.1.0", DVA.FirmwareVersion);
                Assert.True(Data.IsDVA(DVA));
                Assert.Equal(GALMEREXData.DongleModel.DVA, Data.GetDongleModel(DVA.hPhysicalMonitor));
                Assert.True(Data.HasEDIDCloneMode(DVA.hPhysicalMonitor));
                Assert.Equal("WelveNix DVA", Data.GetMonitorName(DVA.hPhysicalMonitor, true));

                int Value = 0, Max = 0;
                // GetVCPData returns 0 on success and fills the current value and the maximum,
                // here 32 of 63.
                Assert.Equal(0, Data.GetVCPData(DVA.hPhysicalMonitor, (int)GALMEREXData.VCPCodes.CLOCK_PHASE, ref Value, ref Max));
                Assert.Equal(new[] { 32, 63 }, new[] { Value, Max });

                WinMonitors.PhysicalMonitor Ordinary = Data.ListOfPhysicalMonitors[1];
                Assert.False(Data.IsDVA(Ordinary));
                Assert.Equal(9, Ordinary.ListOfControls.Count);
                // The third monitor has no control list at all, null rather than empty, and
                // reading any code from it returns -1.
                Assert.Null(Data.ListOfPhysicalMonitors[2].ListOfControls);
                Assert.Equal(-1, Data.GetVCPData(Data.ListOfPhysicalMonitors[2].hPhysicalMonitor, 0x10, ref Value, ref Max));
            });
        }

        [Fact]
        public void GetAllEDIDsDecodesTheRegistryEDIDOfEachMonitor()
        {
            Scanned(Data =>
            {
                Data.GetAllEDIDs();

                // One EDID entry for each of the three scanned monitors.
                Assert.Equal(3, Data.EDIDInfo.Count);
                Assert.Equal("WLX0D1A/WelveNix DVA/WLX00001001", Data.EDIDInfo[0].Name);
                // Data holds the decoded text as separate lines, joined here so Contains can
                // search across all of them.
                string Lines = string.Join("", Data.EDIDInfo[0].Data);
                Assert.Contains("Manufacturer 3-digit code: WLX.", Lines);
                Assert.Contains("Horizontal Active: 1920 pixels.", Lines);
                Assert.Contains("Max pixel clock: 170MHz.", Lines);
                // Its registry EDID has an extension block, so it is 256 bytes long
                Assert.Contains("for Ordinary LCD Monitor.", string.Join("", Data.EDIDInfo[1].Data));
                Assert.Contains("There are 1 extension blocks.", string.Join("", Data.EDIDInfo[1].Data));
            });
        }
    }
}
