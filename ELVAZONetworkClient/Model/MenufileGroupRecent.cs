/*
 * Menu file group that sets its description to the recently used programs label when constructed.
 */
namespace ELVAZO.NetworkClient.Model
{
    public class MenufileGroupRecent : MenufileGroup
    {
        public MenufileGroupRecent()
        {
            Beschreibung = "Zuletzt benutzte Programme";
        }
    }
}
