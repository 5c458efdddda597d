/*
 * A server action describing a copy: source and destination file strings plus a FileCopyMode.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    using ELVAZO.NetworkClient.Model.Enums;

    internal class FileCopyRequestedAction : ServerAction
    {
        public string SourceFile { get; set; }

        public string DestinationFile { get; set; }

        public FileCopyMode Mode { get; set; }
        
    }
}
