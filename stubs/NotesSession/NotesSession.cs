// Stand-in for the Lotus Notes session (ProgID "lotus.Notessession"), not the real Notes: it keeps one user's address book and mail database as folders under %TEMP%\Notes and writes each saved document there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Lotus.Notes
{
    /// <summary>
    /// NotesMail drives every Notes object through the session's type by member name, so this one
    /// class stands for the session and for what it hands out: address book or database (a folder
    /// "&lt;name&gt;.nsf"), view, document (a folder named by its UniversalID holding items.txt with
    /// one "Item=Value" per line and its attached files) and rich text item.
    /// </summary>
    [ProgId("lotus.Notessession")]
    [ComVisible(true)]
    public class NotesSession
    {
        private string folder;
        private NotesSession parent;
        private Dictionary<string, string> items;
        private List<string> attachments;

        public string CommonUserName { get; private set; }
        public bool IsPublicAddressBook { get; private set; }
        public bool IsOpen { get; private set; }
        public string UniversalID { get; private set; }

        /// <summary>
        /// The user is the one logged on; on first use his person document (local mail server,
        /// mail file mail\&lt;user&gt;.nsf) and his empty mail database are created.
        /// </summary>
        public void Initialize()
        {
            folder = Path.Combine(Environment.GetEnvironmentVariable("TEMP") ?? Path.GetTempPath(), "Notes");
            CommonUserName = Environment.UserName;
            if (!Directory.Exists(Path.Combine(folder, "names.nsf")))
            {
                NotesSession person = Database("names.nsf").CreateDocument();
                person.ReplaceItemValue("Form", "Person");
                person.ReplaceItemValue("FullName", CommonUserName);
                person.ReplaceItemValue("MailServer", "");
                person.ReplaceItemValue("MailFile", "mail\\" + CommonUserName + ".nsf");
                person.Save(true, false, true);
                Directory.CreateDirectory(Database("mail\\" + CommonUserName + ".nsf").folder);
            }
        }

        public Array AddressBooks
        {
            get
            {
                NotesSession names = Database("names.nsf");
                names.IsPublicAddressBook = true;
                return new object[] { names };
            }
        }

        public void Open()
        {
            if (!Directory.Exists(folder))
                throw new IOException("Datenbank " + folder + " existiert nicht");
            IsOpen = true;
        }

        public NotesSession GetView(string name)
        {
            return new NotesSession { parent = this };
        }

        /// <summary>Looks the key up in the FullName of the view's documents.</summary>
        public NotesSession GetDocumentByKey(object key, bool exactMatch)
        {
            foreach (string dir in Directory.GetDirectories(parent.folder))
            {
                NotesSession doc = new NotesSession { parent = parent, folder = dir, items = new Dictionary<string, string>(),
                                                      UniversalID = Path.GetFileName(dir) };
                foreach (string line in File.ReadAllLines(Path.Combine(dir, "items.txt")))
                    doc.items[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                string fullName;
                if (doc.items.TryGetValue("FullName", out fullName) &&
                    (exactMatch ? fullName == key.ToString() : fullName.StartsWith(key.ToString())))
                    return doc;
            }
            return null;
        }

        public Array GetItemValue(string name)
        {
            string value;
            return new object[] { items.TryGetValue(name, out value) ? value : "" };
        }

        /// <summary>All databases are on this machine, so the server is not used.</summary>
        public NotesSession GetDatabase(string server, string dbFile, bool createOnFail)
        {
            return Database(dbFile);
        }

        private NotesSession Database(string dbFile)
        {
            return new NotesSession { folder = Path.Combine(folder, dbFile.Replace('\\', Path.DirectorySeparatorChar)) };
        }

        public NotesSession CreateDocument()
        {
            return new NotesSession { parent = this, items = new Dictionary<string, string>(), attachments = new List<string>(),
                                      UniversalID = Guid.NewGuid().ToString("N").ToUpperInvariant() };
        }

        public void ReplaceItemValue(string name, object value)
        {
            items[name] = Convert.ToString(value);
        }

        public NotesSession CreateRichTextItem(string name)
        {
            items[name] = "";
            return new NotesSession { parent = this };
        }

        /// <summary>Attaches a copy of the file to the item's document when it is saved.</summary>
        public void EmbedObject(int type, string objectClass, string source, string name)
        {
            parent.attachments.Add(source);
        }

        public bool Save(bool force, bool createResponse, bool markRead)
        {
            folder = Path.Combine(parent.folder, UniversalID);
            Directory.CreateDirectory(folder);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> item in items)
                lines.Add(item.Key + "=" + item.Value);
            foreach (string source in attachments)
            {
                string file = source.Substring(source.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
                File.Copy(source, Path.Combine(folder, file), true);
                lines.Add("$FILE=" + file);
            }
            File.WriteAllLines(Path.Combine(folder, "items.txt"), lines);
            return true;
        }
    }
}
