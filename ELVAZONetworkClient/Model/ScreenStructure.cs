/*
 * Describes one screen as a root element that can contain others. It holds the program, mask and
 * start time stamp, the presentation config, icons, policy settings, toggle rules, and flat lists
 * of its fields and images. The constructor creates every list member, so each starts empty rather
 * than null.
 */
using System.Collections.Generic;

namespace ELVAZO.NetworkClient.Model
{
  public class ScreenStructure : ScreenElement
  {
    public string ProgramName { get; set; }
    public string MaskName { get; set; }
    public string StartTimeStamp { get; set; }

    public override string Name
    {
      // Program "P", mask "M" and time stamp "T" give the name "P/M/T", built with the invariant
      // culture.
      get { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/{1}/{2}", ProgramName, MaskName, StartTimeStamp); }
    }

    public ConfigPresentationMask MaskPresentationConfig { get; set; }

    public List<ScreenField> FlatFieldList { get; private set; }

    public List<ScreenImage> FlatImageList { get; private set; }

    public bool CanClose { get; set; }

    public bool IsPopUp { get; set; }

    public string ProgramTitle { get; set; }

    public string StatusText { get; set; }

    public virtual ResourceIcon Icon { get; set; }

    public ResourceIcon CustomIcon { get; set; }

    public int? RequestedContainerSize { get; set; }

    public bool RestoreLastFocusedField { get; set; }

    public List<string> Policy { get; set; }

    public bool HasPolicy { get; set; }

    public bool PolicyApplied { get; set; }

    public ScreenField PolicyFocus { get; set; }

    public List<ToggleField> ToggleFields { get; private set; }


    public ScreenStructure()
    {
      this.Containable = true;
      this.FlatFieldList = new List<ScreenField>();
      this.FlatImageList = new List<ScreenImage>();
      this.ToggleFields = new List<ToggleField>();
      this.Policy = new List<string>();
    }
  }
}
