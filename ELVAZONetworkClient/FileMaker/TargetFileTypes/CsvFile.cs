/*
 * Writes a delimited text file in code page 1252, overwriting any existing file. WriteHeader
 * writes quoted titles and keeps the column list, which WriteRecord needs to choose, field by
 * field, between quoted text and a reformatted number. WriteEndOfFile flushes and closes.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ELVAZO.NetworkClient.FileMaker.TargetFileTypes
{
	public class CsvFile : ITargetFile, IDisposable
	{
		private TextWriter _writer = null;
		private List<HeaderInfo> lstColumnNames;
		/// <summary>
		/// Used between fields in both header and records and to decide whether a number needs
		/// quoting, so change it before WriteHeader.
		/// </summary>
		public char Delimiter { get; set; } = ';';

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
				// Double quotes in titles become apostrophes so they cannot end the quoted field.
				builder.Append("\"" + lstColumnNames[i].Title.Replace('"', '\'') + "\"");
				if (i < lstColumnNames.Count - 1)
				{
					builder.Append(this.Delimiter);
				}
			}
			_writer.WriteLine(builder);
		}

		public void WriteRecord(int recnum, List<string> lstRowData)
		{
			StringBuilder builder = new StringBuilder();

			for (int i = 0; i < lstRowData.Count; ++i)
			{
				// Columns are matched by position; a row longer than the header list throws
				// ArgumentOutOfRangeException.
				switch (lstColumnNames[i].Type)
				{
					case "A":
						// Text keeps its leading blanks but loses its trailing ones.
						builder.Append('"' + lstRowData[i].Replace('"', '\'').TrimEnd() + '"');
						break;
					default:
						// Apostrophes are removed, the value is parsed with the invariant culture
						// and written in the current culture. For example, "1'234.5" becomes
						// "1234,5" under a German culture. A value holding the delimiter is quoted.
						// A blank value gives an empty field, and non-numeric text throws.
						string s = lstRowData[i].Replace("'", "").Trim();
						if (s.Length > 0)
						{
							decimal n = Convert.ToDecimal(s, System.Globalization.CultureInfo.InvariantCulture);
							string v = n.ToString(System.Globalization.CultureInfo.CurrentCulture);
							builder.Append(v.IndexOf(this.Delimiter) < 0 ? v : '"' + v + '"');
						}
						break;
				}
				// No delimiter follows the last field.
				if (i < lstRowData.Count - 1)
				{
					builder.Append(this.Delimiter);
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
