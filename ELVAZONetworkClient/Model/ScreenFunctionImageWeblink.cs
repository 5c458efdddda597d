/*
 * A popup screen function carrying a link, preset with a menu text and an icon from resources.
 */
namespace ELVAZO.NetworkClient.Model
{
  public class ScreenFunctionImageWeblink : ScreenFunction
  {
    public string Link { get; set; }

    public ScreenFunctionImageWeblink()
    {
      this.IsPopup = true;
      this.Text = "Weblink öffnen...";
      this.Icon = ResourceIcon.GetResoure("7.ico"); //weblink
    }
  }
}
