/*
 * Names a library and server address, with encryption text and an optional last-used date.
 */
using System;

namespace ELVAZO.NetworkClient.Model
{
    public class LibrarySelector
    {
        public string Library { get; set; }
        public string ServerAddress { get; set; }
        public string Encryption { get; set; }
        public DateTime? LastUsedDate { get; set; }
    }
}
