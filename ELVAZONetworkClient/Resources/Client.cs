/*
 * Routes each session's calls to the session manager and falls back when no manager answers. Every
 * public method wraps one manager operation in Call, so a lone session sees false, null or an
 * empty list instead of an error.
 */
using ELVAZO.NetworkClient.Model;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace ELVAZO.NetworkClient.Resources
{
    /// <summary>
    /// Zugang einer Sitzung zum Sessionmanager. Läuft kein Manager, ist die Sitzung allein.
    /// </summary>
    public static class Client
    {
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static bool RegisterInstance(SessionInfo sessionInfo)
        {
            return Call(manager => manager.RegisterInstance(sessionInfo), false);
        }

        public static SessionInfo GetInstanceByPid(int pid)
        {
            return Call(manager => manager.GetInstanceByPid(pid), null);
        }

        public static IEnumerable<SessionInfo> GetActiveSessions()
        {
            return Call(manager => manager.GetAllInstances(), new SessionInfo[0]);
        }

        /// <summary>
        /// A new channel factory is built per call with the manager's own binding and address, so
        /// both sides match. On success it is closed; on a communication, timeout or socket failure
        /// the failure is logged at debug level, the factory is aborted and resultWithoutManager is
        /// returned. Other exceptions reach the caller.
        /// </summary>
        private static T Call<T>(Func<IManager, T> call, T resultWithoutManager)
        {
            var channelFactory = new ChannelFactory<IManager>(Manager.CreateBinding(), new EndpointAddress(Manager.ADDRESS));
            try
            {
                T result = call(channelFactory.CreateChannel());
                channelFactory.Close();
                return result;
            }
            catch (Exception exc) when (exc is CommunicationException || exc is TimeoutException || exc is System.Net.Sockets.SocketException)
            {
                logger.DebugException(exc, "Der Sessionmanager ist nicht erreichbar.");
                channelFactory.Abort();
                return resultWithoutManager;
            }
        }
    }
}
