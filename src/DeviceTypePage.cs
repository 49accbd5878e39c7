/*
 * Shows what kind of device the current monitor is reported as. PageLayout clears the page and
 * lays out a title, subtitle, description and value from offset 25 downwards, with each Add call
 * moving the shared Position down. The value line names a dongle when the data layer reports one
 * for the monitor.
 */
using System;
using System.Windows.Forms;

namespace GALMEREX.NET
{
	internal class DeviceTypePage : TransparentTabPage
	{
        public DeviceTypePage(TransparentTabControl Control, GALMEREXForm BackgroundControl) : base(Control, BackgroundControl)
        {
            
        }

        public DeviceTypePage(string Title, TransparentTabControl Control, GALMEREXForm BackgroundControl) : base(Title, Control, BackgroundControl)
        {
            
        }

        public void PageLayout()
        {
            int Position = 25;
            WinMonitors.PhysicalMonitor M = _BackgroundControl.CurrentMonitor;

            Controls.Clear();
            AddTitle(M, _BackgroundControl.TheData.GetMonitorName(M.hPhysicalMonitor, false), ref Position);
            AddSubtitle(M, "Device Type", ref Position);

            DisplayDevicetype(M, ref Position);

            Invalidate();
        }

        private void DisplayDevicetype(WinMonitors.PhysicalMonitor M, ref int Position)
        {            
            AddDescription(M, "Your connected device is reported as:", ref Position);                    
            // When IsDVA reports true, the value reads "<dongle> connected to <monitor>."
            // Otherwise only the monitor's own name is shown.
            if (_BackgroundControl.TheData.IsDVA(M))
            {
                string Dongle = _BackgroundControl.TheData.GetDongleName(M.hPhysicalMonitor, false);

                AddValue(M, string.Format("{0} connected to {1}.", Dongle, M.MonitorName), ref Position);
            }
            else
            {
                AddValue(M, M.MonitorName, ref Position);
            }
        }        
    }
}
