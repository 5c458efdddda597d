/*
 * Carries the user and data values that SearchLoginLine reads from a login line.
 */
namespace ELVAZO.NetworkClient.Debug
{
    class UploadInfo
    {
        public string Data { get; set; }
        public string User { get; set; }
    }
}
