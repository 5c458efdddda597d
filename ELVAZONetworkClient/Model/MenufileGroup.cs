using System.Collections.Generic;

namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Group of the menu (MNU, SUB, DIV) with its icons for the open and closed state.
    /// </summary>
    public class MenufileGroup : MenufileEntry
    {
        /// <summary>
        /// Groups and programs of this group.
        /// </summary>
        public List<MenufileEntry> Entries { get; private set; }

        public MenufileGroup()
        {
            this.Entries = new List<MenufileEntry>();
        }

        public ResourceIcon IconOpen { get; set; }

        public ResourceIcon IconClosed { get; set; }
    }
}
