using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using ELVAZO.NetworkClient.Exceptions;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.Model.Enums;
using Xunit;

namespace ELVAZO.Tests.Ducp
{
    /// <summary>
    /// Runs DUCPAdapter.RunTerminalServerSession against the stand-in server stubs/DucpServer
    /// (started as a process) and checks what each side received.
    /// </summary>
    public class DucpSessionTest
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SessionRunsFromLoginToEnd(bool useSsl)
        {
            // GetTempFileName creates an empty file, which WriteAllLines then overwrites with the
            // scenario.
            string scenario = Path.GetTempFileName();
            File.WriteAllLines(scenario, new[]
            {
                "DSP|PGTEST|MASK1||1|Kunde erfassen|20240102030405|",
                "FLD|NAME|30|30|A|1|0|0|Name|||B2|B|0|||",
                "FLD|ALTER|3|3|N|1|2|0|Alter|0/150||#NAME|B|0||0|",
                "FKT|0001|Speichern||0|",
                "FKT|0002|Abbrechen||0|",
                "GET|",
                "BOX|Gespeichert: {NAME}, {ALTER} Jahre<BR>{FKT}|I|OK|",
                "END|UBIDX-{NAME}|",
            });
            var sessionData = new SessionData { ConfigClient = new ConfigClient { UseSsl = useSsl } };
            var adapter = new ELVAZO.NetworkClient.DUCPAdapter.DUCPAdapter();
            ScreenStructure screen = null;
            string message = null;
            // An empty handler; the adapter gets a subscriber for this event too.
            adapter.LoggedOn += (s, e) => { };
            adapter.RequestScreenEvent += (s, e) =>
            {
                if (e.CanRetrieveAdditionalData)
                {
                    screen = e.SessionData.Screens.Last();
                    // FlatFieldList follows the order of the FLD lines: NAME first, then ALTER.
                    screen.FlatFieldList[0].Data = "Jörg";
                    screen.FlatFieldList[1].Data = "42";
                    e.Action = new EnterAction();
                }
                else
                {
                    message = e.SessionData.Message.Text;
                    e.Action = new MessageAction { Answer = MessageAnswer.Ok };
                }
            };
            string received = ELVAZO.Tests.Programs.StandInServer.RunSession(scenario, adapter, sessionData);

            // ConfigClient sets no library here, so ELVLIB comes from the session run.
            Assert.Equal("ELVLIB", sessionData.SessionLibrary);
            Assert.Equal(new[] { "NAME", "ALTER" }, screen.FlatFieldList.Select(f => f.Name));
            ScreenField name = screen.FlatFieldList[0];
            Assert.Equal("B2", name.Position.ToString());
            Assert.Equal(FieldAttachmentBehaviour.UntenOhneTextwechselUeberschrift, screen.FlatFieldList[1].Position.FieldAttachmentBehaviour);
            Assert.Contains(screen.FlatFieldList[1], name.Elements);
            // An EnterAction sends function 0000, not one of the listed 0001 or 0002, right after
            // the two DTA lines and one line each.
            Assert.Contains("C< DTA|NAME|Jörg|\nC< DTA|ALTER|42|\nC< FKT|0000|", received);
            // In the message, "<BR>" became Environment.NewLine and {FKT} became "FKT 0000", the
            // function sent for the screen.
            Assert.Equal("Gespeichert: Jörg, 42 Jahre" + Environment.NewLine + "FKT 0000", message);
            Assert.Contains("C< OK|", received);
            Assert.Equal(useSsl, received.Contains("(SSL)"));
            Assert.True(sessionData.Terminating);
            Assert.Equal("UBIDX-Jörg", sessionData.TerminatingUBIDX);
            // After END the session is marked as ending, holds the UBIDX built from the typed
            // name, and has no screens left.
            Assert.Empty(sessionData.Screens);
        }

        // Short lines the host may send: a policy line with only its code on a screen, a message box without its
        // buttons field and delimiter; with presentation settings and a screen without mask settings, the settings
        // go with the shutdown answer.
        [Fact]
        public void SessionTakesShortLines()
        {
            string scenario = Path.GetTempFileName();
            File.WriteAllLines(scenario, new[]
            {
                "FEA|001|",
                "DSP|PGTEST|MASK1||1|Kunde erfassen|20240102030405|",
                "FLD|NAME|30|30|A|1|0|0|Name|||B2|B|0|||",
                "POL|B|",
                "POL|D|RECHT1|",
                "POL|E|",
                "GET|",
                "BOX|Ohne Knoepfe|I",
                "END|UBIDX-KURZ|",
            });
            var sessionData = new SessionData { ConfigClient = new ConfigClient() };
            var adapter = new ELVAZO.NetworkClient.DUCPAdapter.DUCPAdapter();
            ScreenStructure screen = null;
            ScreenMessage message = null;
            adapter.LoggedOn += (s, e) => { };
            adapter.RequestScreenEvent += (s, e) =>
            {
                if (e.CanRetrieveAdditionalData)
                {
                    screen = e.SessionData.Screens.Last();
                    // Exiting with SystemIsShuttingdown set sends function EXSD, checked below.
                    e.Action = new ExitAction { SystemIsShuttingdown = true };
                }
                else
                {
                    message = e.SessionData.Message;
                    e.Action = new MessageAction { Answer = MessageAnswer.Ok };
                }
            };
            string received = ELVAZO.Tests.Programs.StandInServer.RunSession(scenario, adapter, sessionData);

            Assert.Equal(new[] { "RECHT1" }, screen.Policy);
            Assert.Contains("C< FKT|EXSD|", received);
            Assert.Equal("Ohne Knoepfe", message.Text);
            // The box line has no buttons field, so the message keeps the buttons a new
            // ScreenMessage starts with.
            Assert.Equal(new ScreenMessage().Buttons, message.Buttons);
            Assert.Equal("UBIDX-KURZ", sessionData.TerminatingUBIDX);
        }

        // A server whose self-signed certificate this machine does not trust is refused before the login.
        [Fact]
        public void SessionRefusesACertificateThisMachineDoesNotTrust()
        {
            var certificate = new X509Certificate2(Path.Combine(ELVAZO.Tests.Programs.ProgramRunner.OutputDir, "FremdServer.pfx"), "");
            // Port 0 lets the system pick a free port, which the client reads back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var ssl = new SslStream(client.GetStream()))
                {
                    // The client breaks off the handshake, so the server's exception is expected
                    // and swallowed. The Read only runs if a handshake were to succeed.
                    try
                    {
                        ssl.AuthenticateAsServer(certificate);
                        ssl.Read(new byte[1024], 0, 1024);
                    }
                    catch (Exception)
                    {
                    }
                }
            });
            var sessionData = new SessionData { ConfigClient = new ConfigClient { UseSsl = true, ServerAddress = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port, Library = "ELVLIB" } };
            sessionData.LoginUserId = "tester";
            sessionData.LoginPassword = "secret";
            sessionData.LoginProgram = "PGTEST";
            Task session = Task.Run(() => new ELVAZO.NetworkClient.DUCPAdapter.DUCPAdapter().RunTerminalServerSession(sessionData));
            try
            {
                // Wait rethrows a failure wrapped in AggregateException. If the session has not
                // ended within 30 s, Wait returns false instead and Assert.Throws fails.
                Assert.IsType<CertificateFailedException>(Assert.Throws<AggregateException>(() => session.Wait(30000)).InnerException);
            }
            finally
            {
                // Stopped in finally, so the listening socket is closed whatever the outcome.
                listener.Stop();
            }
        }
    }
}
