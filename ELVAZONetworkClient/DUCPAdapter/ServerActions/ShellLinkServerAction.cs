/*
 * Server action holding a file name and a flag derived from it.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter.ServerActions
{
    internal class ShellLinkServerAction : ServerAction
    {
        private const string ELVAZO_CLEAR_FOLDER_COMMAND = "~CLEAR";
        public string FileName { get; set; }

        public bool ClearFolder
        {
            get
            {
                // Case-insensitive match anywhere in the name: "a~clear" gives true; a null
                // FileName throws.
                return FileName.ToUpperInvariant().Contains(ELVAZO_CLEAR_FOLDER_COMMAND);
            }
        }
    }
}
