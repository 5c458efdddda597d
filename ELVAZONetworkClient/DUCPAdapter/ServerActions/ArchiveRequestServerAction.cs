/*
 * A server action subtype carrying one settable ArchiveRequest payload.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    using ELVAZO.NetworkClient.Model;

    internal class ArchiveRequestServerAction : ServerAction
    {
        public ArchiveRequest ArchiveRequest { get; set; }
    }
}
