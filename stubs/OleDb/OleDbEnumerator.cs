// Stand-in for System.Data.OleDb.OleDbEnumerator and OleDbSchemaGuid (not in Mono): lists the stand-in's ACE provider.
namespace System.Data.OleDb
{
  internal static class OleDbEnumerator
  {
    public static OleDbDataReader GetRootEnumerator()
    {
      var providers = new DataTable();
      providers.Columns.Add("SOURCES_NAME");
      providers.Rows.Add(OleDbConnection.AceProvider);
      return new OleDbDataReader(providers);
    }
  }

  internal static class OleDbSchemaGuid
  {
    public static readonly Guid Tables = Guid.NewGuid();
  }
}
