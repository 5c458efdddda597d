/*
 * Holds one KEY log entry, its millisecond stamp and its text, and prints them as stamp, space,
 * text.
 */
using System;

namespace ELVAZO.NetworkClient.Debug
{
    class KeyEntry
    {
        public TimeSpan Stamp { get; set; }
        public string Text { get; set; }

        public override string ToString()
        {
            return Stamp.ToString() + " " + Text;
        }
    }
}
