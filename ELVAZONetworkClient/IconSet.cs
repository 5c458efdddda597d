using System;
using System.Drawing;
using System.IO;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// An icon file with all its sizes; hands out the image that fits a requested size.
    /// </summary>
    public class IconSet
    {
        private readonly byte[] data;

        /// <summary>
        /// Reads the icon file (.ico) from the stream.
        /// </summary>
        public IconSet(Stream stream)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                this.data = buffer.ToArray();
            }
        }

        /// <summary>
        /// The image of the file closest to size x size pixels.
        /// </summary>
        public Icon GetIconBySize(int size)
        {
            return new Icon(new MemoryStream(this.data), size, size);
        }

        /// <summary>
        /// The biggest image the file holds, unscaled.
        /// </summary>
        public Icon GetBiggestNativeIcon()
        {
            // ICONDIR: reserved, type, count (2 bytes each); then 16-byte entries whose first two
            // bytes are width and height (0 = 256).
            int count = BitConverter.ToUInt16(this.data, 4);
            int biggest = 0;
            for (int i = 0; i < count; i++)
            {
                int width = this.data[6 + i * 16];
                biggest = Math.Max(biggest, width == 0 ? 256 : width);
            }
            return GetIconBySize(biggest);
        }

        /// <summary>
        /// The icon as a bitmap with its transparency.
        /// </summary>
        public static Bitmap GetBitmapFromIcon(Icon icon)
        {
            return icon.ToBitmap();
        }
    }
}

// Namespaces the views import where they use IconSet.
namespace ELVAZO.ElvazoDrawings
{
}

namespace ELVAZO.NetworkClient.ElvazoHelper
{
}
