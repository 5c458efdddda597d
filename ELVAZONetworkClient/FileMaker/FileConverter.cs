/*
 * Turns a Windows-1252 text file into records for an ITargetFile. The first line is a header of
 * tab-separated groups of four values, and every line has its first four characters dropped before
 * parsing. ConvertFile cuts each line into fixed-width fields by header position and length, while
 * ConvertFileVariable splits it on tabs. Both call WriteHeader once, then WriteRecord for each
 * line with a counter starting at 1, then WriteEndOfFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ELVAZO.NetworkClient.FileMaker {
	public static class FileConverter {
		private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public static void ConvertFile(string sourceFile, ITargetFile targetFile) {
			var tab = '\t';

			using (var reader = new StreamReader(
					sourceFile, 
					Encoding.GetEncoding(1252))) {

				var header = reader.ReadLine();
				if(header != null) {
					// A header line shorter than four characters throws here.
					header = header.Substring(4);
					var headerInfos = ParseHeader(header);
					targetFile.WriteHeader(headerInfos);
					string line;
					var lineCounter = 0;
					try {
						while((line = reader.ReadLine()) != null) {
							var fieldList = new List<string>();
							lineCounter++;
							var sourceData = line.Substring(4).Replace(tab, ' ');
							// Position is 1-based. If the line ends inside a field, the length is
							// clipped: with 10 characters, Position 8 and Len 5, length becomes 10
							// - 8 + 1 = 3, giving the last three characters. A field starting past
							// the end gets a length of 0 or less and becomes an empty string.
							for(int headerIndex = 0; headerIndex < headerInfos.Count; headerIndex++) {
								int length = headerInfos[headerIndex].Len;
								if(sourceData.Length < headerInfos[headerIndex].Position - 1 + headerInfos[headerIndex].Len) {
									length = sourceData.Length - headerInfos[headerIndex].Position + 1;
								}
								if(length > 0) {
									fieldList.Add(sourceData.Substring(headerInfos[headerIndex].Position - 1, length));
								} else {
									fieldList.Add("");
								}
							}
							targetFile.WriteRecord(lineCounter, fieldList);
						}
						targetFile.WriteEndOfFile();
					} catch(Exception ex) {
						throw new ApplicationException(
							string.Format(System.Globalization.CultureInfo.CurrentCulture, 
								"Verarbeitung von Zeile {0} fehlgeschlagen.", lineCounter), ex);
					}
				} else {
					throw new ArgumentException("Ungültiger Header");
				}
			}
		}

		public static void ConvertFileVariable(string sourceFile, ITargetFile targetFile) {
			var tab = '\t';

			using(var reader = new StreamReader(
					sourceFile, 
					Encoding.GetEncoding(1252))) {

				var header = reader.ReadLine();
				if(header != null) {
					header = header.Substring(4);
					var headerInfos = ParseHeader(header);
					targetFile.WriteHeader(headerInfos);

					string line;
					var lineCounter = 0;

					// Unlike ConvertFile, failures here are not wrapped with a line number.
					while((line = reader.ReadLine()) != null) {
						var sourceData = line.Substring(4);
						// Tab-split columns map to headers by order; missing trailing columns are
						// padded with empty strings, extra columns (the line's trailing tab) are cut.
						var cols = sourceData.Split(tab).ToList();
						// With 3 headers and "a\tb", diff is 1, so one empty string is appended.
						var diff = headerInfos.Count - cols.Count;
						if(diff > 0) {
							cols.AddRange(Enumerable.Range(0, diff).Select(i => "").ToArray());
						} else if(diff < 0) {
							cols.RemoveRange(headerInfos.Count, -diff);
						}
						lineCounter++;
						targetFile.WriteRecord(lineCounter, cols.ToList());
					}
					targetFile.WriteEndOfFile();
				} else {
					throw new ArgumentException("Ungültiger Header");
				}
			}
		}

		public static List<HeaderInfo> ParseHeader(string header) {
			List<HeaderInfo> list = new List<HeaderInfo>();
			var infos = header.Split('\t');
			int index = 0;
			// Fields are read in groups of four and any leftover fields are ignored, so 9 fields
			// yield 2 entries. A non-numeric position or length makes Convert.ToInt32 throw.
			for(int i = 0; i <= infos.Length / 4 - 1; i++) {
				var headerInfo = new HeaderInfo();
				headerInfo.Position = Convert.ToInt32(infos[index]);
				headerInfo.Len = Convert.ToInt32(infos[index + 1]);
				headerInfo.Type = infos[index + 2];
				headerInfo.Title = infos[index + 3];
				list.Add(headerInfo);
				index += 4;
			}
			return list;
		}
	}
	/// <summary>
	/// One column description: a 1-based start Position, a width Len, and the Type and Title
	/// strings taken from the header.
	/// </summary>
	public class HeaderInfo {
		public int Position { get; set; }
		public int Len { get; set; }
		public string Type { get; set; }
		public string Title { get; set; }
	}
}
