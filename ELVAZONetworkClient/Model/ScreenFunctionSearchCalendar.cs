/*
 * A popup search function preset with a menu text and an icon, with AlternateActions switched on.
 */
namespace ELVAZO.NetworkClient.Model
{
  public class ScreenFunctionSearchCalendar : ScreenFunctionSearch
  {
    public ScreenFunctionSearchCalendar()
    {
      IsPopup = true;
      Text = "Kalender anzeigen...";
      Icon = ResourceIcon.GetResoure("12.ico"); //calendar
      AlternateActions = true;
    }
  }
}
