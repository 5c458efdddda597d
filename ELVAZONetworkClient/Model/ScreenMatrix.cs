/*
 * Describes a data matrix of three axes with its cells, description, data type and field length.
 * The constructor creates the cell list and all three axes, so none of them is null at the start.
 * LengthInChars reads the whole-character count from Length.
 */
using ELVAZO.NetworkClient.Model.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ELVAZO.NetworkClient.Model
{
  public class ScreenMatrix : ScreenElement
  {
    #region Properties

    public string Description { get; set; }

    public DataType DataType { get; set; }

    public ScreenMatrixAxis AxisX { get; set; }

    public ScreenMatrixAxis AxisY { get; set; }

    public ScreenMatrixAxis AxisZ { get; set; }

    public List<ScreenMatrixCell> Cells { get; set; }

    public decimal Length { get; set; }

    public int LengthInChars
    {
      get
      {
        // Length 9.2 gives a decimal digit of 2 and returns 9 by truncation, while Length 9 gives
        // 0 and returns 9 through Convert.ToInt32.
        int decCount = Convert.ToInt32((Length - decimal.Truncate(Length)) * 10, NumberFormatInfo.InvariantInfo);
        if (decCount > 0)
        {
          return (int)decimal.Truncate(Length);
        }
        else
        {
          return Convert.ToInt32(Length, NumberFormatInfo.InvariantInfo);
        }
      }
      set
      {
        Length = value;
      }
    }

    #endregion Properties

    public ScreenMatrix()
    {
      this.Cells = new List<ScreenMatrixCell>();
      AxisX = new ScreenMatrixAxis();
      AxisY = new ScreenMatrixAxis();
      AxisZ = new ScreenMatrixAxis();
    }
  }
}
