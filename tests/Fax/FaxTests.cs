using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ELVAZO.NetworkClient.Fax;
using ELVAZO.Tests.Programs;
using Xunit;

namespace ELVAZO.Tests.Fax
{
    public class FaxTests
    {
        // Two G4 pages, 400x200.
        static readonly byte[] TwoPageTiff = Convert.FromBase64String("SUkqADAAAAD//////yagaAv/////////5N6g3/////////////////////4AIAIACwAAAQMAAQAAAJABAAABAQMAAQAAAMgAAAACAQMAAQAAAAEAAAADAQMAAQAAAAQAAAAGAQMAAQAAAAAAAAARAQQAAQAAAAgAAAASAQMAAQAAAAEAAAAVAQMAAQAAAAEAAAAWAQMAAQAAAMgAAAAXAQQAAQAAACcAAAAcAQMAAQAAAAEAAADiAAAA/////////////yagaAv/////////5N6g3//////////////+ACACAAsAAAEDAAEAAACQAQAAAQEDAAEAAADIAAAAAgEDAAEAAAABAAAAAwEDAAEAAAAEAAAABgEDAAEAAAAAAAAAEQEEAAEAAAC6AAAAEgEDAAEAAAABAAAAFQEDAAEAAAABAAAAFgEDAAEAAADIAAAAFwEEAAEAAAAnAAAAHAEDAAEAAAABAAAAAAAAAA==");

        static object Field(object target, string name)
        {
            // The settings and form members read here may be private, hence NonPublic.
            return target.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        [Theory]
        [InlineData("\n", "*FAXSERVER")]
        [InlineData("\r\n", "1")]
        public void ParsesTheSettingsLines(string newLine, string line4)
        {
            // The lines are phone number, file path, file type, line four, recipient, contact,
            // subject and line eight. \n and \r\n must be parsed alike.
            var text = string.Join(newLine, "0441234567", "/fax/body.tif", "TIF", line4, "Muster AG", "Hans Muster", "Offerte", "localhost");
            var type = typeof(NorraVoForm).Assembly.GetType("ELVAZO.NetworkClient.Fax.NorraVoSettings");
            var settings = Activator.CreateInstance(type, text);

            Assert.Equal("0441234567", Field(settings, "RecipientNumber"));
            Assert.Equal("Offerte", Field(settings, "Subject"));
            // Line four "1" means a cover is sent and line eight is the notes; "*FAXSERVER" means
            // line eight is the fax server.
            Assert.Equal(line4 == "1", Field(settings, "SendCover"));
            Assert.Equal(line4 == "*FAXSERVER", Field(settings, "ELVAZOConfiguration"));
            Assert.Equal(line4 == "1" ? "" : "localhost", Field(settings, "FaxServer"));
            Assert.Equal(line4 == "1" ? "localhost" : "", Field(settings, "Notes"));
        }

        // Line four "*FAXSERVER" takes the fax server from the settings, any other the prefix and server from the registry.
        [Theory]
        [InlineData("*FAXSERVER", "localhost", "0441234567")]
        [InlineData("0", "Notiz", "00441234567")]
        public void SendsTheFaxAndShowsTheJobUntilCompleted(string line4, string line8, string dialled)
        {
            var files = new Dictionary<string, byte[]>
            {
                { "/fax/settings.txt", Encoding.ASCII.GetBytes("0441234567\r\n/fax/body.tif\r\nTIF\r\n" + line4 + "\r\nMuster AG\r\nHans Muster\r\nOfferte\r\n" + line8) },
                { "/fax/body.tif", TwoPageTiff },
            };
            const string installer = @"Software\VB and VBA Program Settings\ELVAZOClient\Installer";
            // The key is deleted afterwards only when this test created it.
            var existed = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(installer) != null;
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(installer))
            {
                // The prefix "0 " produces the dialled number 00441234567: the prefix digit goes
                // in front, but the space does not.
                key.SetValue("FaxPrefix", "0 ");
                key.SetValue("FaxServer", "localhost");
            }
            var output = new StringWriter();
            var console = Console.Out;
            // The form's work writes to the console from other threads; the output is read only
            // after the form's thread has ended.
            Console.SetOut(TextWriter.Synchronized(output));
            var port = ELVAZO.Tests.Programs.StandInServer.FreePort();
            var web = new HttpListener();
            web.Prefixes.Add("http://127.0.0.1:" + port + "/");
            web.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = web.GetContext();
                        // A request for an unknown path throws and ends the loop, just as stopping
                        // the listener does.
                        var data = files[context.Request.Url.AbsolutePath];
                        context.Response.OutputStream.Write(data, 0, data.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            }) { IsBackground = true }.Start();

            // The form runs on a thread of its own, where Windows Forms installs its synchronisation context.
            Exception failure = null;
            // The exception is kept and rethrown only after the console and registry have been
            // restored.
            var ui = new Thread(() => { try { ShowUntilSent(port, web); } catch (Exception e) { failure = e; } });
            // Windows Forms needs an STA thread.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
            Console.SetOut(console);
            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(installer, true))
            {
                key.DeleteValue("FaxPrefix");
                key.DeleteValue("FaxServer");
            }
            if (!existed)
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(installer);
            if (failure != null)
                throw failure;
            Assert.Contains(" an " + dialled + " (Muster AG, Hans Muster)", output.ToString());
        }

        // Mono's Windows Forms context posts to the thread that first made a control, which another test may own:
        // the form's worker posts into this queue instead, which the loop below runs on the form's thread.
        private class QueueContext : SynchronizationContext
        {
            public readonly System.Collections.Concurrent.ConcurrentQueue<Action> Posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                Posted.Enqueue(() => d(state));
            }
        }

        private static void ShowUntilSent(int port, HttpListener web)
        {
            var context = new QueueContext();
            // Without AutoInstall off, creating the form would replace QueueContext.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(context);
            using (var form = new NorraVoForm(new[] { "127.0.0.1:" + port, "/fax/settings.txt" }))
            {
                var status = (Label)Field(form, "lblStatus");
                var seen = "";
                var until = DateTime.Now.AddSeconds(60);
                // The first status line is recorded each time it changes, so the order of the job
                // states can be checked. The loop gives up after 60 s.
                while (!status.Text.StartsWith("Gesendet") && DateTime.Now < until)
                {
                    if (!seen.EndsWith(status.Text.Split('\n')[0] + ";"))
                        seen += status.Text.Split('\n')[0] + ";";
                    Action posted;
                    // Running the posted callbacks here executes the worker's continuations on the
                    // form's thread.
                    while (context.Posted.TryDequeue(out posted))
                        posted();
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                // Stopping the listener ends the serving thread.
                web.Stop();
                Assert.Contains("In Warteschlange;In Verarbeitung;", seen);
                Assert.StartsWith("Gesendet", status.Text);
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(3)]
        public void PrintsEachPageThroughThePipeAndNotesThePrinter(int lpExitCode)
        {
            var temp = ProgramRunner.NewFolder();
            File.WriteAllBytes(Path.Combine(temp, "page.tif"), TwoPageTiff);
            // The script named lp appends each call's arguments to lp.txt and exits with
            // lpExitCode.
            File.WriteAllText(Path.Combine(temp, "lp"), "#!/bin/sh\necho \"$@\" >> \"" + Path.Combine(temp, "lp.txt") + "\"\nexit " + lpExitCode + "\n");
            Process.Start("chmod", "+x \"" + Path.Combine(temp, "lp") + "\"").WaitForExit();

            string output;
            var exitCode = ProgramRunner.Run("Fax.exe", "/PRINT \"" + Path.Combine(temp, "page.tif") + "\" \"Fax 1\"", temp, out output);

            var printed = File.ReadAllLines(Path.Combine(temp, "lp.txt"));
            var printerFile = Path.Combine(temp, "NorraVoPrinter.txt");
            if (lpExitCode == 0)
            {
                Assert.Equal(0, exitCode);
                Assert.Equal(2, printed.Length);
                // One call per page of the two-page file, each sent to printer "Fax 1" with a file
                // from the temp folder.
                Assert.All(printed, line => Assert.StartsWith("-d Fax 1 " + temp, line));
                Assert.Equal("Fax 1", File.ReadAllText(printerFile));
            }
            else
            {
                // A failing lp stops after the first page: the exit code is 1 and no printer note
                // is written.
                Assert.Equal(1, exitCode);
                Assert.Single(printed);
                Assert.False(File.Exists(printerFile));
            }
        }
    }
}
