/*
 * Maps an export type name, ignoring case, to a new ITargetFile. "CSV" and "CSVC" give the same
 * CSV writer with a semicolon or a comma delimiter. Any other name throws NotSupportedException,
 * and a null name fails at ToUpperInvariant.
 */
using System;
using ELVAZO.NetworkClient.FileMaker.TargetFileTypes;

namespace ELVAZO.NetworkClient.FileMaker {
	public static class TargetFileFactory {
		public static ITargetFile GetInstance(string fileType) {
			switch(fileType.ToUpperInvariant()) {
				case "CSV":
					return new CsvFile { Delimiter = ';' };
				case "CSVC":
					return new CsvFile { Delimiter = ',' };
				case "XML":
					return new XmlFile();
				case "TXT":
					return new TxtFile();
				case "PRN":
					return new PrnFile();
				case "ACCDB":
					return new AccdbFile();
				case "XLSX":
					return new XlsxFile();
				case "DAT":
					return new DatFile();
				default:
					throw new NotSupportedException("Unbekannter Exporttyp '" + fileType + "'");
			}
		}
	}
}
