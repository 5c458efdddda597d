/*
 * Server action with no state, distinguished from others by type.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class RequestScreenServerAction : ServerAction
    {
        
    }
}
