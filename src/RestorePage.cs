/*
 * Offers a factory restore for IsDVA monitors. PageLayout shows a description and a Restore
 * button, or for other monitors only a message naming the dongle. The button's handler asks for
 * confirmation, writes the RESTORE VCP code and then makes the background form rescan its
 * monitors.
 */
using System;
using System.Windows.Forms;

namespace GALMEREX.NET
{
    class RestorePage : TransparentTabPage
    {
        public RestorePage(TransparentTabControl Control, GALMEREXForm BackgroundControl)
            : base(Control, BackgroundControl)
        {
        }

        public RestorePage(string Title, TransparentTabControl Control, GALMEREXForm BackgroundControl)
            : base(Title, Control, BackgroundControl)
        {
        }

        public void PageLayout()
        {
            int DescPosition = 25;

            WinMonitors.PhysicalMonitor Monitor = _BackgroundControl.CurrentMonitor;

            this.Controls.Clear();
            
            AddTitle(Monitor, _BackgroundControl.TheData.GetMonitorName(Monitor.hPhysicalMonitor, false), ref DescPosition);
            AddSubtitle(Monitor, "Restore", ref DescPosition);

            if (_BackgroundControl.TheData.IsDVA(Monitor))
            {
                AddDescription(Monitor, 
                                String.Format("Click the button to restore the default settings on the {0}.",
                                                _BackgroundControl.TheData.GetDongleName(Monitor.hPhysicalMonitor, true)),
                                ref DescPosition);
                
                // Control spacing from the layout settings separates the description from the
                // button.
                DescPosition = DescPosition + GALMEREX.NET.Layout.GetItemInt(GALMEREX.NET.Layout.ScreenItem.GENERAL, GALMEREX.NET.Layout.ItemComponent.CONTROL_SPACING);
                AddButton(Monitor, "Restore", ref DescPosition, ButtonType.CONTROL, new EventHandler(Restore));
            }
            else
            {
                AddDescription(Monitor,
                                String.Format("Restore functionality is only available on {0} connected monitors.", 
                                                _BackgroundControl.TheData.GetDongleName(Monitor.hPhysicalMonitor, true)),
                                ref DescPosition);
            }

            this.Invalidate();
        }

        /// <summary>
        /// Does nothing for an undefined monitor or when the user answers No.
        /// </summary>
        private void Restore(Object sender, EventArgs e)
        {
            WinMonitors.PhysicalMonitor Monitor = _BackgroundControl.CurrentMonitor;

            if (!Monitor.Defined)
            {
                return;
            }

            // Ask confirmation to restore the device
            if (MessageBox.Show(String.Format("Are you sure you want to reset this {0}?", 
                                            _BackgroundControl.TheData.GetDongleName(Monitor.hPhysicalMonitor, false)),
                                "Restore factory settings", 
                                MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Writes 1 to the RESTORE code with the final flag set, then calls Rescan so the
                // monitor list is built again.
                Byte Restore = Convert.ToByte(GALMEREXData.VCPCodes.RESTORE);

                // Restore the device
                _TabControl._BackgroundControl.TheData.SaveSetVCP(Monitor, Restore, 1, true);

                // Refresh monitor list
                _TabControl._BackgroundControl.Rescan();
            }
        }
    }
}
