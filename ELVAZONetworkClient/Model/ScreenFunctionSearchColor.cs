/*
 * A popup search function preset with its menu text and an icon.
 */
namespace ELVAZO.NetworkClient.Model
{
  public class ScreenFunctionSearchColor : ScreenFunctionSearch
  {
    public ScreenFunctionSearchColor()
    {
      IsPopup = true;
      Text = "Farbe auswählen...";
      Icon = ResourceIcon.GetResoure("55.ico");
    }
  }
}
