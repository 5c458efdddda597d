/*
 * A rule that ties a source field's value to a target element. CheckValue tests a value against
 * the Values list according to Mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ELVAZO.NetworkClient.Model
{
  public class ToggleField
  {
    public ScreenField SourceField { get; set; }

    public ScreenElement TargetElement { get; set; }

    public char Mode { get; set; }

    public List<string> Values { get; private set; }

    public ToggleField()
    {
      this.Values = new List<string>();
    }

    /// <summary>
    /// Mode '+' is true when the value equals an entry, and '-' is true when it equals none; any
    /// other mode throws ArgumentOutOfRangeException. With an empty list, '+' gives false and '-'
    /// gives true.
    /// </summary>
    public bool CheckValue(string value)
    {
      if (this.Mode == '+')
      {
        return CheckValuePositiv(value);
      }
      else if (this.Mode == '-')
      {
        return CheckValueNegativ(value);
      }
      else
        throw new ArgumentOutOfRangeException(string.Format(CultureInfo.CurrentCulture, "Invalid Toggle Mode {0}", this.Mode));
    }

    private bool CheckValuePositiv(string value)
    {
      foreach (string s in this.Values)
      {
        // The comparison is exact and case-sensitive.
        if (s == value)
          return true;
      }
      return false;
    }

    private bool CheckValueNegativ(string value)
    {
      bool noneEqual = true;
      foreach (string s in this.Values)
      {
        noneEqual &= s != value;
      }
      return noneEqual;
    }

  }
}
