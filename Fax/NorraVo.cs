/*
 * Holds the settings of one outgoing fax and submits it once through the Windows fax service COM
 * objects. Callers set the properties and then call SendFax. SendFax checks the body file and the
 * optional cover page file, builds a fax document, connects to the named server, submits the fax
 * and returns the job ID, which JobID also exposes afterwards. Once SendFax has been called, the
 * shared isSent flag makes every setter throw, so an instance can be used for only one fax.
 */
using System;
using System.IO;
using FAXCOMEXLib;

namespace ELVAZO.NetworkClient.Fax
{
    class NorraVo
    {
        /// <summary>
        /// Path of the file sent as the fax body; it must exist when SendFax runs.
        /// </summary>
        string bodyFile = "";
        string subject = "";
        string note = "";
        string recipientNumber = "";
        string recipientName = "";
        /// <summary>
        /// Empty means no cover page; any other value must name an existing cover page file.
        /// </summary>
        string coverpageFile = "";
        string documentName = "";
        /// <summary>
        /// Passed unchanged to FaxServer.Connect.
        /// </summary>
        string serverName = "";
        /// <summary>
        /// Stays empty until SendFax reaches the end successfully.
        /// </summary>
        string jobID = "";
        /// <summary>
        /// Guards all setters; it is set at the start of SendFax and never reset.
        /// </summary>
        bool isSent = false;

        /// <summary>
        /// Returns the first entry of the job ID array from ConnectedSubmit. Every exception raised
        /// inside, including the file checks and the specific messages thrown below, is wrapped in
        /// one outer exception, so callers find the real cause in InnerException.
        /// </summary>
        internal string SendFax()
        {
            try
            {
                // This is set before any check, so even a call that fails on a missing file locks
                // the properties; a retry needs a new instance.
                isSent = true;
                if (!File.Exists(bodyFile))
                {
                    throw new FileNotFoundException(string.Format("Die zu versendende Fax-Datei '{0}' ist nicht vorhanden.", bodyFile));
                }
                // The cover page is checked only when a path was given, and before any COM object
                // is created.
                if (coverpageFile.Length > 0)
                {
                    if (!File.Exists(coverpageFile))
                    {
                        throw new FileNotFoundException(string.Format("Die zu versendende Coverpage-Datei '{0}' ist nicht vorhanden.", coverpageFile));
                    }
                }
                // The document object is created from its ProgID. Any failure here is reported as
                // the fax service component not being installed.
                FaxDocument doc = null;
                try
                {
                    doc = (FAXCOMEXLib.FaxDocument)(Microsoft.VisualBasic.Interaction.CreateObject("FaxComEx.FaxDocument"));
                }
                catch (Exception ex)
                {
                    throw new Exception("Die benötigte Windows-Komponente 'Faxdienste' ist nicht installiert.", ex);
                }
                doc.Body = bodyFile;
                doc.Subject = subject;
                doc.Note = note;
                if (coverpageFile.Length  > 0)
                {
                    // Marks the cover page as a local file, which matches the File.Exists check
                    // above.
                    doc.CoverPageType = FAXCOMEXLib.FAX_COVERPAGE_TYPE_ENUM.fcptLOCAL;
                    doc.CoverPage = coverpageFile;
                }
                // Exactly one recipient is added per fax.
                doc.Recipients.Add(recipientNumber, recipientName);
                // Sender details come from the default sender of the fax service, not from this
                // object.
                doc.Sender.LoadDefaultSender();
                doc.DocumentName = documentName;

                // Unlike the document, a failure to create the server object gets no message of
                // its own; it reaches the caller only through the outer wrapper.
                FaxServer server = (FAXCOMEXLib.FaxServer)(Microsoft.VisualBasic.Interaction.CreateObject("FaxComEx.FaxServer"));

                try
                {
                    server.Connect(serverName);
                }
                catch (Exception ex)
                {
                    throw new Exception("Der Faxserver '" + serverName + "' konnte nicht erreicht werden." + Environment.NewLine + "Überprüfen Sie Ihre Einstellungen in der ELVAZO Konfiguration.", ex);
                }
                // Submits over the open connection, so the server must be connected first; it is
                // disconnected right after.
                object result = doc.ConnectedSubmit(server);
                server.Disconnect();
                // Only the document is tested; when it is a COM object, both it and the server are
                // released.
                if (System.Runtime.InteropServices.Marshal.IsComObject(doc))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(doc);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(server);
                }
                // ConnectedSubmit returns a string array of job IDs; with the single recipient
                // added above, element 0 is this fax's job ID.
                jobID = ((string[])(result))[0];
                return jobID;
            }
            catch (Exception e)
            {
                throw new Exception("Fehler beim übermitteln des Faxdokuments an den Fax-Server.", e);
            }
        }

        internal string JobID
        {
            get
            {
                return jobID;
            }
        }

        internal string BodyFile
        {
            get
            {
                return bodyFile;
            }
            set
            {
                // Every setter below uses the same guard: any assignment after SendFax has been
                // called throws.
                if (isSent)
                {
                    throw new InvalidOperationException("Die Eigenschaft 'BodyFile' kann nicht mehr geändert werden, da der Fax bereits versendet wurde.");
                }
                bodyFile = value;
            }
        }

        internal string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                if (isSent)
                {
                    throw new InvalidOperationException("Die Eigenschaft 'Subject' kann nicht mehr geändert werden, da der Fax bereits versendet wurde.");
                }
                subject = value;
            }
        }

        internal string Note
        {
            get
            {
                return note;
            }
            set
            {
                if (isSent)
                {
                    throw new InvalidOperationException("Die Eigenschaft 'Note' kann nicht mehr geändert werden, da der Fax bereits versendet wurde.");
                }
                note = value;
            }
        }

        internal string RecipientNumber
        {
            get
            {
                return recipientNumber;
            }
            set
            {
                if (isSent)
                {
                    throw new InvalidOperationException("Die Eigenschaft 'RecipientNumber' kann nicht mehr geändert werden, da der Fax bereits versendet wurde.");
                }
                recipientNumber = value;
            }
        }

        internal string RecipientName
        {
            get
            {
                return recipientName;
            }
            set
            {
                if (isSent)
                {
                    throw new InvalidOperationException("Die Eigenschaft 'RecipientName' kann nicht mehr geändert werden, da der Fax bereits versendet wurde.");
                }
                recipientName = value;
            }
        }

        internal string CoverpageFile
        {
            get
            {
                return coverpageFile;
            }
            set
            {
                if (isSent)
                {
                    throw new InvalidOperationException("Die Eigenschaft 'CoverpageFile' kann nicht mehr geändert werden, da der Fax bereits versendet wurde.");
                }
                coverpageFile = value;
            }
        }

        internal string DocumentName
        {
            get
            {
                return documentName;
            }
            set
            {
                if (isSent)
                {
                    throw new InvalidOperationException("Die Eigenschaft 'DocumentName' kann nicht mehr geändert werden, da der Fax bereits versendet wurde.");
                }
                documentName = value;
            }
        }

        internal string ServerName
        {
            get
            {
                return serverName;
            }
            set
            {
                if (isSent)
                {
                    throw new InvalidOperationException("Die Eigenschaft 'ServerName' kann nicht mehr geändert werden, da der Fax bereits versendet wurde.");
                }
                serverName = value;
            }
        }
    }
}
