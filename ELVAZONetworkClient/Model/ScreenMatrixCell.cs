/*
 * One value cell of a matrix, addressed by X, Y and Z, with its error state and display mode. Name
 * encodes the coordinates and parses them back. Data, OldData and Modified track changes: the
 * first change after a reset keeps the previous value, and setting Modified to false starts a new
 * baseline.
 */
using ELVAZO.NetworkClient.Model.Enums;
using System;
using System.Globalization;

namespace ELVAZO.NetworkClient.Model
{
  public class ScreenMatrixCell : ScreenElement
  {
    #region Fields

    private string data { get; set; }
    public string OldData { get; private set; }

    public FieldDisplayMode DisplayMode { get; set; }

    public int X
    {
      get;
      set;
    }

    public int Y
    {
      get;
      set;
    }

    public int Z
    {
      get;
      set;
    }

    public bool IsError
    {
      get;
      set;
    }

    public string ErrorText
    {
      get;
      set;
    }

    #endregion Fields

    #region Properties

    public override string Name
    {
      get
      {
        // Z=1, Y=2 and X=3 give "M_01_02_03"; values above 99 print with more digits.
        return string.Format("M_{0}_{1}_{2}", Z.ToString("00", NumberFormatInfo.InvariantInfo), Y.ToString("00", NumberFormatInfo.InvariantInfo), X.ToString("00", NumberFormatInfo.InvariantInfo));
      }
      set
      {
        // The first part is skipped. A name with fewer than four parts throws
        // IndexOutOfRangeException, and a non-numeric part throws FormatException.
        string[] parts = value.Split(new char[] { '_' });
        this.Z = Convert.ToInt32(parts[1], NumberFormatInfo.InvariantInfo);
        this.Y = Convert.ToInt32(parts[2], NumberFormatInfo.InvariantInfo);
        this.X = Convert.ToInt32(parts[3], NumberFormatInfo.InvariantInfo);
      }
    }

    public string Data
    {
      get
      {
        return data;
      }
      set
      {
        if (data != value)
        {
          if (OldData == null)
          {
            this.OldData = data;
          }
          data = value;
        }
      }
    }

    public Decimal? DataAsDecimal
    {
      get
      {
        Decimal val;
        // Returns null for null or for text that does not parse under the current culture.
        if (Decimal.TryParse(Data, out val))
        {
          return val;
        }
        return null;
      }
    }

    public bool Modified
    {
      get
      {
        if (OldData == null || OldData.Equals(data))
        {
          return false;
        }
        else
        {
          return true;
        }
      }
      set
      {
        if (!value)
        {
          this.OldData = null;
        }
      }
    }

    #endregion Properties
  }
}
