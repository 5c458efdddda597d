/*
 * Defines an enum of three values, with None as the zero default.
 */
using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.Model.Enums;

using Microsoft.Win32.SafeHandles;


namespace ELVAZO.NetworkClient.Model
{
    public enum DelayedDownloadAction
    {
        None = 0,
        /// <summary>
        /// Implicitly 1, so Print becomes 2.
        /// </summary>
        Prompt,
        Print,
    }
}
