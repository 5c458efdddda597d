namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Parameters of a list the host sends as a file (PCA/PCE).
    /// </summary>
    public class FileDownloadParameter
    {
        public string ProgrammName { get; set; }

        public string Listenvariante { get; set; }

        public string Zieldatei { get; set; }
    }
}
