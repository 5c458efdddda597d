using System.Collections.Generic;

namespace ELVAZO.NetworkClient.Model
{
  /// <summary>
  /// A grid of Rows x Columns cells on which fields are placed (designer).
  /// </summary>
  public class ScreenCanvas : ScreenElement
  {
    public int Rows { get; set; }

    public int Columns { get; set; }

    public bool Editable { get; set; }

    public List<ScreenCanvasField> Fields { get; private set; }

    public ScreenCanvas()
    {
      this.Fields = new List<ScreenCanvasField>();
    }
  }
}
