namespace ELVAZO.NetworkClient.DUCPAdapter
{
    using System;

    /// <summary>
    /// Passed to Thread.Abort as its state, so the session thread knows the watchdog aborted it.
    /// </summary>
    public class WatchDogNotifyObject : Exception
    {
        public WatchDogNotifyObject()
        {
        }
    }
}
