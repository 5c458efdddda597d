using ELVAZO.NetworkClient.Events;
using ELVAZO.NetworkClient.Model;

using System;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// Interface for a client to connect and communicate to the server.
    /// Can be implemented by connecting to the client through the Dynamics server, by using a plugin dll directly connected with a Dynamics server or by using HTTP(S).
    /// </summary>
    public interface INetworkClientAdapter
    {
        /// <summary>
        /// Every event here carries a NetworkClientEventArgs or a subclass of it, so each handler
        /// can always reach the session through SessionData.
        /// </summary>
        event EventHandler<InvalidCharSetEventArgs> InvalidCharSetEvent;
        event EventHandler<ContainerSizeRequestedEventArgs> ContainerSizeRequestedEvent;
        event EventHandler<ExtendedIndexRequestedEventArgs> ExtendedIndexRequestedEvent;
        event EventHandler<RequestScreenEventArgs> RequestScreenEvent;
        event EventHandler<NetworkClientEventArgs> ShowStatusEvent;
        event EventHandler<NetworkClientEventArgs> LoggedOn;
        event EventHandler<NetworkClientEventArgs> ExecuteCommand;
        event EventHandler<NetworkClientEventArgs> ClearRememberedLogin;
        event EventHandler<NetworkClientEventArgs> PolicyReceived;
        event EventHandler<ReplaceVarsEventArgs> ReplaceVars;
        event EventHandler<NetworkClientEventArgs> FileDownloadStarted;
        event EventHandler<NetworkClientEventArgs> FileDownloadRecordReceived;
        event EventHandler<FileDownloadCompletedEventArgs> FileDownloadCompleted;
        event EventHandler<CreateShellLinkEventArgs> CreateShellLink;
        event EventHandler<NetworkClientEventArgs> SaveConfig;
        event EventHandler<BinaryFileLoadedEventArgs> BinaryFileLoaded;
        /// <summary>
        /// Unlike most of these events, the handler is expected to fill in the argument's
        /// BinaryStream rather than only read values from it.
        /// </summary>
        event EventHandler<BinaryFileRequestedEventArgs> BinaryFileRequested;
        event EventHandler<FileCopyRequestedEventArgs> FileCopyRequestedEvent;
        event EventHandler<ArchiveRequestEventArgs> ArchiveRequest;
        event EventHandler<ClearFolderEventArgs> ClearFolder;

        /// <summary>
        /// Run terminal server.
        /// </summary>
        void RunTerminalServerSession(SessionData sessionData);
    }
}
