using System;
using System.Diagnostics;
using System.IO;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Resources;
using ELVAZO.Tests.Programs;
using Xunit;

namespace ELVAZO.Tests.Resources
{
    // The client's local services (012): the command line, the VB6 configurations, variables, the session manager; NCMStarter (009).
    public class ResourcesTests
    {
        private static string Summary(SessionData data)
        {
            return string.Join("|", data.LoginProgram, data.LoginFkt, data.LoginLsf, data.LoginRes, data.LoginIdx, data.LoginConfig);
        }

        [Theory]
        [InlineData(null, null, "PGTEST0001-300-4711-", "PGTEST0001|3|0|0|4711|")]
        [InlineData(null, null, "/CONFIG=LIB@server.test", "PGZAGNMENU|3|0|0||LIB@server.test")]
        [InlineData("start.diaspgm", "PGTEST0001-300-4711- /CONFIG=LIB@server.test", "{0}", "PGTEST0001|3|0|0|4711|LIB@server.test")]
        [InlineData("start.elvazoPgm", "PGTEST0001-300-4711- /CONFIG=LIB@server.test", "\"{0}\"", "PGTEST0001|3|0|0|4711|LIB@server.test")]
        [InlineData("start.elvazo400", "PGTEST0001-300-4711-", "{0} /CONFIG=LIB@server.test", "PGTEST0001|3|0|0|4711|LIB@server.test")]
        public void ParseCommandLineReadsEachForm(string file, string content, string commandLine, string expected)
        {
            if (file != null)
            {
                file = Path.Combine(ProgramRunner.NewFolder(), file);
                File.WriteAllText(file, content);
            }

            Assert.Equal(expected, Summary(ResourceProvider.ParseCommandLine(string.Format(commandLine, file))));
        }

        [Fact]
        public void ConfigurationWrittenForOspIsReadBackByTheLoginSwitch()
        {
            var config = new ConfigClient { Name = "ELVAZOTEST", ServerAddress = "server.test", Library = "TESTLIB", UseSsl = true, PresentationConfig = new ConfigPresentation() };
            config.PresentationConfig.SetValue("*DDXP", "00004711geheim");
            ResourceProvider.VB6WriteOSPConfig(new SessionData { ConfigClient = config });

            var data = ResourceProvider.ParseCommandLine("PGTEST0001-300 /P=USER-PWD-ELVAZOTEST");

            Assert.Equal("USER|PWD", data.LoginUserId + "|" + data.LoginPassword);
            Assert.Equal("ELVAZOTEST|server.test|TESTLIB|True", string.Join("|", data.ConfigClient.Name, data.ConfigClient.ServerAddress, data.ConfigClient.Library, data.ConfigClient.UseSsl));
        }

        [Fact]
        public void ReplaceVariablesPutsInServerAndFolders()
        {
            var data = new SessionData { ConfigClient = new ConfigClient { ServerAddress = "server.test", Library = "LIB" }, LoginUserId = "USER" };

            Assert.Equal("server.test " + Path.Combine(ResourceProvider.GetSessionTempDir(data), "a.txt") + " " + Path.GetTempPath(),
                ResourceProvider.ReplaceVariables(data, "%HOSTNAME% %DIASTEMP%a.txt %TEMP%"));
        }

        [Fact]
        public void ManagerHandsTheLoginOfARunningSessionToAutologin()
        {
            var data = new SessionData { ConfigClient = new ConfigClient { Name = "RUNNING", ServerAddress = "server.test" }, LoginUserId = "USER", LoginPassword = "PWD" };
            bool ownManager = true;
            try
            {
                ResourceProvider.SetupManager();
            }
            catch (Exception)
            {
                // a manager (ElvazoClient.exe /manager) already runs on this machine and serves as well
                ownManager = false;
            }
            ResourceProvider.RegisterInstance(data);

            var child = ResourceProvider.ParseCommandLine("PGTEST0001-300 /AUTOLOGIN=" + Process.GetCurrentProcess().Id);

            Assert.Equal("RUNNING|USER|PWD|False", string.Join("|", child.ConfigClient.Name, child.LoginUserId, child.LoginPassword, child.LoginFirstSignon));
            if (ownManager)
            {
                ResourceProvider.DestroyManager();
            }
        }

        [Fact]
        public void NcmStarterWritesTheMaskFileTheClientStartsWith()
        {
            var temp = ProgramRunner.NewFolder();
            var opened = ProgramRunner.FakeDesktop(temp);
            var document = Path.Combine(temp, "brief.txt");
            File.WriteAllText(document, "x");

            string output;
            Assert.Equal(0, ProgramRunner.Run("NCMStarter.exe", "/PGM=PGTEST0001 /MASK=M1 /PATH=FELD1 /DATE=FELD2 \"" + document + "\"", temp, out output));

            Assert.Equal(Path.Combine(temp, "TempNCM.ncm"), File.ReadAllText(opened).Trim());
            var data = ResourceProvider.ParseCommandLine(Path.Combine(temp, "TempNCM.ncm"));
            Assert.Equal("PGTEST0001|M1|" + document + "|" + File.GetLastWriteTime(document).ToString("dd.MM.yyyy"),
                string.Join("|", data.LoginProgram, data.LoginNcm.MaskName, data.LoginNcm.FieldData["FELD1"], data.LoginNcm.FieldData["FELD2"]));
        }
    }
}
