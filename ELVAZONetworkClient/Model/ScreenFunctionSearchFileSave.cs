/*
 * A popup search function for saving a PC file, preset with a menu text and an icon from
 * resources.
 */
using ELVAZO;

namespace ELVAZO.NetworkClient.Model
{
  public class ScreenFunctionSearchFileSave : ScreenFunctionSearch
  {
    public ScreenFunctionSearchFileSave()
    {
      IsPopup = true;
      Text = "PC-Datei speichern...";
      Icon = ResourceIcon.GetResoure("5.ico");
    }
  }
}
