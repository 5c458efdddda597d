// Stand-in for FAXCOMEXLib.FaxJobStatus: the state of one outgoing job as the fax service reports it.
namespace FAXCOMEXLib
{
    public class FaxJobStatus
    {
        public FAX_JOB_STATUS_ENUM Status { get; internal set; }
        public FAX_JOB_EXTENDED_STATUS_ENUM ExtendedStatusCode { get; internal set; }
        public int CurrentPage { get; internal set; }
        public int Pages { get; internal set; }
    }
}
