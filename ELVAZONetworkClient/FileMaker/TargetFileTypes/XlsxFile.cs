/*
 * Exports a list to an Excel workbook through COM interop. Init starts Excel and either opens the
 * existing target file, clearing or adding the sheet named after program and list variant, or
 * creates a new workbook. The sheet's Cells range is kept for writing. WriteHeader fills row 1,
 * WriteRecord fills the row after recnum, WriteEndOfFile saves and closes, and Dispose releases
 * the COM wrappers from the range up to the application.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.Office.Interop.Excel;

namespace ELVAZO.NetworkClient.FileMaker.TargetFileTypes
{
	internal class XlsxFile : ITargetFile, IDisposable
	{
		private Application _app = null;
		private Workbook _workbook = null;
		private Worksheet _worksheet = null;
		private Range _range = null;
		private string _programmName;
		private string _listenvariante;
		private string _targetFile;

		public void Init(string targetFile, string programmName, string listenvariante)
		{
			try
			{
				_app = (Application)Microsoft.VisualBasic.Interaction.CreateObject("Excel.Application");
			}
			catch (Exception ex)
			{
				throw new NotSupportedException("Auf dieser Arbeitsstation ist Microsoft Excel nicht installiert und es kann keine Ausgabe im XLSX Format erstellt werden.", ex);
			}

			_programmName = programmName;
			_listenvariante = listenvariante;
			_targetFile = targetFile;

			// Example: "ABC" with "@C" gives sheet ABC_@C; unlike the Access table name, @
			// variants keep the suffix.
			string propertyName = _programmName + "_" + listenvariante;

			Workbooks xlBooks = _app.Workbooks;
			try
			{
				if (File.Exists(_targetFile))
				{
					_workbook = xlBooks.Open(targetFile);
					Sheets workBookSheets = _workbook.Worksheets;

					try
					{
						bool found = false;
						foreach (Worksheet sheet in workBookSheets)
						{
							if (sheet.Name == propertyName)
							{
								_worksheet = sheet;
								// Clear removes the contents and formats of the reused sheet
								// before new data is written.
								_worksheet.Cells.Clear();
								((_Worksheet)_worksheet).Activate();
								found = true;
							}

							if (Marshal.IsComObject(sheet)) Marshal.ReleaseComObject(sheet);
							if (found)
							{
								break;
							}
						}

						if (_worksheet == null)
						{
							_worksheet = workBookSheets.Add();
							_worksheet.Name = propertyName;
						}
					}
					finally
					{
						if (Marshal.IsComObject(workBookSheets)) Marshal.ReleaseComObject(workBookSheets);
					}

					// Read again from ActiveSheet, which is either the sheet activated above or,
					// after Sheets.Add, the new one.
					_worksheet = _workbook.ActiveSheet;
				}
				else
				{
					_workbook = xlBooks.Add();

					_worksheet = _workbook.ActiveSheet;
					_worksheet.Name = propertyName;
				}
				_range = _worksheet.Cells;
			}
			finally
			{
				if (Marshal.IsComObject(xlBooks)) Marshal.ReleaseComObject(xlBooks);
			}
		}

		public void WriteHeader(List<HeaderInfo> lstColumnNames)
		{
			for (int i = 0; i < lstColumnNames.Count; ++i)
			{
				_range[1, i + 1] = lstColumnNames[i].Title;
			}
		}

		public void WriteRecord(int recnum, List<string> lstRowData)
		{
			for (int i = 0; i < lstRowData.Count; ++i)
			{
				// Row recnum + 1 keeps record 1 below the header. A value starting with = gets a
				// leading apostrophe so Excel stores it as text, not a formula; "=A1", for
				// example, stays the text "=A1".
				_range[recnum + 1, i + 1] = (lstRowData[i].StartsWith("=") ? "'" : "") + lstRowData[i];
			}
		}

		public void WriteEndOfFile()
		{
			// A new workbook has no path yet and must be saved under the target name.
			if (string.IsNullOrEmpty(_workbook.Path))
			{
				_workbook.SaveAs(_targetFile);
			}
			// Close(true) saves changes, which covers a workbook opened from the existing file.
			_workbook.Close(true);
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
				if (_range != null)
				{
					if (Marshal.IsComObject(_range)) Marshal.ReleaseComObject(_range);
					_range = null;
				}

				if (_worksheet != null)
				{
					if (Marshal.IsComObject(_worksheet)) Marshal.ReleaseComObject(_worksheet);
					_worksheet = null;
				}

				if (_workbook != null)
				{
					if (Marshal.IsComObject(_workbook)) Marshal.ReleaseComObject(_workbook);
					_workbook = null;
				}

				if (_app != null)
				{
					if (Marshal.IsComObject(_app)) Marshal.ReleaseComObject(_app);
					_app = null;
				}
			}
		}
	}
}
