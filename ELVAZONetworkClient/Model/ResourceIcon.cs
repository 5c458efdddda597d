using System;
using System.Collections.Generic;
using System.IO;

namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// An icon file of the server. One object per file name, so every screen element showing
    /// the icon gets the loaded data (event Reload).
    /// </summary>
    public class ResourceIcon : Resource
    {
        private static readonly Dictionary<string, ResourceIcon> icons = new Dictionary<string, ResourceIcon>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The icon; null until loaded.
        /// </summary>
        public IconSet Data { get; private set; }

        /// <summary>
        /// Data has been (re)loaded.
        /// </summary>
        public event EventHandler Reload;

        private ResourceIcon(string name) : base(name)
        {
        }

        public static ResourceIcon GetResoure(string fileName)
        {
            lock (icons)
            {
                ResourceIcon icon;
                if (!icons.TryGetValue(fileName, out icon))
                {
                    icon = new ResourceIcon(fileName);
                    icons.Add(fileName, icon);
                }
                return icon;
            }
        }

        public void UpdateIcon(IconSet icon)
        {
            Data = icon;
            Reload?.Invoke(this, EventArgs.Empty);
        }

        public override void LoadInfo()
        {
            base.LoadInfo();
            OnCacheUpdated();
        }

        protected override void OnCacheUpdated()
        {
            if (Exists)
            {
                using (var stream = File.OpenRead(FullPath))
                {
                    UpdateIcon(new IconSet(stream));
                }
            }
        }
    }
}
