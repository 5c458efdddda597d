/*
 * Holds an archive request as five settable string properties, with no validation.
 */
namespace ELVAZO.NetworkClient.Model
{
    public class ArchiveRequest
    {
        public string Archive { get; set; }
        public string Description { get; set; }
        public string DocumentClass { get; set; }
        public string Fields { get; set; }
        public string Condition { get; set; }
    }
}
