using System;
using System.Drawing;
using System.IO;

namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// An image file of the server (picture or icon) that is shown in several sizes.
    /// </summary>
    public class ResourceMultiSizeImage : Resource
    {
        /// <summary>
        /// The image as loaded.
        /// </summary>
        public class ImageData
        {
            public int Width { get; set; }

            public int Height { get; set; }

            /// <summary>
            /// The icon, when the file is an icon.
            /// </summary>
            public IconSet Icon { get; set; }

            /// <summary>
            /// The picture, when the file is no icon.
            /// </summary>
            public Image Image { get; set; }
        }

        /// <summary>
        /// Null until loaded.
        /// </summary>
        public ImageData OriginalImage { get; private set; }

        public bool IsIcon
        {
            get
            {
                return OriginalImage != null && OriginalImage.Icon != null;
            }
        }

        public ResourceMultiSizeImage(string name) : base(name)
        {
        }

        /// <summary>
        /// The picture reduced to fit into width x height; null when no picture is loaded.
        /// </summary>
        public Image GetImage(int width, int height)
        {
            if (OriginalImage == null || OriginalImage.Image == null)
            {
                return null;
            }
            float ratio = Math.Min(1f, Math.Min((float)width / OriginalImage.Width, (float)height / OriginalImage.Height));
            if (ratio >= 1f)
            {
                return OriginalImage.Image;
            }
            return new Bitmap(OriginalImage.Image, Math.Max(1, (int)(OriginalImage.Width * ratio)), Math.Max(1, (int)(OriginalImage.Height * ratio)));
        }

        public string GetFilename()
        {
            return FullPath ?? Name;
        }

        public override void LoadInfo()
        {
            base.LoadInfo();
            OnCacheUpdated();
        }

        protected override void OnCacheUpdated()
        {
            if (!Exists)
            {
                return;
            }
            byte[] data = File.ReadAllBytes(FullPath);
            var image = new ImageData();
            // An .ico file starts with reserved 0 and type 1.
            if (data.Length > 6 && data[0] == 0 && data[1] == 0 && data[2] == 1 && data[3] == 0)
            {
                image.Icon = new IconSet(new MemoryStream(data));
                using (var biggest = image.Icon.GetBiggestNativeIcon())
                {
                    image.Width = biggest.Width;
                    image.Height = biggest.Height;
                }
            }
            else
            {
                using (var stream = new MemoryStream(data))
                using (var loaded = Image.FromStream(stream))
                {
                    image.Image = new Bitmap(loaded);
                }
                image.Width = image.Image.Width;
                image.Height = image.Image.Height;
            }
            OriginalImage = image;
        }
    }
}
