/*
 * Writes fixed-width records with no header line; text columns go through
 * StringExtender.PadExactRight and all others through PadExactLeft, each with the column's Len.
 * The list variant given to Init sets the layout. "@C" trims trailing whitespace and ends each
 * record with a line break, "@E" trims but writes records back to back, and any other value does
 * neither.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ELVAZO.NetworkClient.FileMaker.TargetFileTypes
{
	public class DatFile : ITargetFile, IDisposable
	{
		private string _targetFile;


		private TextWriter _writer = null;
		private bool writeNewLine { get; set; }
		private bool rightTrim { get; set; }

		private List<HeaderInfo> lstColumnNames;

		public void Init(string targetFile, string programmName, string listenvariante)
		{
			if (listenvariante == "@C")
			{
				writeNewLine = true;
				rightTrim = true;
			}
			else if (listenvariante == "@E")
			{
				rightTrim = true;
			}

			_writer = new StreamWriter(targetFile, false, Encoding.GetEncoding(1252));

			_targetFile = targetFile;
		}

		public void WriteHeader(List<HeaderInfo> lstColumnNames)
		{
			// Writes nothing; it only stores the columns that WriteRecord needs.
			this.lstColumnNames = lstColumnNames;
		}

		public void WriteRecord(int recnum, List<string> lstRowData)
		{
			StringBuilder builder = new StringBuilder();

			for (int i = 0; i < lstRowData.Count; ++i)
			{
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

			string record = builder.ToString();

			if (rightTrim)
			{
				// Removes all trailing whitespace of the whole record, so blank trailing fields
				// vanish together with the last field's padding.
				record = record.TrimEnd();
			}

			if (writeNewLine)
			{
				_writer.WriteLine(record);
			}
			else
			{
				_writer.Write(record);
			}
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
