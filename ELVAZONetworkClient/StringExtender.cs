namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// Fixed-width string helpers for the host's record and line formats.
    /// </summary>
    public static class StringExtender
    {
        /// <summary>
        /// Left-aligns the text in exactly <paramref name="length"/> characters: blanks are added
        /// on the right, longer text is cut. Null counts as empty.
        /// </summary>
        public static string PadExactRight(this string value, int length)
        {
            return (value ?? string.Empty).PadRight(length).Substring(0, length);
        }

        /// <summary>
        /// Right-aligns the text in exactly <paramref name="length"/> characters: blanks are added
        /// on the left, longer text is cut. Null counts as empty.
        /// </summary>
        public static string PadExactLeft(this string value, int length)
        {
            return (value ?? string.Empty).PadLeft(length).Substring(0, length);
        }
    }
}
