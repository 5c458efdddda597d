/*
 * A server action carrying a file name and an ImportConvertMode conversion setting.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    using ELVAZO.NetworkClient.Model.Enums;

    internal class BinaryFileRequestedAction : ServerAction
    {
        public string FileName { get; set; }

        public ImportConvertMode Convert { get; set; }
    }
}
