/*
 * Calls the shell's ShellExecuteEx directly, either to open a file's property sheet or to start a
 * file with its default action. Both methods fill the same SHELLEXECUTEINFO layout with the
 * shell's error dialogs suppressed, so failures show up only as exceptions that carry the last
 * Win32 error.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ELVAZO.NetworkClient.Resources
{
    internal static class ShellExecute
    {
        [DllImport("shell32.dll", EntryPoint = "ShellExecuteExW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        /// <summary>
        /// The three masks are combined in both calls. INVOKEIDLIST lets verbs such as properties
        /// run, NOCLOSEPROCESS asks for a process handle in hProcess, and FLAG_NO_UI stops the
        /// shell from showing its own error dialogs.
        /// </summary>
        private const int SEE_MASK_INVOKEIDLIST = 12;

        private const int SEE_MASK_NOCLOSEPROCESS = 64;

        private const int SEE_MASK_FLAG_NO_UI = 1024;

        internal static void ShowFilePropertyDlg(string file)
        {
            var info = new SHELLEXECUTEINFO
            {
                cbSize = Marshal.SizeOf(default(SHELLEXECUTEINFO)),
                hwnd = IntPtr.Zero,
                fMask = SEE_MASK_NOCLOSEPROCESS | SEE_MASK_INVOKEIDLIST | SEE_MASK_FLAG_NO_UI,
                lpVerb = "properties",
                lpFile = file
            };
            if (ShellExecuteEx(ref info))
            {
                return;
            }
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        /// <summary>
        /// An empty verb makes the shell use the file's default action. Unlike ShowFilePropertyDlg,
        /// this method throws a plain Exception with the error code in its message.
        /// </summary>
        internal static void StartProcess(string file)
        {
            var info = new SHELLEXECUTEINFO
            {
                cbSize = Marshal.SizeOf(default(SHELLEXECUTEINFO)),
                hwnd = IntPtr.Zero,
                fMask = SEE_MASK_NOCLOSEPROCESS | SEE_MASK_INVOKEIDLIST | SEE_MASK_FLAG_NO_UI,
                lpVerb = "",
                lpFile = file
            };
            if (!ShellExecuteEx(ref info)) throw new Exception(string.Format("ShellExecuteEx failed with error code: {0}", Marshal.GetLastWin32Error()));
        }


        /// <summary>
        /// Field order and types must match the native SHELLEXECUTEINFOW structure. cbSize,
        /// computed from this layout, tells the shell how large the structure it received is.
        /// </summary>
        private struct SHELLEXECUTEINFO
        {
            internal int cbSize;

            internal uint fMask;

            internal IntPtr hwnd;

            [MarshalAs(UnmanagedType.LPWStr)]
            internal string lpVerb;

            [MarshalAs(UnmanagedType.LPWStr)]
            internal string lpFile;

            [MarshalAs(UnmanagedType.LPWStr)]
            internal string lpParameters;

            [MarshalAs(UnmanagedType.LPWStr)]
            internal string lpDirectory;

            internal int nShow;

            internal IntPtr hInstApp;

            internal IntPtr lpIDList;

            [MarshalAs(UnmanagedType.LPWStr)]
            internal string lpClass;

            internal IntPtr hkeyClass;

            internal uint dwHotKey;

            internal IntPtr hIcon;

            internal IntPtr hProcess;
        }

    }
}
