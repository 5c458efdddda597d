/*
 * Server action subtype without data, told apart purely by type.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class FileDownloadStartedServerAction : ServerAction
    {
    }
}
