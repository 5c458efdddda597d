using System;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView.MultilineEditor
{
    /// <summary>
    /// The editor's text box; its context menu can be suppressed (while the editor is disabled).
    /// </summary>
    public class TextEntry : TextBox
    {
        private const int WM_CONTEXTMENU = 0x007B;

        /// <summary>
        /// True: no context menu opens, neither the system's nor ContextMenuStrip.
        /// </summary>
        public bool SuppressContextMenu { get; set; }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_CONTEXTMENU && this.SuppressContextMenu)
            {
                return;
            }
            base.WndProc(ref m);
        }
    }
}
