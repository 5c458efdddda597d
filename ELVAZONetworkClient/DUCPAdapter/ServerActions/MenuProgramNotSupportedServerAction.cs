/*
 * Payload-free marker deriving from ServerAction, identified by its class alone.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class MenuProgramNotSupportedServerAction : ServerAction
    {

    }
}
