/*
 * Defines a three-value enum for statusbar container row info.
 */
namespace ELVAZO.NetworkClient.WindowsFormsView.Statusbar
{
    public enum StatusbarContainerInfoType
    {
        FirstRow,
        /// <summary>
        /// None is 1, not 0, so an unset value defaults to FirstRow.
        /// </summary>
        None,
        LastRow
    }
}
