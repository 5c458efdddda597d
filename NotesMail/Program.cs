using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ELVAZO.NetworkClient.NotesMail
{
    class Program
    {
        /// <summary>
        /// Expects args[0] to be the document URL and, optionally, args[2] to be the recipient.
        /// With fewer than three arguments SendTo is set to an empty string.
        /// </summary>
        static void Main(string[] args)
        {
            Type                SessionType;
            String              url = "";
            String              sendTo = "";
            String              fileName = "";
            object              session = null;
            Object              mailDatabase = null;
            object              lookupView = null;
            object              document = null;
            Object              personDocument = null;
            Object              embedded = null;
            object              result = null;
            Array               serverNames = null;
            Array               fileNames = null;
            WebClient           webClient = null;
            string              userName = "";
            string              serverName = "";
            string              docInfo = "";
            object[] oArg = new object[1];

            // Prüfung ob das Programm von der IE Schnittstelle gestartet wird.
            if (args.Length < 1)
            {
                MessageBox.Show(null,"Dieses Programm kann nicht direkt gestartet werden",
                                "Programmstart", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            else
            {
                // Parameter holen
                url = args[0];
                if (args.Length > 2)
                {
                    sendTo = args[2];
                }
            }

            // Lotus Notes Pfad holen
            string NotesPath = RegistryReader.ReadRegistry();

            // Dokument vom Server holen
            string tempDir = System.Environment.GetEnvironmentVariable("TEMP");
            // A query string is not part of the file name.
            string path = url.Split('?')[0];
            fileName = tempDir + "\\" + path.Substring(path.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
            webClient = new WebClient();

            Form1 loginForm = new Form1();
            // Probes the URL before downloading: a successful open closes the stream and falls to
            // the break. A 401 error shows the login dialog and retries with the entered
            // credentials until it succeeds or the dialog is cancelled. Any other error also
            // leaves the loop and is reported by the download step below.
            while(true)
            {
                try
                {
                    webClient.OpenRead(url).Close();
                }
                catch (Exception exc)
                {
                    if(exc.Message.Contains("(401)"))
                    {
                        if (loginForm.ShowDialog() == DialogResult.OK)
                        {
                            // These credentials stay on the WebClient and are also used by
                            // DownloadFile.
                            webClient.Credentials = new NetworkCredential(loginForm.tbBenutzer.Text, loginForm.tbPasswort.Text);
                            continue;
                        }
                        else
                            break;
                    }
                }
                break;
            }

            try
            {
                webClient.DownloadFile(url, fileName);
            }
            catch
            {
                MessageBox.Show(null, "Das Dokument konnte nicht vom Webserver geholt werden.",
                                "Download", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            Application.DoEvents();

            // NotesMail erstellen
            try
            {
                session = Microsoft.VisualBasic.Interaction.CreateObject("lotus.Notessession");
                // The runtime type of the COM session object dispatches members by name, so this
                // one Type serves for all Notes calls below. The target object is passed as the
                // fifth InvokeMember argument.
                SessionType = session.GetType();
                result = SessionType.InvokeMember("Initialize", BindingFlags.InvokeMethod |
                          BindingFlags.Public | BindingFlags.Instance, null, session, null);

                // Benutzernamen holen
                userName = (string)SessionType.InvokeMember("CommonUserName", BindingFlags.GetProperty |
                                            BindingFlags.Public | BindingFlags.Instance, null, session, null);

                // Nach Public Adressbuch suchen
                Array addressBooks = (Array)SessionType.InvokeMember("AddressBooks", BindingFlags.GetProperty |
                                            BindingFlags.Public | BindingFlags.Instance, null, session, null);

                // Mail server and mail file are read only from public address books that are not
                // already open. Every match overwrites serverNames, fileNames and mailDatabase,
                // so the last one wins.
                foreach (object addressBook in addressBooks)
                {
                    result = SessionType.InvokeMember("IsPublicAddressBook", BindingFlags.GetProperty |
                                            BindingFlags.Public | BindingFlags.Instance, null, addressBook, null);
                    // Only public address books are searched, and only those not open yet.
                    if ((bool)result == true)
                    {
                        result = SessionType.InvokeMember("IsOpen", BindingFlags.GetProperty |
                                            BindingFlags.Public | BindingFlags.Instance, null, addressBook, null);
                        if ((bool)result == false)
                        {
                            // Adressbuch öffnen
                            result = SessionType.InvokeMember("Open", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, addressBook, null);
                            oArg = new object[1];
                            oArg[0] = "$NamesFieldLookup";
                            lookupView = SessionType.InvokeMember("GetView", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, addressBook, oArg);
                            oArg = new object[2];
                            oArg[0] = userName;
                            oArg[1] = true;
                            // Looks up the current user's common name as a key in the
                            // $NamesFieldLookup view. A null result means the person is unknown,
                            // and the program ends right away.
                            personDocument = SessionType.InvokeMember("GetDocumentByKey", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, lookupView, oArg);
                            if (personDocument == null)
                            {
                                MessageBox.Show(null, "Der Benutzer " + userName + " konnte im Lotus Notes Adressbuch nicht gefunden werden",
                                     "Lotus Notes", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return;
                            }

                            oArg = new object[1];
                            oArg[0] = "MailServer";
                            serverNames = (Array)SessionType.InvokeMember("GetItemValue", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, personDocument, oArg);

                            oArg[0] = "MailFile";
                            fileNames = (Array)SessionType.InvokeMember("GetItemValue", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, personDocument, oArg);

                            oArg = new object[3];
                            // Only the first value of the MailServer and MailFile items is used,
                            // here and again when the link is built.
                            oArg[0] = serverNames.GetValue(0).ToString();
                            oArg[1] = fileNames.GetValue(0).ToString();
                            oArg[2] = false;
                            mailDatabase = SessionType.InvokeMember("GetDatabase", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, session, oArg);
                        }
                    }
                }


                // Mailbox öffnen
                result = SessionType.InvokeMember("IsOpen", BindingFlags.GetProperty |
                                            BindingFlags.Public | BindingFlags.Instance, null, mailDatabase, null);
                if ((bool)result == false)
                {
                    result = SessionType.InvokeMember("Open", BindingFlags.InvokeMethod |
                            BindingFlags.Public | BindingFlags.Instance, null, mailDatabase, null);
                }

                // Mail Dokument erstellen
                document = SessionType.InvokeMember("CreateDocument", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, mailDatabase, null);

                // The Form item set to Memo makes the new document a mail memo. SendTo gets the
                // recipient from the command line, possibly empty.
                oArg = new object[2];
                oArg[0] = "Form";
                oArg[1] = "Memo";
                result = SessionType.InvokeMember("ReplaceItemValue", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, document, oArg);

                oArg[0] = "SendTo";
                oArg[1] = sendTo;
                result = SessionType.InvokeMember("ReplaceItemValue", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, document, oArg);

                oArg = new object[1];
                oArg[0] = "Body";
                embedded = SessionType.InvokeMember("CreateRichTextItem", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, document, oArg);

                // Embeds the file downloaded into TEMP as an attachment in the Body rich-text
                // item, under the name "Anhang".
                oArg = new object[4];
                oArg[0] = 1454;
                oArg[1] = "";
                oArg[2] = fileName;
                oArg[3] = "Anhang";
                result = SessionType.InvokeMember("EmbedObject", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, embedded, oArg);

                oArg = new object[3];
                oArg[0] = true;
                oArg[1] = false;
                oArg[2] = true;
                // The memo must be saved before its UniversalID is read, because that ID becomes
                // the last segment of the link.
                result   = SessionType.InvokeMember("Save", BindingFlags.InvokeMethod |
                                            BindingFlags.Public | BindingFlags.Instance, null, document, oArg);

                // Link holen
                docInfo = (string)SessionType.InvokeMember("UniversalID", BindingFlags.GetProperty |
                                            BindingFlags.Public | BindingFlags.Instance, null, document, null);

                fileName = fileNames.GetValue(0).ToString().Replace("\\", "/");
                if (! fileName.EndsWith(".nsf"))
                {
                    fileName = fileName + ".nsf";
                }

                if (serverNames.GetValue(0).ToString() != "")
                {
                    // Only the common name between "CN=" and the next "/" is kept, e.g.
                    // "CN=Srv01/O=Org" gives "Srv01"; a flat name such as "Srv01" is kept whole.
                    int start = serverNames.GetValue(0).ToString().IndexOf("CN=") + 3;
                    // When "CN=" is absent, IndexOf gives -1, so start is 2. It is then reset to 0
                    // so the name is read from its beginning.
                    if (start < 3) start = 0;
                    // The added "/" guarantees a match. For "CN=Srv01/O=Org", start is 3 and the
                    // slash is at 8, so cnt is 5. For "Srv01", start is 0 and the slash is at 5,
                    // so cnt is also 5.
                    int cnt = (serverNames.GetValue(0).ToString() + "/").IndexOf("/", start) - start;
                    serverName = serverNames.GetValue(0).ToString().Substring(start, cnt);
                    url = "Notes://" + serverName + "/" + fileName + "/0/" + docInfo;
                }
                else
                {
                    // Without a mail server the link has an empty server segment, hence three
                    // slashes.
                    url = "Notes:///" + fileName + "/0/" + docInfo;
                }


                // Dokument in Lotus Notes anzeigen
                if (NotesPath != "")
                {
                    Application.DoEvents();
                    // No separator is inserted, so "notes.exe" is appended directly to the
                    // registry value as it stands.
                    NotesPath = NotesPath + "notes.exe";
                    Process.Start(NotesPath,url);
                }
            }
            catch
            {
                MessageBox.Show(null, "Das Email konnte nicht erstellt werden ",
                     "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
        }
    }
}
