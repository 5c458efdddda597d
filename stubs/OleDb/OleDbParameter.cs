// Stand-in for System.Data.OleDb.OleDbParameter, OleDbParameterCollection and OleDbType (not in Mono): named values for the stand-in command, compared as text.
using System.Collections.Generic;

namespace System.Data.OleDb
{
  internal enum OleDbType
  {
    VarChar,
  }

  internal class OleDbParameter
  {
    public object Value { get; set; }
  }

  internal class OleDbParameterCollection
  {
    private readonly Dictionary<string, OleDbParameter> parameters = new Dictionary<string, OleDbParameter>(StringComparer.OrdinalIgnoreCase);

    public OleDbParameter Add(string parameterName, OleDbType oleDbType)
    {
      return parameters[parameterName] = new OleDbParameter();
    }

    public OleDbParameter this[string parameterName]
    {
      get { return parameters[parameterName]; }
    }
  }
}
