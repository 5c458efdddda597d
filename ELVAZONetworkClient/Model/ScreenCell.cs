/*
 * Holds one cell of a list row as a list of text lines, with an optional effect, background color
 * and image. Text joins the lines with the platform newline, and FirstLine gives the first line or
 * an empty string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model
{
  [Serializable]
  public class ScreenCell
  {
    public List<string> Content { get; private set; }

    public ScreenCellEffect Effect { get; set; }

    private Color? backgroundColor = null;
    public Color? BackgroundColor { get => backgroundColor; set => backgroundColor = value; }

    public ResourceMultiSizeImage Image { get; set; }

    public ScreenCell()
    {
    }

    /// <summary>
    /// Each argument is split into lines after carriage returns are dropped, so ("a\r\nb", "c")
    /// gives the three lines a, b and c. FirstLine, HasMultilines and Text need Content, and only
    /// this constructor creates it.
    /// </summary>
    public ScreenCell(params string[] content)
    {
      Content = new List<string>();
      Content.AddRange(content.SelectMany(x => x.Replace("\r", "").Split('\n')));
    }

    public string FirstLine
    {
      get
      {
        if (Content.Count > 0)
        {
          return Content[0];
        }
        return "";
      }
    }

    public bool HasMultilines
    {
      get { return Content.Count > 1; }
    }

    public override string ToString()
    {
      return GetStripedContent();
    }

    private string GetStripedContent()
    {
      StringBuilder ret = new StringBuilder();
      for (int i = 0; i < Content.Count; i++)
      {
        ret.AppendLine("X");
      }
      return ret.ToString();
    }

    public string Text
    {
      get
      {
        return string.Join(Environment.NewLine, Content);
      }
    }
  }
}
