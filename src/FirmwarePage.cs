/*
 * Shows the current monitor's firmware version on a tab page. PageLayout rebuilds the page from
 * scratch with a title, a subtitle and either the version string or a message saying none was
 * reported.
 */
using System;
using System.Windows.Forms;

namespace GALMEREX.NET
{
    class FirmwarePage : TransparentTabPage
    {
        public FirmwarePage(TransparentTabControl Control, GALMEREXForm BackgroundControl)
            : base(Control, BackgroundControl)
        {
        }

        public FirmwarePage(string Title, TransparentTabControl Control, GALMEREXForm BackgroundControl)
            : base(Title, Control, BackgroundControl)
        {
        }

        /// <summary>
        /// Clears the previous controls before adding new ones, starting 25 pixels down.
        /// </summary>
        public void PageLayout()
        {
            int DescPosition = 25;

            WinMonitors.PhysicalMonitor CurrentMonitor = _BackgroundControl.CurrentMonitor;


            this.Controls.Clear();

            AddTitle(CurrentMonitor, _BackgroundControl.TheData.GetMonitorName(CurrentMonitor.hPhysicalMonitor, false), ref DescPosition);
            AddSubtitle(CurrentMonitor, "Firmware Version", ref DescPosition);
 
            DisplayFirmwareVersion(CurrentMonitor, ref DescPosition);

            this.Invalidate();
        }

        private void DisplayFirmwareVersion(WinMonitors.PhysicalMonitor M, ref int Position)
        {
            // A null or empty FirmwareVersion counts as not reported.
            if ((M.FirmwareVersion != null) && (M.FirmwareVersion.Length > 0))
            {
                AddDescription(M, "Your connected display/adapter firmware is:", ref Position);
                AddValue(M, M.FirmwareVersion, ref Position);
            }
            else
            {
                AddDescription(M, "Your connected display/adapter did not report a firmware version.", ref Position);
            }
        }
    }
}
