/*
 * Holds one slidebar button's icon, text and color, plus the width and text height that ucSlidebar
 * measures for layout and hit testing.
 */
using ELVAZO.NetworkClient.Model;
using System.Drawing;

namespace ELVAZO.NetworkClient.WindowsFormsView.Slidebar
{
    public class SlidebarItem
    {
        /// <summary>
        /// ucSlidebar subscribes to this icon's Reload event only if the icon is set when the item
        /// is added.
        /// </summary>
        public ResourceIcon Icon { get; set; }

        public Color BackgroundColor { get; set; }

        /// <summary>
        /// Measured by ucSlidebar when the item is added and whenever IconSize changes; a later
        /// change of the text alone is not remeasured.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Filled in by ucSlidebar.CalculateButton as the larger of text width and icon size, plus
        /// 10 pixels.
        /// </summary>
        internal int ItemWidth { get; set; }

        internal int TextHeight { get; set; }
    }
}
