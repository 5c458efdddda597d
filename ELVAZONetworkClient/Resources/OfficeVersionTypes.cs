using System.Globalization;
using System.Text.RegularExpressions;

namespace ELVAZO.NetworkClient.Resources
{
    public enum OfficeBitVersion
    {
        BitVersion32 = 0,
        BitVersion64 = 1
    }

    /// <summary>
    /// Die Namen ergeben die ProgIDs "&lt;Name&gt;.Application".
    /// </summary>
    public enum OfficeApplicationType
    {
        Outlook,
        Word,
        Excel,
        Access
    }

    public class OfficeApplicationVersionInformation
    {
        public string Path { get; set; }
        public string ProgramName { get; set; }
    }

    public class OfficeSuiteVersionInformation
    {
        public string DisplayName { get; set; }
        public string DisplayVersion { get; set; }

        /// <summary>
        /// Haupt- und Nebenversion aus DisplayVersion ("16.0.4266.1001" ergibt 16.0), wie die Office-Schlüssel
        /// heißen; wie bei <see cref="OfficeVersionInformation"/> gilt ein Text ohne Ziffer als 16.
        /// </summary>
        public decimal Version
        {
            get
            {
                Match version = Regex.Match(DisplayVersion ?? "", @"^\d+(\.\d+)?");
                return decimal.Parse(version.Success ? version.Value : "16", NumberFormatInfo.InvariantInfo);
            }
        }
    }
}
