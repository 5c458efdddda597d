/*
 * Connects to a fax server through the late-bound FaxComEx.FaxServer COM object and subscribes to
 * its outgoing-job notifications for the job id it keeps. Dispose undoes this by detaching the
 * handler, disconnecting and clearing fs. The null check makes any later call do nothing.
 */
using System;
using FAXCOMEXLib;

namespace ELVAZO.NetworkClient.Fax
{
    partial class NorraVoStatus
    {
        /// <summary>
        /// Connects to the fax server and listens to its outgoing queue for the given job.
        /// </summary>
        public NorraVoStatus(string faxServer, string jobId)
        {
            jobID = jobId;
            fs = (FaxServer)Microsoft.VisualBasic.Interaction.CreateObject("FaxComEx.FaxServer");
            fs.Connect(faxServer);
            // The handler is attached before ListenToServerEvents starts event delivery from the
            // outgoing queue, so it is already in place when the first notification comes.
            fs.OnOutgoingJobChanged += new IFaxServerNotify2_OnOutgoingJobChangedEventHandler(fs_OnOutgoingJobChanged);
            fs.ListenToServerEvents(FAX_SERVER_EVENTS_TYPE_ENUM.fsetOUT_QUEUE);
        }

        public void Dispose()
        {
            if (fs != null)
            {
                // A new delegate for the same method on the same instance compares equal to the
                // one added in the constructor, so this removes that subscription.
                fs.OnOutgoingJobChanged -= new IFaxServerNotify2_OnOutgoingJobChangedEventHandler(fs_OnOutgoingJobChanged);
                fs.Disconnect();
                fs = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
