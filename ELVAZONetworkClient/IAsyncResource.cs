using System;
using System.IO;
using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// Interface for simultaneous downloading of resources such as images.
    /// </summary>
    public interface IAsyncResource
    {
        /// <summary>
        /// The location of the resource.
        /// </summary>
        string Source { get; set; }

        /// <summary>
        /// The name of the temporary file that the downloaded resource will be saved into.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The directory containing the temporary resource.
        /// </summary>
        string TempDir { get; set; }

        /// <summary>
        /// If exists, the resource should be checked against cache using this timestamp before downloading.
        /// </summary>
        DateTime? Modified { get; set; }

        /// <summary>
        /// Download status.
        /// </summary>
        AsyncResourceStatus Status { get; }

        /// <summary>
        /// Whether the resource was loaded from cache.
        /// </summary>
        bool FromCache { get; set; }

        /// <summary>
        /// Exception to throw for a download error.
        /// </summary>
        Exception Exception { get; set; }

        /// <summary>
        /// Event for status change.
        /// </summary>
        event EventHandler StateChangedEvent;

        /// <summary>
        /// Sets the status of the async resource.
        /// </summary>
        void SetStatus(AsyncResourceStatus status);

        /// <summary>
        /// Sets the data of a successfully downloaded resource.
        /// </summary>
        /// <param name="data">The data of the downloaded resource.</param>
        void SetData(byte[] data);

        /// <summary>
        /// Sets the stream of a successfully downloaded resource.
        /// </summary>
        /// <param name="stream">The stream of the downloaded resource.</param>
        void SetStream(Stream stream);
    }
}
