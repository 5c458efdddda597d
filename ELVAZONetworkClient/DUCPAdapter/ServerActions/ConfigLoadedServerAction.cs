/*
 * Server action marker without members; matching on type identifies it.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class ConfigLoadedServerAction : ServerAction
    {
    }
}
