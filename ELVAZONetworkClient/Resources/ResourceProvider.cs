/*
 * Connects the client to its local environment. It turns a launch command line into SessionData
 * and keeps login information as XML in the per-user application-data folder. It downloads and
 * parses the menu file into a tree of groups and items, keeps a per-session cache folder for
 * downloaded resources, policy and character mask, starts external commands, and writes shell
 * links. Icons and other resources are loaded on one background thread fed by a shared queue,
 * while the menu file is loaded synchronously and falls back to its cached copy. Links and
 * .elvazoPgm files written here contain command lines that ParseCommandLine later reads back.
 * DIASPGM child processes find their parent session through the /AUTOLOGIN=<pid> that
 * RegisterInstance records.
 */
using ELVAZO.NetworkClient.Exceptions;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Enums;
using ELVAZO.NetworkClient.Resources.LegacyResources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Serialization;
using vbAccelerator.Components.Shell;
using LinkDisplayMode = vbAccelerator.Components.Shell.ShellLink.LinkDisplayMode;
using winShell = ELVAZO.NetworkClient.Resources.ShellExecute;

namespace ELVAZO.NetworkClient.Resources
{
    public static class ResourceProvider
    {
        /// <summary>
        /// Folder name under the system temp path; every per-session cache folder is created
        /// beneath it by GetSessionTempDir.
        /// </summary>
        private const string C_PATH_DIASTEMPDIR = "ELVAZO";
        /// <summary>
        /// Folder name under %APPDATA% holding logininfo.xml, the generated .elvazoPgm files and
        /// the icons copied for shell links; GetAppDir creates it on demand.
        /// </summary>
        private const string C_PATH_DIASAPPDIR = "ELVAZO Network Client .NET";

        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly string PATH_DIASTEMPDIR = Path.Combine(Path.GetTempPath(), C_PATH_DIASTEMPDIR);
        private static readonly string PATH_DIASAPPDIR = Path.Combine(Environment.ExpandEnvironmentVariables("%APPDATA%"), C_PATH_DIASAPPDIR);
        /// <summary>
        /// Ends with a directory separator, so "%INSTPATH%" in ExecuteCommand and GetInstallPath
        /// callers can be followed directly by a file name, e.g. "%INSTPATH%ElvazoClient.exe".
        /// </summary>
        private static readonly string PATH_DIASINSTDIR = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;

        /// <summary>
        /// When a command's target file name contains any of these names, ExecuteCommand runs it
        /// through ExecuteCommandAndLogResults (redirected, waited for, exit code checked) instead
        /// of a plain shell start.
        /// </summary>
        private static readonly string[] ELVAZO_TOOLS = new string[] { "GalsaVan.exe" };

        public static void SetupManager()
        {
            logger.Debug("Der Manager wird registriert...");
            // Paired with DestroyManager, which unregisters the same server.
            Manager.RegisterServer();
        }

        public static void DestroyManager()
        {
            logger.Debug("Der Manager wird zerstört...");
            Manager.UnregisterServer();
        }

        public static void RegisterInstance(SessionData sessionData)
        {
            //; diese Info ist nur die Basis
            bool isMenu = sessionData.Screens.Any(x => x is ScreenStructureMenu);
            SessionInfo sessionInfo = sessionData.GenerateSessionInfo();
            sessionInfo.Hidden = isMenu;
            sessionInfo.ProcessId = Process.GetCurrentProcess().Id;
            Client.RegisterInstance(sessionInfo);
        }

        public static SessionData ParseCommandLine(string commandLine)
        {
            try
            {

                // in Zukunft wird eine besondere Command Line benutzt
                SessionData sessionData = new SessionData();
                // The .elvazopgm test is case-insensitive and accepts either spelling, so files
                // written by CreateShellLinkFromMenufileItemInTemp with ".elvazoPgm" are matched;
                // an extension found at position 0 counts as absent because each test requires an
                // index greater than zero.
                string pgmExtension = commandLine.ToLowerInvariant().IndexOf(".elvazopgm") > 0 ? ".elvazopgm" : ".diaspgm";

                // A launch file (.elvazo400 or .elvazopgm/.diaspgm) is replaced by the first line
                // of its content, and everything after the file name is kept behind it, so
                // switches given on the real command line still apply to the program line read
                // from the file.
                if (commandLine.IndexOf(".elvazo400") > 0)
                {
                    // 10 is the length of ".elvazo400", so pos points just past the extension;
                    // this test is case-sensitive, unlike the .elvazopgm one.
                    int pos = commandLine.IndexOf(".elvazo400") + 10;
                    string fileName = commandLine.Substring(0, pos).Trim().Replace("\"", "");
                    logger.DebugFormat(".elvazo400 Datei gefunden: {0}", fileName);
                    string[] fileLines = File.ReadAllLines(fileName);
                    logger.DebugFormat(".elvazo400 Program: {0}", fileLines[0]);
                    commandLine = fileLines[0] + commandLine.Substring(pos);
                }
                else if (commandLine.ToLowerInvariant().IndexOf(pgmExtension) > 0)
                {
                    int pos = commandLine.ToLowerInvariant().IndexOf(pgmExtension) + pgmExtension.Length;
                    // Skips the closing quote of a quoted file path so it does not end up in front
                    // of the remaining switches.
                    if (commandLine.Length > pos && commandLine.Substring(pos, 1) == "\"")
                    {
                        pos = pos + 1;
                    }
                    string fileName = commandLine.Substring(0, commandLine.ToLowerInvariant().IndexOf(pgmExtension) + pgmExtension.Length).Trim().Replace("\"", "");
                    logger.DebugFormat(".elvazoPgm Datei gefunden: {0}", fileName);
                    // Any error reading the file (missing file, empty file so fileLines[0] fails)
                    // is wrapped by the catch at the end into ParseCommandLineException.
                    string[] fileLines = File.ReadAllLines(fileName);
                    logger.DebugFormat(".elvazoPgm Program: {0}", fileLines[0]);
                    commandLine = fileLines[0] + commandLine.Substring(pos);
                }
                else if (commandLine.IndexOf(".ncm") > 0)
                {
                    string fileName = commandLine.Substring(0, commandLine.IndexOf(".ncm") + 4).Trim().Replace("\"", "");
                    MaskFile maskFile = MaskFileProvider.ReadNcm(fileName);
                    if (maskFile == null)
                    {
                        throw new Exception(string.Format("Die angegebene Bildschirmmaskendatei kann nicht eingelesen werden. {0}", fileName));
                    }
                    sessionData.LoginNcm = maskFile;
                    // With a ten-character program name this yields e.g. "ABCDEFGHIJ-300", which
                    // the program parsing below reads as function 3, Lsf 0 and Res 0.
                    commandLine = maskFile.ProgramName + "-300";
                }

                // Like the other switch tests this needs the switch after position 0; "/CONFIG="
                // is the exception and is also accepted at the very start.
                if (commandLine.IndexOf("/LOGIN", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    sessionData.LoginAlwaysPrompt = true;
                }

                if (commandLine.IndexOf("/CONFIG=", StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    int posConfig = commandLine.IndexOf("/CONFIG=", StringComparison.InvariantCultureIgnoreCase);
                    // 8 is the length of "/CONFIG="; the value runs to the next space, e.g. "PGM
                    // /CONFIG=LIB@host /LOGIN" gives "LIB@host".
                    sessionData.LoginConfig = commandLine.Substring(posConfig + 8);
                    int posSpace = sessionData.LoginConfig.IndexOf(' ');
                    if (posSpace > -1)
                    {
                        sessionData.LoginConfig = sessionData.LoginConfig.Substring(0, posSpace);
                    }
                }

                if (commandLine.IndexOf("/P=", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    int pos = commandLine.IndexOf("/P=", StringComparison.InvariantCultureIgnoreCase);
                    // The user id and password are delimited by the first two '-' after "/P=", and
                    // the rest of the line is the configuration id: "x /P=USR-PWD-CFG1" gives user
                    // "USR", password "PWD" and config "CFG1", because pos3 - pos2 - 2 with pos3 =
                    // Length + 1 spans to the end of the string.
                    int pos1 = commandLine.IndexOf("-", pos + 1);
                    int pos2 = commandLine.IndexOf("-", pos1 + 1);
                    int pos3 = commandLine.Length + 1;
                    // bei diaspgm
                    if (pos3 == -1) { pos3 = commandLine.Length + 1; }
                    // When fewer than two '-' follow "/P=", IndexOf yields -1 and this check
                    // fails, so the switch is ignored rather than throwing.
                    if (pos > 0 && pos1 > pos && pos2 > pos1)
                    {
                        sessionData.LoginUserId = commandLine.Substring(pos + 3, pos1 - pos - 3);
                        sessionData.LoginPassword = commandLine.Substring(pos1 + 1, pos2 - pos1 - 1);
                        var configId = commandLine.Substring(pos2 + 1, pos3 - pos2 - 2);
                        sessionData.ConfigClient = VB6Environement.ReadConfiguration(configId);
                    }
                }

                // Wenn Singlesignon - dann den Prozess passend zurückholen
                if (commandLine.IndexOf("/AUTOLOGIN=", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    int pos = commandLine.IndexOf("/AUTOLOGIN=", StringComparison.InvariantCultureIgnoreCase);
                    // 11 is the length of "/AUTOLOGIN="; everything after it must convert to an
                    // int, so the pid has to be the last token, and any other trailing text makes
                    // Convert.ToInt32 throw, which the catch below turns into
                    // ParseCommandLineException.
                    var pid = Convert.ToInt32(commandLine.Substring(pos + 11));
                    // Single sign-on: the credentials, token and features of the still-running
                    // parent instance are copied so the child starts without a login dialog;
                    // LoginFirstSignon is cleared because this is a follow-up process.
                    SessionInfo sessionInfo = Client.GetInstanceByPid(pid);
                    if (sessionInfo != null)
                    {
                        sessionData.ConfigClient = sessionInfo.ConfigClient;
                        sessionData.LoginUserId = sessionInfo.LoginUserId;
                        sessionData.LoginPassword = sessionInfo.LoginPassword;
                        sessionData.SessionToken = sessionInfo.SessionToken;
                        sessionData.LoginSingleSignOn = sessionInfo.LoginSingleSignOn;
                        sessionData.ServerFeatures = (ServerFeature)sessionInfo.ServerFeatures;
                        sessionData.LoginFirstSignon = false;
                    }
                    else
                    {
                        logger.DebugFormat("Die angegebene Sitzungsnummer wurde nicht gefunden, Der Anmeldebildschirm wird angezeigt. {0}", pid);
                    }
                }

                // ist der elvazoStarter im Spiel so ist das Programm von Anfang an gesetzt
                if (commandLine.Length > 10 && commandLine.Substring(10, 1) == "-")
                {
                    sessionData.LoginProgram = commandLine.Substring(0, 10);

                    // dieser parameter wird nie benutzt - zu Sicherheit setzen wir es auf eine möglichkeit
                    if (commandLine.Length >= 14)
                    {
                        sessionData.LoginFkt = commandLine.Substring(11, 1);
                        sessionData.LoginLsf = commandLine.Substring(12, 1);
                        sessionData.LoginRes = commandLine.Substring(13, 1);
                    }

                    // hat er den zusätzlichen index?
                    if (commandLine.Length > 15 && commandLine.Substring(14, 1) == "-")
                    {
                        // Padding with 28 spaces keeps Substring(15, 28) in range for short lines;
                        // e.g. "ABCDEFGHIJ-300-K1- /CONFIG=LIB@host" gives "K1- /CONFIG=LIB@host"
                        // plus padding, cut at " /" to "K1-" and at the last '-' to "K1".
                        string idx = (commandLine + new string(' ', 28)).Substring(15, 28);
                        // a switch may follow the index within its 28 characters when the padding is missing (or lost, as in Mono's command line)
                        if (idx.IndexOf(" /") > -1)
                        {
                            idx = idx.Substring(0, idx.IndexOf(" /"));
                        }
                        // LastIndexOf keeps any '-' inside the index and removes only the
                        // terminating one; with an empty index ("...-300--") idx becomes "-" and
                        // then "".
                        int postFix = idx.LastIndexOf('-');
                        if (postFix > -1)
                        {
                            idx = idx.Substring(0, postFix);
                        }
                        sessionData.LoginIdx = idx;
                        logger.DebugFormat("Index gefunden: {0}", sessionData.LoginIdx);

                        // hat er den zusätzlichen extended index?
                        if (commandLine.Length > 15)
                        {
                            // The extended index is the same parse without the 28-character
                            // window, so it differs from LoginIdx when the index is longer than 28
                            // characters, or when there is no terminating '-' and LoginIdx keeps
                            // its padding spaces.
                            idx = commandLine.Substring(15);
                            // switches after the index (e.g. the appended /AUTOLOGIN=<pid>) are not part of it
                            if (idx.IndexOf(" /") > -1)
                            {
                                idx = idx.Substring(0, idx.IndexOf(" /"));
                            }
                            postFix = idx.LastIndexOf('-');
                            if (postFix > -1)
                            {
                                idx = idx.Substring(0, postFix);
                            }
                            sessionData.ExtendedIndex = idx;
                            if (sessionData.ExtendedIndex != sessionData.LoginIdx)
                            {
                                logger.DebugFormat("Extended Index gefunden: {0}", sessionData.ExtendedIndex);
                            }
                        }
                    }
                }
                else
                {
                    // No program in the expected layout: the menu program runs with function 3,
                    // and the login dialog is always shown unless a configuration was named with
                    // /CONFIG=.
                    logger.Debug("Es wurde kein Programm angegeben, das Menuprogram PGZAGNMENU wird eingesetzt...");
                    sessionData.LoginProgram = "PGZAGNMENU";
                    sessionData.LoginFkt = "3";
                    sessionData.LoginLsf = "0";
                    sessionData.LoginRes = "0";
                    if (string.IsNullOrEmpty(sessionData.LoginConfig))
                    {
                        sessionData.LoginAlwaysPrompt = true;
                    }

                }
                return sessionData;
            }
            catch (Exception e)
            {
                // Every failure above (file access, number conversion, substring ranges, null
                // results) surfaces as one ParseCommandLineException carrying the command line as
                // it was at the time of the failure, which may already have had a file name
                // replaced by file content.
                throw new ParseCommandLineException("Das Programm wurde aus einer ungültigen Umgebung gestartet." + Environment.NewLine +
                        "Die angegebene Befehlszeile lautet: " + Environment.NewLine + commandLine, e);
            }
        }

        public static string GetLicenseKey()
        {
            // The user name, upper-cased, forms the first part and a hash of the machine name the
            // second; spaces in each part, including those added by PadExactRight, become '*'.
            String buf = Environment.UserName;
            buf = buf.PadExactRight(10).Replace(' ', '*').ToUpper();
            string buf2 = Environment.MachineName.GetHashCode().ToString().PadExactRight(10).Replace(' ', '*');
            return buf + buf2;
        }

        public static LoginInformation AssembleLoginInformation()
        {
            #region Application - LoginInformation

            logger.Debug("Die Logindaten werden zusammen gesucht...");

            LoginInformation loginInformation = new LoginInformation();

            // erstmal einlesen was bis jetzt existiert

            string dirAppData = GetAppDir();
            // C_FILE_LOGININFO is declared further down; the file sits in the per-user application
            // folder, which GetAppDir creates if it is missing.
            string fileLoginInfo = Path.Combine(dirAppData, C_FILE_LOGININFO);
            try
            {
                // A missing or unreadable file is not an error: the exception is only logged and
                // the empty LoginInformation created above is used.
                if (File.Exists(fileLoginInfo))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(LoginInformation));

                    using (TextReader reader = new StreamReader(fileLoginInfo))
                    {
                        loginInformation = serializer.Deserialize(reader) as LoginInformation;
                    }
                }
            }
            catch (Exception exc)
            {
                logger.DebugException(exc, "Fehler beim laden von " + fileLoginInfo);
            }

            // zuerst mal die config_*.ini laden
            if (loginInformation.Configurations.Count == 0)
            {
                try
                {
                    logger.Debug("Die VB6 Konfigurationen werden geladen und importiert...");

                    ConfigClient[] vb6ConfigsInSequence = VB6Environement.ReadConfigurationList();
                    for (int i = 0; i < vb6ConfigsInSequence.Length; i++)
                    {
                        ConfigClient item = vb6ConfigsInSequence[i];
                        if (!loginInformation.Configurations.Any(x => x.ServerAddress == item.ServerAddress && x.Library == item.Library && x.Port == item.Port))
                        {
                            loginInformation.Configurations.Add(item);
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                logger.Debug("Die VB6 Konfigurationen wurden bereits importiert und werden nicht mehr geladen.");
            }

            // aktive sessions finden
            logger.Debug("Die aktiven Sessions werden abgefragt...");
            // Active sessions are always queried fresh from Client and appended to whatever the
            // XML file contained.
            loginInformation.ActiveSessions.AddRange(Client.GetActiveSessions());

            return loginInformation;
            #endregion
        }
        public static void SaveLoginInformation(LoginInformation loginInformation)
        {
            #region Application - LoginInformation
            string dirAppData = GetAppDir();
            string fileLoginInfo = Path.Combine(dirAppData, C_FILE_LOGININFO);

            try
            {
                // sicherstellen, dass es nur Unikate gibt
                List<ConfigClient> newerConfigs = new List<ConfigClient>();
                foreach (ConfigClient config in loginInformation.Configurations)
                {
                    ConfigClient oldConfig = newerConfigs.FirstOrDefault(x => x.ServerAddress == config.ServerAddress && x.Library == config.Library && x.Port == config.Port);
                    if (oldConfig != null)
                    {
                        if (config.LastUsedDate > oldConfig.LastUsedDate)
                        {
                            newerConfigs.Remove(oldConfig);
                            newerConfigs.Add(config);
                        }

                    }
                    else
                    {
                        newerConfigs.Add(config);
                    }

                }
                loginInformation.Configurations = newerConfigs;

                XmlSerializer serializer = new XmlSerializer(typeof(LoginInformation));
                // StreamWriter overwrites the whole file; any error, including serialization
                // errors, is only logged, so the caller gets no signal of failure.
                using (TextWriter writer = new StreamWriter(fileLoginInfo))
                {
                    serializer.Serialize(writer, loginInformation);
                }
            }
            catch (Exception exc)
            {
                logger.DebugException(exc, "Fehler beim speichern von " + fileLoginInfo);
            }
            #endregion
        }

        public static string GetMenufileUrl(SessionData sessionData)
        {
            // HttpProtokoll is prefixed to the server address, e.g. a server "host" gives
            // ".../host/menufile"; from version 4.1 library and user are added as
            // "?lib=LIB&usr=USER".
            String menufileUrl = sessionData.HttpProtokoll + sessionData.ConfigClient.ServerAddress + "/menufile";
            if (sessionData.SessionVersionElvazo >= 4.1M)
            {
                menufileUrl += String.Format("?lib={0}&usr={1}", sessionData.SessionLibrary, sessionData.LoginUserId);
            }
            return menufileUrl;
        }

        public static Menufile GetMenuFile(SessionData sessionData, string menufileUrl)
        {

            logger.Debug("Menudateiversion ermitteln...");
            Stream menucachestream = null; // menufile
            // The menu file is cached as menufile.dat in the session temp folder; LoadResource
            // below runs synchronously here, not on the background loader.
            Resource menuFile = Resource.GetResoure("menufile.dat", GetSessionTempDir(sessionData));
            menuFile.Origin = menufileUrl;
            logger.Client("Die Menudatei wird geladen...");

            // LoadResource returns null both for a 304 Not Modified answer and for errors, so in
            // either case the cached copy written by an earlier successful download is read
            // instead.
            byte[] menuFileBytes = LoadResource(menuFile);
            // nothing loaded (unchanged, server error): the cached menu file is used
            menucachestream = menuFileBytes != null ? new MemoryStream(menuFileBytes) : LoadStreamFromCache(sessionData, "menufile.dat");
            if (menucachestream == null)
            {
                throw new NotInCacheException("Die Menudatei konnte nicht geladen werden (" + menufileUrl + ").");
            }

            logger.Debug("Die Menudatei wird geparst...");
            menucachestream.Position = 0;
            // The stream is read as Windows-1252 text, and disposing the reader also disposes the
            // memory or cache stream.
            using (StreamReader sr = new StreamReader(menucachestream, Encoding.GetEncoding(1252)))
            {
                Menufile menu = new Menufile();
                // The application icon and every icon below are only scheduled through
                // UpdateResource; their content arrives later on the background thread.
                menu.Icon = ResourceIcon.GetResoure("ELVAZO-iS.ico");
                UpdateResource(sessionData, menu.Icon);

                // Three cursors track the current MNU, SUB and DIV group; all start at the root,
                // so SUB, DIV or ITM lines before any MNU attach to the root, and an ITM after a
                // MNU without SUB or DIV lands directly in that MNU.
                MenufileGroup menuMNU = menu;
                MenufileGroup menuSUB = menu;
                MenufileGroup menuDIV = menu;
                string zeile = sr.ReadLine();
                // The first line always holds the version, so at least one line must be present
                // before the loop.
                menu.Version = MenufileVersion.Parse(zeile);
                while (!sr.EndOfStream)
                {
                    zeile = sr.ReadLine();
                    string[] parts = zeile.Split(';');

                    // Lines without a ';' are skipped, as are lines whose first field is not one
                    // of the four keywords.
                    if (parts.Length > 1)
                    {
                        switch (parts[0])
                        {
                            case "MNU":
                                var newMenuMNU = parseMenuFileGroup(sessionData, parts);
                                menu.Entries.Add(newMenuMNU);
                                menuMNU = menuSUB = menuDIV = newMenuMNU;
                                break;
                            case "SUB":
                                var newMenuSUB = parseMenuFileGroup(sessionData, parts);
                                menuMNU.Entries.Add(newMenuSUB);
                                menuSUB = menuDIV = newMenuSUB;
                                break;
                            case "DIV":
                                var newMenuDIV = parseMenuFileGroup(sessionData, parts);
                                menuSUB.Entries.Add(newMenuDIV);
                                menuDIV = newMenuDIV;
                                break;
                            case "ITM":
                                // Items need at least description, icon number, program and mode;
                                // shorter ITM lines are dropped silently, and a non-numeric icon
                                // number throws out of GetMenuFile.
                                if (parts.Length > 4)
                                {
                                    MenufileItem pgmEntry = new MenufileItem();
                                    pgmEntry.Beschreibung = parts[1];
                                    pgmEntry.IconNummer = Convert.ToInt32(parts[2], NumberFormatInfo.InvariantInfo);
                                    pgmEntry.Program = parts[3];
                                    pgmEntry.ProgramMode = parts[4];
                                    // The icon file is named after the program, e.g. program
                                    // "ABCDEFGHIJ" uses "ABCDEFGHIJ.ico".
                                    pgmEntry.Icon = ResourceIcon.GetResoure(pgmEntry.Program + ".ico");
                                    UpdateResource(sessionData, pgmEntry.Icon);
                                    if (parts.Length > 5)
                                    {
                                        pgmEntry.Ubidx = parts[5];
                                    }
                                    menuDIV.Entries.Add(pgmEntry);
                                }
                                break;
                        }
                    }
                }
                // Cleanup runs before the recent and favourites groups are added, so those two
                // stay even when they are empty.
                CleanUpEmptyMenuEntries(menu);



                if (!sessionData.IsFeatureSupported(ServerFeature.ElvazoVersion41))
                {
                    // Only older servers keep the recent items in the VB6 environment;
                    // VB6WriteMenuMaskPresentationConfig writes this list back.
                    sessionData.ConfigClient.PresentationConfig.MenuRecents = VB6Environement.ReadMenuRecentItems(menu);
                }
                var recentGroup = new MenufileGroupRecent();
                recentGroup.IconOpen = ResourceIcon.GetResoure("Mnu-bookmark-open.ico");
                recentGroup.IconClosed = ResourceIcon.GetResoure("Mnu-bookmark-closed.ico");
                UpdateResource(sessionData, recentGroup.IconOpen);
                UpdateResource(sessionData, recentGroup.IconClosed);
                // Both special groups are inserted at index 0, so with a 4.1 server the final
                // order is favourites, recent, then the groups from the file.
                menu.Entries.Insert(0, recentGroup); // recentGroup entry goes to index 0

                if (sessionData.SessionVersionElvazo >= 4.1M)
                {
                    var favoriteGroup = new MenufileGroupFavoriten();
                    favoriteGroup.IconOpen = ResourceIcon.GetResoure("Mnu-favorite-open.ico");
                    favoriteGroup.IconClosed = ResourceIcon.GetResoure("Mnu-favorite-closed.ico");
                    UpdateResource(sessionData, favoriteGroup.IconOpen);
                    UpdateResource(sessionData, favoriteGroup.IconClosed);
                    menu.Entries.Insert(0, favoriteGroup);
                }

                return menu;
            }
        }

        private static MenufileGroup parseMenuFileGroup(SessionData sessionData, string[] parts)
        {
            var newMenuGroup = new MenufileGroup();
            // parts[1] is the caption, parts[2] an optional icon number and parts[3] an optional
            // icon base name, e.g. "MNU;Sales;5;Mnu-sales" loads "Mnu-sales-open.ico" and
            // "Mnu-sales-closed.ico".
            newMenuGroup.Beschreibung = parts[1];
            if (parts.Length > 2)
            {
                newMenuGroup.IconNummer = Convert.ToInt32(parts[2], NumberFormatInfo.InvariantInfo);
                if (parts.Length > 3)
                {
                    newMenuGroup.IconOpen = ResourceIcon.GetResoure(parts[3] + "-open.ico");
                    newMenuGroup.IconClosed = ResourceIcon.GetResoure(parts[3] + "-closed.ico");
                    UpdateResource(sessionData, newMenuGroup.IconOpen);
                    UpdateResource(sessionData, newMenuGroup.IconClosed);
                }
            }
            return newMenuGroup;
        }

        private static void CleanUpEmptyMenuEntries(MenufileGroup menuFileGroup)
        {
            // Children are cleaned first, so a group that contains only empty groups becomes empty
            // itself and is removed at this level in the same pass.
            foreach (MenufileEntry entry in menuFileGroup.Entries)
            {
                MenufileGroup subGroup = entry as MenufileGroup;
                if (subGroup != null)
                {
                    CleanUpEmptyMenuEntries(subGroup);
                }
            }
            menuFileGroup.Entries.RemoveAll(x => x is MenufileGroup && ((MenufileGroup)x).Entries.Count == 0);
        }

        public static ConfigPresentation VB6ReadPresentationConfiguration(SessionData sessionData)
        {

            ConfigPresentation result = null;

            // Servers with ElvazoVersion41 support do not use the VB6 configuration, and the
            // result stays null for them; for older servers a read failure falls back to a default
            // configuration.
            if (!sessionData.IsFeatureSupported(ServerFeature.ElvazoVersion41))
            {
                try
                {
                    result = VB6Environement.ReadPresentationConfiguration(sessionData.ConfigClient.Name);
                }
                catch (Exception e)
                {
                    logger.DebugException(e, "Keine oder ungültige Maskendarstellungskonfiguration für aktuelle Session");
                    result = new ConfigPresentation();
                }
            }
            return result;
        }
        public static void VB6WritePresentationConfig(SessionData sessionData, ConfigPresentation presentationConfig)
        {
            // Nothing is written unless either the configuration or its legacy part reports a
            // change.
            if (presentationConfig.HasModified() || presentationConfig.LegacyPresentationConfiguration.HasModified())
            {
                VB6Environement.WritePresentationConfig(sessionData, presentationConfig, sessionData.ConfigClient.Name);
            }
        }

        public static ConfigPresentationMask VB6ReadMaskPresentationConfig(SessionData sessionData)
        {
            ConfigPresentationMask result = null;

            // Unlike the presentation configuration, a failed mask read leaves the result null
            // rather than supplying a default.
            if (!sessionData.IsFeatureSupported(ServerFeature.ElvazoVersion41))
            {
                try
                {
                    result = VB6Environement.ReadMaskPresentationConfig(sessionData);
                }
                catch (Exception e)
                {
                    logger.DebugException(e, "Keine oder ungültige Maskendarstellungskonfiguration für aktuellen Bildschirm");
                }
            }
            return result;
        }
        public static void VB6WriteMaskPresentationConfig(SessionData sessionData, ConfigPresentationMask maskPresentationConfig)
        {
            if (maskPresentationConfig.HasModified() || maskPresentationConfig.LegacyPresentationConfiguration.HasModified())
            {
                VB6Environement.WriteMaskPresentationConfig(sessionData, maskPresentationConfig);
            }
        }

        public static ConfigPresentationMask VB6ReadMenuMaskPresentationConfig(SessionData sessionData)
        {
            ConfigPresentationMask result = null;

            // Same pattern as VB6ReadMaskPresentationConfig: null for ElvazoVersion41 servers and
            // on read errors.
            if (!sessionData.IsFeatureSupported(ServerFeature.ElvazoVersion41))
            {
                try
                {
                    result = VB6Environement.ReadMenuMaskPresentationConfig(sessionData);
                }
                catch (Exception e)
                {
                    logger.DebugException(e, "Keine oder ungültige Menudarstellungskonfigurationen");
                }
            }

            return result;
        }
        public static void VB6WriteMenuMaskPresentationConfig(SessionData sessionData, ConfigPresentationMask menuMaskPresentationConfig)
        {
            if (menuMaskPresentationConfig.HasModified() || menuMaskPresentationConfig.LegacyPresentationConfiguration.HasModified())
            {
                VB6Environement.WriteMenuMaskPresentationConfig(sessionData, menuMaskPresentationConfig);
            }
            // The recent menu items are written back on every call, whether or not the mask
            // configuration changed.
            VB6Environement.WriteMenuRecentItems(sessionData.ConfigClient.PresentationConfig.MenuRecents);

        }

        public static void VB6WriteOSPConfig(SessionData sessionData)
        {
            VB6Environement.WriteOSPConfig(sessionData.ConfigClient);
        }

        public static void VB6SendArchiveRequest(ArchiveRequest archiveRequest)
        {
            DDEHelper.SendArchiveRequest(archiveRequest.Archive, archiveRequest.Description, archiveRequest.DocumentClass, archiveRequest.Fields, archiveRequest.Condition);
        }

        public static string ReplaceVariables(SessionData sessionData, string sourceString)
        {
            // %DIASTEMP% expands to the session cache folder including a trailing separator, so
            // "%DIASTEMP%file.txt" forms a valid path, while %TEMP% comes from Path.GetTempPath.
            return sourceString
                .Replace("%HOSTNAME%", sessionData.ConfigClient.ServerAddress)
                .Replace("%DIASTEMP%", GetSessionTempDir(sessionData) + Path.DirectorySeparatorChar)
                .Replace("%TEMP%", Path.GetTempPath());
        }

        public static void ExecuteCommand(SessionData sessionData, string command)
        {
            bool executeCommand = true;
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.UseShellExecute = true;

            // Prefixes are compared upper-cased, so "start x" also matches; the Substring offsets
            // equal each prefix length including its space (6, 9, 8).
            if (command.ToUpper().StartsWith("START "))
            {
                psi.Verb = "open";
                psi.FileName = command.Substring(6);
            }
            else if (command.ToUpper().StartsWith("PRINT "))
            {
                psi.Verb = "print";
                psi.FileName = command.Substring(6);
            }
            else if (command.ToUpper().StartsWith("SETTINGS "))
            {
                // SETTINGS shows the shell's property dialog for the file itself, so no process is
                // started.
                executeCommand = false;
                string file = command.Substring(9);
                winShell.ShowFilePropertyDlg(file);
            }
            else if (command.ToUpper().StartsWith("DIASPGM "))
            {
                if (sessionData.LoginSingleSignOn)
                {
                    // The token is renewed before starting the child so that the instance
                    // re-registered under this process id carries the current token when the child
                    // looks it up via /AUTOLOGIN.
                    GetTokenResult tokenResult = SecurityTokenServiceProvider.GenerateSessionToken(sessionData);
                    if (tokenResult.Success && tokenResult.Token != sessionData.SessionToken)
                    {
                        logger.Debug("Das Token ist abgelaufen und wird aktualisiert...");
                        sessionData.SessionToken = tokenResult.Token;
                        RegisterInstance(sessionData);
                    }
                }
                psi.Verb = "open";
                psi.FileName = Assembly.GetEntryAssembly().Location;
                // The child is this same executable; its argument is the program call after
                // "DIASPGM " plus this process's id, e.g. "ABCDEFGHIJ-300- /AUTOLOGIN=1234".
                psi.Arguments = command.Substring(8) + " /AUTOLOGIN=" + Process.GetCurrentProcess().Id;
            }
            else if (command.ToUpper().StartsWith("CONSOLE "))
            {
                // CONSOLE is only accepted for sessions without a token; with a token it throws
                // NotSupportedException.
                if (string.IsNullOrEmpty(sessionData.SessionToken))
                {
                    psi.Verb = "open";
                    psi.FileName = "ElvazoConsole.exe";
                    psi.Arguments = "CONSOLE " + sessionData.ConfigClient.ServerAddress + " " + sessionData.LoginUserId + " " + sessionData.LoginPassword + " " + command.Substring(8);
                }
                else
                {
                    throw new NotSupportedException("Der Befehl CONSOLE wird nicht mehr unterstützt.");
                }
            }
            else
            {
                //verschachtelte Programmaufrufe, Enclosing Quotes nur beim ausführbaren Programm
                string cmd = command;
                string args = "";

                bool isQuote = false;
                // Splits at the first space outside double quotes; the quotes stay in cmd and are
                // removed later only when they enclose the whole name, e.g. "\"C:\\Program
                // Files\\x.exe\" -a b" gives cmd "\"C:\\Program Files\\x.exe\"" and args "-a b".
                for (int i = 0; i < command.Length; i++)
                {
                    if (command[i] == '\"')
                    {
                        isQuote = !isQuote;
                    }
                    else if (command[i] == ' ' && !isQuote)
                    {
                        cmd = command.Substring(0, i);
                        if (command.Length > i + 1)
                        {
                            args = command.Substring(i + 1);
                        }
                        break;
                    }
                }

                // The OSP placeholder must be replaced before the general %INSTPATH% replacement,
                // which would otherwise consume its prefix; GetOSPInstallPath throws when no OSP
                // path can be found.
                if (cmd.Contains("%INSTPATH%OSP"))
                {
                    cmd = cmd.Replace("%INSTPATH%OSP", GetOSPInstallPath());
                }
                cmd = cmd.Replace("%INSTPATH%", PATH_DIASINSTDIR);

                if (cmd.Contains("%OFFICEPATH%"))
                {
                    cmd = cmd.Replace("%OFFICEPATH%", OfficeHelper.GetOfficePath());
                }

                // The mail program receives the current user id and password as " /c USER
                // PASSWORD" after any existing arguments.
                if (cmd.Contains("ElvazoMail.exe"))
                {
                    args = args + " /c " + sessionData.LoginUserId + " " + sessionData.LoginPassword;
                }
                psi.FileName = cmd;
                psi.Arguments = args;
            }

            if (executeCommand)
            {
                // Strips one pair of enclosing quotes; a name consisting of just "\"\"" is left as
                // it is by the length check.
                if (psi.FileName.StartsWith("\"") && psi.FileName.EndsWith("\"") && psi.FileName.Length > 2)
                {
                    psi.FileName = psi.FileName.Substring(1, psi.FileName.Length - 2);
                }
                if (ELVAZO_TOOLS.Any(x => psi.FileName.Contains(x)))
                {
                    ExecuteCommandAndLogResults(psi);
                }
                else
                {
                    try
                    {
                        // Only on Unix and only for open or print without arguments, the file is
                        // passed quoted to xdg-open or lp instead.
                        if (Environment.OSVersion.Platform == PlatformID.Unix && (psi.Verb == "open" || psi.Verb == "print") && string.IsNullOrEmpty(psi.Arguments))
                        {
                            // on Linux xdg-open is the association and lp prints (Mono's shell execute does not hand a file to them)
                            psi.Arguments = "\"" + psi.FileName + "\"";
                            psi.FileName = psi.Verb == "print" ? "lp" : "xdg-open";
                        }
                        Process.Start(psi);
                    }
                    catch (Win32Exception exc)
                    {
                        // 1155 means no associated application; for open or print the Windows
                        // "Open with" dialog is shown, while for other commands that error is
                        // dropped, and all other Win32 errors are rethrown.
                        if (exc.NativeErrorCode == 1155)
                        {   // ERROR_NO_ASSOCIATION "No application is associated with the specified file for this operation."
                            if (psi.Verb == "open" || psi.Verb == "print")
                            {
                                Process.Start("rundll32.exe", "shell32.dll, OpenAs_RunDLL " + psi.FileName);
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
        }

        public static void ExecuteCommandAndLogResults(ProcessStartInfo processStartInfo)
        {
            logger.DebugFormat("Starte Prozess {0} mit den Argumenten {1}", processStartInfo.FileName, processStartInfo.Arguments);
            string exeName = System.IO.Path.GetFileName(processStartInfo.FileName);
            StringBuilder errorText = new StringBuilder();
            // UseShellExecute must be false for output redirection, so this method overrides the
            // caller's setting on the passed ProcessStartInfo.
            processStartInfo.UseShellExecute = false;
            processStartInfo.RedirectStandardOutput = true;
            processStartInfo.RedirectStandardError = true;
            var exe = new Process();
            exe.StartInfo = processStartInfo;
            exe.EnableRaisingEvents = true;
            exe.OutputDataReceived += (sender, args) =>
            {
                if (!string.IsNullOrWhiteSpace(args.Data))
                {
                    // Standard output lines are only logged; standard error lines are also
                    // collected so they can become the exception message.
                    logger.Debug(exeName + " - " + args.Data);
                }
            };
            exe.ErrorDataReceived += (sender, args) =>
            {
                if (!string.IsNullOrWhiteSpace(args.Data))
                {
                    errorText.AppendLine(args.Data);
                    logger.Error(exeName + " - " + args.Data);
                }
            };
            exe.Start();
            exe.BeginOutputReadLine();
            exe.BeginErrorReadLine();
            // The call blocks without a timeout until the process exits; the parameterless
            // WaitForExit also waits for the asynchronous output handlers to finish, so errorText
            // is complete afterwards.
            exe.WaitForExit();
            // Only positive exit codes count as failure, and the exception text consists solely of
            // the collected standard error lines, which may be empty.
            if (exe.ExitCode > 0)
            {
                throw new NetworkClientException(errorText.ToString());
            }
        }

        public static void CallGalsaVan(string commandLine)
        {
            // When Office information is unavailable the null-conditional comparison is false, so
            // no redirect happens; with 32-bit Office on a 64-bit system GalsaVan.exe is started
            // through ZaltaRix.exe with its name as the first argument.
            bool needsRedirect = Environment.Is64BitOperatingSystem && OfficeVersion.GetCurrentOfficeVersionInformation()?.BitVersion == OfficeBitVersion.BitVersion32;
            var psi = new ProcessStartInfo();
            psi.Arguments = commandLine;
            // Both executables are taken from the install folder, which is also the working
            // directory.
            psi.WorkingDirectory = GetInstallPath();
            if (needsRedirect)
            {
                psi.FileName = Path.Combine(psi.WorkingDirectory, "ZaltaRix.exe");
                psi.Arguments = "GalsaVan.exe " + psi.Arguments;
            }
            else
            {
                psi.FileName = Path.Combine(psi.WorkingDirectory, "GalsaVan.exe");
            }
            ExecuteCommandAndLogResults(psi);
        }

        #region Dateifunktionen

        private static string GetAppDir()
        {
            // Path.Combine with a single element returns it unchanged; the folder is created on
            // first use, so callers can write into it directly.
            string dirAppData = Path.Combine(new string[] { PATH_DIASAPPDIR });
            if (!Directory.Exists(dirAppData))
            {
                Directory.CreateDirectory(dirAppData);
            }
            return dirAppData;
        }


        public static string GetSessionTempDir(SessionData sessionData)
        {
            return GetSessionTempDir(sessionData.ConfigClient.ServerAddress, sessionData.ConfigClient.Library, sessionData.LoginUserId);
        }

        private static string GetSessionTempDir(string serverAdress, string library, string userid)
        {
            // One cache folder per server, library and user, e.g. "%TEMP%\\ELVAZO\\host_LIB_USER";
            // the menu file, icons, policy, character mask and multimedia folder all live here, so
            // sessions of different users or libraries never share cached files.
            string subDirTemp = Path.Combine(PATH_DIASTEMPDIR, serverAdress + "_" + library + "_" + userid);
            if (!Directory.Exists(subDirTemp))
            {
                Directory.CreateDirectory(subDirTemp);
            }
            return subDirTemp;
        }

        public static string CreateTempWorkingDir(SessionData sessionData, DateTime now)
        {
            // File time plus process id keeps concurrent processes, and calls within one process
            // at different times, from sharing a working folder.
            string workingDir = "work_" + now.ToFileTime() + "_" + Process.GetCurrentProcess().Id;
            string workingDirFull = Path.Combine(GetSessionTempDir(sessionData), workingDir);
            Directory.CreateDirectory(workingDirFull);
            return workingDirFull;
        }

        public static string CleanUpFileName(string filename)
        {
            // Forward slashes become backslashes and doubled backslashes are collapsed in a single
            // pass: "a//b" gives "a\\b", while a run of three backslashes becomes two.
            filename = filename.Replace('/', '\\');
            filename = filename.Replace("\\\\", "\\");
            return filename;
        }

        public static Stream LoadStreamFromCache(SessionData sessionData, string name)
        {
            return LoadStreamFromCache(GetSessionTempDir(sessionData), name);
        }

        private static Stream LoadStreamFromCache(string tempDir, string name)
        {
            string filepath = GetTempFilePath(tempDir, name);

            if (File.Exists(filepath))
            {
                // Returns null when nothing is cached; otherwise the caller owns the stream and
                // must dispose it, and other readers may still open the file meanwhile.
                return new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            return null;
        }

        private static DateTime? LoadModifiedTimeFromCacheFile(string tempDir, string name)
        {
            string filepath = GetTempFilePath(tempDir, name);

            if (File.Exists(filepath))
            {
                FileInfo fileinfo = new FileInfo(filepath);
                // Returns the file's creation time, or null when the file is not cached.
                return fileinfo.CreationTime;
            }
            return null;
        }

        public static Stream SaveStreamToCache(SessionData sessionData, string name)
        {
            return SaveStreamToCache(GetSessionTempDir(sessionData), name);
        }

        public static Stream SaveStreamToCache(string tempDir, string name)
        {
            string filepath = GetTempFilePath(tempDir, name);
            // Verzeichnis anlegen
            string dirName = Path.GetDirectoryName(filepath);
            // Creates the folders for names that contain subfolders, e.g. "\\icons\\a.ico" (after
            // GetTempFilePath drops the leading backslash).
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }
            // FileMode.Create truncates an existing cached copy, and FileShare.None blocks readers
            // until the returned stream is disposed by the caller.
            return new FileStream(filepath, FileMode.Create, FileAccess.Write, FileShare.None);
        }

        #region - Legacy - Write invalid chars mask
        private const string C_FILE_LOGININFO = "logininfo.xml";
        private const string C_FILE_VALIDCHAR = "ValidCharMask.dat";
        private const string C_FILE_POLICY = "policy.dat";

        public static bool[] LoadInvalidCharSetMask(SessionData sessionData)
        {
            string filepath = Path.Combine(GetSessionTempDir(sessionData), C_FILE_VALIDCHAR);
            if (File.Exists(filepath))
            {
                try
                {
                    using (BinaryReader reader = new BinaryReader(new FileStream(filepath, FileMode.Open, FileAccess.Read)))
                    {
                        // The file must hold 256 booleans written by SaveInvalidCharSetMask; a
                        // shorter file makes ReadBoolean throw, which becomes NotInCacheException,
                        // as does a missing file below.
                        bool[] result = new bool[256];
                        for (int i = 0; i < 256; i++)
                        {
                            result[i] = reader.ReadBoolean();
                        }
                        return result;
                    }
                }
                catch (Exception exc)
                {
                    throw new NotInCacheException("Cachefehler.", exc);
                }
            }
            throw new NotInCacheException(@"Die ungültigen Zeichen konnten nicht geladen werden (ValidCharMask.dat).");
        }

        public static void SaveInvalidCharSetMask(SessionData sessionData, bool[] invalidCharSetMask)
        {
            String filepath = Path.Combine(GetSessionTempDir(sessionData), C_FILE_VALIDCHAR);
            // The file is replaced completely; one byte is written per array element, and the
            // loader expects exactly 256 of them.
            using (BinaryWriter writer = new BinaryWriter(new FileStream(filepath, FileMode.Create, FileAccess.Write)))
            {
                foreach (bool isValid in invalidCharSetMask)
                {
                    writer.Write(isValid);
                }
            }
        }

        private static string GetPolicyFileName(SessionData sessionData)
        {
            return Path.Combine(GetSessionTempDir(sessionData), C_FILE_POLICY);
        }

        public static string[] ReadPolicy(SessionData sessionData)
        {
            if (File.Exists(GetPolicyFileName(sessionData)))
            {
                using (StreamReader reader = new StreamReader(GetPolicyFileName(sessionData)))
                {
                    string buffer = reader.ReadToEnd();
                    // Splits on Environment.NewLine; because WritePolicy ends every line with a
                    // newline, writing ["a","b"] and reading it back gives ["a","b",""].
                    return buffer.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                }
            }
            // A missing policy file yields an empty array, not null.
            return new string[0];
        }

        public static void WritePolicy(SessionData sessionData, string[] policy)
        {
            using (StreamWriter writer = new StreamWriter(GetPolicyFileName(sessionData), false))
            {
                foreach (string line in policy)
                {
                    writer.WriteLine(line);
                }
            }
        }
        #endregion

        private static string GetTempFilePath(string tempDir, string file)
        {
            // A leading backslash is dropped because Path.Combine would treat a rooted second part
            // as the whole path and ignore tempDir.
            if (file.StartsWith("\\"))
            {
                return Path.Combine(tempDir, file.Substring(1));
            }
            return Path.Combine(tempDir, file);
        }

        public static byte[] LoadLocalFile(string path)
        {
            using (FileStream fsSource = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // The whole file is read into one array sized to the file length.
                byte[] bytes = new byte[fsSource.Length];
                fsSource.Read(bytes, 0, (int)fsSource.Length);
                return bytes;
            }
        }

        public static Stream LoadLocalFileStream(string path)
        {
            // The caller owns and must dispose the returned stream.
            return new FileStream(path, FileMode.Open, FileAccess.Read);
        }
        #endregion

        #region Multimedia

        public static void ClearMultimediaFolder(SessionData session)
        {
            string multimediaFolderPath = RetrieveUserMultimediaFolderPath(session);
            // Deletes the session's multimedia files including subfolders.
            DirectoryHelper.DeleteFilesFromFolder(multimediaFolderPath, deleteSubFolders: true);
        }

        public static void CreateMultimediaShellLink(SessionData session, string fileName)
        {
            var multimediaFolderPath = RetrieveUserMultimediaFolderPath(session);
            if (!Directory.Exists(multimediaFolderPath))
            {
                Directory.CreateDirectory(multimediaFolderPath);
            }
            // The folder is opened in the shell through ExecuteCommand's START branch before the
            // link is written into it.
            ExecuteCommand(session, "START " + multimediaFolderPath);

            var shellLink = new ShellLink()
            {
                ShortCutFile = Path.Combine(multimediaFolderPath, Path.GetFileName(fileName)) + ".lnk",
                Target = fileName,
                DisplayMode = LinkDisplayMode.edmNormal
            };
            shellLink.Save();
        }

        private static string RetrieveUserMultimediaFolderPath(SessionData session)
        {
            return Path.Combine(GetSessionTempDir(session), MULTIMEDIA_FOLDER_NAME);
        }

        private const String MULTIMEDIA_FOLDER_NAME = "Multimedia";
        #endregion


        #region CreateShellLinks

        public static string CreateShellLinkFromMenufileItemInTemp(SessionData session, MenufileItem item)
        {
            string sessionDescription = session.SessionLibrary + "@" + session.ConfigClient.ServerAddress;
            string sessionTempDir = GetSessionTempDir(session);
            string shortCutPath = GetAppDir();

            // The file content is a program call that ParseCommandLine understands: item
            // "ABCDEFGHIJ", mode "300", index "K1" gives "ABCDEFGHIJ-300-K1- /CONFIG=LIB@host",
            // which parses back to that program, function 3, Lsf 0, Res 0, index "K1" and
            // LoginConfig "LIB@host".
            string filename = item.Program + "-" + item.ProgramMode + "-" + item.Ubidx + "-";

            string elvazoPgmFilePath = Path.Combine(shortCutPath, filename + "_" + sessionDescription);

            string elvazoPgmFileName = elvazoPgmFilePath + ".elvazoPgm";

            var descriptionInvalidCharFreeName = item.Beschreibung;
            // Replace umwandeln.
            descriptionInvalidCharFreeName = new String(descriptionInvalidCharFreeName.Where(x => !Path.GetInvalidFileNameChars().Contains(x)).ToArray());

            // The link is placed in the session cache folder and targets the .elvazoPgm file in
            // the application folder, so starting it goes through the .elvazoPgm branch of
            // ParseCommandLine.
            string shellLinkFile = Path.Combine(sessionTempDir, descriptionInvalidCharFreeName + " - " + session.SessionLibrary + " auf " + session.ConfigClient.ServerAddress + ".lnk");

            File.WriteAllText(elvazoPgmFileName, filename + " /CONFIG=" + sessionDescription);

            ShellLink shellLink = new ShellLink();
            shellLink.ShortCutFile = shellLinkFile; //filepath
            shellLink.Description = item.Beschreibung;
            shellLink.Target = elvazoPgmFileName;
            shellLink.DisplayMode = LinkDisplayMode.edmNormal;
            // The AppUserModelID combines server, library, user and program, so Windows groups
            // windows per program and session.
            shellLink.AppUserModelID = "ELVAZO." + session.ConfigClient.ServerAddress + "_" + session.ConfigClient.Library + "_" + session.LoginUserId + "_" + item.Program;
            if (item.Icon != null)
            {
                var originalIconName = Path.Combine(sessionTempDir, item.Icon.Name);
                var tempIconFile = Path.Combine(shortCutPath, item.Icon.Name);
                // The icon is copied only when it has already been downloaded into the session
                // cache; otherwise the link keeps the default icon of its target.
                if (File.Exists(originalIconName))
                {
                    File.Copy(originalIconName, tempIconFile, true);
                    shellLink.IconPath = tempIconFile;
                }
            }

            shellLink.Save();

            return shellLinkFile;
        }

        public static string CreateSsoShellLink(SessionData session, string description)
        {
            string sessionDescription = session.SessionLibrary + "@" + session.ConfigClient.ServerAddress;
            string elvazoLogonParams = "/CONFIG=" + sessionDescription;
            string sessionTempDir = GetSessionTempDir(session);
            string shortCutPath = GetAppDir();

            string filename = "PGZAGNMENU-300-";

            string linkBasePath = Path.Combine(shortCutPath, sessionDescription + "_" + filename);
            string elvazoClientPath = Path.Combine(PATH_DIASINSTDIR, "ElvazoClient.exe");

            var shellLinkFile = Path.Combine(sessionTempDir, linkBasePath + ".lnk");

            ShellLink shellLink = new ShellLink();
            shellLink.ShortCutFile = shellLinkFile;
            shellLink.Description = description;
            shellLink.Target = elvazoClientPath;
            // The arguments "PGZAGNMENU-300- /CONFIG=LIB@host" parse as the menu program with
            // function 3 and an empty index, because the " /" cut leaves nothing after position
            // 15.
            shellLink.Arguments = filename + " " + elvazoLogonParams;
            shellLink.DisplayMode = LinkDisplayMode.edmNormal;
            shellLink.AppUserModelID = "ELVAZO." + session.ConfigClient.ServerAddress + "_" + session.ConfigClient.Library + "_" + session.LoginUserId;

            var elvazoPgmIconFile = linkBasePath + ".ico";
            // Requires at least one screen in the session; the first icon source found wins: the
            // last screen's custom icon, then the cached application icon for servers before 4.1,
            // otherwise the client executable's own icon.
            var lastScreen = session.Screens.Last();
            if (lastScreen?.CustomIcon != null && lastScreen.CustomIcon.Exists)
            {
                File.Copy(lastScreen.CustomIcon.FullPath, elvazoPgmIconFile, true);
                shellLink.IconPath = elvazoPgmIconFile;
            }
            else if (session.SessionVersionElvazo < 4.1M)
            {
                var sourceIcon = Path.Combine(sessionTempDir, "ELVAZO-iS.ico");
                if (File.Exists(sourceIcon))
                {
                    File.Copy(sourceIcon, elvazoPgmIconFile, true);
                    shellLink.IconPath = elvazoPgmIconFile;
                }
            }
            else
            {
                shellLink.IconPath = Path.Combine(PATH_DIASINSTDIR, "ElvazoClient.exe");
            }

            shellLink.Save();

            return shellLinkFile;
        }
        #endregion


        #region Menudateikram

        public static string GetWebUrl(SessionData sessionData, Resource resource)
        {
            if (sessionData.SessionVersionElvazo >= 4.1M)
            {
                // From version 4.1, names that are already UNC paths or drive paths such as
                // "C:\\..." are returned as they are, and LoadResource reads them from disk.
                if (!string.IsNullOrWhiteSpace(resource.Name) && (resource.Name.StartsWith("\\\\") || ((resource.Name.Length > 3) && (resource.Name.Substring(1, 2) == ":\\"))))
                {
                    return resource.Name;
                }
                else
                {
                    // Other names are fetched through GetFile with the data library, URL-encoded
                    // with the system default encoding, e.g. "a b.ico" becomes "a+b.ico".
                    return sessionData.HttpProtokoll + sessionData.ConfigClient.ServerAddress + "/GetFile?datlib=" + sessionData.ConfigClient.Library + "&file=" + HttpUtility.UrlEncode(resource.Name, Encoding.Default);
                }
            }
            else
            {
                return sessionData.HttpProtokoll + sessionData.ConfigClient.ServerAddress + "/Icons/" + HttpUtility.UrlEncode(resource.Name, Encoding.Default);
            }
        }
        /// <summary>
        /// Shared between UpdateResource callers and the worker thread; the lock on this queue also
        /// guards tLoadingResources, so at most one loader thread exists at a time.
        /// </summary>
        private static Queue<Resource> lLoadingResources = new Queue<Resource>();
        private static Thread tLoadingResources = null;

        public static void UpdateResource(SessionData sessionData, Resource resource)
        {
            // Resources without a name are never scheduled.
            if (!string.IsNullOrEmpty(resource.Name))
            {
                if (!lLoadingResources.Contains(resource)) //Restart might use the same resource, no need to load again
                {
                    // Servers from 4.1 always reload (the HTTP request may still answer 304);
                    // older servers fetch each resource only once per session.
                    if (sessionData.SessionVersionElvazo >= 4.1M || !resource.HasBeenUpdatedInThisSession) //force update on restart if no webresources are supported
                    {


                        resource.TempPath = GetSessionTempDir(sessionData);
                        if (string.IsNullOrEmpty(resource.Origin))
                        {
                            resource.Origin = GetWebUrl(sessionData, resource);
                        }
                        // LoadInfo runs before queuing so that LoadResource has whatever it
                        // prepares, such as the timestamp used for If-Modified-Since.
                        resource.LoadInfo();
                        resource.Status = AsyncResourceStatus.Scheduled;
                        lock (lLoadingResources)
                        {
                            lLoadingResources.Enqueue(resource);
                            // A worker is started only when none is running; the worker clears
                            // this field under the same lock before it exits, so a resource queued
                            // here is either picked up by the running worker or causes a new one
                            // to start.
                            if (tLoadingResources == null)
                            {
                                tLoadingResources = new Thread(LoadResources);
                                tLoadingResources.Name = "AsyncResourceLoader";
                                tLoadingResources.IsBackground = true;
                                tLoadingResources.Start();
                            }
                        }
                    }
                }
            }
        }

        private static void LoadResources()
        {
            while (true)
            {
                Resource resource = null;
                lock (lLoadingResources)
                {
                    // The thread ends as soon as the queue is empty; the next UpdateResource
                    // starts a new one.
                    if (lLoadingResources.Count > 0)
                    {
                        resource = lLoadingResources.Dequeue();
                    }
                    else
                    {
                        tLoadingResources = null;
                        return;
                    }
                }
                // Loading runs outside the lock, so callers can keep queuing while a download is
                // in progress.
                LoadResource(resource);
            }
        }
        private static byte[] LoadResource(Resource resource)
        {
            // Status Update auf Loading
            resource.Status = AsyncResourceStatus.Loading;

            // mappe nicht vorhandene icons auf die richtigen Dateinamen im Installpath
            {
                ResourceIcon icon;
                if ((icon = resource as ResourceIcon) != null)
                {
                    short iconnumber;
                    string iconname = Path.GetFileNameWithoutExtension(resource.Name);
                    // Icon names "1" to "64" are served from embedded toolbar icons, with no
                    // download; the method then returns null, so callers such as GetMenuFile treat
                    // it like a download that produced nothing.
                    if (Int16.TryParse(iconname, out iconnumber) && iconnumber >= 1 && iconnumber <= 64)
                    {
                        icon.UpdateIcon(EmbeddedResourceLoader.GetToolbarIcon(iconnumber));
                        return null;
                    }
                }
            }


            // lade die Ressource entweder vom Server oder aus dem Quell-Verzeichnis.
            // wenn die Ressource in unserer UNC-Darstellung als aktueller Ablageort angelegt ist.
            // damit lassen sich auch die normalen Icons "first hand" laden.
            if (!String.IsNullOrWhiteSpace(resource.Name) && resource.Name.Length > 2 &&
                (resource.Name.StartsWith("\\\\") || resource.Name.Substring(1, 2) == ":\\"))
            {
                try
                {
                    using (Stream stream = new FileStream(resource.Name, FileMode.Open, FileAccess.Read))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);
                            byte[] result = ms.ToArray();
                            resource.UpdateCache(result);
                            resource.HasBeenUpdatedInThisSession = true;
                            logger.DebugFormat("Ressource '{0}' wurde vom Server geladen...", resource.Name);
                            return result;
                        }
                    }
                }
                catch (Exception exc)
                {
                    resource.Status = AsyncResourceStatus.Error;
                    logger.DebugFormatException(exc, "Fehler beim laden der Ressource {0}", resource.Name);
                }
            }
            else
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(resource.Origin);
                    request.Timeout = 30000; //30 seconds
                    // With a known timestamp the server may answer 304, which HttpWebRequest
                    // reports as a WebException handled below.
                    if (resource.Timestamp.HasValue)
                    {
                        request.IfModifiedSince = resource.Timestamp.Value;
                    }
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                stream.CopyTo(ms);
                                byte[] result = ms.ToArray();
                                resource.UpdateCache(result, response.LastModified);
                                resource.HasBeenUpdatedInThisSession = true;
                                return result;
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // 304-Status bedeutet: Die Datei im Cache ist aktuell und wurde daher nicht neu geladen, dies ist zum Glück kein Fehler
                    if (exc is WebException && (exc as WebException).Response is HttpWebResponse &&
                        ((exc as WebException).Response as HttpWebResponse).StatusCode == HttpStatusCode.NotModified)
                    {
                        // NotModified keeps the cached file as it is; null is still returned, so
                        // GetMenuFile reads the cached copy.
                        resource.Status = AsyncResourceStatus.NotModified;
                    }
                    else
                    {
                        resource.Status = AsyncResourceStatus.Error;
                        logger.DebugFormatException(exc, "Fehler beim laden der Web Ressource {0}", resource.Origin);
                        // On a real failure UpdateCache is called with null after the status is
                        // set to Error.
                        resource.UpdateCache(null);
                    }
                }
            }
            return null;
        }
        #endregion

        public static string GetTempFile()
        {
            return Path.GetTempFileName();
        }

        private static String GetSafeFilename(String filename)
        {
            return new string(filename
                .ToArray()
                .Except(Path.GetInvalidFileNameChars())
                .ToArray());
        }

        public static string GetInstallPath()
        {
            // The path ends with a directory separator.
            return PATH_DIASINSTDIR;
        }

        public static string GetOSPInstallPath()
        {
            string path = null;
            // Reads the install path from the 32-bit registry view under HKLM; if that value is
            // missing or empty, the VB6 environment path plus "OSP" is used, and only when both
            // are unavailable does the method throw.
            using (Microsoft.Win32.RegistryKey view32 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
            {
                using (Microsoft.Win32.RegistryKey hKeyOSP = view32.OpenSubKey(@"SOFTWARE\ELVAZO Office Solution Pack"))
                {
                    if (hKeyOSP != null)
                    {
                        path = hKeyOSP.GetValue("InstallPath", null) as String;
                    }
                }
            }
            if (string.IsNullOrEmpty(path))
            {
                string elvazoPath = VB6Environement.GetEnvironmentPath();
                if (!string.IsNullOrWhiteSpace(elvazoPath))
                {
                    return Path.Combine(elvazoPath, "OSP");
                }
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new NetworkClientException("Für diese Funktion muss das ELVAZO Office Solution Pack installiert sein.");
            }
            return path;
        }

        public static void ClearRememberedLogin(SessionData session)
        {
            // The session is marked as terminating before a new client instance is started with
            // /LOGIN, which ParseCommandLine turns into LoginAlwaysPrompt; ExecuteCommand splits
            // this into the executable path and the argument "/LOGIN".
            session.Terminating = true;
            ExecuteCommand(session, "%INSTPATH%ElvazoClient.exe /LOGIN");
        }
    }
}
