using ELVAZO.NetworkClient.Model;
using System;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// Interface for the browser host providing hwnd and session handles.
    /// </summary>
    public interface IBrowserHost
    {
        /// <summary>
        /// Create the browser session.
        /// </summary>
        /// <param name="sessionData">The session data for the session to create.</param>
        /// <returns>Handle for the session created.</returns>
        IntPtr CreateSession(SessionData sessionData);

        /// <summary>
        /// Update an existing session.
        /// </summary>
        /// <param name="sessionData">The session data for the session to update.</param>
        void UpdateSession(SessionData sessionData);

        /// <summary>
        /// Deletes an existing session.
        /// </summary>
        /// <param name="sessionData">The session data for the session to destroy.</param>
        void DestroySession(SessionData sessionData);
    }
}
