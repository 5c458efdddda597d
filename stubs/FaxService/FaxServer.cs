// Stand-in for FAXCOMEXLib.FaxServer (ProgID FaxComEx.FaxServer): an in-process fax service that queues jobs and reports their progress.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace FAXCOMEXLib
{
    public delegate void IFaxServerNotify2_OnOutgoingJobChangedEventHandler(FaxServer pFaxServer, string bstrJobId, FaxJobStatus pJobStatus);

    [ProgId("FaxComEx.FaxServer")]
    public class FaxServer
    {
        /// <summary>
        /// Time the stand-in line takes for each step of a job (queue, dialling, one page).
        /// </summary>
        const int StepDelay = 1000;

        static readonly List<FaxServer> listeners = new List<FaxServer>();
        static long lastJobId = DateTime.Now.Ticks;

        SynchronizationContext context;

        public event IFaxServerNotify2_OnOutgoingJobChangedEventHandler OnOutgoingJobChanged;

        internal string ServerName { get; private set; }
        internal bool Connected { get; private set; }

        /// <summary>
        /// An empty name is the local fax service; any other name must resolve to a host.
        /// </summary>
        public void Connect(string bstrServerName)
        {
            if (bstrServerName.Length > 0)
            {
                // In this stub a name that resolves is enough, while the real Connect fails unless
                // a fax service answers on that machine.
                System.Net.Dns.GetHostAddresses(bstrServerName);
            }
            ServerName = bstrServerName.ToLowerInvariant();
            Connected = true;
        }

        public void Disconnect()
        {
            lock (listeners)
            {
                listeners.Remove(this);
            }
            Connected = false;
        }

        /// <summary>
        /// Events reach the listener on the thread that asked for them, as COM delivers them to its apartment.
        /// </summary>
        public void ListenToServerEvents(FAX_SERVER_EVENTS_TYPE_ENUM EventTypes)
        {
            if (!Connected)
            {
                throw new InvalidOperationException("Der Faxserver ist nicht verbunden.");
            }
            context = SynchronizationContext.Current;
            lock (listeners)
            {
                if (!listeners.Contains(this))
                {
                    listeners.Add(this);
                }
            }
        }

        internal static string Submit(string serverName, FaxDocument document, FaxRecipient recipient)
        {
            string jobId = Interlocked.Increment(ref lastJobId).ToString("x");
            string outbox = Path.Combine(Path.GetTempPath(), "FaxService", "Outbox");
            string sent = Path.Combine(Path.GetTempPath(), "FaxService", "Sent");
            Directory.CreateDirectory(outbox);
            Directory.CreateDirectory(sent);
            string queued = Path.Combine(outbox, jobId + ".tif");
            // The body must be an image that System.Drawing can open, while the real service also
            // renders other documents, such as text files, by printing them.
            File.Copy(document.Body, queued);
            int pages;
            using (Image image = Image.FromFile(queued))
            {
                pages = image.GetFrameCount(FrameDimension.Page);
            }
            Console.WriteLine("Faxdienst: Auftrag {0} an {1} ({2}), {3} Seite(n), Betreff '{4}'", jobId, recipient.FaxNumber, recipient.Name, pages, document.Subject);

            // Every job here ends as completed, while real jobs can also fail, retry, be cancelled
            // or wait for a free line.
            Thread line = new Thread(() =>
            {
                Report(serverName, jobId, FAX_JOB_STATUS_ENUM.fjsPENDING, FAX_JOB_EXTENDED_STATUS_ENUM.fjesNONE, 0, pages);
                Report(serverName, jobId, FAX_JOB_STATUS_ENUM.fjsINPROGRESS, FAX_JOB_EXTENDED_STATUS_ENUM.fjesDIALING, 0, pages);
                for (int page = 1; page <= pages; page++)
                {
                    Report(serverName, jobId, FAX_JOB_STATUS_ENUM.fjsINPROGRESS, FAX_JOB_EXTENDED_STATUS_ENUM.fjesTRANSMITTING, page, pages);
                }
                File.Move(queued, Path.Combine(sent, jobId + ".tif"));
                Report(serverName, jobId, FAX_JOB_STATUS_ENUM.fjsCOMPLETED, FAX_JOB_EXTENDED_STATUS_ENUM.fjesCALL_COMPLETED, 0, pages);
            });
            line.IsBackground = true;
            line.Start();
            return jobId;
        }

        static void Report(string serverName, string jobId, FAX_JOB_STATUS_ENUM status, FAX_JOB_EXTENDED_STATUS_ENUM extended, int page, int pages)
        {
            Thread.Sleep(StepDelay);
            Console.WriteLine("Faxdienst: Auftrag {0}: {1} {2} {3}/{4}", jobId, status, extended, page, pages);
            FaxJobStatus jobStatus = new FaxJobStatus { Status = status, ExtendedStatusCode = extended, CurrentPage = page, Pages = pages };
            FaxServer[] current;
            lock (listeners)
            {
                current = listeners.FindAll(l => l.ServerName == serverName).ToArray();
            }
            foreach (FaxServer listener in current)
            {
                listener.Raise(jobId, jobStatus);
            }
        }

        void Raise(string jobId, FaxJobStatus jobStatus)
        {
            if (context != null)
            {
                context.Post(state => OnOutgoingJobChanged?.Invoke(this, jobId, jobStatus), null);
            }
            else
            {
                OnOutgoingJobChanged?.Invoke(this, jobId, jobStatus);
            }
        }
    }
}
