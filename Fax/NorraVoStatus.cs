/*
 * Filters the fax server's outgoing job change events down to one job ID and forwards that job's
 * status to FaxJobStateChanged subscribers.
 */
using System;
using FAXCOMEXLib;
using System.Reflection;

namespace ELVAZO.NetworkClient.Fax
{
    partial class NorraVoStatus : IDisposable
    {
        static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public delegate void FaxJobStateChangedEventHandler(FaxJobStatus pJobStatus);
        public event FaxJobStateChangedEventHandler FaxJobStateChanged;

        FaxServer fs;
        string jobID;

        void fs_OnOutgoingJobChanged(FaxServer pFaxServer, string bstrJobId, FaxJobStatus pJobStatus)
        {
            long id = 0;
            try
            {
                // The incoming ID is read as hex; if parsing fails, id stays 0 and only the exact
                // string match below can succeed.
                id = Int64.Parse(bstrJobId, System.Globalization.NumberStyles.HexNumber);
            }
            catch
            {}
            // Example: a bstrJobId of "1A" parses to 26 and matches a jobID of "26".
            if ((bstrJobId == jobID) || ((id >0) && (id.ToString() == jobID)))
            {
                if (FaxJobStateChanged != null)
                {
                    FaxJobStateChanged(pJobStatus);
                }
             }
        }
        ~NorraVoStatus()
        {
            Dispose();
        }
    }
}
