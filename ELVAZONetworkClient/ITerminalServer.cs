using ELVAZO.NetworkClient.Events;
using ELVAZO.NetworkClient.Model;

using System;
using System.ServiceModel;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// Interface for a terminal server providing information about its location for a network client to connect.
    /// </summary>
    public interface ITerminalServer
    {
        /// <summary>
        /// Initialize the terminal server.
        /// </summary>
        void Init();

        /// <summary>
        /// Start a session with user credentials.
        /// </summary>
        /// <param name="LoginData">User credentials.</param>
        /// <returns>Result of login including a session token.</returns>
        SessionData StartSession(SessionData LoginData);

        /// <summary>
        /// Got answer for a server request.
        /// </summary>
        /// <param name="SessionData">Session Data containing the answer.</param>
        /// <returns>Answer from the server if available.</returns>
        SessionData GotAnswer(SessionData SessionData);
    }

    /// <summary>
    /// Interface for a network client view communicating with a dll terminal server.
    /// </summary>
    public interface ITerminalServerAPI
    {
        /// <summary>
        /// Wait for an answer from the server.
        /// </summary>
        /// <param name="SessionData">The session containing the answer.</param>
        /// <returns>The adapted answer matching the request.</returns>
        SessionData WaitForAnswer(SessionData SessionData);
    }

    /// <summary>
    /// Contract for the component that runs a session against a terminal server. Run receives the
    /// server to use, but Stop takes no argument, so an implementation has to keep whatever it
    /// needs in order to stop.
    /// </summary>
    public interface ITerminalServerAdapter
    {
        /// <summary>
        /// Run a session.
        /// </summary>
        /// <param name="TerminalServer">The calling view.</param>
        void Run(ITerminalServer TerminalServer);

        /// <summary>
        /// Stop the terminal server.
        /// </summary>
        void Stop();
    }

    /// <summary>
    /// Contract for a module that drives a session. Screen and message box requests go out through
    /// its events, and TerminalServerAPI is a settable property that the owner assigns.
    /// </summary>
    public interface ITerminalServerModule
    {
        /// <summary>
        /// Event raised to request a screen.
        /// </summary>
        event EventHandler<RequestScreenEventArgs> RequestScreenEvent;

        /// <summary>
        /// Event raised to request a message box.
        /// </summary>
        event EventHandler<NetworkClientEventArgs> RequestMessageBoxEvent;

        /// <summary>
        /// TerminalServer the event handler to handle server requests.
        /// </summary>
        ITerminalServerAPI TerminalServerAPI { get; set; }

        /// <summary>
        /// Starts a session with user credentials.
        /// </summary>
        /// <param name="SessionData">Session data including user provided credentials.</param>
        void StartSession(SessionData SessionData);
    }

    /// <summary>
    /// Interface for a network client view using HTTP and JSON.
    /// </summary>
    [ServiceContract]
    public interface ITerminalServerService
    {
        /// <summary>
        /// Perform a user login with the provided credentials.
        /// </summary>
        /// <param name="LoginData">The provided user credentials. Password field will be replaced with a hash if the login was successful.</param>
        /// <returns>Session data containing a session token on successful login.</returns>
        [OperationContract]
        SessionData PerformLogin(SessionData LoginData);

        /// <summary>
        /// Send an answer.
        /// </summary>
        /// <param name="SessionData">Session data containing the answer.</param>
        /// <returns>A server request matching the answer or an empty response.</returns>
        [OperationContract]
        SessionData SendAnswer(SessionData SessionData);
    }
}
