// Stand-in for System.Data.OleDb.OleDbConnection with the ACE provider (not in Mono): Excel workbooks through ExcelDataReader, Access files through Debian's mdbtools.
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using ExcelDataReader;

namespace System.Data.OleDb
{
  internal class OleDbConnection : IDisposable
  {
    internal const string AceProvider = "Microsoft.ACE.OLEDB.12.0";

    private readonly DbConnectionStringBuilder settings = new DbConnectionStringBuilder();
    private Dictionary<string, DataTable> sheets;

    public OleDbConnection(string connectionString)
    {
      settings.ConnectionString = connectionString;
    }

    private string DataSource
    {
      get { return (string)settings["Data Source"]; }
    }

    private string ExtendedProperties
    {
      get { return settings.ContainsKey("Extended Properties") ? (string)settings["Extended Properties"] : string.Empty; }
    }

    /// <summary>
    /// A workbook (Extended Properties "Excel ...") is read whole: one table per sheet, its columns
    /// named by row 1 with HDR=YES, else F1, F2, ...; every cell as text, as IMEX=1 gives it.
    /// </summary>
    public void Open()
    {
      // Only the ACE provider opens in this stub, while OLE DB accepts any registered provider.
      if (!AceProvider.Equals(settings["Provider"] as string, StringComparison.OrdinalIgnoreCase))
      {
        throw new InvalidOperationException("Der Provider '" + settings["Provider"] + "' ist nicht registriert.");
      }
      if (!File.Exists(DataSource))
      {
        throw new FileNotFoundException("Die Datei ist nicht vorhanden.", DataSource);
      }
      if (!ExtendedProperties.StartsWith("Excel", StringComparison.OrdinalIgnoreCase))
      {
        // A file that is not Excel is not read when opened here, so a bad Access file fails only
        // at the first mdbtools call.
        return;
      }

      var header = ExtendedProperties.Replace(" ", "").IndexOf("HDR=YES", StringComparison.OrdinalIgnoreCase) >= 0;
      sheets = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
      using (var stream = File.Open(DataSource, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      using (var excelReader = ExcelReaderFactory.CreateReader(stream))
      {
        do
        {
          var table = new DataTable(excelReader.Name);
          var firstRow = true;
          while (excelReader.Read())
          {
            var values = new object[excelReader.FieldCount];
            for (int i = 0; i < values.Length; i++)
            {
              values[i] = CellText(excelReader.GetValue(i));
            }
            if (firstRow)
            {
              for (int i = 0; i < values.Length; i++)
              {
                table.Columns.Add(header && values[i] is string ? (string)values[i] : "F" + (i + 1));
              }
              firstRow = false;
              if (header)
              {
                continue;
              }
            }
            table.Rows.Add(values);
          }
          sheets[excelReader.Name] = table;
        }
        while (excelReader.NextResult());
      }
    }

    private static object CellText(object cell)
    {
      if (cell == null)
      {
        return DBNull.Value;
      }
      if (cell is DateTime)
      {
        var date = (DateTime)cell;
        return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
      }
      return Convert.ToString(cell, CultureInfo.InvariantCulture);
    }

    public void Close()
    {
      sheets = null;
    }

    public void Dispose()
    {
      Close();
    }

    public OleDbCommand CreateCommand()
    {
      return new OleDbCommand(this);
    }

    public DataTable GetSchema(string collectionName)
    {
      var tables = new DataTable(collectionName);
      // In this stub the table list has only TABLE_NAME, while the OLE DB Tables schema also has
      // columns such as TABLE_TYPE.
      tables.Columns.Add("TABLE_NAME");
      if (sheets != null)
      {
        foreach (var sheetName in sheets.Keys)
        {
          tables.Rows.Add(sheetName + "$");
        }
      }
      else
      {
        foreach (var line in Mdbtools("mdb-tables", "-1", DataSource).Split('\n'))
        {
          if (line.Length > 0)
          {
            tables.Rows.Add(line);
          }
        }
      }
      return tables;
    }

    public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
    {
      // In this stub the schema Guid and the restrictions are ignored, so every call returns the
      // table list.
      return GetSchema("Tables");
    }

    /// <summary>
    /// A sheet ("Name$") of the workbook, or a table of the Access file exported by mdb-export: a
    /// quoted field is text, an unquoted empty field NULL.
    /// </summary>
    internal DataTable LoadTable(string tableName)
    {
      if (sheets != null)
      {
        DataTable sheet;
        if (!sheets.TryGetValue(tableName.TrimEnd('$'), out sheet))
        {
          throw new InvalidOperationException("Das Tabellenblatt '" + tableName + "' ist nicht vorhanden.");
        }
        return sheet;
      }

      var csv = Mdbtools("mdb-export", "-D", "%Y-%m-%d", "-T", "%Y-%m-%d %H:%M:%S", DataSource, tableName);
      var table = new DataTable(tableName);
      var row = new List<object>();
      var field = new StringBuilder();
      var quoted = false;
      var inQuotes = false;
      for (int i = 0; i < csv.Length; i++)
      {
        var c = csv[i];
        if (inQuotes)
        {
          if (c == '"' && i + 1 < csv.Length && csv[i + 1] == '"')
          {
            field.Append(c);
            i++;
          }
          else if (c == '"')
          {
            inQuotes = false;
          }
          else
          {
            field.Append(c);
          }
        }
        else if (c == '"')
        {
          inQuotes = quoted = true;
        }
        else if (c == ',' || c == '\n')
        {
          row.Add(quoted || field.Length > 0 ? (object)field.ToString() : DBNull.Value);
          field.Clear();
          quoted = false;
          if (c == '\n')
          {
            if (table.Columns.Count == 0)
            {
              row.ForEach(name => table.Columns.Add((string)name));
            }
            else
            {
              table.Rows.Add(row.ToArray());
            }
            row.Clear();
          }
        }
        else
        {
          field.Append(c);
        }
      }
      return table;
    }

    private static string Mdbtools(string program, params string[] arguments)
    {
      var startInfo = new ProcessStartInfo(program, "\"" + string.Join("\" \"", arguments) + "\"")
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        StandardOutputEncoding = Encoding.UTF8,
      };
      using (var process = Process.Start(startInfo))
      {
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
          throw new InvalidOperationException(program + ": " + error.Result);
        }
        return output;
      }
    }
  }
}
