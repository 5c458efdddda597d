/*
 * Runs one terminal session per StartProgram call. The command line gives the session data, the
 * view is asked for any missing login data, the chosen configuration is saved, and the adapter
 * runs the session while the handlers here answer its events. The handlers are attached only for
 * that run and turn the adapter's requests into view calls or ResourceProvider work on the PC:
 * screens, list downloads converted to target files, delayed downloads, uploads with GalsaVan
 * conversion and file copies. A running list download keeps its writer and file in fields from its
 * start event to its completion event.
 */
using ELVAZO.NetworkClient.Events;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.Model.Enums;
using ELVAZO.NetworkClient.Resources;
using System;
using System.Linq;
using System.Reflection;

namespace ELVAZO.NetworkClient.Controller
{
	/// <summary>
	/// Joins adapter and view: starts the session from the command line and answers the adapter's events.
	/// </summary>
	public class NetworkClientController : INetworkClientController
	{
		/// <summary>
		/// One logger for the whole class, named after the declaring type found through reflection.
		/// </summary>
		private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public INetworkClientAdapter Adapter { get; set; }

		public INetworkClientView View { get; set; }

		public event EventHandler<NetworkClientEventArgs> Closing;
		public event EventHandler<NetworkClientEventArgs> LoggedOn;
		public event EventHandler<NetworkClientEventArgs> LoginCanceled;
		public event EventHandler<NetworkClientEventArgs> BeforeSendingFields;
		public event EventHandler<NetworkClientEventArgs> BeforePaintingScreen;

		/// <summary>
		/// Returns null when the login is cancelled; otherwise it returns the session's
		/// TerminatingUBIDX once the session has ended.
		/// </summary>
		public string StartProgram(string commandLine)
		{
			logger.DebugFormat("Befehlszeile '{0}'", commandLine);
			var sessionData = ResourceProvider.ParseCommandLine(commandLine);
			var loginInformation = ResourceProvider.AssembleLoginInformation();
			// A configuration named on the command line is looked up case-insensitively among the
			// saved ones. If none matches, ConfigClient stays null and the login prompt below
			// comes up.
			if (sessionData.ConfigClient == null && !string.IsNullOrEmpty(sessionData.LoginConfig))
			{
				sessionData.ConfigClient = loginInformation.Configurations.FirstOrDefault(x => string.Equals(x.Name, sessionData.LoginConfig, StringComparison.InvariantCultureIgnoreCase));
			}

			// Init runs before the try, so Uninit runs only once Init has returned, and then on
			// every path, including a cancelled login and an exception.
			View.Init(sessionData);
			try
			{
				// The prompt is shown when forced, or when anything needed to connect is missing:
				// a configuration with an address and a non-zero port, a user id, and either a
				// password or a session token.
				if (sessionData.LoginAlwaysPrompt || sessionData.ConfigClient == null || string.IsNullOrEmpty(sessionData.ConfigClient.ServerAddress) || sessionData.ConfigClient.Port == 0
					|| string.IsNullOrEmpty(sessionData.LoginUserId) || (string.IsNullOrEmpty(sessionData.LoginPassword) && string.IsNullOrEmpty(sessionData.SessionToken)))
				{
					// Only an ExitAction cancels; any other action goes on. From here ConfigClient
					// is dereferenced, so the view must leave it set.
					if (View.RequestLoginData(loginInformation, sessionData) is ExitAction)
					{
						logger.Client("Die Anmeldung wurde abgebrochen.");
						LoginCanceled?.Invoke(this, new NetworkClientEventArgs(sessionData));
						return null;
					}
				}

				sessionData.LoginLicenseKey = ResourceProvider.GetLicenseKey();
				sessionData.ConfigClient.LastUsedDate = DateTime.Now;
				loginInformation.LastUsedConfiguration = sessionData.ConfigClient;
				// Adding only when absent keeps repeated starts with the same configuration from
				// listing it twice.
				if (!loginInformation.Configurations.Contains(sessionData.ConfigClient))
				{
					loginInformation.Configurations.Add(sessionData.ConfigClient);
				}
				ResourceProvider.SaveLoginInformation(loginInformation);
				ResourceProvider.RegisterInstance(sessionData);

				// Attached just for this run, and detached in the finally even if the session
				// throws, so a reused adapter never calls these handlers twice.
				Subscribe(Adapter);
				try
				{
					Adapter.RunTerminalServerSession(sessionData);
				}
				finally
				{
					Unsubscribe(Adapter);
				}
				// Raised only when the session returns normally; after an exception only
				// View.Uninit runs.
				Closing?.Invoke(this, new NetworkClientEventArgs(sessionData));
				return sessionData.TerminatingUBIDX;
			}
			finally
			{
				View.Uninit();
			}
		}

		public string StartProgramParm(string pgmName, ProgramStartType startType, byte fstFkt)
		{
			return StartProgramParm(pgmName, startType, fstFkt, "");
		}

		/// <summary>
		/// For example, pgmName "ABC", a start type with the value 1 and fstFkt 2 give "ABC"
		/// brought to 10 characters by PadExactRight, followed by "-120". A non-empty fixIndex adds
		/// "-", the index brought to 28 characters and a closing "-".
		/// </summary>
		public string StartProgramParm(string pgmName, ProgramStartType startType, byte fstFkt, string fixIndex)
		{
			// Same layout as a program id on the command line: PPPPPPPPPP-FLR[-index]
			return StartProgram(string.Format("{0}-{1}{2}0{3}", pgmName.PadExactRight(10), (int)startType, fstFkt, string.IsNullOrEmpty(fixIndex) ? "" : "-" + fixIndex.PadExactRight(28) + "-"));
		}

		/// <summary>
		/// Must list the same handlers as Unsubscribe; a handler added here only would stay
		/// attached to the adapter after the run.
		/// </summary>
		private void Subscribe(INetworkClientAdapter adapter)
		{
			adapter.LoggedOn += Adapter_LoggedOn;
			adapter.RequestScreenEvent += Adapter_RequestScreenEvent;
			adapter.ShowStatusEvent += Adapter_ShowStatusEvent;
			adapter.InvalidCharSetEvent += Adapter_InvalidCharSetEvent;
			adapter.ContainerSizeRequestedEvent += Adapter_ContainerSizeRequestedEvent;
			adapter.ExtendedIndexRequestedEvent += Adapter_ExtendedIndexRequestedEvent;
			adapter.PolicyReceived += Adapter_PolicyReceived;
			adapter.ClearRememberedLogin += Adapter_ClearRememberedLogin;
			adapter.SaveConfig += Adapter_SaveConfig;
			adapter.ExecuteCommand += Adapter_ExecuteCommand;
			adapter.ReplaceVars += Adapter_ReplaceVars;
			adapter.FileDownloadStarted += Adapter_FileDownloadStarted;
			adapter.FileDownloadRecordReceived += Adapter_FileDownloadRecordReceived;
			adapter.FileDownloadCompleted += Adapter_FileDownloadCompleted;
			adapter.CreateShellLink += Adapter_CreateShellLink;
			adapter.ClearFolder += Adapter_ClearFolder;
			adapter.ArchiveRequest += Adapter_ArchiveRequest;
			adapter.BinaryFileLoaded += Adapter_BinaryFileLoaded;
			adapter.BinaryFileRequested += Adapter_BinaryFileRequested;
			adapter.FileCopyRequestedEvent += Adapter_FileCopyRequestedEvent;
		}

		private void Unsubscribe(INetworkClientAdapter adapter)
		{
			adapter.LoggedOn -= Adapter_LoggedOn;
			adapter.RequestScreenEvent -= Adapter_RequestScreenEvent;
			adapter.ShowStatusEvent -= Adapter_ShowStatusEvent;
			adapter.InvalidCharSetEvent -= Adapter_InvalidCharSetEvent;
			adapter.ContainerSizeRequestedEvent -= Adapter_ContainerSizeRequestedEvent;
			adapter.ExtendedIndexRequestedEvent -= Adapter_ExtendedIndexRequestedEvent;
			adapter.PolicyReceived -= Adapter_PolicyReceived;
			adapter.ClearRememberedLogin -= Adapter_ClearRememberedLogin;
			adapter.SaveConfig -= Adapter_SaveConfig;
			adapter.ExecuteCommand -= Adapter_ExecuteCommand;
			adapter.ReplaceVars -= Adapter_ReplaceVars;
			adapter.FileDownloadStarted -= Adapter_FileDownloadStarted;
			adapter.FileDownloadRecordReceived -= Adapter_FileDownloadRecordReceived;
			adapter.FileDownloadCompleted -= Adapter_FileDownloadCompleted;
			adapter.CreateShellLink -= Adapter_CreateShellLink;
			adapter.ClearFolder -= Adapter_ClearFolder;
			adapter.ArchiveRequest -= Adapter_ArchiveRequest;
			adapter.BinaryFileLoaded -= Adapter_BinaryFileLoaded;
			adapter.BinaryFileRequested -= Adapter_BinaryFileRequested;
			adapter.FileCopyRequestedEvent -= Adapter_FileCopyRequestedEvent;
		}

		/// <summary>
		/// The login view is hidden before the session's view is set up, and outside listeners hear
		/// of the login last.
		/// </summary>
		private void Adapter_LoggedOn(object sender, NetworkClientEventArgs e)
		{
			logger.ClientFormat("Angemeldet an {0} als {1}.", e.SessionData.ConfigClient, e.SessionData.LoginUserId);
			View.HideLogin(e.SessionData);
			View.Setup(e.SessionData);
			LoggedOn?.Invoke(this, e);
		}

		private void Adapter_RequestScreenEvent(object sender, RequestScreenEventArgs e)
		{
			if (e.CanRetrieveAdditionalData && !string.IsNullOrEmpty(e.SessionData.DelayedDownload))
			{
				// A file the server announced with CMD DOWNLOAD… is fetched (FIL) into the session's temp folder before the screen shows.
				e.Action = new LoadBinaryFileAction { FileName = e.SessionData.DelayedDownload, TargetStream = System.IO.File.Create(System.IO.Path.Combine(ResourceProvider.GetSessionTempDir(e.SessionData), System.IO.Path.GetFileName(e.SessionData.DelayedDownload))) };
				// Returning here leaves the screen unshown for this request. DelayedDownload stays
				// set until Adapter_BinaryFileLoaded clears it, so each such request until then
				// asks for the file. File.Create overwrites an earlier copy of the same name.
				return;
			}
			var ncm = e.SessionData.LoginNcm;
			var screen = e.SessionData.Screens.LastOrDefault();
			if (ncm != null && screen != null && screen.ProgramName == ncm.ProgramName && screen.MaskName == ncm.MaskName)
			{
				// The .ncm file's values go into its mask once, at its first showing, as if the user had typed them.
				e.SessionData.LoginNcm = null;
				// Only fields whose names the ncm holds are set; the others keep their data.
				foreach (var field in screen.FlatFieldList.Where(x => ncm.FieldData.ContainsKey(x.Name)))
				{
					field.Data = ncm.FieldData[field.Name];
				}
			}
			// Listeners can change the screen before the view shows it, and after the view returns
			// they can see and change the action in e.
			BeforePaintingScreen?.Invoke(this, e);
			e.Action = View.RequestScreen(e.SessionData);
			BeforeSendingFields?.Invoke(this, e);
		}

		private void Adapter_ShowStatusEvent(object sender, NetworkClientEventArgs e)
		{
			View.ShowStatus(e.SessionData);
		}

		private void Adapter_InvalidCharSetEvent(object sender, InvalidCharSetEventArgs e)
		{
			ResourceProvider.SaveInvalidCharSetMask(e.SessionData, e.ValidChars);
		}

		private void Adapter_ContainerSizeRequestedEvent(object sender, ContainerSizeRequestedEventArgs e)
		{
			e.ContainerSize = View.BuildScreenAndCalcContainerSize(e.SessionData);
		}

		private void Adapter_ExtendedIndexRequestedEvent(object sender, ExtendedIndexRequestedEventArgs e)
		{
			e.ExtendedIndex = e.SessionData.ExtendedIndex;
		}

		private void Adapter_PolicyReceived(object sender, NetworkClientEventArgs e)
		{
			// The policy is handed over as an array copy of its current contents.
			ResourceProvider.WritePolicy(e.SessionData, e.SessionData.Policy.ToArray());
		}

		private void Adapter_ClearRememberedLogin(object sender, NetworkClientEventArgs e)
		{
			ResourceProvider.ClearRememberedLogin(e.SessionData);
		}

		private void Adapter_SaveConfig(object sender, NetworkClientEventArgs e)
		{
			ResourceProvider.VB6WriteOSPConfig(e.SessionData);
		}

		// The command and file requests of the server are done on the PC by their own handlers.

		private void Adapter_ExecuteCommand(object sender, NetworkClientEventArgs e)
		{
			ResourceProvider.ExecuteCommand(e.SessionData, e.SessionData.Command);
		}

		private void Adapter_ReplaceVars(object sender, ReplaceVarsEventArgs e)
		{
			e.TargetString = ResourceProvider.ReplaceVariables(e.SessionData, e.SourceString);
		}

		// The file the host's lines of the running download are gathered in, from PCA to PCE.
		private string downloadFile;
		/// <summary>
		/// Shared by the three download handlers, which must come in the order start, records,
		/// completion; a record before a start finds no writer.
		/// </summary>
		private System.IO.StreamWriter downloadWriter;

		private void Adapter_FileDownloadStarted(object sender, NetworkClientEventArgs e)
		{
			// The host's lines are gathered in the session's temp folder as FileMaker reads them (Windows ANSI).
			downloadFile = System.IO.Path.Combine(ResourceProvider.GetSessionTempDir(e.SessionData), "PCDownload.txt");
			// false overwrites a PCDownload.txt left over from an earlier download.
			downloadWriter = new System.IO.StreamWriter(downloadFile, false, System.Text.Encoding.GetEncoding(1252));
			// The start event's data is the first line. The format test on completion skips it.
			downloadWriter.WriteLine(e.SessionData.FileDownloadData);
		}

		private void Adapter_FileDownloadRecordReceived(object sender, NetworkClientEventArgs e)
		{
			downloadWriter.WriteLine(e.SessionData.FileDownloadData);
		}

		private void Adapter_FileDownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
		{
			// Closing the writer flushes the last lines before the file is read again below.
			downloadWriter.Dispose();
			var sourceFile = downloadFile;
			var targetFile = e.FileDownloadParameter.Zieldatei;
			// The target file's extension names the format (CSV, XLSX, ...); without a target the user chooses file and format.
			var fileType = string.IsNullOrWhiteSpace(targetFile) ? null : System.IO.Path.GetExtension(targetFile).TrimStart('.');
			if (fileType == null)
			{
				// In the same order as the dialog's filter entries, so the 1-based FilterIndex
				// minus one picks the type. Both .csv entries map to different types, CSV and
				// CSVC.
				var fileTypes = new[] { "CSV", "CSVC", "XLSX", "ACCDB", "XML", "TXT", "PRN", "DAT" };
				var presentationConfig = e.SessionData.ConfigClient.PresentationConfig ?? new ConfigPresentation();
				using (var dialog = new System.Windows.Forms.SaveFileDialog())
				{
					dialog.Title = e.FileDownloadParameter.ProgrammName + " " + e.FileDownloadParameter.Listenvariante;
					dialog.Filter = "CSV (Semikolon)|*.csv|CSV (Komma)|*.csv|Excel|*.xlsx|Access|*.accdb|XML|*.xml|Text|*.txt|Druckliste|*.prn|Feste Feldlängen|*.dat";
					// The 0-based stored index is turned into the dialog's 1-based one, so a
					// stored 0 selects the first filter.
					dialog.FilterIndex = presentationConfig.LastUsedFileMakerFilterIndex + 1;
					dialog.InitialDirectory = presentationConfig.LastUsedFileMakerPath;
					// On cancel nothing is converted and the last-used index and path stay as they
					// were.
					if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					{
						return;
					}
					targetFile = dialog.FileName;
					fileType = fileTypes[dialog.FilterIndex - 1];
					presentationConfig.LastUsedFileMakerFilterIndex = dialog.FilterIndex - 1;
					presentationConfig.LastUsedFileMakerPath = System.IO.Path.GetDirectoryName(targetFile);
				}
			}
			using (FileMaker.ITargetFile target = FileMaker.TargetFileFactory.GetInstance(fileType))
			{
				target.Init(targetFile, e.FileDownloadParameter.ProgrammName, e.FileDownloadParameter.Listenvariante);
				// Records with tabs inside are tab-separated (variable), the others fixed-width.
				if (System.IO.File.ReadLines(sourceFile, System.Text.Encoding.GetEncoding(1252)).Skip(1).Any(x => x.Length > 4 && x.Substring(4).TrimEnd('\t').Contains('\t')))
				{
					FileMaker.FileConverter.ConvertFileVariable(sourceFile, target);
				}
				else
				{
					FileMaker.FileConverter.ConvertFile(sourceFile, target);
				}
			}
		}

		private void Adapter_CreateShellLink(object sender, CreateShellLinkEventArgs e)
		{
			ResourceProvider.CreateMultimediaShellLink(e.SessionData, e.FileName);
		}

		private void Adapter_ClearFolder(object sender, ClearFolderEventArgs e)
		{
			ResourceProvider.ClearMultimediaFolder(e.SessionData);
		}

		private void Adapter_ArchiveRequest(object sender, ArchiveRequestEventArgs e)
		{
			ResourceProvider.VB6SendArchiveRequest(e.ArchiveRequest);
		}

		private void Adapter_BinaryFileLoaded(object sender, BinaryFileLoadedEventArgs e)
		{
			// Any other loaded file is left alone here.
			if (e.FileName == e.SessionData.DelayedDownload)
			{
				// The delayed download is opened, printed, or (DOWNLOADPROMPT) saved where the user chooses.
				var file = System.IO.Path.Combine(ResourceProvider.GetSessionTempDir(e.SessionData), System.IO.Path.GetFileName(e.FileName));
				var action = e.SessionData.DelayedDownloadAction;
				// Cleared before acting, so Adapter_RequestScreenEvent doesn't fetch the file
				// again even if the dialog or command below throws.
				e.SessionData.DelayedDownload = null;
				e.SessionData.DelayedDownloadAction = DelayedDownloadAction.None;
				if (action == DelayedDownloadAction.Prompt)
				{
					using (var dialog = new System.Windows.Forms.SaveFileDialog { FileName = System.IO.Path.GetFileName(file) })
					{
						if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						{
							// true overwrites a file of the same name at the chosen place.
							System.IO.File.Copy(file, dialog.FileName, true);
						}
					}
				}
				else
				{
					// Any action other than Prompt and Print, None included, runs as START, for
					// example "START " followed by the full temp path.
					ResourceProvider.ExecuteCommand(e.SessionData, (action == DelayedDownloadAction.Print ? "PRINT " : "START ") + file);
				}
			}
		}

		private void Adapter_BinaryFileRequested(object sender, BinaryFileRequestedEventArgs e)
		{
			var fileName = e.FileName;
			if (e.Convert == ImportConvertMode.PlusLayout)
			{
				// GalsaVan writes one file per section of the layout DIASPLUS.TXT (in its own folder) into a work folder; they go to the server one after another.
				var workDir = ResourceProvider.CreateTempWorkingDir(e.SessionData, DateTime.Now);
				ResourceProvider.CallGalsaVan("PLUS DIASPLUS.TXT \"" + fileName + "\" \"" + workDir + "\"");
				var converted = new System.IO.MemoryStream();
				// The section files are joined in file-name order into one stream.
				foreach (var file in System.IO.Directory.GetFiles(workDir).OrderBy(x => x))
				{
					using (var stream = ResourceProvider.LoadLocalFileStream(file))
					{
						stream.CopyTo(converted);
					}
				}
				// Rewound so that the reader starts at the first byte rather than at the end of
				// the copied data.
				converted.Position = 0;
				e.BinaryStream = converted;
				return;
			}
			if (e.Convert == ImportConvertMode.MsExcelToXml)
			{
				// GalsaVan writes the sheet named in its configuration MsExcelToXml.xml (in its own folder) as XML beside the workbook.
				ResourceProvider.CallGalsaVan("MSEXCELTOXML \"" + fileName + "\" MsExcelToXml.xml");
				// For example, "C:\data\book.xlsx" becomes "C:\data\book.xml", the file GalsaVan
				// wrote and the one sent.
				fileName = System.IO.Path.ChangeExtension(fileName, ".xml");
			}
			// Files with no conversion, and the XML from the branch above, are loaded as they are.
			e.BinaryStream = ResourceProvider.LoadLocalFileStream(fileName);
		}

		private void Adapter_FileCopyRequestedEvent(object sender, FileCopyRequestedEventArgs e)
		{
			var destination = e.DestinationFile;
			if (System.IO.File.Exists(destination) && e.Mode == FileCopyMode.CreateUniqueFileName)
			{
				// "name (1).ext", "name (2).ext", ... the first that does not exist yet
				for (int i = 1; System.IO.File.Exists(destination); i++)
				{
					// Each candidate is built from the original name, so the numbers don't pile
					// up: "a.txt" becomes "a (1).txt", then "a (2).txt", never "a (1) (1).txt".
					destination = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(e.DestinationFile), System.IO.Path.GetFileNameWithoutExtension(e.DestinationFile) + " (" + i + ")" + System.IO.Path.GetExtension(e.DestinationFile));
				}
			}
			// In KeepExisting mode an existing file is neither overwritten nor copied; in every
			// other case the copy overwrites it.
			if (!System.IO.File.Exists(destination) || e.Mode != FileCopyMode.KeepExisting)
			{
				System.IO.File.Copy(e.SourceFile, destination, true);
			}
			// Tells the caller the name actually used, which differs from DestinationFile only
			// after a unique name was chosen.
			e.DestinationFileName = destination;
		}
	}
}
