using ELVAZO.NetworkClient.Model;

namespace ELVAZO.NetworkClient.Events
{
    /// <summary>
    /// The server sent the characters an input field may hold (CS2).
    /// </summary>
    public class InvalidCharSetEventArgs : NetworkClientEventArgs
    {
        /// <summary>
        /// One entry per character code 0-255: true when the character is allowed.
        /// </summary>
        public bool[] ValidChars { get; set; }

        public InvalidCharSetEventArgs(bool[] validChars, SessionData sessionData) : base(sessionData)
        {
            ValidChars = validChars;
        }
    }

    /// <summary>
    /// The server asks how many records the container of the current screen shows (CTS); the
    /// handler fills ContainerSize.
    /// </summary>
    public class ContainerSizeRequestedEventArgs : NetworkClientEventArgs
    {
        public int ContainerSize { get; set; }

        public ContainerSizeRequestedEventArgs(SessionData sessionData) : base(sessionData)
        {
        }
    }

    /// <summary>
    /// The server asks for the extended index of the session (XIX); the handler fills
    /// ExtendedIndex.
    /// </summary>
    public class ExtendedIndexRequestedEventArgs : NetworkClientEventArgs
    {
        public string ExtendedIndex { get; set; }

        public ExtendedIndexRequestedEventArgs(SessionData sessionData) : base(sessionData)
        {
        }
    }
}
