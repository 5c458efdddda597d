/*
 * Hosts the session manager as one WCF service object that keeps the registered sessions in
 * memory, keyed by process id. RegisterServer must run before sessions can reach it, and
 * UnregisterServer closes the host again. Because this single instance serves concurrent calls,
 * every access to the list locks it. Entries whose process has ended are dropped whenever the list
 * is read.
 */
using ELVAZO.NetworkClient.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ELVAZO.NetworkClient.Resources
{
    /// <summary>
    /// Der Sessionmanager (ElvazoClient.exe /manager): kennt alle auf diesem Rechner laufenden Sitzungen.
    /// Die Sitzungen erreichen ihn über <see cref="Client"/>.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class Manager : IManager
    {
        internal const string ADDRESS = "net.tcp://127.0.0.1:8731/ELVAZO/Manager";

        private static ServiceHost host;

        private readonly List<SessionInfo> instances = new List<SessionInfo>();

        /// <summary>
        /// Client builds its channel with this same binding; both ends must use matching settings
        /// or the connection fails.
        /// </summary>
        internal static Binding CreateBinding()
        {
            return new NetTcpBinding(SecurityMode.None);
        }

        public static void RegisterServer()
        {
            host = new ServiceHost(new Manager());
            host.AddServiceEndpoint(typeof(IManager), CreateBinding(), ADDRESS);
            host.Open();
        }

        public static void UnregisterServer()
        {
            if (host != null)
            {
                host.Close();
                host = null;
            }
        }

        /// <summary>
        /// Does nothing; a call that returns shows the service answers.
        /// </summary>
        public void Ping()
        {
        }

        public bool RegisterInstance(SessionInfo sessionInfo)
        {
            lock (instances)
            {
                // eine erneute Anmeldung (z.B. mit neuem Token) ersetzt die bisherigen Daten
                bool isNew = instances.RemoveAll(x => x.ProcessId == sessionInfo.ProcessId) == 0;
                // The result is true only when no entry with this process id existed. For example,
                // a second registration of pid 4711 removes the old entry, adds the new one and
                // returns false.
                instances.Add(sessionInfo);
                return isNew;
            }
        }

        public void RemoveInstance(SessionInfo sessionInfo)
        {
            lock (instances)
            {
                instances.RemoveAll(x => x.ProcessId == sessionInfo.ProcessId);
            }
        }

        public SessionInfo[] GetAllInstances()
        {
            lock (instances)
            {
                // beendete Sitzungen melden sich nicht ab
                instances.RemoveAll(x => !IsRunning(x.ProcessId));
                return instances.ToArray();
            }
        }

        public SessionInfo GetInstanceByPid(int pid)
        {
            // This goes through GetAllInstances, so the pid of an ended process gives null rather
            // than a stale entry.
            return GetAllInstances().FirstOrDefault(x => x.ProcessId == pid);
        }

        /// <summary>
        /// Scales the originalWidth by originalHeight region at the top left of the source image
        /// onto a new width by height bitmap. For example, 32, 32, 64, 64 halves a 64-pixel icon.
        /// </summary>
        public void ConvertIcon(string originalPath, string newPath, DateTime? timestamp, int width, int height, int originalWidth, int originalHeight)
        {
            using (var original = Image.FromFile(originalPath))
            using (var converted = new Bitmap(width, height))
            {
                using (var graphics = Graphics.FromImage(converted))
                {
                    graphics.DrawImage(original, new Rectangle(0, 0, width, height), new Rectangle(0, 0, originalWidth, originalHeight), GraphicsUnit.Pixel);
                }
                converted.Save(newPath);
            }
            // When a timestamp is given, the new file's last write time is set to it instead of
            // the time of conversion.
            if (timestamp.HasValue)
            {
                File.SetLastWriteTime(newPath, timestamp.Value);
            }
        }

        private static bool IsRunning(int pid)
        {
            try
            {
                // Process.GetProcessById throws ArgumentException when no process has that id, and
                // that counts as not running.
                using (var process = Process.GetProcessById(pid))
                {
                    return !process.HasExited;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
