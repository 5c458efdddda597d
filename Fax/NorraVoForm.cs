using System;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ELVAZO.NetworkClient.Fax
{
    /// <summary>
    /// This form makes the sending of a NorraVo comfortable and takes
    /// care for the communication with the Microsoft Fax process.
    /// </summary>
    public partial class NorraVoForm : Form
    {
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // Status variables
        private NorraVoStatus jobStatusMonitor = null;
        /// <summary>
        /// Written by the worker thread and read in RunWorkerCompleted after the worker has
        /// finished.
        /// </summary>
        private string faxServer = "";
        /// <summary>
        /// Empty means no printer name was found, and the console stays unavailable.
        /// </summary>
        private string faxPrinter = "";

        /// <summary>
        /// Init this form.
        /// </summary>
        /// <param name="args">Call arguments.</param>
        public NorraVoForm(string[] args)
        {
            // Init GUI.
            InitializeComponent();

            // Fax icon
            IconSet icoSet = new IconSet(Assembly.GetExecutingAssembly().
                GetManifestResourceStream(
                    string.Format("{0}.{1}",
                    typeof(NorraVoForm).Namespace, "Fax.ico")));
            // 128 matches the 128x128 PictureBox.
            pictureBox1.Image = icoSet.GetIconBySize(128).ToBitmap();

            // Send fax.
            bwSendFax.RunWorkerAsync(args);
        }

        /// <summary>
        /// Close button was pressed by the user.
        /// If the background worker is left over then the fax will be canceled.
        /// Within background worker completed event the form will be closed 
        /// and the background status monitoring of the fax process is also canceled.
        /// </summary>
        /// <param name="sender">Sender control.</param>
        /// <param name="e">Event args.</param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // IsBusy stays true until RunWorkerCompleted has run. CancelAsync only sets a flag
            // that DoWork polls. The button stays disabled until the completed handler enables it
            // again.
            if (bwSendFax.IsBusy)
            {
                logger.DebugFormat("Die Aufgabe des Faxversands ist noch im Gange und wird abgebrochen...");
                bwSendFax.CancelAsync();
                btnClose.Enabled = false;
            }
            else
            {
                logger.DebugFormat("Die Aufgabe des Faxversands ist bereits erfolgt, die Überwachung des Versandstatuses wird abgebrochen...");
                // Closing raises FormClosing, which disposes the job status monitor.
                this.Close();
            }
        }

        /// <summary>
        /// Send the fax to interop and call windows fax send process. This process can
        /// take a while... Establishing the communication with Interop is fast. So take
        /// care isn't canceled by the user AFTER the Fax server is called!
        /// </summary>
        /// <param name="sender">Sender control.</param>
        /// <param name="e">Event args.</param>
        private void bwSendFax_DoWork(object sender, DoWorkEventArgs e)
        {
            bwSendFax.ReportProgress(0, "Die Faxinformationen werden vom System geladen...");

            // Get app arguments (defined within ELVAZO.Operations it may contain 
            // files (prn and fps) and other values.
            string[] args = (string[])e.Argument;
            string server = args[0];
            string file = args[1];  // norravo parameter xml

            // Create a temporary file for the fax body.
            string tempFile = System.IO.Path.GetTempFileName();
            // GetTempFileName creates an empty file to reserve a unique name. It is deleted, and
            // only the name plus the ".norravodoc" extension is used for the download.
            System.IO.File.Delete(tempFile);
            tempFile += ".norravodoc";

            // Load prefix from registry if nothing within ELVAZO.
            string prefix = "";
            string coverpage = "";

            // First get the ELVAZO settings.
            NorraVoSettings elvazoSettings;
            try
            {
                // Server and path are joined with no separator, so args[1] must carry its own
                // leading slash.
                logger.DebugFormat("Die Faxinformationsdatei wird geladen von {0}", "http://" + server + file);

                System.Net.WebClient www = new System.Net.WebClient();
                elvazoSettings = new NorraVoSettings(www.DownloadString("http://" + server + file));
                faxServer = elvazoSettings.FaxServer;
            }
            catch (Exception ex)
            {
                // The wrapper message and the inner message are both shown in the status label by
                // RunWorkerCompleted, one per line.
                throw new Exception("Die Faxinformationsdatei ist ungültig.", ex);
            }

            // Cancellation is only checked between steps. A download already running is not
            // interrupted; the request takes effect once it returns.
            if (bwSendFax.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            if (!elvazoSettings.ELVAZOConfiguration)
            {
                // Old style.
                try
                {
                    Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\VB and VBA Program Settings\ELVAZOClient\Installer");
                    prefix = rk.GetValue("FaxPrefix", "").ToString();
                    faxServer = rk.GetValue("FaxServer", "").ToString();
                    coverpage = rk.GetValue("Coverpage", "").ToString();
                    rk.Close();
                }
                catch { }
            }

            // Now get tif for sending fax.
            try
            {
                logger.DebugFormat("Das Tiff wird geladen von {0}", "http://" + server + elvazoSettings.BodyFile);

                System.Net.WebClient www = new System.Net.WebClient();
                www.DownloadFile("http://" + server + elvazoSettings.BodyFile, tempFile);
            }
            catch (Exception ex)
            {
                throw new Exception("Die Faxdaten konnten nicht geholt werden.", ex);
            }

            if (bwSendFax.CancellationPending)
            {
                System.IO.File.Delete(tempFile);
                e.Cancel = true;
                return;
            }

            // Progress value 1 marks the handover to the fax service. From here on
            // CancellationPending is never read, so a cancel request arriving later does not stop
            // SendFax.
            bwSendFax.ReportProgress(1, "Der Fax wird an den Windows Fax Server übermittelt...");

            // Create instance from NorraVo.
            NorraVo norraVo = new NorraVo();

            // Set fax body file.
            norraVo.BodyFile = tempFile;

            // Set subject.
            norraVo.Subject = elvazoSettings.Subject;

            // Set notes.
            norraVo.Note = elvazoSettings.Notes;

            // Set fax number.
            norraVo.RecipientNumber = prefix.Trim() + elvazoSettings.RecipientNumber.Trim();

            // Set fax name (company, name)
            norraVo.RecipientName = elvazoSettings.RecipientCompany;
            // A comma is added only when both parts are non-empty. Company "X" and name "Y" give
            // "X, Y"; with only "Y" the result is "Y".
            if (elvazoSettings.RecipientCompany.Length > 0 && elvazoSettings.RecipientName.Length > 0)
            {
                norraVo.RecipientName += ", ";
            }
            norraVo.RecipientName += elvazoSettings.RecipientName;

            // Set fax cover page
            if (elvazoSettings.SendCover == true)
                norraVo.CoverpageFile = coverpage;

            // Set fax server.
            norraVo.ServerName = faxServer;

            // Send fax and get job id. The temporary body file is deleted also when sending fails.
            try
            {
                e.Result = norraVo.SendFax();
            }
            catch
            {
                System.IO.File.Delete(tempFile);
                throw;
            }

            // Any failure here is swallowed and leaves faxPrinter empty, which keeps the console
            // button disabled. The temporary body file is deleted first, so also when no printer
            // name was written.
            logger.DebugFormat("Der Faxdrucker wird aus der temporären Datei NorraVoPrinter.txt ermittlet");

            // Get Fax printer name (contains text based on user language).
            try
            {
                System.IO.File.Delete(tempFile);
                faxPrinter = System.IO.File.ReadAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "NorraVoPrinter.txt"));
                logger.DebugFormat("Der Faxdrucker ist {0}", faxPrinter);
                System.IO.File.Delete(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "NorraVoPrinter.txt"));
            }
            catch { }
        }

        /// <summary>
        /// According to progress the status showing can be updated.
        /// Also it allowes cancelling until the Win Fax job is started.
        /// </summary>
        /// <param name="sender">Sender control.</param>
        /// <param name="e">Event args.</param>
        private void bwSendFax_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // DoWork always passes a string as UserState.
            logger.Client("Statusupdatemeldung: " + e.UserState.ToString());

            lblStatus.Text = e.UserState.ToString();

            // The progress value is used as a stage flag (0 = loading, 1 = handed over), not as a
            // percentage.
            if (e.ProgressPercentage == 1)
            {
                // Fax job is handed to Microsoft Fax Server. Cancel no more.
                btnClose.Enabled = false;
            }
            else
            {
                btnClose.Enabled = true;
            }
        }

        /// <summary>
        /// Background worker task completed (also on exceptions).
        /// </summary>
        /// <param name="sender">Sender control.</param>
        /// <param name="e">Event args.</param>
        private void bwSendFax_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Check Cancelled and Error before reading e.Result, because reading Result throws
            // when either of them is set. Cancelled is true only when DoWork set e.Cancel.
            if (!e.Cancelled)
            {
                // Finished - show win fax job messages/states.
                if (e.Error != null)
                {
                    // Exception raised.
                    lblStatus.Text = e.Error.Message;
                    if (e.Error.InnerException != null)
                    {
                        lblStatus.Text += "\n" + e.Error.InnerException.Message;
                    }
                    logger.Client("Fehler beim Faxversand: " + lblStatus.Text);
                }
                else
                {
                    // OK - Get job id (returned as result from task - bwSendFax_DoWork).
                    string jobId = e.Result.ToString();

                    // Monitor job status.
                    logger.Client(string.Format("Der Fax wurde an den Fax Server übermittel, der Status der JobID {0} wird nun überwacht...", jobId));
                    this.lblStatus.Text = "Der Fax wurde an den Fax Server übermittelt.";
                    // A status monitor exists only after a successful handover. It is disposed in
                    // NorraVoForm_FormClosing.
                    this.jobStatusMonitor = new NorraVoStatus(faxServer, jobId);
                    this.jobStatusMonitor.FaxJobStateChanged +=
                        new NorraVoStatus.FaxJobStateChangedEventHandler(jobStatusMonitor_FaxJobStateChanged);
                }
            }
            else
            {
                // Cancelled - Send cancel message.
                logger.Client("Der Faxversand wurde abgebrochen");
                lblStatus.Text = "Der Faxversand wurde abgebrochen.";
            }

            // Enable console.
            if (faxPrinter.Length > 0)
            {
                // The console is offered whenever a printer name was read, also after an error.
                btnConsole.Enabled = true;
            }

            // Change close button.
            btnClose.Text = "Schliessen";
            // The worker is no longer busy now, so the next click takes the close branch of
            // btnClose_Click.
            btnClose.Enabled = true;

            // Press close with esc or enter.
            this.AcceptButton = btnClose;
        }

        /// <summary>
        /// The state of the fax job at the Microsoft Fax Server has changed.
        /// </summary>
        private void jobStatusMonitor_FaxJobStateChanged(FAXCOMEXLib.FaxJobStatus pJobStatus)
        {
            this.lblFaxServer.Visible = true;

            #region Update status message
            // Layout: status line, extended status line, a blank line, then the page count.
            this.lblStatus.Text = GetFaxJobStatusMessage(pJobStatus.Status) + "\n" +
                GetFaxJobExtendedStatusMessage(pJobStatus.ExtendedStatusCode) + "\n\n";
            // The page line is added only while a page is being handled, e.g. "Seite 2 von 5".
            if (pJobStatus.CurrentPage != 0)
                lblStatus.Text += string.Format("Seite {0} von {1}", pJobStatus.CurrentPage, pJobStatus.Pages);
            #endregion

            logger.DebugFormat("Faxversandstatusupdate: " + lblStatus.Text);
        }

        /// <summary>
        /// Form is closing: stop the status monitoring of the fax job.
        /// </summary>
        private void NorraVoForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // jobStatusMonitor is null when the fax was cancelled or failed before the handover.
            if (this.jobStatusMonitor != null)
            {
                this.jobStatusMonitor.Dispose();
            }
        }

        /// <summary>
        /// Open fax console button pressed by the user.
        /// </summary>
        private void btnConsole_Click(object sender, EventArgs e)
        {
            if (faxPrinter.Length > 0)
            {
                logger.DebugFormat("Die Fax-Konsole wird geöffnet...");
                // "WFS" is resolved by the shell because UseShellExecute is set. The faxPrinter
                // check only gates the launch; its value is not passed on.
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("WFS");
                psi.UseShellExecute = true;
                System.Diagnostics.Process.Start(psi);
            }
        }

        #region FAX status message methods...
        /// <summary>
        /// Get a status from a fax server job.
        /// </summary>
        /// <param name="status">Status enum.</param>
        /// <returns>Status Message.</returns>
        string GetFaxJobStatusMessage(FAXCOMEXLib.FAX_JOB_STATUS_ENUM status)
        {
            switch (status)
            {
                case FAXCOMEXLib.FAX_JOB_STATUS_ENUM.fjsCANCELED: return "Abgebrochen";
                case FAXCOMEXLib.FAX_JOB_STATUS_ENUM.fjsCANCELING: return "Wird abgebrochen";
                case FAXCOMEXLib.FAX_JOB_STATUS_ENUM.fjsCOMPLETED: return "Gesendet";
                case FAXCOMEXLib.FAX_JOB_STATUS_ENUM.fjsFAILED: return "Fehlgeschlagen";
                case FAXCOMEXLib.FAX_JOB_STATUS_ENUM.fjsINPROGRESS: return "In Verarbeitung";
                case FAXCOMEXLib.FAX_JOB_STATUS_ENUM.fjsNOLINE: return "Keine Telefonleitung";
                case FAXCOMEXLib.FAX_JOB_STATUS_ENUM.fjsPAUSED: return "Pause";
                case FAXCOMEXLib.FAX_JOB_STATUS_ENUM.fjsPENDING: return "In Warteschlange";
                case FAXCOMEXLib.FAX_JOB_STATUS_ENUM.fjsRETRIES_EXCEEDED: return "Nicht gesendet";
                case FAXCOMEXLib.FAX_JOB_STATUS_ENUM.fjsRETRYING: return "Erneuter Versuch";
                case FAXCOMEXLib.FAX_JOB_STATUS_ENUM.fjsROUTING: return "Weiterleitung";
                // States not listed here get a generic text rather than an empty line.
                default: return "Keine Statusinformationen vorhanden.";
            }
        }

        /// <summary>
        /// Gets an extended status from a fax server job.
        /// </summary>
        /// <param name="extendedStatus">Status enum.</param>
        /// <returns>Status message.</returns>
        string GetFaxJobExtendedStatusMessage(FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM extendedStatus)
        {
            switch (extendedStatus)
            {
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesANSWERED: return "Geanwortet";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesBAD_ADDRESS: return "Falsche Telefonnummer";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesBUSY: return "Besetzt";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesCALL_ABORTED: return "Anruf abgebrochen";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesCALL_BLACKLISTED: return "Anruf blockiert";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesCALL_COMPLETED: return "Anruf erfolgreich";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesCALL_DELAYED: return "Anruf verzögert";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesDIALING: return "Wählen";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesDISCONNECTED: return "Nicht Verbunden";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesFATAL_ERROR: return "Schwerwiegender Fehler";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesHANDLED: return "Beginne Datenversand";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesINITIALIZING: return "Initialisierung";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesLINE_UNAVAILABLE: return "Keine Telefonleitung";
                // Codes without useful text return an empty string, so only the main status line
                // carries content.
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesNONE: return "";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesNOT_FAX_CALL: return "Kein Faxanruf";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesNO_ANSWER: return "Keine Antwort";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesNO_DIAL_TONE: return "Kein Freizeichen";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesPARTIALLY_RECEIVED: return "Nur Teile des Faxes empfangen";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesPROPRIETARY: return "";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesRECEIVING: return "Empfangen";
                case FAXCOMEXLib.FAX_JOB_EXTENDED_STATUS_ENUM.fjesTRANSMITTING: return "Übermitteln";
                default: return "";
            }
        }
        #endregion
    }
}
