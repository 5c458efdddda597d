/*
 * Reads Windows version details from the CurrentVersion key under HKEY_LOCAL_MACHINE. It tries the
 * 64-bit registry view first and uses the 32-bit view only when the key could not be opened there.
 * When neither view yields the key, the result carries only a placeholder product name, so the
 * public method never returns null.
 */
using System;
using Microsoft.Win32;

namespace ELVAZO.NetworkClient.Resources
{
    public static class SystemVersion
    {
        const string REG_WINDOWS_SYSTEM = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public static WindowsSystemInformation RetrieveWindowsSystemInformation()
        {
            var result = new WindowsSystemInformation();
            // OpenBaseKey gives the root of the hive. OpenSubKey then returns null when
            // CurrentVersion is absent in that view, which is what triggers the fallback.
            var local = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            if (local != null)
            {
                local = local.OpenSubKey(REG_WINDOWS_SYSTEM);
                result = FillInformationByKey(local);
            }

            if (result == null)
            {
                local = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                if (local != null)
                {
                    local = local.OpenSubKey(REG_WINDOWS_SYSTEM);
                    result = FillInformationByKey(local);
                }
            }

            if (result == null)
            {
                result = new WindowsSystemInformation();
                result.ProductName = "<Unbekannte Windows Version>";
            }

            return result;
        }

        /// <summary>
        /// Returns null only when the key is missing, which is how the caller knows to try the next
        /// view. Any value that is absent from the key stays null.
        /// </summary>
        private static WindowsSystemInformation FillInformationByKey(RegistryKey localKey)
        {
            if (localKey != null)
            {
                var result = new WindowsSystemInformation();
                result.RegisteredOrganization = localKey.GetValue("RegisteredOrganization")?.ToString();
                result.ProductName = localKey.GetValue("ProductName")?.ToString();
                result.RegisteredOwner = localKey.GetValue("RegisteredOwner")?.ToString();
                result.InstallationType = localKey.GetValue("InstallationType")?.ToString();
                result.ProductId = localKey.GetValue("ProductId")?.ToString();
                result.BuildLab = localKey.GetValue("BuildLab")?.ToString();
                result.BuildLabEx = localKey.GetValue("BuildLabEx")?.ToString();
                result.CurrentVersion = localKey.GetValue("CurrentVersion")?.ToString();
                result.CurrentBuild = localKey.GetValue("CurrentBuild")?.ToString();
                result.EditionId = localKey.GetValue("EditionID")?.ToString();
                return result;
            }

            return null;
        }

    }

    /// <summary>
    /// Holds the registry values as text, and any of them may be null. In the placeholder result,
    /// only ProductName is set.
    /// </summary>
    public class WindowsSystemInformation
    {
        public string ProductName { get; set; }
        public string RegisteredOrganization { get; set; }
        public string ProductId { get; set; }
        public string CurrentVersion { get; set; }
        public string CurrentBuild { get; set; }
        public string BuildLab { get; set; }
        public string BuildLabEx { get; set; }
        public string RegisteredOwner { get; set; }
        public string EditionId { get; set; }
        public string InstallationType { get; set; }
    }

}
