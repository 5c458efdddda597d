/*
 * Content of a message box: title, type, buttons, text, heading line, link and extra info.
 */
using System;
using ELVAZO.NetworkClient.Model.Enums;
using System.Text.RegularExpressions;

namespace ELVAZO.NetworkClient.Model
{
  public class ScreenMessage
  {
    public string Title { get; set; }
    public MessageType MessageType { get; set; }
    public MessageButtons Buttons { get; set; }

    private string text = null;
    public string Text { 
      get
      {
        return text;
      }
      set
      {
        if (value != null)
        {
          // Each <BR>, in any letter case, becomes Environment.NewLine, so "a<br>b" turns into two
          // lines; null is stored as it is.
          text = Regex.Replace(value, @"<BR>", Environment.NewLine, RegexOptions.IgnoreCase);
        }
        else
        {
          text = value;
        }
      }
    }
    public string HeadingLine { get; set; }
    public string Link { get; set; }
    public string MoreInfo { get; set; }
  }
}
