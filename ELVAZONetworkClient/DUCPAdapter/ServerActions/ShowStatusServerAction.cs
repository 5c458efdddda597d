/*
 * Empty server action subclass, carrying meaning only through its type.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class ShowStatusServerAction : ServerAction
    {
        
    }
}
