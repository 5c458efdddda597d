/*
 * Stores the client's login and layout settings in the current user's registry and reads them
 * back, converting window geometry between pixels and twips with the VB6 compatibility helpers.
 * Connection configurations are registered as value names under *MAIN, and each has its own subkey
 * of connection and font values. ReadConfigurationList reads each one through ReadConfiguration,
 * and AssembleLoginInformation combines that list with the name stored under *LAST. Per-screen
 * layout is stored under shared subkeys, one value per program/mask name, which
 * WriteMaskPresentationConfig writes and ReadMaskPresentationConfig parses in matching text
 * formats. Menu window settings and the favourites list share the MenuTree subkey, and the install
 * path comes from a machine-wide key. Methods open the keys they need on each call, so apart from
 * the paths computed at type initialization no state is kept between calls.
 */
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Enums;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static Microsoft.VisualBasic.Compatibility.VB6.Support;

namespace ELVAZO.NetworkClient.Resources.LegacyResources
{
    internal static class VB6Environement
    {
        /// <summary>
        /// Expanded once when the type initializes. The path fields below are built from it, and
        /// static readonly fields initialize in textual order, so this field must stay above them.
        /// </summary>
        private static readonly string PATH_APPDATA = Environment.ExpandEnvironmentVariables("%APPDATA%");
        #region "Registry" Others
        /// <summary>
        /// Root under HKEY_CURRENT_USER for all per-user values in this class. A configuration's
        /// own subkey is named after the configuration, so configuration names share this namespace
        /// with the starred subkeys below.
        /// </summary>
        internal const string REG_BASEKEY = @"Software\VB and VBA Program Settings\ELVAZOClient\";
        /// <summary>
        /// Subkey holding a value of the same name; its data is the name of the last used
        /// configuration.
        /// </summary>
        private const string REG_CLIENT_LAST = "*LAST";
        /// <summary>
        /// Subkey holding the global LastUserID value plus one LastUserID_&lt;configuration&gt;
        /// value for each configuration that has had a login saved.
        /// </summary>
        private const string REG_CLIENT_TEMP = "*TEMP";
        /// <summary>
        /// Subkey whose value names are the configuration names; the value data is empty and never
        /// read.
        /// </summary>
        private const string REG_CLIENT_MAIN = "*MAIN";

        /// <summary>
        /// Each of these subkeys holds one value per screen, named program/mask after the session's
        /// last screen. *WINMOD is the exception: it holds fixed PosX, PosY, SizX and SizY values.
        /// Column orders and sizes are written under versioned names such as *COLUMNS-5.2.
        /// </summary>
        private const string REG_CLIENT_CTS = "*CTS";
        private const string REG_CLIENT_WINDOWS = "*WINDOWS";
        private const string REG_CLIENT_WINMOD = "*WINMOD";
        private const string REG_CLIENT_CONTAINERS = "*CONTAINERS";
        private const string REG_CLIENT_COLUMNS = "*COLUMNS";
        private const string REG_CLIENT_GROUPOPEN = "*GROUPOPEN";
        private const string REG_CLIENT_INTERVAL_REFRESH = "*INT";
        private const string REG_CLIENT_FIELDTIPS = "*FIELDTIPS";

        /// <summary>
        /// Holds the Client value that GetClientEXEPath reads and SetClientEXEPath writes.
        /// </summary>
        internal const string REG_CLIENT_INSTALL = "Installer";
        /// <summary>
        /// Shared by the menu window settings and the FavoritenNeu favourites list.
        /// </summary>
        private const string REG_CLIENT_MENUTREE = "MenuTree";

        /// <summary>
        /// Separate root; WriteOSPConfig stores the default configuration's name here as Config
        /// under *DEFAULT.
        /// </summary>
        private const string REG_OSP_BASEKEY = @"Software\VB and VBA Program Settings\ELVAZO-iS OSP 2.0\";
        private const string REG_OSP_DEFAULT = "*DEFAULT";

        /// <summary>
        /// Opened under HKEY_LOCAL_MACHINE through the 32-bit registry view in GetEnvironmentPath.
        /// </summary>
        private const string REG_INSTALLKEY = @"Software\ELVAZO-iS Network Client\";
        #endregion
        #region Paths/Filenames
        private const string C_PATH_CONFIGDIR = "ELVAZO-iS Network Client";
        private const string C_PATH_MENUTREE4 = "MenuTree4";
        private const string C_FILE_MENUFILE = "menufile.dat";

        private const string C_PATH_DIASTEMPDIR = "ELVAZO400";
        private const string C_FILE_INVALIDCHARS = "InvalidCharMask.dat";

        /// <summary>
        /// Folder under the roaming application data directory. The two paths below are built from
        /// it at type initialization; no folder is created here.
        /// </summary>
        private static readonly string PATH_CONFIGDIR = System.IO.Path.Combine(PATH_APPDATA, C_PATH_CONFIGDIR);
        private static readonly string PATH_MENUTREE4 = System.IO.Path.Combine(PATH_CONFIGDIR, C_PATH_MENUTREE4);
        private static readonly string FILE_MENUFILE = System.IO.Path.Combine(PATH_CONFIGDIR, C_FILE_MENUFILE);

        /// <summary>
        /// Folder under the user's temporary directory, taken from %TEMP% as it is expanded at type
        /// initialization.
        /// </summary>
        private static readonly string PATH_DIASTEMPDIR = System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%TEMP%"), C_PATH_DIASTEMPDIR);
        private static readonly string FILE_INVALIDCHARS = System.IO.Path.Combine(PATH_DIASTEMPDIR, C_FILE_INVALIDCHARS);
        #endregion

        /// <summary>
        /// Pixel offset between the window size the client works with and the size stored in the
        /// registry. Writing subtracts it before converting to twips, and reading converts and then
        /// adds it back. Example at 96 DPI: an 826 x 670 px window is stored as 800 x 600 px, that
        /// is 12000 x 9000 twips, and read back as 826 x 670.
        /// </summary>
        private static readonly Size deltaOldWindowSize = new Size(26, 70);

        /// <summary>
        /// Assembles the LoginInformation from the configurations stored in the registry and the DDE login.
        /// </summary>
        /// <returns></returns>
        public static LoginInformation AssembleLoginInformation()
        {
            // The configuration list is loaded first so that the last used name can be matched
            // against it.
            var loginInformation = new LoginInformation();
            loginInformation.Configurations.AddRange(ReadConfigurationList());

            // Read Last used Config
            using (var regKeyConfig = Registry.CurrentUser.OpenSubKey(REG_BASEKEY, false))
            {
                // Without the base key, when no settings have been saved yet,
                // LastUsedConfiguration stays unset.
                if (regKeyConfig != null)
                {
                    using (var regKeyLast = regKeyConfig.OpenSubKey(REG_CLIENT_LAST, false))
                    {
                        if (regKeyLast != null)
                        {
                            // Convert.ToString turns a missing value into an empty string, which
                            // the next check skips.
                            var lastConfig = Convert.ToString(regKeyLast.GetValue(REG_CLIENT_LAST));
                            if (!string.IsNullOrEmpty(lastConfig))
                            {
                                // Matched by exact, case-sensitive name. If ReadConfigurationList
                                // left the stored configuration out because its key was missing or
                                // unreadable, the result is null.
                                loginInformation.LastUsedConfiguration = loginInformation.Configurations.FirstOrDefault(x => x.Name == lastConfig);
                            }
                        }
                    }
                }
            }

            var ddeLoginInformation = DDEHelper.GetLoginFromDDE();
            if (ddeLoginInformation != null)
            {
                ReadConfiguration(ddeLoginInformation.config);
            }
            return loginInformation;
        }

        /// <summary>
        /// Reads the configuration.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static ConfigClient ReadConfiguration(string name)
        {
            using (var regKeyConfig = Registry.CurrentUser.OpenSubKey(REG_BASEKEY, false))
            {
                // Any failure, including a missing configuration key, returns null.
                // ReadConfigurationList then skips that configuration.
                try
                {
                    // The fields are filled step by step. An exception at any step discards the
                    // partly filled object and returns null.
                    var configClient = new ConfigClient();
                    // The values WriteOSPConfig writes under the configuration's own key.
                    using (var regKeyConfigInstance = regKeyConfig.OpenSubKey(name, false))
                    {
                        configClient.Name = name;
                        // Missing IP or Library values become empty strings through
                        // Convert.ToString; they do not make the read fail.
                        configClient.ServerAddress = Convert.ToString(regKeyConfigInstance.GetValue("IP"));
                        configClient.Library = Convert.ToString(regKeyConfigInstance.GetValue("Library"));
                        // WriteOSPConfig stores UseSSL as the text of a bool, "True" or "False",
                        // which Convert.ToBoolean parses. A missing value gives false, and any
                        // other text throws, which makes the whole read return null.
                        configClient.UseSsl = Convert.ToBoolean(regKeyConfigInstance.GetValue("UseSSL", false));
                    }
                    using (var regKeyStruct = regKeyConfig.OpenSubKey(REG_CLIENT_TEMP, false))
                    {
                        // A user remembered for this configuration takes precedence over the
                        // global last user. Without a *TEMP key no user is remembered.
                        configClient.LastUserId = Convert.ToString(regKeyStruct?.GetValue("LastUserID_" + name, null));
                        // An empty string counts as no remembered user, the same as a missing
                        // value.
                        if (string.IsNullOrEmpty(configClient.LastUserId))
                        {
                            // Fallback to last used user.
                            configClient.LastUserId = Convert.ToString(regKeyStruct?.GetValue("LastUserID", null));
                        }
                    }

                    // Returned even when no user is remembered; LastUserId is then an empty
                    // string.
                    return configClient;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Reads the configuration list.
        /// </summary>
        /// <returns></returns>
        public static ConfigClient[] ReadConfigurationList()
        {
            // Opened read-only; the result is null when the base key does not exist, and the empty
            // list is returned.
            using (var regKeyConfig = Registry.CurrentUser.OpenSubKey(REG_BASEKEY, false))
            {
                var configurations = new List<ConfigClient>();
                if (regKeyConfig != null)
                {
                    // Read List of all Configurations, which exist
                    using (var regKeyList = regKeyConfig.OpenSubKey(REG_CLIENT_MAIN, false))
                    {
                        if (regKeyList != null)
                        {
                            // Only the value names matter. Each one is taken as a configuration
                            // name, and its data is ignored.
                            var configNames = regKeyList.GetValueNames();
                            foreach (var configName in configNames)
                            {
                                var configClient = ReadConfiguration(configName);
                                // A configuration whose own subkey is missing or unreadable comes
                                // back as null and is left out, so one broken entry does not stop
                                // the list.
                                if (configClient != null)
                                {
                                    configurations.Add(configClient);
                                }
                            }
                        }
                    }
                }
                // Sorted by name with the default string comparer, so the order follows the
                // current culture. The result is empty when the base key or the *MAIN key is
                // missing.
                return configurations.OrderBy(x => x.Name).ToArray();
            }
        }

        /// <summary>
        /// Fills the session with the last used configuration and its remembered user. A missing
        /// key or an empty name leaves sessionData unchanged. A configuration that cannot be read
        /// sets ConfigClient to null and leaves LoginUserId as it was.
        /// </summary>
        public static void GetLastUsedLoginData(SessionData sessionData)
        {
            using (var regKeyConfig = Registry.CurrentUser.OpenSubKey(REG_BASEKEY, false))
            {
                if (regKeyConfig != null)
                {
                    using (var regKeyLast = regKeyConfig.OpenSubKey(REG_CLIENT_LAST, false))
                    {
                        if (regKeyLast != null)
                        {
                            var lastConfig = Convert.ToString(regKeyLast.GetValue(REG_CLIENT_LAST));
                            if (!string.IsNullOrEmpty(lastConfig))
                            {
                                // Last used configuration
                                sessionData.ConfigClient = ReadConfiguration(lastConfig);
                                // LastUserId comes from ReadConfiguration, which has already
                                // fallen back to the global last user.
                                if (sessionData.ConfigClient != null)
                                {
                                    // Last used user id
                                    sessionData.LoginUserId = sessionData.ConfigClient.LastUserId;
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// sessionData.ConfigClient must be set, because its Name is dereferenced. CreateSubKey
        /// opens or creates each key, so this also works on a fresh profile. The user is written by
        /// SaveLastUsedUserForConfig, which opens the base key again on its own.
        /// </summary>
        public static void SaveLastUsedLoginData(SessionData sessionData)
        {
            using (var regKeyConfig = Registry.CurrentUser.CreateSubKey(REG_BASEKEY))
            {
                using (var regKeyLast = regKeyConfig.CreateSubKey(REG_CLIENT_LAST))
                {
                    // Write client configuration
                    regKeyLast.SetValue(REG_CLIENT_LAST, sessionData.ConfigClient.Name);

                    // Write last used username
                    SaveLastUsedUserForConfig(sessionData.ConfigClient.Name, sessionData.LoginUserId);


                }
            }
        }

        /// <summary>
        /// Writes the user both as the global fallback and under the configuration-specific name,
        /// matching the two lookups in ReadConfiguration. Example: configuration "Test" and user
        /// "u1" set both LastUserID and LastUserID_Test to "u1".
        /// </summary>
        private static void SaveLastUsedUserForConfig(string configName, string lastUsedUserName)
        {
            using (var regKeyConfig = Registry.CurrentUser.CreateSubKey(REG_BASEKEY))
            {
                using (var regKeyStruct = regKeyConfig.CreateSubKey(REG_CLIENT_TEMP))
                {

                    // Write
                    regKeyStruct.SetValue("LastUserID", lastUsedUserName);
                    regKeyStruct.SetValue("LastUserID_" + configName, lastUsedUserName);
                }
            }
        }

        /// <summary>
        /// Retrieves presentation configuration
        /// </summary>
        /// <param name="name">Configuration name</param>
        /// <returns></returns>
        public static ConfigPresentation ReadPresentationConfiguration(string name)
        {
            using (var regKeyConfig = Registry.CurrentUser.OpenSubKey(REG_BASEKEY, false))
            {
                var presentationConfig = new ConfigPresentation();
                // Before any stored value is applied, both current configurations are set to
                // LegacyPresentationConfiguration.
                presentationConfig.CurrentScreenPresentationConfiguration = presentationConfig.LegacyPresentationConfiguration;
                presentationConfig.CurrentWorkstationPresentationConfiguration = presentationConfig.LegacyPresentationConfiguration;

                // Without the base key, every field keeps the value the ConfigPresentation
                // constructor gave it.
                if (regKeyConfig != null)
                {
                    using (var regKeyConfigInstance = regKeyConfig.OpenSubKey(name, false))
                    {
                        // *WINMOD sits under the base key, not under the configuration, so its
                        // full-screen marker is shared by all configurations.
                        using (var regKeyWinMod = regKeyConfig.OpenSubKey(REG_CLIENT_WINMOD, false))
                        {

                            // A configuration without a key of its own yet (a new one) keeps the
                            // presentation defaults.
                            presentationConfig.FontNormal = (string)regKeyConfigInstance?.GetValue("FontNormal", "Segoe UI");
                            // The GetValue defaults apply only when the key exists but lacks the
                            // value. The casts to string require the stored values to be strings.
                            presentationConfig.FontFixed = (string)regKeyConfigInstance?.GetValue("FontFixed", "Lucida Console");
                            presentationConfig.FontDropdown = (string)regKeyConfigInstance?.GetValue("FontDropdown", "Lucida Console");
                            // The size delta is stored as invariant text, for example "1.5", so
                            // parsing it with the invariant format reads it back whatever decimal
                            // separator the user's culture has.
                            presentationConfig.FontSizeDelta = Convert.ToSingle(regKeyConfigInstance?.GetValue("FontSizeDelta", 0.0f), System.Globalization.NumberFormatInfo.InvariantInfo);

                            presentationConfig.RecognitionText = (string)regKeyConfigInstance?.GetValue("TitText");
                            // ColorShow is stored as "1" or "0". A missing value converts to 0, so
                            // RecognitionColor stays unset unless the flag is positive.
                            if (Convert.ToInt16(regKeyConfigInstance?.GetValue("ColorShow"), System.Globalization.NumberFormatInfo.InvariantInfo) > 0)
                            {
                                // Color holds an OLE color as text. FromOle reads red from the low
                                // byte, so "255" gives pure red.
                                presentationConfig.RecognitionColor = ColorTranslator.FromOle(Convert.ToInt32(regKeyConfigInstance.GetValue("Color"), System.Globalization.NumberFormatInfo.InvariantInfo));
                            }

                            if (regKeyWinMod != null)
                            {
                                // Set full screen device name
                                if (Convert.ToInt32(regKeyWinMod.GetValue("PosX", -1), System.Globalization.NumberFormatInfo.InvariantInfo) != -1)
                                {
                                    // Any stored PosX other than -1 marks full-screen mode, and
                                    // the primary screen is chosen. The stored coordinates are not
                                    // used to pick the screen.
                                    presentationConfig.FullscreenDevice = Screen.PrimaryScreen.DeviceName;
                                }
                            }
                        }
                    }
                }

                // Called only after all stored values have been applied.
                presentationConfig.GetModifiedValuesAndReset();

                return presentationConfig;
            }
        }

        /// <summary>
        /// Saves presentation configuration
        /// </summary>
        /// <param name="name">Configuration name</param>
        public static void WritePresentationConfig(SessionData sessionData, ConfigPresentation presentationConfig, string name)
        {
            // CreateSubKey opens existing keys or creates them, so a new configuration gets its
            // own subkey here.
            using (var regKeyConfig = Registry.CurrentUser.CreateSubKey(REG_BASEKEY))
            {
                using (var regKeyConfigInstance = regKeyConfig.CreateSubKey(name))
                {
                    // This key is shared by all configurations, so the full-screen values written
                    // here apply to whichever configuration is read next.
                    using (var regKeyWinMod = regKeyConfig.CreateSubKey(REG_CLIENT_WINMOD))
                    {
                        regKeyConfigInstance.SetValue("FontNormal", presentationConfig.FontNormal);
                        regKeyConfigInstance.SetValue("FontFixed", presentationConfig.FontFixed);
                        regKeyConfigInstance.SetValue("FontDropdown", presentationConfig.FontDropdown);
                        // Written as invariant text so that ReadPresentationConfiguration parses
                        // it the same way under any culture.
                        regKeyConfigInstance.SetValue("FontSizeDelta", presentationConfig.FontSizeDelta.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));

                        regKeyConfigInstance.SetValue("TitText", presentationConfig.RecognitionText, RegistryValueKind.String);
                        // The flag shows whether a color is set. With no color, any older Color
                        // value stays in the registry, but it is ignored on read because the flag
                        // is "0".
                        regKeyConfigInstance.SetValue("ColorShow", presentationConfig.RecognitionColor.HasValue ? "1" : "0", RegistryValueKind.String);
                        if (presentationConfig.RecognitionColor.HasValue)
                        {
                            // ToOle packs the color as a BGR integer (red gives 255), which is
                            // written as invariant text.
                            regKeyConfigInstance.SetValue("Color", ColorTranslator.ToOle((Color)presentationConfig.RecognitionColor).ToString(System.Globalization.NumberFormatInfo.InvariantInfo), RegistryValueKind.String);
                        }

                        // -1 in every field is the marker that ReadPresentationConfiguration
                        // checks on PosX to mean no full-screen device.
                        if (string.IsNullOrEmpty(presentationConfig.FullscreenDevice))
                        {
                            // Not full screen device
                            regKeyWinMod.SetValue("PosX", "-1", RegistryValueKind.String);
                            regKeyWinMod.SetValue("PosY", "-1", RegistryValueKind.String);
                            regKeyWinMod.SetValue("SizX", "-1", RegistryValueKind.String);
                            regKeyWinMod.SetValue("SizY", "-1", RegistryValueKind.String);
                        }
                        else
                        {
                            // The device is looked up by name among the screens now attached. When
                            // it is not found, none of the four values is changed.
                            var windowScreen = Screen.AllScreens.FirstOrDefault(x => x.DeviceName == presentationConfig.FullscreenDevice);
                            if (windowScreen != null)
                            {
                                // The working area is written in twips, 15 per pixel at 96 DPI, so
                                // a 1920 px width becomes 28800.
                                regKeyWinMod.SetValue("PosX", PixelsToTwipsY(windowScreen.WorkingArea.X).ToString(), RegistryValueKind.String);
                                regKeyWinMod.SetValue("PosY", PixelsToTwipsY(windowScreen.WorkingArea.Y).ToString(), RegistryValueKind.String);
                                regKeyWinMod.SetValue("SizX", PixelsToTwipsY(windowScreen.WorkingArea.Width).ToString(), RegistryValueKind.String);
                                regKeyWinMod.SetValue("SizY", PixelsToTwipsY(windowScreen.WorkingArea.Height).ToString(), RegistryValueKind.String);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Automatically checks for fullscreen settings
        /// </summary>
        /// <param name="screen"></param>
        /// <param name="window"></param>
        /// <returns></returns>
        private static bool ShouldDisplayFullScreen(Screen screen, Rectangle window)
        {
            // Each edge test holds when the window edge lies within 50 px on either side of the
            // matching working-area edge. The result is true only when all four tests hold.
            var screenArea = screen.WorkingArea;
            // Left edge: true when window.X lies between screen X - 50 and screen X + 50. With a
            // working area starting at 0, a window.X of -8 passes, while -60 or 60 fails.
            var leftEdge = screenArea.X + 50 >= window.X && !(screenArea.X - 50 > window.X);
            // The same test on the right edges, X + Width. Example: for a working area from 0 to
            // 1920, a window at -8 that is 1936 wide ends at 1928, which lies between 1870 and
            // 1970.
            var rightEdge = screenArea.X + screenArea.Width + 50 >= window.X + window.Width && !(screenArea.X + screenArea.Width - 50 > window.X + window.Width);
            var topEdge = screenArea.Y + 50 >= window.Y && !(screenArea.Y - 50 > window.Y);
            // With the top test, a window at (-8, -8) sized 1936 x 1056 on a 1920 x 1040 working
            // area at the origin passes all four tests.
            var bottomEdge = screenArea.Y + screenArea.Height + 50 >= window.Y + window.Height && !(screenArea.Y + screenArea.Height - 50 > window.Y + window.Height);

            if (leftEdge && rightEdge && topEdge && bottomEdge)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Registers the configuration and writes its connection values; PresentationConfig and its
        /// OSPConfig must be set. The name is added as an empty value under *MAIN so that
        /// ReadConfigurationList finds it. The same name becomes the subkey that holds Library,
        /// DDXPAdr, DDXPPwd, IP and UseSSL.
        /// </summary>
        public static void WriteOSPConfig(ConfigClient configClient)
        {
            using (var regKeyConfig = Registry.CurrentUser.CreateSubKey(REG_BASEKEY))
            {
                using (var regKeyMain = regKeyConfig.CreateSubKey(REG_CLIENT_MAIN))
                {
                    using (var regKeyConfigInstance = regKeyConfig.CreateSubKey(configClient.Name))
                    {
                        // The empty string only marks membership; ReadConfigurationList reads back
                        // just the value name.
                        regKeyMain.SetValue(configClient.Name, "");
                        regKeyConfigInstance.SetValue("Library", configClient.Library);
                        regKeyConfigInstance.SetValue("DDXPAdr", configClient.PresentationConfig.OSPConfig.Adressnummer);
                        regKeyConfigInstance.SetValue("DDXPPwd", configClient.PresentationConfig.OSPConfig.Password);
                        regKeyConfigInstance.SetValue("IP", configClient.ServerAddress);
                        // SetValue stores a bool as its text, "True" or "False", which
                        // ReadConfiguration parses back with Convert.ToBoolean.
                        regKeyConfigInstance.SetValue("UseSSL", configClient.UseSsl);
                    }
                }
            }

            if (configClient.PresentationConfig.OSPConfig.IsDefault)
            {
                // Written only for a default configuration. Saving a configuration that is not the
                // default leaves any existing entry in place.
                using (var regKeyOSPBase = Registry.CurrentUser.CreateSubKey(REG_OSP_BASEKEY))
                {
                    using (var regKeyOSPSubKey = regKeyOSPBase.CreateSubKey(REG_OSP_DEFAULT))
                    {
                        regKeyOSPSubKey.SetValue("Config", configClient.Name);
                    }
                }
            }

        }

        /// <summary>
        /// Writes one screen's layout as one value in each of several shared subkeys, all named
        /// program/mask after the session's last screen, so Screens must not be empty. Each text
        /// format here is the one ReadMaskPresentationConfig parses, so a change on one side needs
        /// the same change on the other.
        /// </summary>
        public static void WriteMaskPresentationConfig(SessionData sessionData, ConfigPresentationMask maskPresentationConfig)
        {
            // Example: a last screen with ProgramName "PRG" and MaskName "M1" gives the value name
            // "PRG/M1" in every subkey.
            var name = sessionData.Screens.Last().ProgramName + "/" + sessionData.Screens.Last().MaskName;
            // The column keys depend on the session version: its invariant text is cut to three
            // characters, so 5.21 gives "5.21" and the key *COLUMNS-5.2. The text must be at least
            // three characters long, or Substring throws.
            var columnsKeyName = "*COLUMNS-" + sessionData.SessionVersionElvazo.ToString(System.Globalization.NumberFormatInfo.InvariantInfo).Substring(0, 3);
            var containerKeyName = "*CONTAINERS-" + sessionData.SessionVersionElvazo.ToString(System.Globalization.NumberFormatInfo.InvariantInfo).Substring(0, 3);

            using (var regKeyConfig = Registry.CurrentUser.CreateSubKey(REG_BASEKEY))
            {
                using (var regKeyCTS = regKeyConfig.CreateSubKey(REG_CLIENT_CTS))
                {
                    using (var regKeyCOLUMNS = regKeyConfig.CreateSubKey(columnsKeyName))
                    {
                        using (var regKeyCONTAINERS = regKeyConfig.CreateSubKey(containerKeyName))
                        {
                            using (var regKeyGROUPOPEN = regKeyConfig.CreateSubKey(REG_CLIENT_GROUPOPEN))
                            {
                                using (var regKeyInternvalRefresh = regKeyConfig.CreateSubKey(REG_CLIENT_INTERVAL_REFRESH))
                                {
                                    using (var regKeyWindows = regKeyConfig.CreateSubKey(REG_CLIENT_WINDOWS))
                                    {
                                        using (var regKeyFieldTips = regKeyConfig.CreateSubKey(REG_CLIENT_FIELDTIPS))
                                        {

                                            // ReadMaskPresentationConfig uses -1 as the default
                                            // when this value is absent.
                                            regKeyCTS.SetValue(name, maskPresentationConfig.ContainerSize.ToString(), RegistryValueKind.String);

                                            // Column sizes are written only together with column
                                            // orders, because the sizes are stored in display
                                            // order, which needs the orders.
                                            if (maskPresentationConfig.ColumnOrders != null && maskPresentationConfig.ColumnOrders.Length > 0)
                                            {
                                                var builder = new StringBuilder();
                                                for (int i = 0, to = maskPresentationConfig.ColumnOrders.Length; i < to; i++)
                                                {
                                                    // Orders are stored 1-based and comma separated, so
                                                    // ColumnOrders {2, 0, 1} becomes "3,1,2", with no
                                                    // comma after the last entry.
                                                    builder.Append((maskPresentationConfig.ColumnOrders[i] + 1).ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + (i < (to - 1) ? "," : ""));
                                                }
                                                regKeyCOLUMNS.SetValue(name, builder.ToString());

                                                if (maskPresentationConfig.ColumnSizes != null && maskPresentationConfig.ColumnSizes.Length > 0)
                                                {
                                                    var newColumnSizes = new List<int>();
                                                    // Only as many columns as both arrays cover are
                                                    // written, and each order must be a valid index into
                                                    // ColumnSizes.
                                                    for (int i = 0; i < Math.Min(maskPresentationConfig.ColumnOrders.Length, maskPresentationConfig.ColumnSizes.Length); i++)
                                                    {
                                                        // Sizes are rearranged into display order: with
                                                        // orders {2, 0, 1} and sizes {100, 50, 80}, the list
                                                        // becomes {80, 100, 50}.
                                                        newColumnSizes.Add(maskPresentationConfig.ColumnSizes[maskPresentationConfig.ColumnOrders[i]]);
                                                    }
                                                    // Each size is converted to twips and truncated to
                                                    // int; at 96 DPI, {80, 100, 50} becomes {1200, 1500,
                                                    // 750}.
                                                    var newColumnSizesTwips = newColumnSizes.ConvertAll(x => (int)PixelsToTwipsX(x));
                                                    // Every entry, the last one included, is followed by
                                                    // a tab, as in "1200\t1500\t750\t". The reader stops
                                                    // at the empty entry that this trailing tab
                                                    // produces.
                                                    regKeyCONTAINERS.SetValue(name, string.Join("\t", newColumnSizesTwips) + "\t");
                                                }
                                            }

                                            // Stored as "1" or "0"; ReadMaskPresentationConfig
                                            // treats only "1" as true.
                                            regKeyGROUPOPEN.SetValue(name, maskPresentationConfig.ExpandRecords ? "1" : "0", RegistryValueKind.String);

                                            regKeyInternvalRefresh.SetValue(name, maskPresentationConfig.RefreshTimer.ToString(), RegistryValueKind.String);


                                            // Nine tab-separated fields in a fixed order: columns,
                                            // rows, width and height in twips, content width,
                                            // content height, X and Y in twips, and Fenstermodus.
                                            // The reader takes them by index, so the order must
                                            // not change.
                                            var windowEntries = new string[] {
                                                maskPresentationConfig.NumberOfColumns.ToString(),
                                                maskPresentationConfig.NumberOfRows.ToString(),
                                                Convert.ToInt32(PixelsToTwipsX(maskPresentationConfig.WindowSize.Width - deltaOldWindowSize.Width), System.Globalization.NumberFormatInfo.InvariantInfo).ToString(),
                                                Convert.ToInt32(PixelsToTwipsY(maskPresentationConfig.WindowSize.Height - deltaOldWindowSize.Height), System.Globalization.NumberFormatInfo.InvariantInfo).ToString(),
                                                maskPresentationConfig.ContentWidth.ToString(),
                                                maskPresentationConfig.ContentHeight.ToString(),
                                                Convert.ToInt32(PixelsToTwipsX(maskPresentationConfig.WindowPosition.X), System.Globalization.NumberFormatInfo.InvariantInfo).ToString(),
                                                Convert.ToInt32(PixelsToTwipsY(maskPresentationConfig.WindowPosition.Y), System.Globalization.NumberFormatInfo.InvariantInfo).ToString(),
                                                maskPresentationConfig.Fenstermodus.ToString()
                                            };
                                            // Example at 96 DPI: 10 columns, 20 rows and an 826 x
                                            // 670 window at (100, 50) give width 12000 and height
                                            // 9000 once the delta is removed, and position 1500
                                            // and 750.
                                            regKeyWindows.SetValue(name, string.Join("\t", windowEntries), RegistryValueKind.String);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a screen layout from the values that WriteMaskPresentationConfig stored under the
        /// last screen's program/mask name. Each subkey is optional: a missing subkey or value
        /// leaves that part as the constructor set it, while a value that is present but does not
        /// parse throws.
        /// </summary>
        public static ConfigPresentationMask ReadMaskPresentationConfig(SessionData sessionData)
        {
            var presentationConfig = new ConfigPresentationMask();
            presentationConfig.CurrentScreenPresentationConfiguration = presentationConfig.LegacyPresentationConfiguration;
            presentationConfig.CurrentWorkstationPresentationConfiguration = presentationConfig.LegacyPresentationConfiguration;

            // Uses the same value name and versioned key names as WriteMaskPresentationConfig, so
            // a layout saved under one session version is not found under another whose first
            // three characters differ.
            var name = sessionData.Screens.Last().ProgramName + "/" + sessionData.Screens.Last().MaskName;
            var columnsKeyName = "*COLUMNS-" + sessionData.SessionVersionElvazo.ToString(System.Globalization.NumberFormatInfo.InvariantInfo).Substring(0, 3);
            var containerKeyName = "*CONTAINERS-" + sessionData.SessionVersionElvazo.ToString(System.Globalization.NumberFormatInfo.InvariantInfo).Substring(0, 3);

            using (var regKeyConfig = Registry.CurrentUser.OpenSubKey(REG_BASEKEY, false))
            {

                if (regKeyConfig != null)
                {
                    using (var regKeyCTS = regKeyConfig.OpenSubKey(REG_CLIENT_CTS, false))
                    {
                        using (var regKeyCOLUMNS = regKeyConfig.OpenSubKey(columnsKeyName, false))
                        {
                            using (var regKeyCONTAINERS = regKeyConfig.OpenSubKey(containerKeyName, false))
                            {
                                using (var regKeyGROUPOPEN = regKeyConfig.OpenSubKey(REG_CLIENT_GROUPOPEN, false))
                                {
                                    using (var regKeyInternvalRefresh = regKeyConfig.OpenSubKey(REG_CLIENT_INTERVAL_REFRESH, false))
                                    {
                                        using (var regKeyWindows = regKeyConfig.OpenSubKey(REG_CLIENT_WINDOWS, false))
                                        {
                                            using (var regKeyFieldTips = regKeyConfig.OpenSubKey(REG_CLIENT_FIELDTIPS, false))
                                            {
                                                if (regKeyCTS != null)
                                                {
                                                    // -1 when the *CTS key exists but this screen has no
                                                    // entry there.
                                                    presentationConfig.ContainerSize = Convert.ToInt32(regKeyCTS.GetValue(name, -1), System.Globalization.NumberFormatInfo.InvariantInfo);
                                                }
                                                if (regKeyCOLUMNS != null)
                                                {
                                                    var columnOrders = regKeyCOLUMNS.GetValue(name);
                                                    if (columnOrders != null)
                                                    {
                                                        // Reverses the 1-based storage, so "3,1,2" becomes
                                                        // {2, 0, 1}. An empty string or a non-numeric entry
                                                        // makes Convert.ToInt32 throw.
                                                        presentationConfig.ColumnOrders = columnOrders
                                                            .ToString()
                                                            .Split(',')
                                                            .ToList()
                                                            .ConvertAll(x => Convert.ToInt32(x, System.Globalization.NumberFormatInfo.InvariantInfo) - 1).ToArray();
                                                    }
                                                }
                                                if (regKeyCONTAINERS != null)
                                                {
                                                    var columnSizes = regKeyCONTAINERS.GetValue(name);
                                                    if (columnSizes != null)
                                                    {
                                                        var columnSizesTwips = columnSizes
                                                            .ToString()
                                                            .Split('\t')
                                                            .TakeWhile(x => !string.IsNullOrEmpty(x));

                                                        // Twips back to pixels; at 96 DPI, {1200, 1500, 750}
                                                        // becomes {80, 100, 50}.
                                                        var columnSizesPixels = columnSizesTwips.ToList().ConvertAll(x => Convert.ToInt32(TwipsToPixelsX(Convert.ToInt32(x)), System.Globalization.NumberFormatInfo.InvariantInfo));

                                                        var newColumnSizes = new List<int>();
                                                        // Without column orders the sizes cannot be mapped
                                                        // back, and ColumnSizes ends up as an empty array.
                                                        if (presentationConfig.ColumnOrders != null)
                                                        {
                                                            var columnOrdersList = presentationConfig.ColumnOrders.ToList();
                                                            for (int i = 0; i < Math.Min(presentationConfig.ColumnOrders.Length, columnSizesPixels.Count); i++)
                                                            {
                                                                // The stored sizes are in display order, and
                                                                // IndexOf(i) finds the display position of column i.
                                                                // With orders {2, 0, 1} and sizes {80, 100, 50},
                                                                // column 0 is at position 1 (100), column 1 at
                                                                // position 2 (50) and column 2 at position 0 (80),
                                                                // which restores {100, 50, 80}.
                                                                var index = columnOrdersList.IndexOf(i);

                                                                // A column that is not in the orders, or whose
                                                                // position is beyond the stored sizes, is skipped,
                                                                // so the result can hold fewer entries than the loop
                                                                // count.
                                                                if (index > -1 && index < columnSizesPixels.Count)
                                                                {
                                                                    newColumnSizes.Add(columnSizesPixels[index]);
                                                                }
                                                            }
                                                        }
                                                        presentationConfig.ColumnSizes = newColumnSizes.ToArray();
                                                    }
                                                }
                                                if (regKeyGROUPOPEN != null)
                                                {
                                                    // The cast needs a string value. Only "1" counts as
                                                    // true, and a missing value gives "0".
                                                    presentationConfig.ExpandRecords = (string)regKeyGROUPOPEN.GetValue(name, "0") == "1";
                                                }
                                                if (regKeyInternvalRefresh != null)
                                                {
                                                    // 0 when the key exists but this screen has no
                                                    // entry.
                                                    presentationConfig.RefreshTimer = Convert.ToInt32(regKeyInternvalRefresh.GetValue(name, 0), System.Globalization.NumberFormatInfo.InvariantInfo);
                                                }
                                                if (regKeyWindows != null)
                                                {
                                                    var windows = regKeyWindows.GetValue(name);
                                                    if (windows != null)
                                                    {
                                                        // The nine fields written by
                                                        // WriteMaskPresentationConfig; fewer than nine
                                                        // fields make the indexing below throw.
                                                        var windowEntries = windows.ToString().Split('\t');

                                                        presentationConfig.NumberOfColumns = Convert.ToInt32(windowEntries[0], System.Globalization.NumberFormatInfo.InvariantInfo);
                                                        presentationConfig.NumberOfRows = Convert.ToInt32(windowEntries[1], System.Globalization.NumberFormatInfo.InvariantInfo);

                                                        // Twips back to pixels, still without the delta: at
                                                        // 96 DPI, 12000 x 9000 twips gives 800 x 600, and
                                                        // adding the delta next gives 826 x 670.
                                                        var windowSize = new Size(Convert.ToInt32(TwipsToPixelsX(Convert.ToInt32(windowEntries[2], System.Globalization.NumberFormatInfo.InvariantInfo)), System.Globalization.NumberFormatInfo.InvariantInfo), Convert.ToInt32(TwipsToPixelsY(Convert.ToInt32(windowEntries[3], System.Globalization.NumberFormatInfo.InvariantInfo)), System.Globalization.NumberFormatInfo.InvariantInfo));
                                                        presentationConfig.WindowSize = Size.Add(windowSize, deltaOldWindowSize);
                                                        presentationConfig.WindowPosition = new Point(Convert.ToInt32(TwipsToPixelsX(Convert.ToInt32(windowEntries[6], System.Globalization.NumberFormatInfo.InvariantInfo)), System.Globalization.NumberFormatInfo.InvariantInfo), Convert.ToInt32(TwipsToPixelsY(Convert.ToInt32(windowEntries[7], System.Globalization.NumberFormatInfo.InvariantInfo)), System.Globalization.NumberFormatInfo.InvariantInfo));
                                                        // The full-screen check uses the stored size without
                                                        // the delta.
                                                        var windowRect = new Rectangle(presentationConfig.WindowPosition, windowSize);
                                                        // The first attached screen whose working area the
                                                        // stored window matches within the 50 px tolerance;
                                                        // see ShouldDisplayFullScreen.
                                                        var windowScreen = Screen.AllScreens.FirstOrDefault(x => ShouldDisplayFullScreen(x, windowRect));
                                                        if (windowScreen != null)
                                                        {
                                                            // Such a window is moved to 150 px right of and
                                                            // below that working area's top-left corner.
                                                            // WindowSize keeps the stored size.
                                                            presentationConfig.WindowPosition = new Point(windowScreen.WorkingArea.X + 150, windowScreen.WorkingArea.Y + 150);
                                                        }


                                                        // The remaining fields are plain numbers that were
                                                        // written without twips conversion.
                                                        presentationConfig.ContentWidth = Convert.ToInt32(windowEntries[4], System.Globalization.NumberFormatInfo.InvariantInfo);
                                                        presentationConfig.ContentHeight = Convert.ToInt32(windowEntries[5], System.Globalization.NumberFormatInfo.InvariantInfo);
                                                        presentationConfig.Fenstermodus = Convert.ToInt32(windowEntries[8], System.Globalization.NumberFormatInfo.InvariantInfo);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                // Called only after all stored values have been applied.
                presentationConfig.GetModifiedValuesAndReset();

                return presentationConfig;
            }
        }

        /// <summary>
        /// Reads the menu window settings from the MenuTree subkey. Without the base key or that
        /// subkey, the values the constructor set stay in place.
        /// </summary>
        public static ConfigPresentationMask ReadMenuMaskPresentationConfig(SessionData sessionData)
        {
            var presentationConfig = new ConfigPresentationMask();
            presentationConfig.CurrentScreenPresentationConfiguration = presentationConfig.LegacyPresentationConfiguration;
            presentationConfig.CurrentWorkstationPresentationConfiguration = presentationConfig.LegacyPresentationConfiguration;

            using (var regKeyConfig = Registry.CurrentUser.OpenSubKey(REG_BASEKEY, false))
            {

                if (regKeyConfig != null)
                {
                    using (var regKeyMenuTree = regKeyConfig.OpenSubKey(REG_CLIENT_MENUTREE, false))
                    {

                        if (regKeyMenuTree != null)
                        {
                            // Only the exact text "Wahr" gives true; "Falsch", a missing value or
                            // any other text gives false. The cast requires a string value.
                            presentationConfig.AutoHide = (string)regKeyMenuTree.GetValue("AutoHide", "Falsch") == "Wahr";
                            // IconSize is stored as text. Convert.ToInt16 parses it before it is
                            // cast to the enum. When the value is missing, Big is used.
                            presentationConfig.DisplayMode = (MenuDisplayMode)Convert.ToInt16(regKeyMenuTree.GetValue("IconSize", (short)MenuDisplayMode.Big), System.Globalization.NumberFormatInfo.InvariantInfo);
                            // "1"/"0" flags in the form WriteMenuMaskPresentationConfig writes
                            // them; a missing value gives false.
                            presentationConfig.OpenGroups = (string)regKeyMenuTree.GetValue("OpenGroups", "0") == "1";
                            presentationConfig.MinimizeToSystray = (string)regKeyMenuTree.GetValue("MinimizeToSystrayNET", "0") == "1";
                            // Position and size are stored in twips, so at 96 DPI 1500 twips
                            // becomes 100 px. A missing value gives 0, which stays 0 px.
                            presentationConfig.WindowPosition = new Point(Convert.ToInt32(TwipsToPixelsX(Convert.ToInt32(regKeyMenuTree.GetValue("PosX", 0), System.Globalization.NumberFormatInfo.InvariantInfo)), System.Globalization.NumberFormatInfo.InvariantInfo), Convert.ToInt32(TwipsToPixelsY(Convert.ToInt32(regKeyMenuTree.GetValue("PosY", 0), System.Globalization.NumberFormatInfo.InvariantInfo)), System.Globalization.NumberFormatInfo.InvariantInfo));
                            presentationConfig.WindowSize = new Size(Convert.ToInt32(TwipsToPixelsX(Convert.ToInt32(regKeyMenuTree.GetValue("SizeX", 0), System.Globalization.NumberFormatInfo.InvariantInfo)), System.Globalization.NumberFormatInfo.InvariantInfo), Convert.ToInt32(TwipsToPixelsY(Convert.ToInt32(regKeyMenuTree.GetValue("SizeY", 0), System.Globalization.NumberFormatInfo.InvariantInfo)), System.Globalization.NumberFormatInfo.InvariantInfo));


                        }
                    }
                }

                presentationConfig.GetModifiedValuesAndReset();
                return presentationConfig;
            }
        }

        /// <summary>
        /// Writes the values that ReadMenuMaskPresentationConfig reads, all as strings and in the
        /// same text forms: "Wahr"/"Falsch" for AutoHide, "1"/"0" for the flags, the display mode
        /// as its short number and the geometry in twips.
        /// </summary>
        public static void WriteMenuMaskPresentationConfig(SessionData sessionData, ConfigPresentationMask menuMaskPresentationConfig)
        {
            using (var regKeyConfig = Registry.CurrentUser.CreateSubKey(REG_BASEKEY))
            {
                using (var regKeyMenuTree = regKeyConfig.CreateSubKey(REG_CLIENT_MENUTREE))
                {
                    regKeyMenuTree.SetValue("AutoHide", menuMaskPresentationConfig.AutoHide ? "Wahr" : "Falsch", RegistryValueKind.String);
                    // The enum is written as its numeric value so that
                    // ReadMenuMaskPresentationConfig can parse it back with Convert.ToInt16.
                    regKeyMenuTree.SetValue("IconSize", ((short)menuMaskPresentationConfig.DisplayMode).ToString(), RegistryValueKind.String);
                    regKeyMenuTree.SetValue("OpenGroups", menuMaskPresentationConfig.OpenGroups ? "1" : "0", RegistryValueKind.String);
                    regKeyMenuTree.SetValue("MinimizeToSystrayNET", menuMaskPresentationConfig.MinimizeToSystray ? "1" : "0", RegistryValueKind.String);
                    // Example at 96 DPI: a position of 100 px is written as "1500".
                    regKeyMenuTree.SetValue("PosX", Convert.ToInt32(PixelsToTwipsX(menuMaskPresentationConfig.WindowPosition.X), System.Globalization.NumberFormatInfo.InvariantInfo).ToString(), RegistryValueKind.String);
                    regKeyMenuTree.SetValue("PosY", Convert.ToInt32(PixelsToTwipsX(menuMaskPresentationConfig.WindowPosition.Y), System.Globalization.NumberFormatInfo.InvariantInfo).ToString(), RegistryValueKind.String);
                    regKeyMenuTree.SetValue("SizeX", Convert.ToInt32(PixelsToTwipsX(menuMaskPresentationConfig.WindowSize.Width), System.Globalization.NumberFormatInfo.InvariantInfo).ToString(), RegistryValueKind.String);
                    regKeyMenuTree.SetValue("SizeY", Convert.ToInt32(PixelsToTwipsX(menuMaskPresentationConfig.WindowSize.Height), System.Globalization.NumberFormatInfo.InvariantInfo).ToString(), RegistryValueKind.String);
                }
            }
        }

        /// <summary>
        /// Parses the FavoritenNeu value of the MenuTree subkey into menu items, in the stored
        /// order. A missing key or value gives an empty array.
        /// </summary>
        public static MenufileItem[] ReadMenuRecentItems(Menufile menufile)
        {
            var recentItems = new List<MenufileItem>();

            using (var regKeyConfig = Registry.CurrentUser.OpenSubKey(REG_BASEKEY, false))
            {
                if (regKeyConfig != null)
                {
                    using (var regKeyMenuTree = regKeyConfig.OpenSubKey(REG_CLIENT_MENUTREE, false))
                    {
                        if (regKeyMenuTree != null)
                        {
                            // Entries are separated by tabs. A missing value splits into one empty
                            // entry, and the writer's trailing tab leaves an empty last entry; the
                            // three-part check below skips both.
                            var favoritenNeu = ((string)regKeyMenuTree.GetValue("FavoritenNeu", "")).Split('\t');
                            foreach (var favorit in favoritenNeu)
                            {
                                var favoritParts = favorit.Split('@');
                                // Entry format: description@program-mode[-index]@icon. Entries
                                // with more or fewer @ separators, such as a description
                                // containing "@", are skipped.
                                if (favoritParts.Length == 3)
                                {
                                    // The program is the first ten characters of the middle part,
                                    // so that part must have at least ten characters, or Substring
                                    // throws.
                                    var menuFileItem = new MenufileItem
                                    {
                                        Beschreibung = favoritParts[0],
                                        Program = favoritParts[1].Substring(0, 10)
                                    };
                                    // Characters 11 to 13 are the mode, after the "-" at position
                                    // 10; "ABCDEFGHIJ-XYZ" gives program "ABCDEFGHIJ" and mode
                                    // "XYZ".
                                    if (favoritParts[1].Length >= 14)
                                    {
                                        menuFileItem.ProgramMode = favoritParts[1].Substring(11, 3);
                                    }
                                    // An index part follows only when position 14 is "-". Its text
                                    // is padded with spaces and cut to exactly 28 characters, so
                                    // "ABCDEFGHIJ-XYZ-12345" gives "12345" followed by 23 spaces.
                                    if (favoritParts[1].Length > 15 && favoritParts[1].Substring(14, 1) == "-")
                                    {
                                        menuFileItem.Ubidx = (favoritParts[1] + "".PadLeft(42, ' ')).Substring(15, 28);
                                    }
                                    // Icon numbers are written with two digits, so "07" parses
                                    // back to 7. A non-numeric icon part throws.
                                    menuFileItem.IconNummer = Convert.ToInt32(favoritParts[2], System.Globalization.NumberFormatInfo.InvariantInfo);

                                    recentItems.Add(menuFileItem);
                                }
                            }
                        }
                    }
                }
            }

            return recentItems.ToArray();
        }

        /// <summary>
        /// Replaces the whole FavoritenNeu value with the given items, in the format
        /// ReadMenuRecentItems parses. An empty array writes an empty string.
        /// </summary>
        public static void WriteMenuRecentItems(MenufileItem[] menufileItem)
        {
            using (var regKeyConfig = Registry.CurrentUser.CreateSubKey(REG_BASEKEY))
            {
                using (var regKeyMenuTree = regKeyConfig.CreateSubKey(REG_CLIENT_MENUTREE))
                {

                    var favorites = new StringBuilder();
                    foreach (var favorite in menufileItem)
                    {
                        favorites.Append(favorite.Beschreibung);
                        favorites.Append("@");
                        // The reader takes exactly ten characters for the program and three for
                        // the mode, so an item round-trips unchanged only when Program has ten
                        // characters and ProgramMode has three.
                        favorites.Append(favorite.Program + "-" + favorite.ProgramMode);
                        if (!string.IsNullOrEmpty(favorite.Ubidx))
                        {
                            // When Ubidx is empty the index part is left out, and the reader then
                            // leaves Ubidx unset.
                            favorites.Append("-" + favorite.Ubidx);
                        }
                        favorites.Append("@");
                        // Formatted with at least two digits, so 7 becomes "07" and 123 stays
                        // "123".
                        favorites.Append(favorite.IconNummer.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
                        // Each entry ends with a tab, so the stored value has a trailing tab,
                        // which the reader skips.
                        favorites.Append('\t');
                    }
                    regKeyMenuTree.SetValue("FavoritenNeu", favorites.ToString(), RegistryValueKind.String);

                }
            }
        }

        /// <summary>
        /// Returns the Path value of the machine-wide install key, read through the 32-bit registry
        /// view, which on 64-bit Windows is the WOW6432Node branch.
        /// </summary>
        public static string GetEnvironmentPath()
        {
            using (var regKeyElvazoClient = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_INSTALLKEY))
            {
                if (regKeyElvazoClient == null)
                {
                    // Install Key is not present
                    return "";
                }
                else
                {
                    // Convert.ToString turns a missing Path value into an empty string, the same
                    // result as a missing key.
                    return Convert.ToString(regKeyElvazoClient.GetValue("Path"));
                }
            }
        }
        /// <summary>
        /// If the stored Client value is an absolute path, Path.Combine returns it unchanged and
        /// the install path is ignored. When both values are empty, the result is an empty string.
        /// </summary>
        public static string GetClientEXEPath()
        {
            using (var regKeyConfig = Registry.CurrentUser.OpenSubKey(REG_BASEKEY, false))
            {
                using (var regKeyInstaller = regKeyConfig?.OpenSubKey(REG_CLIENT_INSTALL, false))
                {
                    // The stored Client value is combined with the install path from the machine
                    // key. Without a stored value (e.g. a new user profile) the install path is
                    // returned.
                    return System.IO.Path.Combine(GetEnvironmentPath(), Convert.ToString(regKeyInstaller?.GetValue("Client")));
                }
            }
        }

        /// <summary>
        /// Stores the executable path as given. GetClientEXEPath later combines it with the install
        /// path, so a name relative to the install folder is enough.
        /// </summary>
        public static void SetClientEXEPath(string exe)
        {
            // The key is created when it does not exist yet (e.g. a new user profile).
            using (var regKeyConfig = Registry.CurrentUser.CreateSubKey(REG_BASEKEY))
            {
                using (var regKeyInstaller = regKeyConfig.CreateSubKey(REG_CLIENT_INSTALL))
                {

                    regKeyInstaller.SetValue("Client", exe);
                }
            }
        }
    }
}
