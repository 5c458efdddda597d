/*
 * Writes a list as a framed text table. WriteHeader builds a separator line of + and - from the
 * column widths and writes it above and below a header row, each WriteRecord writes a row framed
 * by |, and WriteEndOfFile writes the separator once more before closing. Text columns go through
 * PadExactRight and others through PadExactLeft with the column's Len, so header and rows share
 * widths with the separator. WriteHeader must come first, because rows need the stored columns.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ELVAZO.NetworkClient.FileMaker.TargetFileTypes
{
	public class PrnFile : ITargetFile, IDisposable
	{
		private TextWriter _writer = null;
		/// <summary>
		/// Stays empty until WriteHeader, so WriteEndOfFile without a header writes an empty line.
		/// </summary>
		private string separatorLine = string.Empty;
		private List<HeaderInfo> lstColumnNames;

		public void Init(string targetFile, string programmName, string listenvariante)
		{
			_writer = new StreamWriter(targetFile, false, Encoding.GetEncoding(1252));
		}

		public void WriteHeader(List<HeaderInfo> lstColumnNames)
		{
			this.lstColumnNames = lstColumnNames;
			CreateSeparatorLine(lstColumnNames);

			StringBuilder headbuilder = new StringBuilder();
			for (int i = 0; i < lstColumnNames.Count; ++i)
			{
				// The blank title is written back into the caller's HeaderInfo object.
				if (string.IsNullOrEmpty(lstColumnNames[i].Title))
				{
					lstColumnNames[i].Title = " ";
				}

				// A leading | opens the row and each column is followed by |, matching the +
				// positions in the separator.
				if (i == 0)
				{
					headbuilder.Append('|');
				}
				switch (lstColumnNames[i].Type)
				{
					case "A":
						//format for character fields.
						headbuilder.Append(StringExtender.PadExactRight(lstColumnNames[i].Title, lstColumnNames[i].Len));
						break;

					default:
						headbuilder.Append(StringExtender.PadExactLeft(lstColumnNames[i].Title, lstColumnNames[i].Len));
						break;
				}
				headbuilder.Append('|');
			}
			_writer.WriteLine(separatorLine);
			_writer.WriteLine(headbuilder);
			_writer.WriteLine(separatorLine);
		}

		public void WriteRecord(int recnum, List<string> lstRowData)
		{
			StringBuilder builder = new StringBuilder();

			for (int i = 0; i < lstRowData.Count; ++i)
			{
				if (i == 0)
				{
					builder.Append('|');
				}
				switch (lstColumnNames[i].Type)
				{
					case "A":
						//format for character fields.
						builder.Append(StringExtender.PadExactRight(lstRowData[i], lstColumnNames[i].Len));
						break;
					default:
						//format for short/numeric fields.
						builder.Append(StringExtender.PadExactLeft(lstRowData[i], lstColumnNames[i].Len));
						break;
				}
				builder.Append('|');
			}
			_writer.WriteLine(builder);
		}

		public void WriteEndOfFile()
		{
			_writer.WriteLine(separatorLine);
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

		/// <summary>
		/// Creates the separator line of + and - characters for the .prn output.
		/// </summary>
		/// <param name="lstColumnNames"></param>
		private void CreateSeparatorLine(List<HeaderInfo> lstColumnNames)
		{
			StringBuilder sBuild = new StringBuilder("+");
			foreach (HeaderInfo hi in lstColumnNames)
			{
				// Example: widths 3 and 5 give "+---+-----+"; a negative Len throws
				// ArgumentOutOfRangeException.
				sBuild.Append('-', hi.Len);
				sBuild.Append('+');
			}

			this.separatorLine = sBuild.ToString();
		}
	}
}
