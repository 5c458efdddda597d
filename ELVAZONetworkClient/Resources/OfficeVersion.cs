/*
 * Detects installed Microsoft Office from the Windows registry and caches what it finds in two
 * static lists, so each list is read from the registry at most once per process.
 * GetOfficeVersionInformation builds one entry per Office version, each holding the program
 * folders found under it. It takes a Click-to-Run route when HKLM has the ClickToRun key, and
 * otherwise walks the Office key under both its Wow6432Node and plain locations.
 * GetOfficeSuiteVersionInformation builds suite names the same way, from the ClickToRun
 * configuration or from Uninstall entries. The two GetCurrent methods join these lists: one parses
 * the COM class version from HKCR, the other matches on the suite's Version. Every registry hive
 * is opened through GetRegistryView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Globalization;

namespace ELVAZO.NetworkClient.Resources
{
    public static class OfficeVersion
    {
        /// <summary>
        /// Logger for this class, since MethodBase.GetCurrentMethod().DeclaringType in a static
        /// field initializer resolves to OfficeVersion.
        /// </summary>
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Registry paths relative to a hive root. The Wow6432Node paths are where a 64-bit Windows
        /// keeps 32-bit software entries, so reading both forms covers either install bitness.
        /// </summary>
        private const string REG_OFFICE_VERSION_6432 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string REG_OFFICE_VERSION_32 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string REG_OFFICE_PROGRAM_6432 = @"SOFTWARE\Wow6432Node\Microsoft\Office";
        private const string REG_OFFICE_PROGRAM_32 = @"SOFTWARE\Microsoft\Office";
        private const string REG_OFFICE_2019 = @"SOFTWARE\Microsoft\Office";
        private const string REG_OFFICE_C2RBase = @"Software\Microsoft\Office\16.0\Common\Licensing";
        private const string REG_OFFICE_C2R = @"SOFTWARE\Microsoft\Office\ClickToRun";
        private const string REG_OFFICE_C2R_PRODUCTID = @"SOFTWARE\Microsoft\Office\ClickToRun\Configuration\ProductReleaseIDs";
        private const string REG_OFFICE_C2R_APPPATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE";
        private const string REG_OFFICE_C2R_Installed = @"Software\Microsoft\Office\16.0\Common\Licensing\LastKnownC2RProductReleaseId";
        private const string REG_OFFICE_C2R_SCENARIO_INSTALL = @"SOFTWARE\Microsoft\Office\ClickToRun\Scenario\INSTALL";
        private const string REG_OFFICE_C2R_CONFIGURATION = @"SOFTWARE\Microsoft\Office\ClickToRun\Configuration";


        /// <summary>
        /// Result caches. Null means not built yet; once a list is assigned, later calls return it
        /// as is, even if it is empty.
        /// </summary>
        private static List<OfficeVersionInformation> cachedOfficeAppInfo = null;
        private static List<OfficeSuiteVersionInformation> cachedOfficeSuiteInfo = null;


        /// <summary>
        /// Returns every detected Office version with its program folders, building the cached list
        /// on the first call. Any exception is logged and swallowed, so callers get whatever had
        /// been gathered before the failure.
        /// </summary>
        public static List<OfficeVersionInformation> GetOfficeVersionInformation()
        {
            // Only a default; the Click-to-Run route never reads it, and the classic route
            // overwrites it on each pass.
            OfficeBitVersion bitVersion = OfficeBitVersion.BitVersion32;

            string currentVersion = "";
            try
            {
                if (cachedOfficeAppInfo == null)
                {
                    // The list is assigned before any registry read, so a failure part way through
                    // still leaves a non-null cache that later calls return without retrying.
                    cachedOfficeAppInfo = new List<OfficeVersionInformation>();
                    RegistryKey baseKey;
                    using (baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, GetRegistryView()))
                    {
                        if (baseKey != null)
                        {
                            // The presence of HKLM ClickToRun chooses the Click-to-Run route;
                            // without it the classic per-version Office keys are walked instead.
                            RegistryKey subKey = baseKey.OpenSubKey(REG_OFFICE_C2R);
                            if (subKey != null)
                            {
                                string displayVersion = "";
                                string officePath = "";
                                // HKCU is opened with the same view as HKLM so both hives are read
                                // consistently on 64-bit Windows.
                                using (RegistryKey currentUserKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, GetRegistryView()))
                                {
                                    OfficeVersionInformation versionInfo;
                                    if (currentUserKey != null)
                                    {
                                        RegistryKey licensingKey = currentUserKey.OpenSubKey(REG_OFFICE_C2RBase);
                                        string[] licensingSubKeys = licensingKey.GetSubKeyNames();

                                        // Whether the HKCU licensing key has subkeys picks between
                                        // two branches. Both branches read the same
                                        // ProductReleaseIds and OUTLOOK.EXE Path values from HKLM,
                                        // so the literal display strings are replaced by the
                                        // registry value.
                                        if (licensingSubKeys.Count() == 0)
                                        {
                                            // Logs the subkey count, which is zero in this branch.
                                            logger.DebugFormat("ClickToRun Licensing: {0}", licensingSubKeys.Count());
                                            displayVersion = "Microsoft Office 2016";

                                            using (RegistryKey HKLMKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, GetRegistryView()))
                                            {
                                                using (RegistryKey officeVersionKey = HKLMKey.OpenSubKey(REG_OFFICE_C2R_CONFIGURATION))
                                                {
                                                    // The as cast yields null when the value is missing
                                                    // or is not a string.
                                                    displayVersion = officeVersionKey.GetValue("ProductReleaseIds") as string;

                                                    using (RegistryKey installKey = HKLMKey.OpenSubKey(REG_OFFICE_C2R_APPPATH))
                                                    {
                                                        // The Path value of the OUTLOOK.EXE App Paths entry
                                                        // is the folder given to every Click-to-Run program
                                                        // entry built below.
                                                        officePath = installKey.GetValue("Path") as string;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            displayVersion = "Microsoft 365";

                                            using (RegistryKey suiteOfficeVersionKey = baseKey.OpenSubKey(REG_OFFICE_C2R_CONFIGURATION))
                                            {
                                                displayVersion = suiteOfficeVersionKey.GetValue("ProductReleaseIds") as string;

                                                using (RegistryKey suiteInstallKey = baseKey.OpenSubKey(REG_OFFICE_C2R_APPPATH))
                                                {
                                                    officePath = suiteInstallKey.GetValue("Path") as string;
                                                }
                                            }
                                        }
                                    }

                                    versionInfo = null;
                                    // currentUserKey is used here outside the null check above,
                                    // and both OpenSubKey results are dereferenced directly, so a
                                    // missing key throws. The outer catch then logs it and returns
                                    // whatever is cached.
                                    RegistryKey regOfficeKey = currentUserKey.OpenSubKey(REG_OFFICE_C2R_Installed);
                                    string[] regOfficeSubKeys = regOfficeKey.GetSubKeyNames();
                                    // Each value name under LastKnownC2RProductReleaseId becomes
                                    // one program entry.
                                    string[] regNames = regOfficeKey.GetValueNames();

                                    // A single entry is built for the whole Click-to-Run install.
                                    // Its BitVersion is fixed to 32-bit here because no Bitness
                                    // value is read on this route.
                                    versionInfo = new OfficeVersionInformation();
                                    versionInfo.BitVersion = OfficeBitVersion.BitVersion32;
                                    versionInfo.InstalledApplications = new List<OfficeApplicationVersionInformation>();

                                    // VersionString is overwritten on every pass, so it ends up
                                    // holding the data of the last value enumerated. Every program
                                    // gets the same officePath.
                                    foreach (var name in regNames)
                                    {
                                        OfficeApplicationVersionInformation c2rVersionInfo = new OfficeApplicationVersionInformation();
                                        versionInfo.VersionString = regOfficeKey.GetValue(name).ToString();
                                        c2rVersionInfo.Path = officePath;
                                        c2rVersionInfo.ProgramName = name;
                                        versionInfo.InstalledApplications.Add(c2rVersionInfo);
                                    }

                                    // The entry is cached only when at least one value name was
                                    // found, so a key with no values adds nothing.
                                    if (versionInfo != null && versionInfo.InstalledApplications.Count > 0)
                                    {
                                        cachedOfficeAppInfo.Add(versionInfo);
                                    }
                                }

                            }
                            else
                            {
                                // Two passes over the classic Office key. Each pass casts i to
                                // OfficeBitVersion to choose between the Wow6432Node path and the
                                // plain path. The entries' own BitVersion comes from Outlook's
                                // Bitness value, not from the pass.
                                for (int i = 0; i < 2; i++)
                                {
                                    string officeKey = "";
                                    // Each pass starts its own entries.
                                    currentVersion = "";

                                    bitVersion = (OfficeBitVersion)i;

                                    if (bitVersion == OfficeBitVersion.BitVersion64)
                                    {
                                        officeKey = REG_OFFICE_PROGRAM_6432;
                                    }
                                    else if (bitVersion == OfficeBitVersion.BitVersion32)
                                    {
                                        officeKey = REG_OFFICE_PROGRAM_32;
                                    }

                                    // HKLM is reopened and disposed on each pass; officeKey is
                                    // joined to it as a relative path.
                                    using (RegistryKey rKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, GetRegistryView()))
                                    {
                                        if (rKey != null)
                                        {
                                            using (RegistryKey officeKeys = rKey.OpenSubKey(officeKey))
                                            {
                                                if (officeKeys != null)
                                                {
                                                    OfficeVersionInformation versionInfo = null;

                                                    // Subkey names are taken as version strings, for
                                                    // example "16.0". Names that do not start with a
                                                    // digit still become entries, and the Version
                                                    // property treats them as 16.
                                                    foreach (string versionKeyName in officeKeys.GetSubKeyNames())
                                                    {
                                                        // A version key name equal to the last one seen in
                                                        // this pass is appended to the previous entry instead
                                                        // of starting a new one.
                                                        if (versionKeyName != currentVersion)
                                                        {
                                                            // When a new version name starts, the previous entry
                                                            // is flushed to the cache, but only if it collected
                                                            // at least one program.
                                                            if (versionInfo != null && versionInfo.InstalledApplications.Count > 0)
                                                            {
                                                                cachedOfficeAppInfo.Add(versionInfo);
                                                            }

                                                            versionInfo = new OfficeVersionInformation();
                                                            versionInfo.VersionString = versionKeyName;
                                                            versionInfo.BitVersion = OfficeBitVersion.BitVersion32;
                                                            versionInfo.InstalledApplications = new List<OfficeApplicationVersionInformation>();
                                                            // Remembering the name lets a repeated name be
                                                            // merged into the open entry, as the comment above
                                                            // describes.
                                                            currentVersion = versionKeyName;


                                                            // Bitness is read from the version's Outlook subkey.
                                                            // A missing value defaults to "x86", and only the
                                                            // exact string "x64" marks the entry as 64-bit.
                                                            using (RegistryKey outlookKeys = rKey.OpenSubKey(officeKey + @"\" + versionKeyName + @"\" + "Outlook"))
                                                            {
                                                                if (outlookKeys != null)
                                                                {
                                                                    string bitVersionKeyValue = outlookKeys.GetValue("Bitness", "x86").ToString();
                                                                    if (bitVersionKeyValue == "x64")
                                                                        versionInfo.BitVersion = OfficeBitVersion.BitVersion64;
                                                                }
                                                            }
                                                        }

                                                        // The version key is opened again so that each of
                                                        // its subkeys can be checked for an install folder.
                                                        using (RegistryKey installKeys = rKey.OpenSubKey(officeKey + @"\" + versionKeyName))
                                                        {
                                                            if (installKeys != null)
                                                            {
                                                                // Find the InstallRoot subkeys to get office program paths
                                                                foreach (string installKeysName in installKeys.GetSubKeyNames())
                                                                {
                                                                    // ClickToRunStore keeps its folder as the default
                                                                    // value of its Applications subkey rather than under
                                                                    // InstallRoot. It is recorded under the name
                                                                    // ClickToRunStoreDefault, which DefaultPath looks
                                                                    // for.
                                                                    if (installKeysName == "ClickToRunStore")
                                                                    {
                                                                        using (RegistryKey officeInstallKey = rKey.OpenSubKey(officeKey + @"\" + versionKeyName + @"\" + installKeysName + @"\Applications"))
                                                                        {
                                                                            if (officeInstallKey != null && officeInstallKey.GetValue("") != null)
                                                                            {
                                                                                OfficeApplicationVersionInformation installRootInformation = new OfficeApplicationVersionInformation();
                                                                                installRootInformation.Path = officeInstallKey.GetValue("").ToString();
                                                                                installRootInformation.ProgramName = "ClickToRunStoreDefault";

                                                                                versionInfo.InstalledApplications.Add(installRootInformation);
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Other subkeys count as installed programs only if
                                                                        // they have InstallRoot with a Path value. The
                                                                        // subkey name becomes the ProgramName, for example a
                                                                        // subkey "Outlook" gives a program named "Outlook".
                                                                        using (RegistryKey officeInstallKey = rKey.OpenSubKey(officeKey + @"\" + versionKeyName + @"\" + installKeysName + @"\InstallRoot"))
                                                                        {
                                                                            if (officeInstallKey != null && officeInstallKey.GetValue("Path") != null)
                                                                            {
                                                                                OfficeApplicationVersionInformation installRootInformation = new OfficeApplicationVersionInformation();
                                                                                installRootInformation.Path = officeInstallKey.GetValue("Path").ToString();
                                                                                installRootInformation.ProgramName = installKeysName;

                                                                                versionInfo.InstalledApplications.Add(installRootInformation);
                                                                            }
                                                                        }

                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // The last entry of the pass is flushed here,
                                                    // because the flush inside the loop only fires when
                                                    // the next version name begins.
                                                    if (versionInfo != null && versionInfo.InstalledApplications.Count > 0)
                                                    {
                                                        cachedOfficeAppInfo.Add(versionInfo);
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
            }
            catch (System.Exception ex)
            {
                // Logged at debug level and not rethrown, so detection failures reach callers only
                // as a missing or partial list.
                logger.DebugException(ex, "Fehler bei Office erkennung");
            }

            // The same list instance is returned on every call, so callers share the cache, and
            // any change they make to it is seen by later callers.
            return cachedOfficeAppInfo;
        }

        /// <summary>
        /// Scans HKCR for the ProgID "&lt;applicationType&gt;.Application" and returns the default
        /// value of its CurVer subkey. Returns null when no key matches or the matching key has no
        /// CurVer.
        /// </summary>
        public static string GetOfficeClassVersion(OfficeApplicationType applicationType)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, GetRegistryView()))
            {
                if (baseKey != null)
                {
                    List<string> getKeys = new List<string>();
                    // Every HKCR subkey is visited in turn; the first name that matches ends the
                    // scan through the return below.
                    foreach (var item in baseKey.GetSubKeyNames())
                    {
                        var currentVersion = baseKey.OpenSubKey(item + @"\" + @"CurVer\");
                        // The comparison is case-insensitive: both sides are upper-cased with the
                        // invariant culture, so "outlook.application" matches type Outlook.
                        if (item.ToUpperInvariant() == (applicationType.ToString() + ".Application").ToUpperInvariant())
                        {
                            if (currentVersion != null)
                            {
                                // The default (unnamed) value of CurVer is the versioned ProgID
                                // that GetCurrentOfficeApplicationVersionInformation parses.
                                return currentVersion.GetValue("").ToString();
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first detected Office suite, building the cached list on the first call.
        /// Unlike GetOfficeVersionInformation it catches nothing, so registry errors reach the
        /// caller.
        /// </summary>
        public static OfficeSuiteVersionInformation GetOfficeSuiteVersionInformation()
        {
            if (cachedOfficeSuiteInfo == null)
            {
                // The cache is assigned before reading, so later calls return this list even if
                // the reads below throw or find nothing.
                cachedOfficeSuiteInfo = new List<OfficeSuiteVersionInformation>();
                RegistryKey officeKeys;
                string displayName = null;
                string officeKey = "";

                using (RegistryKey rKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, GetRegistryView()))
                {
                    // The same ClickToRun test as in GetOfficeVersionInformation picks the
                    // Click-to-Run route over scanning the Uninstall entries.
                    RegistryKey subKey = rKey.OpenSubKey(REG_OFFICE_C2R);
                    /// Check if CTR

                    if (subKey != null)
                    {
                        string displayVersion = "";
                        string officePath = "";
                        using (RegistryKey currentUserKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, GetRegistryView()))
                        {
                            if (currentUserKey != null)
                            {
                                // A missing licensing key under HKCU counts as one without
                                // subkeys.
                                RegistryKey regOfficeKey = currentUserKey.OpenSubKey(REG_OFFICE_C2RBase);
                                string[] regOfficeSubKeys = regOfficeKey?.GetSubKeyNames() ?? new string[0];

                                // Both branches end up reading ProductReleaseIds and the
                                // OUTLOOK.EXE Path from HKLM. Only ProductReleaseIds is used
                                // afterwards, so the literal names are always replaced.
                                if (regOfficeSubKeys.Count() == 0)
                                {
                                    displayVersion = "Microsoft Office 2016";

                                    using (RegistryKey HKLMKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, GetRegistryView()))
                                    {
                                        using (RegistryKey officeVersionKey = HKLMKey.OpenSubKey(REG_OFFICE_C2R_CONFIGURATION))
                                        {
                                            displayVersion = officeVersionKey.GetValue("ProductReleaseIds") as string;

                                            using (RegistryKey installKey = HKLMKey.OpenSubKey(REG_OFFICE_C2R_APPPATH))
                                            {
                                                officePath = installKey.GetValue("Path") as string;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    displayVersion = "Microsoft 365";

                                    using (RegistryKey suiteOfficeVersionKey = rKey.OpenSubKey(REG_OFFICE_C2R_CONFIGURATION))
                                    {
                                        displayVersion = suiteOfficeVersionKey.GetValue("ProductReleaseIds") as string;

                                        using (RegistryKey suiteInstallKey = rKey.OpenSubKey(REG_OFFICE_C2R_APPPATH))
                                        {
                                            officePath = suiteInstallKey.GetValue("Path") as string;
                                        }
                                    }
                                }

                            }
                        }

                        // On the Click-to-Run route exactly one suite entry is added. Both its
                        // name and version are set to the ProductReleaseIds value, which is null
                        // if that value is missing.
                        OfficeSuiteVersionInformation versionInfo = new OfficeSuiteVersionInformation();
                        versionInfo.DisplayName = displayVersion;
                        versionInfo.DisplayVersion = displayVersion;

                        cachedOfficeSuiteInfo.Add(versionInfo);
                    }
                    else
                    {
                        // The first pass reads the Wow6432Node Uninstall key and the second reads
                        // the plain one, so 32-bit entries on 64-bit Windows come first.
                        for (int i = 0; i < 2; i++)
                        {
                            if (i == 0)
                            {
                                officeKey = REG_OFFICE_VERSION_6432;
                            }
                            else if (i == 1)
                            {
                                officeKey = REG_OFFICE_VERSION_32;
                            }
                            using (RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, GetRegistryView()))
                            {
                                using (RegistryKey rRegistry = localMachineKey.OpenSubKey(officeKey))
                                {
                                    /// return office suite name if match is found
                                    if (rRegistry != null)
                                    {
                                        foreach (string registryKeyName in rRegistry.GetSubKeyNames())
                                        {
                                            // Uninstall subkeys whose names contain "{" are
                                            // skipped; only the other names are examined.
                                            if (!registryKeyName.Contains("{"))
                                            {
                                                officeKeys = rRegistry.OpenSubKey(registryKeyName);
                                                if (officeKeys != null)
                                                {
                                                    displayName = officeKeys.GetValue("DisplayName") as string;
                                                    // microsoft office is found if displayname not empty
                                                    if (displayName != null && displayName.Contains("Microsoft Office"))
                                                    {
                                                        OfficeSuiteVersionInformation versionInfo = new OfficeSuiteVersionInformation();
                                                        versionInfo.DisplayName = displayName;
                                                        versionInfo.DisplayVersion = officeKeys.GetValue("DisplayVersion") as string;
                                                        // Every matching entry is added, so several suites
                                                        // can be cached. The order follows the passes and
                                                        // the subkey enumeration.
                                                        cachedOfficeSuiteInfo.Add(versionInfo);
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
            }

            // Only the first cached suite is returned. The result is null when none was found, and
            // stays null on later calls because the empty cache is not rebuilt.
            return cachedOfficeSuiteInfo.FirstOrDefault();
        }

        /// <summary>
        /// Finds the program entry for applicationType within the Office version that its COM class
        /// reports. Returns null if the class version cannot be read or parsed, or if no version or
        /// program matches.
        /// </summary>
        public static OfficeApplicationVersionInformation GetCurrentOfficeApplicationVersionInformation(OfficeApplicationType applicationType)
        {
            var classVersion = GetOfficeClassVersion(applicationType);
            // The version needs a '.' after at least one leading character, so that a number can
            // be split off the end.
            if (!string.IsNullOrEmpty(classVersion) && classVersion.IndexOf('.') > 0)
            {
                decimal version;
                // The number after the last '.', so "Outlook.Application.16" gives 16.
                var versionNumber = classVersion.Substring(classVersion.LastIndexOf('.') + 1);
                // TryParse uses the current culture. A plain integer such as "16" parses to 16;
                // text that does not parse ends the lookup with null.
                if (decimal.TryParse(versionNumber, out version))
                {
                    versionNumber = version.ToString("0.0");

                    var officeApps = GetOfficeVersionInformation();

                    // Decimal equality ignores scale, so a parsed 16 matches an entry whose
                    // VersionString "16.0" gives 16.0. The first matching entry wins.
                    OfficeVersionInformation offInfo = officeApps.FirstOrDefault(x => x.Version == version);
                    if (offInfo != null)
                    {
                        // Picks the first program whose name contains the application type name,
                        // compared in lower case. For example, type Outlook matches a program
                        // named "Outlook".
                        return offInfo.InstalledApplications.FirstOrDefault(x => x.ProgramName.ToLowerInvariant().Contains(applicationType.ToString().ToLowerInvariant()));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the version entry whose Version equals the detected suite's Version, or null
        /// when no suite was found or no entry matches.
        /// </summary>
        public static OfficeVersionInformation GetCurrentOfficeVersionInformation()
        {
            var officeApps = GetOfficeVersionInformation();
            OfficeSuiteVersionInformation officeSuite = GetOfficeSuiteVersionInformation();

            if (officeSuite != null)
            {
                // Both lists come from their caches, so repeated calls do not read the registry
                // again.
                return officeApps.FirstOrDefault(x => x.Version == officeSuite.Version);
            }
            return null;
        }

        /// <summary>
        /// A 32-bit process on 64-bit Windows asks for the 64-bit view explicitly, so its reads are
        /// not redirected to Wow6432Node. In every other case the default view is used.
        /// </summary>
        private static RegistryView GetRegistryView()
        {
            return (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Default);
        }

    }

    /// <summary>
    /// One detected Office version: its bitness, its raw version string and the programs found
    /// under it.
    /// </summary>
    public class OfficeVersionInformation
    {
        public OfficeBitVersion BitVersion { get; set; }
        public string VersionString { get; set; }

        /// <summary>
        /// Parses VersionString with the invariant culture when it starts with a digit, and
        /// otherwise returns 16. For example, "16.0" gives 16.0, while a name beginning with a
        /// letter gives 16.
        /// </summary>
        public decimal Version
        {
            get
            {
                if (Regex.IsMatch(VersionString, @"^\d+"))
                    return decimal.Parse(VersionString, NumberFormatInfo.InvariantInfo);
                else
                    return decimal.Parse("16", NumberFormatInfo.InvariantInfo);
            }
        }

        /// <summary>
        /// Folder of the install: the path of the "Common" or "ClickToRunStoreDefault" program if
        /// present, otherwise the first program's path, or null when there are no programs.
        /// </summary>
        public string DefaultPath
        {
            get
            {
                // Whichever of the two names comes first in list order is taken; "Common" is not
                // preferred over the other.
                var comInfo = InstalledApplications.FirstOrDefault(x => x.ProgramName == "Common" 
                || x.ProgramName == "ClickToRunStoreDefault");
                if (comInfo == null)
                {
                    comInfo = InstalledApplications.FirstOrDefault();
                }

                if (comInfo != null)
                {
                    return comInfo.Path;
                }

                return null;
            }
        }

        public List<OfficeApplicationVersionInformation> InstalledApplications { get; set; }

        /// <summary>
        /// Starts with an empty program list, so DefaultPath and the lookups above can enumerate it
        /// without a null check.
        /// </summary>
        public OfficeVersionInformation()
        {
            InstalledApplications = new List<OfficeApplicationVersionInformation>();
        }

    }
}
