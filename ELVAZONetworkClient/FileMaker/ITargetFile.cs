using System;
using System.Collections.Generic;

namespace ELVAZO.NetworkClient.FileMaker {
	/// <summary>
	/// A PC file the host's export is written into: Init first, then the header, one call per record and the end of the file.
	/// </summary>
	public interface ITargetFile : IDisposable {
		void Init(string targetFile, string programmName, string listenvariante);

		void WriteHeader(List<HeaderInfo> lstColumnNames);

		void WriteRecord(int recnum, List<string> lstRowData);

		void WriteEndOfFile();
	}
}
