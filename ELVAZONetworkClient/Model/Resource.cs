using System;
using System.IO;
using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// A file of the server (icon, image, menu file) kept in the session's cache folder
    /// TempPath. The resource provider loads it from Origin and hands the data to UpdateCache.
    /// </summary>
    public class Resource
    {
        public string Name { get; protected set; }

        /// <summary>
        /// Where the file is loaded from (URL or path).
        /// </summary>
        public string Origin { get; set; }

        /// <summary>
        /// Cache folder.
        /// </summary>
        public string TempPath { get; set; }

        /// <summary>
        /// Last change of the cached file; null when nothing is cached.
        /// </summary>
        public DateTime? Timestamp { get; private set; }

        public AsyncResourceStatus Status { get; set; }

        public bool HasBeenUpdatedInThisSession { get; set; }

        /// <summary>
        /// The cached file.
        /// </summary>
        public string FullPath
        {
            get
            {
                return TempPath == null ? null : Path.Combine(TempPath, Path.GetFileName(Name));
            }
        }

        /// <summary>
        /// True when the file is in the cache.
        /// </summary>
        public bool Exists
        {
            get
            {
                return FullPath != null && File.Exists(FullPath);
            }
        }

        protected Resource(string name)
        {
            Name = name;
        }

        public static Resource GetResoure(string name, string tempDir)
        {
            return new Resource(name) { TempPath = tempDir };
        }

        /// <summary>
        /// Reads what the cache holds.
        /// </summary>
        public virtual void LoadInfo()
        {
            Timestamp = Exists ? File.GetLastWriteTime(FullPath) : (DateTime?)null;
        }

        public void UpdateCache(byte[] data)
        {
            UpdateCache(data, DateTime.Now);
        }

        /// <summary>
        /// Stores newly loaded data in the cache; null (loading failed) keeps the cached file.
        /// </summary>
        public void UpdateCache(byte[] data, DateTime lastModified)
        {
            if (data != null)
            {
                Directory.CreateDirectory(TempPath);
                File.WriteAllBytes(FullPath, data);
                File.SetLastWriteTime(FullPath, lastModified);
                Timestamp = lastModified;
                Status = AsyncResourceStatus.NewData;
            }
            OnCacheUpdated();
        }

        /// <summary>
        /// Called when the cache was read or written.
        /// </summary>
        protected virtual void OnCacheUpdated()
        {
        }
    }
}
