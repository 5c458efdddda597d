/*
 * Stateless server action subtype; its class is its whole message.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class SessionEndServerAction : ServerAction
    {
    }
}
