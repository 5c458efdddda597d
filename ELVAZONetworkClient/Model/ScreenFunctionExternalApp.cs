/*
 * A screen function that carries a command line for an external application.
 */
namespace ELVAZO.NetworkClient.Model
{
  public class ScreenFunctionExternalApp : ScreenFunction
  {
    public string CommandLine { get; set; }
  }
}
