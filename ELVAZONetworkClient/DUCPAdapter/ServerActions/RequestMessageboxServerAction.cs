/*
 * No properties here; this server action is meaningful by type.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class RequestMessageboxServerAction : ServerAction
    {
        
    }
}
