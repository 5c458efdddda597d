/*
 * Data-less server action subtype, recognized solely through its runtime type.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class CTSRequestedAction : ServerAction
    {
    }
}
