/*
 * Reports whether a token check succeeded, with a message and issue time.
 */
using System;

namespace ELVAZO.NetworkClient.Model
{
    public class CheckTokenResult
    {
        public bool Success { get; set; }
        public string ResponseMessage { get; set; }
        public DateTime IssuedTimestamp { get; set; }
    }
}
