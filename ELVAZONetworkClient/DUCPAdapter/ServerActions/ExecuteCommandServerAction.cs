/*
 * Empty subclass of ServerAction carrying no payload beyond its type.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class ExecuteCommandServerAction : ServerAction
    {
        
    }
}
