using System.Windows.Forms;

namespace ELVAZO.NetworkClient.Debug
{
    /// <summary>
    /// A label that shows its parent through its background, so the numbers can lie beside the
    /// texts of another label.
    /// </summary>
    class TransparentLabel : Label
    {
        public TransparentLabel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = System.Drawing.Color.Transparent;
        }
    }
}
