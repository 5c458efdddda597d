/*
 * A screen element type that adds no members of its own.
 */
namespace ELVAZO.NetworkClient.Model
{
  public class ScreenNotebook : ScreenElement
  {
  }
}
