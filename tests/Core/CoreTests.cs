/*
 * Tests the client library's model and logging in process, with no server: Position parsing and
 * formatting, the Modified flag of a ScreenField, change tracking and typed reads in
 * ConfigPresentation, XML storage of menu recents and login data, and the session log's line
 * format. Every test except the last builds its objects fresh. The logging test writes through
 * log4net's shared repository and reads back the file of its single FileAppender.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using ELVAZO.NetworkClient;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Enums;
using log4net;
using log4net.Appender;
using Xunit;

namespace ELVAZO.Tests.Core
{
    // The client library (005): cell notations, field change tracking, settings and their XML, the session log.
    public class CoreTests
    {
        /// <summary>
        /// The columns are the input, the expected ToString, the zero-based row and column, the
        /// attachment behaviour and the reference field. "C5" gives row 4 and column 2, since C is
        /// the third letter. Reference notations give 0,0, and a bare "%" or "#" means WindowSized
        /// with an empty reference.
        /// </summary>
        [Theory]
        [InlineData("C5", "C5", 4, 2, FieldAttachmentBehaviour.Normal, null)]
        [InlineData("B2-D5", "B2-D5", 1, 1, FieldAttachmentBehaviour.Normal, null)]
        [InlineData("*NAME", "*NAME", 0, 0, FieldAttachmentBehaviour.RechtsOhneAbstand, "NAME")]
        [InlineData("%NAME", "%NAME", 0, 0, FieldAttachmentBehaviour.RechtsMitAbstand, "NAME")]
        [InlineData("&NAME", "&NAME", 0, 0, FieldAttachmentBehaviour.UntenMitTextwechselUeberschrift, "NAME")]
        [InlineData("#NAME", "#NAME", 0, 0, FieldAttachmentBehaviour.UntenOhneTextwechselUeberschrift, "NAME")]
        [InlineData("%", "%", 0, 0, FieldAttachmentBehaviour.WindowSized, "")]
        [InlineData("#", "#", 0, 0, FieldAttachmentBehaviour.WindowSized, "")]
        public void PositionParsesAndFormatsCellNotations(string text, string formatted, int row, int column, FieldAttachmentBehaviour behaviour, string reference)
        {
            var position = Position.Parse(text);

            Assert.Equal(behaviour, position.FieldAttachmentBehaviour);
            Assert.Equal(reference, position.ReferenzFeld);
            Assert.Equal(row, position.Row);
            Assert.Equal(column, position.Column);
            Assert.Equal(formatted, position.ToString());
            // Parsing the formatted text again must give the same text back.
            Assert.Equal(formatted, Position.Parse(formatted).ToString());
        }

        /// <summary>
        /// "B2" to "D5" covers columns B to D, 3 wide, and rows 2 to 5, 4 high. A single cell is 1
        /// by 1 and formats without a range.
        /// </summary>
        [Theory]
        [InlineData("D5", "D5", "D5", 1, 1)]
        [InlineData("B2", "D5", "B2-D5", 3, 4)]
        [InlineData("B2-D5", "B2-D5", "B2-D5", 3, 4)]
        public void PositionFromStartAndEndKeepsItsSize(string start, string end, string formatted, int width, int height)
        {
            var position = new Position(start, end);

            Assert.Equal(width, position.Width);
            Assert.Equal(height, position.Height);
            Assert.Equal(formatted, position.ToString());
        }

        [Fact]
        public void ScreenFieldIsModifiedOnlyWhileItDiffersFromTheServerValue()
        {
            var field = new ScreenField { Name = "F1" };
            field.Data = "abc";
            // Clearing Modified makes "abc" the server value: the flag follows whether Data
            // differs from it, not whether Data was ever set.
            field.Modified = false;
            Assert.False(field.Modified);

            field.Data = "xyz";
            Assert.True(field.Modified);

            field.Data = "abc";
            Assert.False(field.Modified);
        }

        [Fact]
        public void ChangedSettingsAreHandedOnOnceAndServerValuesNot()
        {
            var config = new ConfigPresentation();
            // A value set through SetValue counts as coming from the server and is not returned as
            // changed; RecognitionColor, set through its property, is.
            config.SetValue("StackWindows", "True");
            config.RecognitionColor = Color.Red;
            config.FontSizeDelta = 2;

            Assert.True(config.StackWindows);
            var changed = config.GetModifiedValuesAndReset();
            // The colour is stored as its ARGB integer: Color.Red is 0xFFFF0000, which as a signed
            // int is -65536. FontSizeDelta is missing here because it goes to the workstation
            // configuration.
            Assert.Equal("-65536", Assert.Single(changed).Value);
            // GetModifiedValuesAndReset clears what it returned, so a second call finds nothing.
            Assert.Empty(config.GetModifiedValuesAndReset());

            // Font settings belong to this workstation's configuration (CCS with the workstation name).
            var workstation = Assert.Single(config.WorkstationPresentationConfigurations);
            Assert.Equal(Environment.MachineName, workstation.ClientConfig);
            Assert.Equal("2", workstation.GetModifiedValuesAndReset()["FontSizeDelta"]);
        }

        [Theory]
        [InlineData("48", 48)]
        [InlineData("0", 32)]
        [InlineData("abc", 32)]
        public void ServerSettingsForThisWorkstationAreReadTypedWithDefaults(string stored, int expected)
        {
            var config = new ConfigPresentation();
            // The workstation configuration is created under the lower-case machine name and is
            // still found for this machine, so the lookup ignores case. "0" and text that is not a
            // number both give the default of 32.
            config.GetOrCreateWorkstationConfig(Environment.MachineName.ToLowerInvariant()).SetValue("SlidebarIconSize", stored);

            Assert.Equal(expected, config.SlidebarIconSize);
        }

        [Fact]
        public void OspConfigComesFromTheDdxpSetting()
        {
            var config = new ConfigPresentation();
            Assert.Null(config.OSPConfig);

            // The value starts with the 8-digit address number and then the password with trailing
            // blanks, which come back trimmed. A final "1" makes IsDefault true. Before this,
            // OSPConfig is null.
            config.SetValue("*DDXP", "12345678GEHEIM    1");

            Assert.Equal("12345678", config.OSPConfig.Adressnummer);
            Assert.Equal("GEHEIM", config.OSPConfig.Password);
            Assert.True(config.OSPConfig.IsDefault);
        }

        [Fact]
        public void MenuRecentsAreStoredAsXml()
        {
            var item = new MenufileItem { Beschreibung = "Kunden", IconNummer = 3, Program = "PGKUNDEN", Ubidx = "U1", Icon = ResourceIcon.GetResoure("PGKUNDEN.ico") };
            var config = new ConfigPresentation();
            config.MenuRecents = new[] { item };

            var other = new ConfigPresentation();
            // The changed value of MenuRecents is its XML text; a second configuration reads it
            // back through SetValue.
            other.SetValue("MenuRecents", config.GetModifiedValuesAndReset()["MenuRecents"]);

            var read = Assert.Single(other.MenuRecents);
            Assert.Equal(item, read);
            // equal items are one in a hash set, as in Distinct
            Assert.Single(new[] { item, read }.Distinct());
            Assert.Equal("Kunden", read.Beschreibung);
            Assert.Equal(3, read.IconNummer);
        }

        [Fact]
        public void LoginInformationSurvivesXmlSerializer()
        {
            var client = new ConfigClient { Name = "Test", ServerAddress = "localhost", Port = 4711, UseSsl = true, Library = "ELVLIB", LastUserId = "MUELLER", LastUsedDate = new DateTime(2024, 1, 2), PresentationConfig = new ConfigPresentation() };
            var info = new LoginInformation { LastUsedConfiguration = client };
            info.Configurations.Add(client);
            // A round trip through XmlSerializer, which writes and reads only public read/write
            // members of types that have a public parameterless constructor.
            var serializer = new XmlSerializer(typeof(LoginInformation));
            var writer = new StringWriter();

            serializer.Serialize(writer, info);
            var read = (LoginInformation)serializer.Deserialize(new StringReader(writer.ToString()));

            var config = Assert.Single(read.Configurations);
            Assert.Equal(new object[] { "Test", "localhost", 4711, true, "ELVLIB", "MUELLER", new DateTime(2024, 1, 2) },
                new object[] { config.Name, config.ServerAddress, config.Port, config.UseSsl, config.Library, config.LastUserId, config.LastUsedDate });
            Assert.Equal("Test", read.LastUsedConfiguration.Name);
            // Assert.Empty throws on null, so this also shows that ActiveSessions is an empty
            // list, not null, after reading.
            Assert.Empty(read.ActiveSessions);
        }

        [Fact]
        public void SessionLogHasTheViewersFormat()
        {
            var logger = ElvazoClientLogger.GetLogger(typeof(CoreTests));
            logger.Key("START SESSION");
            // A Network entry with false is written as level NETWORK, with "S: " in front of the
            // message.
            logger.Network(false, "USR\tMUELLER   \t");
            logger.Debug("not in the session log");
            logger.Key("END");

            var file = LogManager.GetRepository().GetAppenders().OfType<FileAppender>().Single().File;
            string text;
            // ReadWrite sharing is needed because the appender still holds the file open.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream, Encoding.UTF7))
            {
                text = reader.ReadToEnd();
            }

            // Name: 11 characters, then the start time as FILETIME; lines "<ms> [<thread>] <LEVEL> <logger> - <message>" with CRLF.
            var name = Path.GetFileName(file);
            // The 18 digits after the first 11 characters are read as a FILETIME; FromFileTime
            // gives local time, which is compared with DateTime.Now.
            Assert.InRange(DateTime.Now - DateTime.FromFileTime(long.Parse(name.Substring(11, 18))), TimeSpan.Zero, TimeSpan.FromHours(1));
            var category = Regex.Escape(typeof(CoreTests).FullName);
            // (^|\r\n) lets the entry be the file's first line. The logger name is escaped because
            // the dots in FullName would otherwise match any character.
            Assert.Matches(new Regex(@"(^|\r\n)\d+ \[[^\]]+\] KEY " + category + @" - START SESSION\r\n"), text);
            // The tab and the trailing blanks of the message must be written out unchanged.
            Assert.Matches(new Regex(@"\r\n\d+ \[[^\]]+\] NETWORK " + category + " - S: USR\tMUELLER   \t\r\n"), text);
            Assert.Matches(new Regex(@"\r\n\d+ \[[^\]]+\] KEY " + category + @" - END\r\n"), text);
            Assert.DoesNotContain("not in the session log", text);
        }
    }
}
