/*
 * Save dialog settings: the inherited title plus a filter, a filter index, a file name and an
 * initial directory.
 */
namespace ELVAZO.NetworkClient.Model
{
    public class ScreenDialogSave : ScreenDialog
    {
        public string Filter { get; set; }

        public int FilterIndex { get; set; }

        public string Filename { get; set; }

        public string InitialDir { get; set; }

    }
}
