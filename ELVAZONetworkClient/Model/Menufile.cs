namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Entity holding a complete Menufile, sent with i060 on LOGIN, represents one user menu
    /// </summary>
    public class Menufile : MenufileGroup
    {
        public MenufileVersion Version { get; set; }

        /// <summary>
        /// A new menu starts with the description "ELVAZO".
        /// </summary>
        public Menufile()
        {
            this.Beschreibung = "ELVAZO";
        }
    }
}
