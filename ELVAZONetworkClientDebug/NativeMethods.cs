/*
 * Supplies a registered window message id and Win32 calls so that one instance can post a "show
 * me" message to the other top-level windows.
 */
using System;
using System.Runtime.InteropServices;

namespace ELVAZO.NetworkClient.Debug
{
    internal class NativeMethods
    {
        /// <summary>
        /// Posting to this handle reaches every top-level window.
        /// </summary>
        internal const int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// Computed once, when the class is first used; RegisterWindowMessage gives every process
        /// the same id for the same string, so separate instances agree on it.
        /// </summary>
        internal static readonly int WM_SHOWME = RegisterShowMe();
        [DllImport("user32")]
        internal static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        [DllImport("user32")]
        internal static extern int RegisterWindowMessage(string message);

        private static int RegisterShowMe()
        {
            try
            {
                return NativeMethods.RegisterWindowMessage("WM_SHOWME");
            }
            catch (EntryPointNotFoundException)
            {
                // Mono has no user32; a fixed application message (WM_APP + 1) takes its place.
                return 0x8001;
            }
        }
    }
}
