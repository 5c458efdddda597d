/*
 * Describes one field of a layout section: its columns in a record line and how its values are
 * formatted.
 */
using System.Globalization;

namespace ELVAZO.NetworkClient.GalsaVan
{
  class ElvazoPlusLayoutField
  {
    public string Name { get; set; }

    public int Start { get; set; }

    public int End { get; set; }

    public ElvazoPlusLayoutFieldType Type { get; set; }

    public int Decimals { get; set; }

    /// <summary>
    /// Start and End are inclusive, so 5 to 8 gives 4.
    /// </summary>
    public int Length { get { return End - Start + 1; } }

    public override string ToString()
    {
      return string.Format(System.Globalization.CultureInfo.CurrentUICulture, "{0} - {1}, Position {2}, Länge {3}", Name, Type, Start, End - Start + 1);
    }
  }
}
