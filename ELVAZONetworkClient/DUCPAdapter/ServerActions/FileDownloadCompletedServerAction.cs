/*
 * Wraps one FileDownloadParameter, set by the constructor and still replaceable through the public
 * setter.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    using ELVAZO.NetworkClient.Model;

    internal class FileDownloadCompletedServerAction : ServerAction
    {
        public FileDownloadCompletedServerAction(FileDownloadParameter fileDownloadParameter)
        {
            // Stored as given, with no null check.
            this.FileDownloadParameter = fileDownloadParameter;
        }

        public FileDownloadParameter FileDownloadParameter { get; set; }
    }
}
