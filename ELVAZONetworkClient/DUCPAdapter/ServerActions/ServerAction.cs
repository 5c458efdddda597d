/*
 * Abstract, member-less base type from which every server action here derives.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal abstract class ServerAction
    { 
    }
}
