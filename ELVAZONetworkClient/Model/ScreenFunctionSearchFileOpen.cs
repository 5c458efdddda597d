/*
 * A popup search function for opening a PC file, preset with a menu text and an icon.
 */
namespace ELVAZO.NetworkClient.Model
{
  public class ScreenFunctionSearchFileOpen : ScreenFunctionSearch
  {
    public ScreenFunctionSearchFileOpen()
    {
      IsPopup = true;
      Text = "PC-Datei öffnen...";
      Icon = ResourceIcon.GetResoure("21.ico");
    }
  }
}
