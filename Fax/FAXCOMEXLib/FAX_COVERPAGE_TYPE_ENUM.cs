/*
 * Cover page choices for a fax document: none, a local file, or a server cover page.
 */
namespace FAXCOMEXLib
{
    using System.Runtime.InteropServices;

	[TypeIdentifier("2bf34c1a-8cac-419f-8547-32fdf6505db8", "FAXCOMEXLib.FAX_COVERPAGE_TYPE_ENUM")]
    public enum FAX_COVERPAGE_TYPE_ENUM                                             { fcptNONE=0,fcptLOCAL=1,fcptSERVER=2}
}
