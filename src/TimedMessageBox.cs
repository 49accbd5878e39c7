using System;
using System.Windows.Forms;
using System.Threading;

namespace GALMEREX.NET
{
    /// <summary>
    /// Shows an OK/Cancel message box that closes itself after a timeout. The box is found by its
    /// caption, so another open window with the same caption can be closed instead.
    /// </summary>
    public class TimedMessageBox
    {
        private System.Threading.Timer _timeoutTimer;
        private string _caption;
        private DialogResult _result;

        private TimedMessageBox(string text, string caption, int timeout)
        {
            _caption = caption;
            // The timer fires once, since its period is Timeout.Infinite. It is started before
            // MessageBox.Show because Show blocks until the box closes.
            _timeoutTimer = new System.Threading.Timer(OnTimerElapsed, null, timeout, Timeout.Infinite);
            _result = MessageBox.Show(text, caption, MessageBoxButtons.OKCancel);
            // A box closed before the timeout cancels its timer, which would otherwise close a
            // later window with the same caption.
            _timeoutTimer.Dispose();
        }

        public static DialogResult Show(string text, string caption, int timeout)
        {
            return new TimedMessageBox(text, caption, timeout)._result;
        }        

        /// <summary>
        /// Runs on a thread-pool thread, not the UI thread, so it only posts WM_CLOSE to the window
        /// handle. A box closed before the timeout has disposed the timer, so this does not run.
        /// </summary>
        void OnTimerElapsed(object state)
        {
            IntPtr mbWnd = WinMonitors.FindWindow(null, _caption);
            if (mbWnd != (IntPtr)0)
            {
                WinMonitors.SendMessage(mbWnd, WinMonitors.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
            _timeoutTimer.Dispose();
        }
    }
}
