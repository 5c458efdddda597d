/*
 * Member-less server action; only its class distinguishes it from siblings.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class FileDownloadRecordReceivedServerAction : ServerAction
    {
    }
}
