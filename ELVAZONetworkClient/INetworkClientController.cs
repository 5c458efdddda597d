using ELVAZO.NetworkClient.Events;
using ELVAZO.NetworkClient.Model;

using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.Model.Enums;
using System;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// Interface for a network controller. Announced by a <c>NetworkView</c>. Complemented by a <c>NetworkAdapter</c>.
    /// </summary>
    public interface INetworkClientController
    {
        /// <summary>
        /// The adapter which is connected with this controller.
        /// </summary>
        INetworkClientAdapter Adapter { get; set; }

        /// <summary>
        /// The view which is connected with this controller.
        /// </summary>
        INetworkClientView View { get; set; }

        /// <summary>
        /// Event that is triggered when the client is requested to close down.
        /// </summary>
        event EventHandler<NetworkClientEventArgs> Closing;

        /// <summary>
        /// Event that is thrown upon a successful login.
        /// </summary>
        event EventHandler<NetworkClientEventArgs> LoggedOn;

        /// <summary>
        /// Event that is thrown when a login is canceled.
        /// </summary>
        event EventHandler<NetworkClientEventArgs> LoginCanceled;

        /// <summary>
        /// Event that is thrown before sending input fields.
        /// </summary>
        event EventHandler<NetworkClientEventArgs> BeforeSendingFields;

        /// <summary>
        /// Event that is thrown before painting a screen.
        /// </summary>
        event EventHandler<NetworkClientEventArgs> BeforePaintingScreen;

        /// <summary>
        /// Calls the server to start a program.
        /// </summary>
        /// <param name="commandLine">The command line of the program to be run.</param>
        /// <returns>
        /// A single record of the requested index.
        /// For testing purposes.
        /// </returns>
        string StartProgram(string commandLine);

        /// <summary>
        /// Calls the server to start a program in a Dynamics fashion.
        /// </summary>
        /// <param name="pgmName">Program name.</param>
        /// <param name="startType">Program start type.</param>
        /// <param name="fstFkt">First function.</param>
        /// <returns>
        /// A single record of the requested index.
        /// For testing purposes.
        /// </returns>
        string StartProgramParm(string pgmName, ProgramStartType startType, byte fstFkt);

        /// <summary>
        /// Calls the server to start a program in a Dynamics fashion.
        /// </summary>
        /// <param name="pgmName">Program name.</param>
        /// <param name="startType">Program start type.</param>
        /// <param name="fstFkt">First function.</param>
        /// <param name="fixIndex">Fixed index.</param>
        /// <returns>
        /// A single record of the requested index.
        /// For testing purposes.
        /// </returns>
        string StartProgramParm(string pgmName, ProgramStartType startType, byte fstFkt, string fixIndex);
    }
}
