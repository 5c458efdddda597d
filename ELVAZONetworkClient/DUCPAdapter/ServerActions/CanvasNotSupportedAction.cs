/*
 * Marker server action with no fields; its type alone conveys meaning.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class CanvasNotSupportedAction : ServerAction
    {
        
    }
}
