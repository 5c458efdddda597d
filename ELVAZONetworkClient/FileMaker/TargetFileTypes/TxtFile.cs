/*
 * Writes fixed-width text. WriteHeader writes one line of titles and keeps the columns, each
 * WriteRecord writes one line, and WriteEndOfFile flushes and closes. Text columns go through
 * PadExactRight and all others through PadExactLeft, each with the column's Len, and no separator
 * goes between fields. The file is written in code page 1252 and overwritten if it exists.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ELVAZO.NetworkClient.FileMaker.TargetFileTypes
{
	public class TxtFile : ITargetFile, IDisposable
	{
		private TextWriter _writer = null;
		private List<HeaderInfo> lstColumnNames;

		public void Init(string targetFile, string programmName, string listenvariante)
		{
			_writer = new StreamWriter(targetFile, false, Encoding.GetEncoding(1252));
		}

		public void WriteHeader(List<HeaderInfo> lstColumnNames)
		{
			this.lstColumnNames = lstColumnNames;

			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < lstColumnNames.Count; ++i)
			{
				if (string.IsNullOrEmpty(lstColumnNames[i].Title))
				{
					// An empty title becomes a single space in the caller's HeaderInfo and is then
					// padded like any other title.
					lstColumnNames[i].Title = " ";
				}

				switch (lstColumnNames[i].Type)
				{
					case "A":
						builder.Append(StringExtender.PadExactRight(lstColumnNames[i].Title, lstColumnNames[i].Len));
						break;
					default:
						builder.Append(StringExtender.PadExactLeft(lstColumnNames[i].Title, lstColumnNames[i].Len));
						break;
				}
			}
			_writer.WriteLine(builder);
		}

		public void WriteRecord(int recnum, List<string> lstRowData)
		{
			StringBuilder builder = new StringBuilder();

			for (int i = 0; i < lstRowData.Count; ++i)
			{
				// Columns are matched by position, so the header must be written first and a row
				// may hold no more values than there are columns.
				switch (lstColumnNames[i].Type)
				{
					case "A":
						builder.Append(StringExtender.PadExactRight(lstRowData[i], lstColumnNames[i].Len));
						break;
					default:
						//format for numeric/short fields.
						builder.Append(StringExtender.PadExactLeft(lstRowData[i], lstColumnNames[i].Len));
						break;
				}
			}
			_writer.WriteLine(builder);
		}


		public void WriteEndOfFile()
		{
			_writer.Flush();
            _writer.Close();
		}


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_writer != null)
				{
					_writer.Dispose();
					_writer = null;
				}
			}
		}
	}
}
