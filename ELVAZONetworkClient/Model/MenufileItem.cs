namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Menuentry for the menu which corresponds to a program
    /// </summary>
    [System.Serializable]
    public class MenufileItem : MenufileEntry
    {
        /// <summary>
        /// Gets or sets the program repesented by this menu item.
        /// </summary>
        public string Program { get; set; }

        /// <summary>
        /// Gets or sets the "Programmmodus" (Programmschlüssel) for "Multiinstanzprogramme".
        /// </summary>
        public string ProgramMode { get; set; }

        /// <summary>
        /// Gets or sets the screen rump (Ubidx).
        ///
        /// Note #i316: Is the Ubidx the Dbidx of the Ubfs, not the Dbidx of the Screen
        /// </summary>
        public string Ubidx { get; set; }

        /// <summary>
        /// Two items are equal when Program, ProgramMode and Ubidx all match by ordinal string
        /// comparison, with null matching null. Base members are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var newMenufileItem = obj as MenufileItem;

            if (((newMenufileItem != null) &&
                (newMenufileItem.Program == this.Program)) &&
                (newMenufileItem.ProgramMode == this.ProgramMode) &&
                ((newMenufileItem.Ubidx == this.Ubidx)))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Built from the members Equals compares, so equal items share a hash code.
            return (this.Program ?? string.Empty).GetHashCode() ^ (this.ProgramMode ?? string.Empty).GetHashCode() ^ (this.Ubidx ?? string.Empty).GetHashCode();
        }
    }
}
