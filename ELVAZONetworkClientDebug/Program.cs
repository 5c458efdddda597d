using log4net.Config;
using System;
using System.Threading;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.Debug
{
    static class Program
    {
        /// <summary>
        /// Only one viewer runs at a time: a second start asks the running one to come to the
        /// front (WM_SHOWME, see DebugForm.WndProc) and ends.
        /// </summary>
        [STAThread]
        static void Main()
        {
            bool createdNew;
            using (Mutex mutex = new Mutex(true, "ELVAZONetworkClientDebug", out createdNew))
            {
                if (createdNew)
                {
                    XmlConfigurator.Configure();
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new DebugForm());
                }
                else
                {
                    NativeMethods.PostMessage((IntPtr)NativeMethods.HWND_BROADCAST, NativeMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }
    }
}
