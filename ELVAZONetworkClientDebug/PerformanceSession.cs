/*
 * Groups a session's total duration and startup time with its per-screen data; the constructor
 * creates an empty screen list.
 */
using System;
using System.Collections.Generic;

namespace ELVAZO.NetworkClient.Debug
{
    internal class PerformanceSession
    {
        public TimeSpan Duration { get; set; }
        public TimeSpan StartupTime { get; set; }
        public List<PerformanceScreen> Screens { get; set; }

        public PerformanceSession()
        {
            Screens = new List<PerformanceScreen>();
        }
    }
}
