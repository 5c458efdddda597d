/*
 * One matrix axis: its list of titles, created empty, and a flag for whether the axis is
 * totalized.
 */
using System.Collections.Generic;

namespace ELVAZO.NetworkClient.Model
{
  public class ScreenMatrixAxis : ScreenElement
  {
    public List<string> Titles { get; set; }

    public bool Totalized { get; set; }

    public ScreenMatrixAxis()
    {
      Titles = new List<string>();
    }
  }
}
