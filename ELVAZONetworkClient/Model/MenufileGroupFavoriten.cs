/*
 * Menu file group that sets its description to "Favoriten" when constructed.
 */
namespace ELVAZO.NetworkClient.Model
{
    public class MenufileGroupFavoriten :MenufileGroup
    {
        public MenufileGroupFavoriten()
        {
            Beschreibung = "Favoriten";
        }
    }
}
