/*
 * A screen element that adds only the kind of chart to draw.
 */
using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model
{
  public class ScreenChart : ScreenElement
  {
    public ChartType ChartType { get; set; }
  }
}
