using System;
using System.Data.OleDb;

namespace ELVAZO.NetworkClient.GalsaVan
{
  public static class MsExcelToXmlConverter
  {
    /// <summary>
    /// 1-based: 1 gives A, 26 gives Z, 27 gives AA. Zero or less gives an empty string.
    /// </summary>
    private static string ColumnIndexToColumnLetter(int colIndex)
    {
      int div = colIndex;
      string colLetter = String.Empty;
      int mod = 0;

      while (div > 0)
      {
        mod = (div - 1) % 26;
        colLetter = (char)(65 + mod) + colLetter;
        div = (int)((div - mod) / 26);
      }
      return colLetter;
    }
  }
}
