/*
 * Derives from ScreenFunction and adds no members, so it carries only the base's.
 */
namespace ELVAZO.NetworkClient.Model
{
    public class ScreenFunctionAdditional : ScreenFunction
    {

    }
}
