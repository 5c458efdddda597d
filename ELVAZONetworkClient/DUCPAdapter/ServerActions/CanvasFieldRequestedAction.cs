/*
 * A server action carrying a single integer index that callers set.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class CanvasFieldRequestedAction : ServerAction
    {
        public int Index { get; set; }
    }
}
