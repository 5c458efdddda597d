using System.ServiceModel;

using ELVAZO.NetworkClient.Model;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// Interface for global singleton.
    /// </summary>
    [ServiceContract]
    public interface IManager
    {
        /// <summary>
        /// Checks connectivity with the server.
        /// </summary>
        [OperationContract]
        void Ping();

        /// <summary>
        /// Registers a running instance.
        /// </summary>
        /// <param name="sessionInfo">Information about the locally running instance.</param>
        /// <returns><c>false</c>, if a process with the same hwnd is already registered.</returns>
        [OperationContract]
        bool RegisterInstance(SessionInfo sessionInfo);

        /// <summary>
        /// Removes a registered instance.
        /// </summary>
        [OperationContract]
        void RemoveInstance(SessionInfo sessionInfo);

        /// <summary>
        /// Gets a list of running instances.
        /// </summary>
        [OperationContract]
        SessionInfo[] GetAllInstances();

        /// <summary>
        /// Gets info about a running instance.
        /// </summary>
        /// <param name="pid">The process id of the requested instance.</param>
        /// <returns>The requested instance or <c>null</c>, if not exists.</returns>
        [OperationContract]
        SessionInfo GetInstanceByPid(int pid);

        /// <summary>
        /// Converts an icon.
        /// </summary>
        [OperationContract]
        void ConvertIcon(string originalPath, string newPath, System.DateTime? timestamp, int width, int height, int originalWidth, int originalHeight);
    }
}
