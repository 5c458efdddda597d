// Stand-in for System.Data.OleDb.OleDbCommand (not in Mono): runs "SELECT * FROM [table]", optionally "WHERE column=@parameter", on the stand-in connection.
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
  internal class OleDbCommand
  {
    /// <summary>
    /// Only this one query form runs in this stub, and any other text throws, where OLE DB passes
    /// the text on to the provider.
    /// </summary>
    private static readonly Regex Select = new Regex(@"^\s*SELECT \* FROM \[(?<table>(?:[^\]]|\]\])+)\](?:\s+WHERE\s+(?<column>\w+)\s*=\s*(?<parameter>@\w+))?\s*$", RegexOptions.IgnoreCase);

    private readonly OleDbConnection connection;

    internal OleDbCommand(OleDbConnection connection)
    {
      this.connection = connection;
      Parameters = new OleDbParameterCollection();
    }

    public string CommandText { get; set; }

    public OleDbParameterCollection Parameters { get; private set; }

    public OleDbDataReader ExecuteReader()
    {
      var match = Select.Match(CommandText);
      if (!match.Success)
      {
        throw new InvalidOperationException("Nicht unterstützte Abfrage: " + CommandText);
      }

      var table = connection.LoadTable(match.Groups["table"].Value.Replace("]]", "]"));
      if (match.Groups["column"].Success)
      {
        var column = match.Groups["column"].Value;
        var value = Convert.ToString(Parameters[match.Groups["parameter"].Value].Value, CultureInfo.InvariantCulture);
        var filtered = table.Clone();
        foreach (DataRow row in table.Rows)
        {
          if (value == Convert.ToString(row[column], CultureInfo.InvariantCulture))
          {
            filtered.ImportRow(row);
          }
        }
        table = filtered;
      }
      return new OleDbDataReader(table);
    }
  }
}
