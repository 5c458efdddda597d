/*
 * Models one input field of a screen: its value, its display and validation settings, and change
 * tracking. The first change after a reset stores the previous value in OldData, Modified compares
 * that value with the current one, and setting Modified to false starts a new baseline.
 * DefaultValue is served through the Data getter only while IsEmpty reports the field as empty.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Drawing;
using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model
{
  public class ScreenField : ScreenElement
  {
    private string data { get; set; }
    public string OldData { get; private set; }
    public bool UploadFieldIfChanged { get; set; }
    public string Description { get; set; }
    public FieldDisplayMode DisplayMode { get; set; }
    public DataType DataType { get; set; }
    public bool Hidden { get; set; }
    public bool Password { get; set; }
    public bool Invisible { get; set; }
    public FieldFontType FontType { get; set; }
    public FieldFontSize FontSize { get; set; }
    public bool DisplayTitle { get; set; }
    public bool CouldDisplayTitle { get; set; }
    public decimal Length { get; set; }
    public int DisplayLength { get; set; }
    public bool IsError { get; set; }
    public string ErrorText { get; set; }
    public string TipText { get; set; }
    public Color? ColorBackground { get; set; }
    public short LineCount { get; set; }
    public List<ScreenFieldValue> Values { get; private set; }
    public bool CanEnterText { get; set; }
    public bool WordWrapDisabled { get; set; }
    public string CssUrl { get; set; }
    public bool DisableManualFontStyling { get; set; }
    public bool AutomaticEnter { get; set; }

    public bool Uppercase { get; set; }
    public bool LeadingZeros { get; set; }
    public bool MustBeAnInteger { get; set; }
    public string RangeLow { get; set; }
    public string RangeHigh { get; set; }
    public short Increment { get; set; }
    public string SearchProgram { get; set; }
    public bool HasPolicy { get; set; }
    public bool MustModify { get; set; }
    public bool MustVisit { get; set; }
    public bool MustBlank { get; set; }
    public bool MustNotBlank { get; set; }
    public bool SelectText { get; set; }
    public string InfoBox { get; set; }
    public Color? ColorField { get; set; }
    public Color? ColorText { get; set; }
    public Color? ColorTitle { get; set; }
    public string DefaultValue { get; set; }

    public ScreenField()
    {
      this.Values = new List<ScreenFieldValue>();
    }

    public string Data
    {
      get
      {
        // The default is returned once and then cleared, and it is not written into data, so a
        // second read of an empty field returns the empty value.
        if (IsEmpty() == true && !string.IsNullOrEmpty(DefaultValue))
        {
          // Default value
          string ret = DefaultValue;
          DefaultValue = "";
          return ret;
        }
        else
        {
          return data;
        }
      }
      set
      {
        if (data != value)
        {
          // Only the first change since the last reset keeps the old value. If that value was
          // null, OldData stays null and Modified reports false until a later change.
          if (OldData == null)
          {
            this.OldData = data;
          }
          data = value;
        }
      }
    }

    public bool Modified
    {
      get
      {
        // Changing "A" to "B" and back to "A" leaves OldData "A" equal to data, so the field
        // counts as unmodified.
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
        // Setting true has no effect.
        if (!value)
        {
          this.OldData = null;
        }
      }
    }

    public int LengthInChars
    {
      get
      {
        // Ten times the fractional part picks the branch. Length 7.2 gives 2 and returns 7 by
        // truncation, while Length 7 gives 0 and returns Convert.ToInt32(7) = 7.
        int decCount = Convert.ToInt32((Length - decimal.Truncate(Length)) * 10, System.Globalization.NumberFormatInfo.InvariantInfo);
        if (decCount > 0)
        {
          return (int)decimal.Truncate(Length);
        }
        else
        {
          return Convert.ToInt32(Length, System.Globalization.NumberFormatInfo.InvariantInfo);
        }
      }
      set
      {
        Length = value;
      }
    }


    public bool IsEmpty()
    {
      if (DataType == DataType.Numeric)
      {
        decimal val;
        bool isNumeric = decimal.TryParse(data, out val);
        // For numeric fields, a zero value such as "0.00" or text that does not parse under the
        // current culture counts as empty.
        if (val == decimal.Zero | !isNumeric)
        {
          return true;
        }
      }
      return string.IsNullOrEmpty(data);
    }
  }


}
