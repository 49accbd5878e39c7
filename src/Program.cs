using System;
using System.Windows.Forms;

namespace GALMEREX.NET
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new GALMEREXForm());
        }
    }
}
