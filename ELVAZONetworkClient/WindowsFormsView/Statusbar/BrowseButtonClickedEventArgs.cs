/*
 * Event data naming which browse button was clicked, fixed at construction since the setter is
 * private.
 */
using System;

namespace ELVAZO.NetworkClient.WindowsFormsView.Statusbar
{
    public class BrowseButtonClickedEventArgs : EventArgs
    {
        public BrowseButtonType ButtonType { get; private set; }

        public BrowseButtonClickedEventArgs(BrowseButtonType type)
        {
            ButtonType = type;
        }
    }
}
