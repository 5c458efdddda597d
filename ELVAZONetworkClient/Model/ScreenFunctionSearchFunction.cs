/*
 * Subclass of ScreenFunctionSearch that adds no members and only gives a distinct type.
 */
namespace ELVAZO.NetworkClient.Model
{
    public class ScreenFunctionSearchFunction : ScreenFunctionSearch
    {
    }
}
