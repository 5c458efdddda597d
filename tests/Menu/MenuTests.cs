/*
 * Tests of how ResourceProvider gets a session's menu file and its recent programs. GetMenufileUrl
 * builds the address from the session. GetMenuFile loads the file over HTTP or, when the server
 * cannot be reached, from menufile.dat in the session's temp folder, and parses it into two fixed
 * groups followed by the file's own groups. Recent programs are written with
 * VB6WriteMenuMaskPresentationConfig and read back into the presentation config by a later
 * GetMenuFile; the menu control, reached by reflection, adds to them when it starts a program.
 * Port 1 on the loopback address gives a server that cannot be reached, and each test deletes the
 * session temp folder at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ELVAZO.NetworkClient.Exceptions;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Resources;
using Xunit;

namespace ELVAZO.Tests.Menu
{
    // The menu screen's data (012): the menu file loaded over HTTP or from the session's cache and parsed into groups
    // and programs, and the recent programs kept in the registry for the next start.
    public class MenuTests
    {
        /// <summary>
        /// The first line is the version. MNU opens a group, ITM adds an item as description, icon,
        /// program, mode and an optional index, and SUB;Leer is the empty group that parsing drops.
        /// </summary>
        private const string MenuText = "1\nMNU;Stammdaten;3\nITM;Kunde erfassen;4;PGTEST0001;300\nITM;Ohne Programm;4\nITM;Ohne Modus;4;PGTEST0002\nSUB;Leer;5\nMNU;Aufträge;6\nITM;Auftrag erfassen;7;PGAUFTRAG1;300;4711\n";

        private static SessionData NewSession(string server)
        {
            // A session with a fresh login id, which the menu URL carries as usr. Its server
            // address decides whether the load can reach a server at all.
            var sessionData = new SessionData();
            sessionData.ConfigClient = new ConfigClient { Name = "MENUTEST", ServerAddress = server, Library = "ELVLIB", PresentationConfig = new ConfigPresentation() };
            sessionData.SessionLibrary = "ELVLIB";
            sessionData.LoginUserId = "U" + Guid.NewGuid().ToString("N").Substring(0, 8);
            return sessionData;
        }

        [Fact]
        public void MenuFileFromServerIsParsedIntoGroupsAndPrograms()
        {
            // The listener answers a single request, recording its path and sending MenuText in
            // code page 1252, where Aufträge keeps its ä.
            int port = ELVAZO.Tests.Programs.StandInServer.FreePort();
            var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            string requested = null;
            var thread = new Thread(() =>
            {
                var context = http.GetContext();
                requested = context.Request.RawUrl;
                byte[] data = Encoding.GetEncoding(1252).GetBytes(MenuText);
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            });
            thread.Start();
            var sessionData = NewSession("127.0.0.1:" + port);
            sessionData.SessionVersionElvazo = 4.1M;
            try
            {
                var menu = ResourceProvider.GetMenuFile(sessionData, ResourceProvider.GetMenufileUrl(sessionData));

                // The library and the login id go into the query.
                Assert.Equal("/menufile?lib=ELVLIB&usr=" + sessionData.LoginUserId, requested);
                Assert.Equal("1", menu.Version.ToString());
                // Favoriten and Recent come first, ahead of the file's groups.
                Assert.IsType<MenufileGroupFavoriten>(menu.Entries[0]);
                Assert.IsType<MenufileGroupRecent>(menu.Entries[1]);
                var groups = menu.Entries.Skip(2).Cast<MenufileGroup>().ToList();
                Assert.Equal(new[] { "Stammdaten", "Aufträge" }, groups.Select(x => x.Beschreibung));
                // lines without program or mode and the empty group are left out
                var item = (MenufileItem)Assert.Single(groups[0].Entries);
                // This item has no index, so Ubidx is empty.
                Assert.Equal("Kunde erfassen|4|PGTEST0001|300|", string.Join("|", item.Beschreibung, item.IconNummer, item.Program, item.ProgramMode, item.Ubidx));
                Assert.Equal("4711", ((MenufileItem)Assert.Single(groups[1].Entries)).Ubidx);
            }
            finally
            {
                http.Stop();
                // The load leaves the session temp folder behind, and removing it takes the cached
                // copy with it.
                Directory.Delete(ResourceProvider.GetSessionTempDir(sessionData), true);
            }
        }

        [Fact]
        public void RecentProgramsAreKeptForTheNextStart()
        {
            // Port 1 has no server, so the load must fall back on the cache.
            var sessionData = NewSession("127.0.0.1:1");
            var item = new MenufileItem { Beschreibung = "Kunde erfassen", IconNummer = 4, Program = "PGTEST0001", ProgramMode = "300" };
            sessionData.ConfigClient.PresentationConfig.MenuRecents = new[] { item };
            // Stores the recent item for the next start.
            ResourceProvider.VB6WriteMenuMaskPresentationConfig(sessionData, new ConfigPresentationMask());

            // next start: the server cannot be reached, the cached menu file is used
            File.WriteAllText(Path.Combine(ResourceProvider.GetSessionTempDir(sessionData), "menufile.dat"), MenuText, Encoding.GetEncoding(1252));
            // A fresh config without recents, as after a restart, so the recent entry can only
            // come back from what was stored.
            sessionData.ConfigClient.PresentationConfig = new ConfigPresentation();
            try
            {
                var menu = ResourceProvider.GetMenuFile(sessionData, ResourceProvider.GetMenufileUrl(sessionData));

                Assert.Equal(3, menu.Entries.Count);
                var recent = Assert.Single(sessionData.ConfigClient.PresentationConfig.MenuRecents);
                // The stored item comes back equal, with its description and icon.
                Assert.Equal(item, recent);
                Assert.Equal("Kunde erfassen|4", recent.Beschreibung + "|" + recent.IconNummer);
            }
            finally
            {
                Directory.Delete(ResourceProvider.GetSessionTempDir(sessionData), true);
            }
        }

        [Fact]
        public void ProgramWithIndexStartedAgainAfterARestartIsListedOnce()
        {
            var sessionData = NewSession("127.0.0.1:1");
            // The stored list of recent programs starts empty.
            sessionData.ConfigClient.PresentationConfig.MenuRecents = new MenufileItem[0];
            ResourceProvider.VB6WriteMenuMaskPresentationConfig(sessionData, new ConfigPresentationMask());
            File.WriteAllText(Path.Combine(ResourceProvider.GetSessionTempDir(sessionData), "menufile.dat"), MenuText, Encoding.GetEncoding(1252));
            // ucMenu is not public, so the test creates and drives it by reflection.
            var menuType = typeof(ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsView).Assembly.GetType("ELVAZO.NetworkClient.WindowsFormsView.ucMenu");
            try
            {
                // the menu started, the indexed item started from it, the client ended; twice
                for (int start = 0; start < 2; start++)
                {
                    // Each pass begins with a fresh config, as a new start of the client would.
                    sessionData.ConfigClient.PresentationConfig = new ConfigPresentation();
                    using (var menu = (Control)Activator.CreateInstance(menuType, sessionData, new ScreenStructureMenu()))
                    {
                        var menufile = (Menufile)menuType.GetField("menufile", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
                        // The item with index 4711 from the Aufträge group.
                        var item = menufile.Entries.OfType<MenufileGroup>().SelectMany(x => x.Entries).OfType<MenufileItem>().Single(x => x.Ubidx == "4711");
                        // Starting the item adds it to the recent programs.
                        menuType.GetMethod("StartProgram", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, new object[] { item });
                    }
                }

                // Two starts of the same indexed program leave a single recent entry.
                Assert.Single(sessionData.ConfigClient.PresentationConfig.MenuRecents);
                // Reading the recents back from storage also yields only that one entry.
                ResourceProvider.GetMenuFile(sessionData, ResourceProvider.GetMenufileUrl(sessionData));
                Assert.Equal("PGAUFTRAG1", Assert.Single(sessionData.ConfigClient.PresentationConfig.MenuRecents).Program);
            }
            finally
            {
                Directory.Delete(ResourceProvider.GetSessionTempDir(sessionData), true);
            }
        }

        [Fact]
        public void MenuFileNeitherLoadedNorCachedIsReported()
        {
            var sessionData = NewSession("127.0.0.1:1");
            try
            {
                // With the server on port 1 and no menufile.dat, GetMenuFile throws
                // NotInCacheException.
                Assert.Throws<NotInCacheException>(() => ResourceProvider.GetMenuFile(sessionData, ResourceProvider.GetMenufileUrl(sessionData)));
            }
            finally
            {
                Directory.Delete(ResourceProvider.GetSessionTempDir(sessionData), true);
            }
        }
    }
}
