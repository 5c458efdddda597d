/*
 * Field-free server action whose class identity is its entire content.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class ClearRememberedLoginServerAction : ServerAction
    {
    }
}
