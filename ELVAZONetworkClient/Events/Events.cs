using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.Model.Enums;
using System.IO;

namespace ELVAZO.NetworkClient.Events
{
    /// <summary>
    /// Event arguments related to events that are created from the binary structure (UnityClient).
    /// </summary>
    public class BinaryFileLoadedEventArgs : NetworkClientEventArgs
    {
        /// <summary>
        /// File name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="sessionData">Session data.</param>
        public BinaryFileLoadedEventArgs(string fileName, SessionData sessionData) : base(sessionData)
        {
            // The name is stored exactly as passed, with no null or empty check, so handlers must
            // accept whatever the raiser supplied.
            FileName = fileName;
        }
    }

    /// <summary>
    /// Event arguments related to events that are created from the binary structure (UnityClient).
    /// </summary>
    public class BinaryFileRequestedEventArgs : NetworkClientEventArgs
    {
        /// <summary>
        /// File name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// File conversion mode.
        /// </summary>
        public ImportConvertMode Convert { get; set; }

        /// <summary>
        /// Binary stream.
        /// </summary>
        public Stream BinaryStream { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="convert">Conversion.</param>
        /// <param name="sessionData">Session data.</param>
        public BinaryFileRequestedEventArgs(string fileName, ImportConvertMode convert, SessionData sessionData)
            : base(sessionData)
        {
            // BinaryStream is not set here and stays null until someone assigns it, so a handler
            // that supplies the file content has to set it itself.
            FileName = fileName;
            // ImportConvertMode.None is 0 and means a plain binary transfer. An unset or default
            // value therefore asks for no conversion.
            Convert = convert;
        }
    }

    /// <summary>
    /// Event arguments related to events that are created from the archive request structure (UnityClient).
    /// </summary>
    public class ArchiveRequestEventArgs : NetworkClientEventArgs
    {
        /// <summary>
        /// Archive Info.
        /// </summary>
        public ArchiveRequest ArchiveRequest { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sessionData">Session Data.</param>
        /// <param name="archiveRequest">Archive Info.</param>
        public ArchiveRequestEventArgs(SessionData sessionData, ArchiveRequest archiveRequest)
            : base(sessionData)
        {
            // The request object is kept as the same reference, so changes a handler makes to it
            // are seen by everyone else who holds that object.
            ArchiveRequest = archiveRequest;
        }
    }

    /// <summary>
    /// Event arguments related to events that are created from the clear folder structure (UnityClient).
    /// </summary>
    public class ClearFolderEventArgs : NetworkClientEventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        public ClearFolderEventArgs(SessionData sessionData)
            : base(sessionData)
        {
        }
    }

    /// <summary>
    /// Event arguments related to events that are created from the copy file structure (UnityClient).
    /// </summary>
    public class FileCopyRequestedEventArgs : NetworkClientEventArgs
    {
        /// <summary>
        /// Source file path.
        /// </summary>
        public string SourceFile { get; set; }

        /// <summary>
        /// Destination file path.
        /// </summary>
        public string DestinationFile { get; set; }

        /// <summary>
        /// Copy mode.
        /// </summary>
        public FileCopyMode Mode { get; set; }

        /// <summary>
        /// Destination file name.
        /// </summary>
        public string DestinationFileName { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        public FileCopyRequestedEventArgs(SessionData sessionData)
            : base(sessionData)
        {
        }
    }

    /// <summary>
    /// Event arguments related to events that are created from the create shell link structure (UnityClient).
    /// </summary>
    public class CreateShellLinkEventArgs : NetworkClientEventArgs
    {
        /// <summary>
        /// File name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        public CreateShellLinkEventArgs(SessionData sessionData)
            : base(sessionData)
        {
        }
    }

    /// <summary>
    /// Event arguments related to events that are created from the replace vars structure (UnityClient).
    /// </summary>
    public class ReplaceVarsEventArgs : NetworkClientEventArgs
    {
        /// <summary>
        /// Source string.
        /// </summary>
        public string SourceString { get; set; }

        /// <summary>
        /// Target string.
        /// </summary>
        public string TargetString { get; set; }

        /// <summary>
        /// Current record.
        /// </summary>
        public ScreenRecord CurrentRecord { get; set; }

        /// <summary>
        /// Current screen.
        /// </summary>
        public ScreenStructure CurrentScreen { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        public ReplaceVarsEventArgs(SessionData sessionData)
            : base(sessionData)
        {
        }
    }

    /// <summary>
    /// Event arguments related to file download processes to be completed.
    /// </summary>
    public class FileDownloadCompletedEventArgs : NetworkClientEventArgs
    {
        /// <summary>
        /// The obtained file download parameter.
        /// </summary>
        public FileDownloadParameter FileDownloadParameter { get; set; }

        /// <summary>
        /// Event arguments related to file download processes to be completed.
        /// </summary>
        /// <param name="fileDownloadParameter">The obtained file download parameter.</param>
        /// <param name="sessionData">The session data.</param>
        public FileDownloadCompletedEventArgs(FileDownloadParameter fileDownloadParameter, SessionData sessionData)
            : base(sessionData)
        {
            // The parameter is stored as is. A null value reaches handlers unchanged.
            FileDownloadParameter = fileDownloadParameter;
        }
    }

    /// <summary>
    /// Generic event arguments with a single <c>SessionData</c> parameter.
    /// </summary>
    public class NetworkClientEventArgs : System.EventArgs
    {
        /// <summary>
        /// Session data.
        /// </summary>
        public SessionData SessionData { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        public NetworkClientEventArgs(SessionData sessionData)
        {
            // Every event argument in this file passes through this constructor. SessionData has a
            // public setter, so any handler can replace it after construction.
            SessionData = sessionData;
        }
    }

    /// <summary>
    /// Event arguments related to screen requests.
    /// </summary>
    public class RequestScreenEventArgs : NetworkClientEventArgs
    {
        /// <summary>
        /// Action.
        /// </summary>
        public ScreenAction Action { get; set; }

        /// <summary>
        /// Whether session handler can request a screen with current screen fields transferred or only the current index and record position.
        /// </summary>
        public bool CanRetrieveAdditionalData { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        public RequestScreenEventArgs(SessionData sessionData) : base(sessionData)
        {
        }
    }
}
