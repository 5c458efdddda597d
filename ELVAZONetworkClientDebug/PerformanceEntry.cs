/*
 * Records one timed step of a client session. The nine enum values name the measured phases, from
 * user input and connecting through login, sending and internal calculation to building the
 * screen, and each entry pairs one of them with its duration.
 */
using System;

namespace ELVAZO.NetworkClient.Debug
{
    internal enum PerformanceEntryType
    {
        UserInputTime,
        Connecting,
        ServerAnswerTimeLogin,
        ReceivingAndCalculatingTimeLogin,
        ServerAnswerTime,
        ReceivingAndCalculatingTime,
        SendingTime,
        InternalCalculationTime,
        ScreenBuildingTime
    }

    internal class PerformanceEntry
    {
        public PerformanceEntryType EntryType { get; set; }

        public TimeSpan Time { get; set; }

        public PerformanceEntry(PerformanceEntryType entryType, TimeSpan time)
        {
            EntryType = entryType;
            Time = time;
        }
    }
}
