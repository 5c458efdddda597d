// Stand-in for System.Data.OleDb.OleDbDataReader (not in Mono): reads the rows of a table the stand-in connection loaded.
namespace System.Data.OleDb
{
  internal class OleDbDataReader
  {
    private readonly DataTable table;
    private int row = -1;

    internal OleDbDataReader(DataTable table)
    {
      this.table = table;
    }

    public bool IsClosed { get; private set; }

    public int FieldCount
    {
      get { return table.Columns.Count; }
    }

    public object this[int ordinal]
    {
      get { return GetValue(ordinal); }
    }

    public bool Read()
    {
      return ++row < table.Rows.Count;
    }

    public string GetName(int ordinal)
    {
      return table.Columns[ordinal].ColumnName;
    }

    public object GetValue(int ordinal)
    {
      return table.Rows[row][ordinal];
    }

    public string GetString(int ordinal)
    {
      return (string)GetValue(ordinal);
    }

    public bool IsDBNull(int ordinal)
    {
      return GetValue(ordinal) is DBNull;
    }

    public void Close()
    {
      // This stub only sets IsClosed; unlike the OleDb reader, which throws, Read still works
      // after Close.
      IsClosed = true;
    }
  }
}
