using System;
using System.IO;
using System.Linq;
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
            adapter.LoggedOn += (s, e) => { };
            adapter.RequestScreenEvent += (s, e) =>
            {
                if (e.CanRetrieveAdditionalData)
                {
                    screen = e.SessionData.Screens.Last();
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

            Assert.Equal("ELVLIB", sessionData.SessionLibrary);
            Assert.Equal(new[] { "NAME", "ALTER" }, screen.FlatFieldList.Select(f => f.Name));
            ScreenField name = screen.FlatFieldList[0];
            Assert.Equal("B2", name.Position.ToString());
            Assert.Equal(FieldAttachmentBehaviour.UntenOhneTextwechselUeberschrift, screen.FlatFieldList[1].Position.FieldAttachmentBehaviour);
            Assert.Contains(screen.FlatFieldList[1], name.Elements);
            Assert.Contains("C< DTA|NAME|Jörg|\nC< DTA|ALTER|42|\nC< FKT|0000|", received);
            Assert.Equal("Gespeichert: Jörg, 42 Jahre" + Environment.NewLine + "FKT 0000", message);
            Assert.Contains("C< OK|", received);
            Assert.Equal(useSsl, received.Contains("(SSL)"));
            Assert.True(sessionData.Terminating);
            Assert.Equal("UBIDX-Jörg", sessionData.TerminatingUBIDX);
            Assert.Empty(sessionData.Screens);
        }
    }
}
