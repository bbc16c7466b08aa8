using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LorvaTec.Common;

namespace LorvaTec
{
    static class Program
    {
        /// <summary>
        /// One instance at a time: a second start asks the first to come forward and ends.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool createdNew;
            using (Mutex mutex = new Mutex(true, "LorvaTec", out createdNew))
            {
                if (!createdNew)
                {
                    WindowMethods.PostMessage((IntPtr)WindowMethods.HWND_BROADCAST, WindowMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
                    return;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FormMain(args.Contains("debug")));
            }
        }
    }
}
