/*
 * Starts the client in one of three modes chosen from the command-line arguments. The manager mode
 * runs a message loop between ResourceProvider setup and teardown. The update mode downloads an
 * installer and starts it. The normal mode wires a DUCPAdapter and a WindowsFormsView into a
 * NetworkClientController and runs it with parameters taken from the command line. A session that
 * fails is logged with handle counts and the last Win32 error, then shown in a message box built
 * from its exception chain.
 */
using ELVAZO.NetworkClient.Resources;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient
{
	internal static class Program
	{
		[DllImport("User32")]
		private static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

		private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static void Main(string[] args)
		{
			// Registered before anything else, so an exception unhandled on any thread later is
			// logged and shown by CurrentDomain_UnhandledException.
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

			Cursor.Current = Cursors.AppStarting;

			var exePath = Path.GetDirectoryName(Application.ExecutablePath);
			// Relative paths then resolve against the executable's folder, whatever folder the
			// client was started from.
			Directory.SetCurrentDirectory(exePath);

			logger.Key("VERSION {0} {1} v{2}", Application.ProductName, Application.CompanyName, Assembly.GetExecutingAssembly().GetName().Version.ToString());

			// /manager is tested before /update, so with both the manager runs; StartsWith also
			// matches longer arguments that begin the same way.
			if (args.Any(x => x.StartsWith("/manager")))
			{
				try
				{
					logger.Key("START MANAGER");
					logger.Client("Starte den Sessionmanager...");
					ResourceProvider.SetupManager();
					// Application.Run without a form blocks until Application.Exit is called; only
					// then is the manager torn down.
					Application.Run();

					ResourceProvider.DestroyManager();
					logger.Client("Der Sessionmanager wurde beendet.");
					logger.Key("END");
				}
				catch (Exception e)
				{
					logger.Error("Fehler im Manager, der Manager ist abgestürzt.", e);
				}
			}
			else if (args.Any(x => x.StartsWith("/update")))
			{
				logger.Key("START UPDATE");
				logger.Client("Starte ein Client Update...");
				// The version is the first argument after the first /update one that does not
				// itself start with /update. For example, "/update 3.2" gives "3.2", and with no
				// later argument it is null.
				var updateVersion = args.SkipWhile(x => !x.StartsWith("/update")).FirstOrDefault(x => !x.StartsWith("/update"));
				LoadUpdate(updateVersion);
				logger.Key("END");
			}
			else
			{
				logger.Key("START SESSION");
				var adapter = new DUCPAdapter.DUCPAdapter();
				var view = new WindowsFormsView.WindowsFormsView();
				var controller = new Controller.NetworkClientController
				{
					Adapter = adapter,
					View = view
				};

				try
				{
					var parameters = "";

					// A single URI-style argument loses its 7-character scheme prefix and has each
					// %20 turned into a blank; other escapes stay. For example, "elvazo:a%20b"
					// gives "a b".
					if (args.Length == 1 && args[0].StartsWith("elvazo:"))
					{
						parameters = args[0].Substring(7).Replace("%20", " ");
					}
					else
					{
						// Otherwise the raw command line is cut after the executable's name plus
						// one character (a closing quote or blank), then trimmed. Math.Min keeps
						// Substring in range when the name ends the line; if the name isn't found,
						// the whole line is kept.
						parameters = Environment.CommandLine;
						int exeIndex = parameters.IndexOf(AppDomain.CurrentDomain.FriendlyName, StringComparison.InvariantCultureIgnoreCase);
						if (exeIndex > -1)
						{
							parameters = parameters.Substring(Math.Min(parameters.Length, exeIndex + AppDomain.CurrentDomain.FriendlyName.Length + 1)).TrimStart();
						}
					}

					var ubidx = controller.StartProgram(parameters);

					if (!string.IsNullOrWhiteSpace(ubidx))
					{
						logger.DebugFormat("UBIDX beim beenden '{0}'.", ubidx);
						// Written to standard output, where the process that started the client
						// can read it.
						Console.Write(ubidx);
					}

					logger.Key("END");
				}
				catch (Exception exc)
				{
					Cursor.Current = Cursors.Default;
					logger.Error("ELVAZO Network Client", exc);
					// GetGuiResources is called only on NT platforms; flag 0 counts GDI objects
					// and flag 1 counts USER objects.
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					using (var proc = Process.GetCurrentProcess())
					{
						const int GR_GDIOBJECTS = 0;
						const int GR_USEROBJECTS = 1;

						int gdiObjects = GetGuiResources(proc.Handle, GR_GDIOBJECTS);
						int userObjects = GetGuiResources(proc.Handle, GR_USEROBJECTS);

						logger.ClientFormat("GDI-Handles: {0}, USER-Handles: {1}", gdiObjects, userObjects);
					}

					var win32LastError = Marshal.GetLastWin32Error();
					logger.ClientFormat("Last Win32 Error {0}, TerminalServerSession {1}", win32LastError, SystemInformation.TerminalServerSession);
					string Errortext = "";
					// View and certificate errors show their own message followed by the chain of
					// their inner exceptions; any other error gets a generic lead line followed by
					// its whole chain.
					if (exc is WindowsFormsView.WindowsFormsViewException)
					{
						Errortext = exc.Message + Environment.NewLine;
						Errortext += BuildMessageFromException(exc.InnerException);
					}
					else if (exc is Exceptions.CertificateFailedException)
					{
						Errortext = exc.Message + Environment.NewLine;
						Errortext += BuildMessageFromException(exc.InnerException);
					}
					else
					{
						Errortext = "In der Verarbeitung ist ein Fehler aufgetreten." + Environment.NewLine;
						Errortext += BuildMessageFromException(exc);
					}
					MessageBox.Show(Errortext, "ELVAZO Network Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var ex = e.ExceptionObject as Exception;
			if (ex != null)
			{
				logger.Error("ELVAZO Network Client, AppDomain_UnhandledException", ex);
				MessageBox.Show(ex.Message, "ELVAZO Network Client, AppDomain_UnhandledException", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				MessageBox.Show("Keine Exception vorhanden.", "ELVAZO Network Client, AppDomain_UnhandledException", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Recurses through InnerException and gives one line per exception, message first and type
		/// name in brackets. For example, an IOException "x" with no inner exception gives "x
		/// [IOException]" and a newline.
		/// </summary>
		private static string BuildMessageFromException(Exception exception)
		{
			string exceptionContent = string.Format("{1} [{0}]{2}", exception.GetType().Name, exception.Message, Environment.NewLine);
			if (exception.InnerException != null)
			{
				exceptionContent += BuildMessageFromException(exception.InnerException);
			}
			return exceptionContent;
		}

		/// <summary>
		/// Runs on its own thread with its own message loop, so the borderless form stays
		/// responsive while the download blocks LoadUpdate; the loop only ends when the process
		/// exits.
		/// </summary>
		private static void ShowUpdateProgressBar(object updateVersion)
		{
			Application.EnableVisualStyles();
			var progressForm = new Form();
			var pb = new WindowsFormsView.Progressbar.ucProgressbar();
			pb.Title = "ELVAZO Network Client .NET";
			pb.Message = string.Format("Das Update {0} wird geladen...", updateVersion);
			pb.Size = new System.Drawing.Size(540, 133);
			pb.Value = 0;
			pb.Maximum = 0;
			progressForm.BackColor = System.Drawing.Color.Black;
			progressForm.ClientSize = new System.Drawing.Size(542, 135);
			progressForm.Controls.Add(pb);
			progressForm.FormBorderStyle = FormBorderStyle.None;
			progressForm.Icon = new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(Program).Namespace + ".ELVAZO1.ico"));
			progressForm.StartPosition = FormStartPosition.CenterScreen;
			progressForm.Text = "ELVAZO Network Client";
			progressForm.Padding = new Padding(1);
			progressForm.UseWaitCursor = true;
			Application.Run(progressForm);
		}

		/// <summary>
		/// läd das Update und startet den msiexec
		/// </summary>
		/// <param name="updateVersion"></param>
		private static void LoadUpdate(object updateVersion)
		{
			try
			{
				var thr = new Thread(ShowUpdateProgressBar);
				thr.Start(updateVersion);

				// The old files in the temp folder are deleted and any earlier installer is
				// removed before the download.
				var setupFileName = Path.Combine(Environment.GetEnvironmentVariable("temp"), "ELVAZO", "ElvazoNetworkClientNET.msi");
				DirectoryHelper.DeleteFilesFromFolder(Path.Combine(Environment.GetEnvironmentVariable("temp"), "ELVAZO"), true);
				if (File.Exists(setupFileName)) File.Delete(setupFileName);

				using (WebClient wc = new WebClient())
				{
					// The host comes from the UpdateServer app setting, with a built-in default
					// when it is missing; the version becomes part of the path.
					wc.DownloadFile(
						"https://" + (System.Configuration.ConfigurationManager.AppSettings["UpdateServer"] ?? "www.client-updates.example") + "/telnonodotnet/versions/v" + updateVersion + "/ElvazoNetworkClientNET.msi",
						setupFileName);
				}

				// On Unix the file is handed to xdg-open; elsewhere it is started by its file
				// association. Environment.Exit then ends the process, the progress thread
				// included.
				Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + setupFileName + "\"") : new ProcessStartInfo(setupFileName));
				Environment.Exit(0);
			}
			catch (Exception exc)
			{
				// A failure also ends the process with exit code 0, the same as success.
				logger.Error("Fehler beim laden des Updates.", exc);
				MessageBox.Show("Fehler beim Laden des Updates.", "Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Environment.Exit(0);
			}
		}
	}
}
