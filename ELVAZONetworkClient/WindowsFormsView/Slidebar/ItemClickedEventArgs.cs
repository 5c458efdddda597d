/*
 * Carries the clicked SlidebarItem to ItemClicked handlers, who can read it but cannot replace it.
 */
using System;

namespace ELVAZO.NetworkClient.WindowsFormsView.Slidebar
{
    public class ItemClickedEventArgs : EventArgs
    {
        public SlidebarItem Item { get; private set; }

        public ItemClickedEventArgs(SlidebarItem item)
        {
            this.Item = item;
        }
    }
}
