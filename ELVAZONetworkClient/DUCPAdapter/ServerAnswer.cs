/*
 * Declares a three-value answer mode enum and a container pairing string data with a raw flag.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter
{
    internal enum AnswerMode
    {
        ScreenAnswer = 0,

        SimpleLine = 1,

        Binary = 2,
    }

    internal class ServerAnswer
    {
        /// <summary>
        /// Defaults RawData to false.
        /// </summary>
        public ServerAnswer(params string[] data)
            : this(false, data)
        {
        }

        public ServerAnswer(bool rawData, params string[] data)
        {
            RawData = rawData;
            // Stores the array itself, not a copy.
            Data = data;
        }

        public bool RawData { get; set; }

        public string[] Data { get; set; }
    }
}
