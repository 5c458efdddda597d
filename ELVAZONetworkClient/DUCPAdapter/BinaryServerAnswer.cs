/*
 * Pairs a binary payload stream with a server answer whose only base field is the payload size,
 * written with invariant-culture formatting.
 */
using System.IO;
using System.Globalization;

namespace ELVAZO.NetworkClient.DUCPAdapter
{
    internal class BinaryServerAnswer : ServerAnswer
    {
        public Stream BinaryStream { get; set; }

        public BinaryServerAnswer(long binarySize, Stream binaryStream)
            : base(new string[] { binarySize.ToString(NumberFormatInfo.InvariantInfo) })
        {
            // The stream is stored without being read, so its position is left unchanged.
            this.BinaryStream = binaryStream;
        }
    }
}
