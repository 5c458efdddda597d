using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ELVAZO.NetworkClient.NotesMail;
using Xunit;

namespace ELVAZO.Tests.NotesMail
{
    public class NotesMailTests
    {
        // NotesMail.exe runs in this process against a local web server; with a user the server asks
        // for basic authentication and the test fills the program's login form as a user would.
        [Theory]
        [InlineData(null, null)]
        [InlineData("anna", "geheim")]
        public void DownloadedDocumentBecomesNotesMemo(string user, string password)
        {
            var temp = Path.Combine(Path.GetTempPath(), "elvazo-tests-" + Guid.NewGuid().ToString("N"), "temp");
            Directory.CreateDirectory(temp);
            var doc = Encoding.ASCII.GetBytes("%PDF-1.4 Rechnung");
            var url = "http://127.0.0.1:" + ELVAZO.Tests.Programs.StandInServer.FreePort() + "/";
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            new Thread(() =>
            {
                while (server.IsListening)
                {
                    try
                    {
                        var ctx = server.GetContext();
                        if (user != null && ctx.Request.Headers["Authorization"] !=
                            "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":" + password)))
                        {
                            ctx.Response.StatusCode = 401;
                            ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"doc\"");
                        }
                        else
                            ctx.Response.OutputStream.Write(doc, 0, doc.Length);
                        ctx.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();

            int logins = 0;
            var oldTemp = Environment.GetEnvironmentVariable("TEMP");
            Environment.SetEnvironmentVariable("TEMP", temp);
            var program = new Thread(() =>
            {
                Application.Idle += (s, e) =>
                {
                    var login = Application.OpenForms.OfType<Form1>().FirstOrDefault(f => f.Visible);
                    if (login != null)
                    {
                        logins++;
                        login.tbBenutzer.Text = user;
                        login.tbPasswort.Text = password;
                        login.AcceptButton.PerformClick();
                    }
                };
                typeof(Form1).Assembly.EntryPoint.Invoke(null, new object[] { new[] { url + "doc.pdf", "x", "someone@example.org" } });
            }) { IsBackground = true };
            program.SetApartmentState(ApartmentState.STA);
            program.Start();
            var ended = program.Join(30000);   // an error message or a login asked again keeps it waiting
            Environment.SetEnvironmentVariable("TEMP", oldTemp);
            server.Stop();

            Assert.True(ended);
            var items = Directory.GetFiles(Path.Combine(temp, "Notes", "mail"), "items.txt", SearchOption.AllDirectories).Single();
            Assert.Equal(new[] { "Form=Memo", "SendTo=someone@example.org", "Body=", "$FILE=doc.pdf" }, File.ReadAllLines(items));
            Assert.Equal(doc, File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(items), "doc.pdf")));
            Assert.Equal(user == null ? 0 : 1, logins);
        }
    }
}
