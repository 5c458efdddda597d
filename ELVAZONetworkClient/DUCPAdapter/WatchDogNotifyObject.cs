namespace ELVAZO.NetworkClient.DUCPAdapter
{
    using System;

    /// <summary>
    /// An Exception type, so this notice can be thrown to unwind the call stack.
    /// </summary>
    public class WatchDogNotifyObject : Exception
    {
        public WatchDogNotifyObject()
        {
        }
    }
}
