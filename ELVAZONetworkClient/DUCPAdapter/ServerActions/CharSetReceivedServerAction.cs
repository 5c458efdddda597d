/*
 * A server action holding one string, the server character set value.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class CharSetReceivedServerAction : ServerAction
    {
        public string ServerCharSet { get; set; }
        
    }
}
