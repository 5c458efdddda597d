/*
 * Bare ServerAction subclass holding nothing; type checks identify it.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class SaveConfigServerAction : ServerAction
    {
    }
}
