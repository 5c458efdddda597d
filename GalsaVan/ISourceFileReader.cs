/*
 * Declares how a named source file is parsed, using a layout configuration, into content keyed by
 * string.
 */
using System.Collections.Generic;

namespace ELVAZO.NetworkClient.GalsaVan
{
	interface ISourceFileReader
    {
        Dictionary<string, SourceContent> ParseFile(string sourceFileName, ElvazoPlusLayoutConfiguration configuration);
    }
}
