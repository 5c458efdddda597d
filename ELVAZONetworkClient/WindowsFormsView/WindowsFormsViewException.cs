using System;

namespace ELVAZO.NetworkClient.WindowsFormsView
{
    /// <summary>
    /// An error of the Windows Forms view; always carries the error that caused it.
    /// </summary>
    public class WindowsFormsViewException : Exception
    {
        public WindowsFormsViewException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
