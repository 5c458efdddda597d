/*
 * A screen element holding an image and a size; IfsImage is true only when Size is above zero.
 */
namespace ELVAZO.NetworkClient.Model
{
  public class ScreenImage : ScreenElement
  {
    public int Size { get; set; }



    public ResourceMultiSizeImage Image { get; set; }

    public bool IfsImage
    {
      get
      {
        return Size > 0;
      }
    }
  }
}
