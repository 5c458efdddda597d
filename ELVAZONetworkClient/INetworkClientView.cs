using System;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// Interface for a network client view.
    /// </summary>
    public interface INetworkClientView
    {
        /// <summary>
        /// Initializes the screen client.
        /// </summary>
        void Init(SessionData sessionData);

        /// <summary>
        /// Called to shut down the screen.
        /// </summary>
        void Uninit();

        /// <summary>
        /// Called to ask user for credentials.
        /// </summary>
        /// <param name="loginInformation">Login information to prefill the screen.</param>
        /// <param name="sessionData">Session data to get client information from.</param>
        /// <returns>Action the caller is supposed to take.</returns>
        ScreenAction RequestLoginData(LoginInformation loginInformation, SessionData sessionData);

        /// <summary>
        /// Hides the login screen.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        void HideLogin(SessionData sessionData);

        /// <summary>
        /// Prepare the screen for the first screen of a session.
        /// </summary>
        /// <param name="sessionData">Session data containing screen configurations.</param>
        void Setup(SessionData sessionData);

        /// <summary>
        /// Gets the container size which was calculated by the current screen configuration.
        /// </summary>
        int BuildScreenAndCalcContainerSize(SessionData sessionData);

        /// <summary>
        /// Activates a screen.
        /// </summary>
        /// <param name="sessionData">Session information.</param>
        ScreenAction RequestScreen(SessionData sessionData);

        /// <summary>
        /// Opens a modal dialog.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        /// <param name="screenDialog">Dialog to open.</param>
        ScreenAction ShowDialog(SessionData sessionData, ScreenDialog screenDialog);

        /// <summary>
        /// Shows current status.
        /// </summary>
        void ShowStatus(SessionData sessionData);

        /// <summary>
        /// For reporting of errors that happened on the server side.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        /// <param name="message">Message to display to the user.</param>
        void DisplayError(SessionData sessionData, string message);
    }
}
