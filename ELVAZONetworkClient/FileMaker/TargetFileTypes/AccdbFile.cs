/*
 * Exports a list into a new Access database, using AccessApplication to run SQL. Init deletes any
 * existing target file and creates the database. WriteHeader issues CREATE TABLE and keeps the
 * field list in _sqlFieldName, WriteRecord issues one INSERT per row with that list, and
 * WriteEndOfFile closes the database. The calls must come in that order, since each depends on
 * state left by the one before.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace ELVAZO.NetworkClient.FileMaker.TargetFileTypes
{
	public class AccdbFile : ITargetFile, IDisposable
	{
		private AccessApplication _app = null;
		private string _programmName;
		private string _listenvariante;
		private string _tableName;
		private string _targetFile;

		private string _sqlFieldName;

		public void Init(string targetFile, string programmName, string listenvariante)
		{
			_app = new AccessApplication();
			_programmName = programmName;
			_listenvariante = listenvariante;

            // Example: "ABC" with "01" gives table ABC_01, while a variant starting with @, such
            // as "@C", gives ABC.
            _tableName = _programmName + (_listenvariante.StartsWith("@") ? "" : "_" + _listenvariante);
			_targetFile = targetFile;

			if (File.Exists(targetFile))
			{
				File.Delete(targetFile);
			}

			_app.NewCurrentDatabase(targetFile, AccessApplication.AcNewDatabaseFormat.acNewDatabaseFormatAccess2007);
		}

		public void WriteHeader(List<HeaderInfo> lstColumnNames)
		{
			string strColumns = "";
			// Type "A" maps to Text. Other types map to Integer when Len is at most 3, to Long
			// when the type is "S", and otherwise to Currency, e.g. type "N" with Len 9.
			for (int i = 0; i < lstColumnNames.Count; ++i)
			{
				if (lstColumnNames[i].Type == "A")
				{
					strColumns += CreateValidFieldName(lstColumnNames[i].Title, i) + " Text , ";
				}
				else
				{
					if (lstColumnNames[i].Len <= 3)
					{
						strColumns += CreateValidFieldName(lstColumnNames[i].Title, i) + " Integer , ";
					}
					else
					{
						if (lstColumnNames[i].Type == "S")
						{
							strColumns += CreateValidFieldName(lstColumnNames[i].Title, i) + " Long , ";
						}
						else
						{
							strColumns += CreateValidFieldName(lstColumnNames[i].Title, i) + " Currency , ";
						}
					}
				}
				_sqlFieldName += CreateValidFieldName(lstColumnNames[i].Title, i) + " , ";
            }

            // Cuts the trailing " , " (three characters); an empty column list throws here.
            _sqlFieldName = _sqlFieldName.Substring(0, _sqlFieldName.Length - 3);
            strColumns = strColumns.Substring(0, strColumns.Length - 3);

            _app.RunSQL(string.Format("CREATE TABLE " + _tableName + " (" + strColumns + ")"));
		}

		public void WriteRecord(int recnum, List<string> lstRowData)
		{
			string strRowData = "";
			for (int i = 0; i < lstRowData.Count; ++i)
			{
				// Double quotes inside a value are removed and every value is sent as a quoted
				// literal, so Ab"c becomes "Abc"; Access converts it to the column type.
				strRowData += '"' + lstRowData[i].Replace("\"", "") + "\" , ";
			}
			strRowData = strRowData.Substring(0, strRowData.Length - 3);

			_app.RunSQL(string.Format("INSERT INTO " + _tableName + " ( " + _sqlFieldName + " ) VALUES ( " + strRowData + " ) "));
		}

		public void WriteEndOfFile()
		{
            _app.CloseCurrentDatabase();
		}

		private string CreateValidFieldName(string fieldName, int seq)
		{
			// The 1-based position prefix keeps names distinct and non-empty: "Kunden-Nr." at
			// index 0 becomes [F1_KundenNr], and an empty title at index 2 becomes [F3_].
			++seq;
			char[] charsToRemove = new char[] { ' ', '.', ':', ',', '!', '?', '/', '\\', '-', '[', ']', '`' };
			foreach (char c in charsToRemove)
			{
				fieldName = fieldName.Replace(c.ToString(), "");
			}
			fieldName = new string(fieldName.Where(ch => !char.IsControl(ch) && !char.IsWhiteSpace(ch)).ToArray());
			return "[F" + seq + "_" + fieldName + "]";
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
				if (_app != null)
				{
					_app.Dispose();
					_app = null;
				}
			}
		}
	}
}
