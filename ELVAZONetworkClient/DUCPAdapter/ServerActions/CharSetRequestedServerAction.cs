/*
 * Empty server action subtype, distinguishable from the others only by type.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class CharSetRequestedServerAction : ServerAction
    {
    }
}
