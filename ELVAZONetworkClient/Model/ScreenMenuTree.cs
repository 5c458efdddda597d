/*
 * A screen element holding a menu file, placed at the bottom anchor by default.
 */
namespace ELVAZO.NetworkClient.Model
{
  public class ScreenMenuTree : ScreenElement
  {
    public Menufile Menufile { get; set; }

    public ScreenMenuTree()
    {
      this.Position = new Position(Enums.ScreenAnchor.Bottom);
    }
  }
}
