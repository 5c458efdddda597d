/*
 * A containable screen element with an optional icon.
 */
namespace ELVAZO.NetworkClient.Model
{
  public class ScreenPages : ScreenElement
  {
    public ResourceIcon Icon { get; set; }


    public ScreenPages()
    {
      this.Containable = true;
    }
  }
}
