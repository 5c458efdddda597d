/*
 * Defines a two-value enum telling the statusbar browse buttons apart.
 */
namespace ELVAZO.NetworkClient.WindowsFormsView.Statusbar
{
    public enum BrowseButtonType
    {
        BrowseUp,
        BrowseDown
    }
}
