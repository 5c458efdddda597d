using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Resources
{
    /// <summary>
    /// Die im Client eingebetteten Symbolleisten-Icons 1.ico bis 64.ico, je Darstellung ein Satz.
    /// </summary>
    public static class EmbeddedResourceLoader
    {
        /// <summary>
        /// Die Darstellung, die der Server vorgibt; gilt für alle folgenden Icons.
        /// </summary>
        public static VisualStyle Style { get; set; }

        public static IconSet GetToolbarIcon(short number)
        {
            string name = typeof(EmbeddedResourceLoader).Namespace + ".Toolbar." + Style + "." + number + ".ico";
            using (var stream = typeof(EmbeddedResourceLoader).Assembly.GetManifestResourceStream(name))
            {
                return new IconSet(stream);
            }
        }
    }
}
