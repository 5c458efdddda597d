using System;
using System.Globalization;

namespace ELVAZO.NetworkClient.GalsaVan
{
  public static class DecimalExtender
  {
    /// <summary>
    /// Host number field: the value with implied decimals, right-aligned in exactly length
    /// characters, a minus sign in front when negative. Example: 1234.5 with 2 decimals and length
    /// 8 gives "  123450". A value that does not fit throws.
    /// </summary>
    public static string ToDDXPField(this decimal value, int decimals, int length)
    {
      var digits = (value * (decimal)Math.Pow(10, decimals)).ToString("0", CultureInfo.InvariantCulture);
      if (digits.Length > length)
      {
        throw new OverflowException(string.Format(CultureInfo.CurrentUICulture, "Der Wert {0} hat in {1} Stellen keinen Platz.", value, length));
      }
      return digits.PadLeft(length);
    }
  }
}
