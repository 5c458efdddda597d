/*
 * Writes an export as XML through one XmlWriter that stays open across calls. Init must come
 * first: it creates the file and opens the root element "Liste" with the program and list variant.
 * WriteHeader and WriteRecord add elements inside that root. WriteEndOfFile closes the root and
 * the writer, and Dispose releases a writer that is still held.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ELVAZO.NetworkClient.FileMaker.TargetFileTypes
{
	/// <summary>
	/// Plain XML: the column titles, then one element per record with one value per column.
	/// </summary>
	public class XmlFile : ITargetFile, IDisposable
	{
		private XmlWriter _writer = null;

		public void Init(string targetFile, string programmName, string listenvariante)
		{
			// new UTF8Encoding(false) writes UTF-8 without a byte order mark.
			_writer = XmlWriter.Create(targetFile, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) });
			_writer.WriteStartElement("Liste");
			_writer.WriteAttributeString("Programm", programmName);
			_writer.WriteAttributeString("Listenvariante", listenvariante);
		}

		public void WriteHeader(List<HeaderInfo> lstColumnNames)
		{
			_writer.WriteStartElement("Kopf");
			foreach (HeaderInfo column in lstColumnNames)
			{
				_writer.WriteElementString("Titel", column.Title);
			}
			_writer.WriteEndElement();
		}

		public void WriteRecord(int recnum, List<string> lstRowData)
		{
			_writer.WriteStartElement("Satz");
			foreach (string value in lstRowData)
			{
				// Values are trimmed, so fixed-width host fields lose their padding spaces.
				_writer.WriteElementString("Wert", value.Trim());
			}
			_writer.WriteEndElement();
		}

		public void WriteEndOfFile()
		{
			// Ends the root "Liste" opened in Init; Close flushes the document to the file.
			_writer.WriteEndElement();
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
