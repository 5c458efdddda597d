/*
 * Reduces ListView flicker by turning on managed double buffering in the constructor, then setting
 * the native double-buffer extended style once a window handle exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.Debug {
    class AntiFlickerListView : ListView {
        private const int LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1000 + 54;
        private const int LVS_EX_DOUBLEBUFFER = 0x00010000;

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        internal AntiFlickerListView() {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// The message needs a window handle, so it is sent here, and sent again whenever the
        /// handle is recreated.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);

            int styles = 0;
            //Vista and later, more fancy
            if (DoubleBuffered)
                styles |= LVS_EX_DOUBLEBUFFER;

            // The wParam mask limits the change to the double-buffer bit, so other extended styles
            // are left as they are.
            if (styles != 0)
                SendMessage(Handle, LVM_SETEXTENDEDLISTVIEWSTYLE, (IntPtr)LVS_EX_DOUBLEBUFFER, (IntPtr)styles);
        }
    }
}
