using System;
using System.Collections.Generic;

namespace ELVAZO.NetworkClient.Debug
{
    /// <summary>
    /// Timings of one screen, from its first TIME marker to the USER_END that closes it; the list
    /// of entries is never null after construction.
    /// </summary>
    internal class PerformanceScreen
    {
        public string Name { get; set; }
        public TimeSpan TimestampStart { get; set; }
        public TimeSpan TimestampEnd { get; set; }
        public List<PerformanceEntry> Entries { get; set; }

        public PerformanceScreen()
        {
            Entries = new List<PerformanceEntry>();
        }
    }
}
