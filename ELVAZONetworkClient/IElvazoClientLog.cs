using System;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// Logger of the client. Key and Network lines make up the session log that the debug viewer
    /// reads.
    /// </summary>
    public interface IElvazoClientLog
    {
        void Debug(string message);

        void DebugFormat(string format, params object[] args);

        void DebugException(Exception exception, string message);

        void DebugFormatException(Exception exception, string format, params object[] args);

        /// <summary>
        /// Marks a step of the session (START SESSION, TIME SEND, SCREEN x, END...).
        /// </summary>
        void Key(string format, params object[] args);

        /// <summary>
        /// A message about what the client does.
        /// </summary>
        void Client(string message);

        void ClientFormat(string format, params object[] args);

        void Error(string message, Exception exception = null);

        /// <summary>
        /// A line exchanged with the server: received ("R: ") or sent ("S: ").
        /// </summary>
        void Network(bool received, string line);
    }
}
