/*
 * Describes one list column: wide and small header texts, alignment, width, an optional
 * alternative color and the data type. ToString gives the wide header, which may be null.
 */
using System.Drawing;
using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model
{
  public class ScreenColumn
  {
    public string TextWide { get; set; }
    public string TextSmall { get; set; }
    public ScreenColumnAlignment Alignment { get; set; }
    public int Width { get; set; }
    public Color? AlternativeColor { get; set; }
    public DataType DataType { get; set; }

    public override string ToString()
    {
      return this.TextWide;
    }
  }
}
