/*
 * A screen element that can contain other elements, as its constructor sets.
 */
namespace ELVAZO.NetworkClient.Model
{
  public class ScreenFrame : ScreenElement
  {
    public ScreenFrame()
    {
      this.Containable = true;
    }
  }
}
