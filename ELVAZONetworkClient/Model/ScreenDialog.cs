/*
 * Abstract base for screen dialogs; it holds only the title that every subclass inherits.
 */
namespace ELVAZO.NetworkClient.Model
{
    public abstract class ScreenDialog
    {
        public string Title { get; set; }
    }
}
