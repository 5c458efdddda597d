/*
 * Another empty ServerAction subclass whose type is its only information.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class PolicyReceivedServerAction : ServerAction
    {
    }
}
