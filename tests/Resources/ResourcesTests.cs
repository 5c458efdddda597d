using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Enums;
using ELVAZO.NetworkClient.Resources;
using ELVAZO.Tests.Programs;
using Microsoft.Win32;
using Xunit;

namespace ELVAZO.Tests.Resources
{
    // The client's local services (012): the command line, the VB6 configurations, variables, the session manager, resources,
    // Office detection; NCMStarter (009).
    public class ResourcesTests
    {
        private const string VB6Key = @"Software\VB and VBA Program Settings\ELVAZOClient\";

        // The older client's settings and tray (internal, LegacyResources).
        private static object Legacy(string type, string method, params object[] args)
        {
            // GetMethod with only a name finds public methods, and Invoke(null, …) needs them to
            // be static; an overloaded name would make the lookup throw.
            return typeof(ResourceProvider).Assembly.GetType("ELVAZO.NetworkClient.Resources.LegacyResources." + type).GetMethod(method).Invoke(null, args);
        }

        // Office is detected once per process: each case starts as a new process would.
        private static void ForgetOfficeDetection()
        {
            foreach (var cache in new[] { "cachedOfficeAppInfo", "cachedOfficeSuiteInfo" })
            {
                // Both caches must be cleared, or a call after registry changes returns the result
                // of an earlier case.
                typeof(OfficeVersion).GetField(cache, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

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
                // A fresh folder keeps one case's start file from being read by another.
                file = Path.Combine(ProgramRunner.NewFolder(), file);
                File.WriteAllText(file, content);
            }

            // Cases without a file have no {0}, so the null argument is ignored. The last case
            // checks that a /CONFIG switch after the file is added to the file's content.
            Assert.Equal(expected, Summary(ResourceProvider.ParseCommandLine(string.Format(commandLine, file))));
        }

        [Fact]
        public void ConfigurationWrittenForOspIsReadBackByTheLoginSwitch()
        {
            var config = new ConfigClient { Name = "ELVAZOTEST", ServerAddress = "server.test", Library = "TESTLIB", UseSsl = true, PresentationConfig = new ConfigPresentation() };
            config.PresentationConfig.SetValue("*DDXP", "00004711geheim");
            ResourceProvider.VB6WriteOSPConfig(new SessionData { ConfigClient = config });

            // /P= holds user, password and configuration name separated by '-'. The name must
            // match the one written above for the stored server, library and SSL flag to come
            // back.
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
            // SetupManager throws when a manager already runs; that one is then used and left
            // running.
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

            // The current process id points autologin at the instance registered just above.
            var child = ResourceProvider.ParseCommandLine("PGTEST0001-300 /AUTOLOGIN=" + Process.GetCurrentProcess().Id);

            // An autologin copy is never a first sign-on.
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
            // /PATH and /DATE name the mask fields that get the document's path and its last write
            // date.
            Assert.Equal(0, ProgramRunner.Run("NCMStarter.exe", "/PGM=PGTEST0001 /MASK=M1 /PATH=FELD1 /DATE=FELD2 \"" + document + "\"", temp, out output));

            // The fake desktop writes the path it was asked to open into this file, so this checks
            // that the starter opened the mask file.
            Assert.Equal(Path.Combine(temp, "TempNCM.ncm"), File.ReadAllText(opened).Trim());
            var data = ResourceProvider.ParseCommandLine(Path.Combine(temp, "TempNCM.ncm"));
            // The date is written as dd.MM.yyyy, for example 05.03.2024.
            Assert.Equal("PGTEST0001|M1|" + document + "|" + File.GetLastWriteTime(document).ToString("dd.MM.yyyy"),
                string.Join("|", data.LoginProgram, data.LoginNcm.MaskName, data.LoginNcm.FieldData["FELD1"], data.LoginNcm.FieldData["FELD2"]));
        }

        [Fact]
        public void ClearingTheRememberedLoginEndsATrayThatDoesNotClose()
        {
            // a tray that ignores the request to close (here SIGTERM), as one without a main window does on Windows
            var tray = Path.Combine(ProgramRunner.NewFolder(), "ELVAZOTray");
            // bash is copied under the tray's name so that the process is found by that name.
            File.Copy("/bin/bash", tray);
            using (var process = Process.Start(tray, "-c \"trap '' TERM; while :; do sleep 1; done\""))
            {
                // The pause lets bash set its trap before the request to close arrives.
                Thread.Sleep(1000);
                try
                {
                    // The 20 s bound turns a hang into a failure instead of blocking the run.
                    Assert.True(Task.Run(() => Legacy("ELVAZOTray", "ClearRememberedLogin", new SessionData())).Wait(20000));
                    Assert.True(process.HasExited);
                }
                finally
                {
                    // Kill it here so a failed case leaves no process behind.
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                }
            }
        }

        [Fact]
        public void SettingsOfANewConfigurationOrUserProfileAreReadAndKept()
        {
            // A random name makes sure no settings from an earlier run exist.
            var data = new SessionData { ConfigClient = new ConfigClient { Name = "NEU" + Guid.NewGuid().ToString("N").Substring(0, 8) } };
            Registry.CurrentUser.CreateSubKey(VB6Key).Dispose();
            // Removing Installer means no client path is stored, so the fallback is tested.
            Registry.CurrentUser.DeleteSubKeyTree(VB6Key + "Installer", false);
            try
            {
                var config = ResourceProvider.VB6ReadPresentationConfiguration(data);
                config.FontFixed = "Courier New";
                ResourceProvider.VB6WritePresentationConfig(data, config);
                Assert.Equal("Courier New", ResourceProvider.VB6ReadPresentationConfiguration(data).FontFixed);

                // the client's program: the install path until one is stored
                string installPath = (string)Legacy("VB6Environement", "GetEnvironmentPath");
                Assert.Equal(installPath, Legacy("VB6Environement", "GetClientEXEPath"));
                Legacy("VB6Environement", "SetClientEXEPath", "ElvazoClient.exe");
                // A stored relative name is resolved against the install path.
                Assert.Equal(Path.Combine(installPath, "ElvazoClient.exe"), Legacy("VB6Environement", "GetClientEXEPath"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(VB6Key + data.ConfigClient.Name, false);
                Registry.CurrentUser.DeleteSubKeyTree(VB6Key + "Installer", false);
            }
        }

        [Fact]
        public void ResourceThatCannotBeLoadedFromAShareIsReported()
        {
            // Port 1 on loopback is meant to have nothing listening, so the load fails.
            var data = new SessionData { ConfigClient = new ConfigClient { ServerAddress = "127.0.0.1:1", Library = "LIB" }, LoginUserId = "USER" };
            var resource = Resource.GetResoure(@"\\server\bilder\fehlt.png", null);
            try
            {
                ResourceProvider.UpdateResource(data, resource);
                // The load runs in the background; this waits up to 100 × 100 ms = 10 s and stops
                // as soon as the status is Error.
                for (int i = 0; i < 100 && resource.Status != AsyncResourceStatus.Error; i++)
                {
                    Thread.Sleep(100);
                }

                Assert.Equal(AsyncResourceStatus.Error, resource.Status);
            }
            finally
            {
                Directory.Delete(ResourceProvider.GetSessionTempDir(data), true);
            }
        }

        // Office as the registry of a Windows PC holds it (Mono keeps HKLM and HKCR in files).
        [Fact]
        public void OfficeApplicationIsFoundByTheVersionOfItsProgId()
        {
            ForgetOfficeDetection();
            try
            {
                using (var key = Registry.ClassesRoot.CreateSubKey(@"Outlook.Application\CurVer"))
                {
                    // CurVer ends in 16, which leads to the Office\16.0 key below.
                    key.SetValue("", "Outlook.Application.16");
                }
                using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Office\16.0\Outlook\InstallRoot"))
                {
                    key.SetValue("Path", @"C:\Office\Office16\");
                }

                // ?. turns a failed detection into an unequal null rather than an exception.
                Assert.Equal(@"C:\Office\Office16\", OfficeVersion.GetCurrentOfficeApplicationVersionInformation(OfficeApplicationType.Outlook)?.Path);
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree("Outlook.Application", false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Office", false);
                ForgetOfficeDetection();
            }
        }

        [Fact]
        public void ClickToRunOfficeIsDetectedWithoutLicensingSubkeys()
        {
            const string licensing = @"Software\Microsoft\Office\16.0\Common\Licensing";
            const string appPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE";
            ForgetOfficeDetection();
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Office\ClickToRun\Configuration"))
                {
                    key.SetValue("ProductReleaseIds", "ProPlus2019Volume");
                }
                using (var key = Registry.LocalMachine.CreateSubKey(appPath))
                {
                    key.SetValue("Path", @"C:\Office\root\Office16\");
                }

                // no licensing key in the user's registry
                Assert.Equal("ProPlus2019Volume", OfficeVersion.GetOfficeSuiteVersionInformation()?.DisplayName);

                // a licensing key without subkeys: detection goes on without asking anything
                Registry.CurrentUser.CreateSubKey(licensing).Dispose();
                // The first detection was cached, so it is cleared again for the licensing key to
                // be read.
                ForgetOfficeDetection();
                // Only the return within 10 s is checked, because a prompt or a wait would block
                // here.
                Assert.True(Task.Run(() => OfficeVersion.GetOfficeVersionInformation()).Wait(10000));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(licensing, false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Office", false);
                Registry.LocalMachine.DeleteSubKeyTree(appPath, false);
                ForgetOfficeDetection();
            }
        }
    }
}
