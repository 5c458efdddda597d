namespace ELVAZO.NetworkClient.Resources
{
    public static class OfficeHelper
    {
        /// <summary>
        /// Installationspfad des aktuellen Office (für %OFFICEPATH%), null ohne Office.
        /// </summary>
        public static string GetOfficePath()
        {
            return OfficeVersion.GetCurrentOfficeVersionInformation()?.DefaultPath;
        }
    }
}
