namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Screen function variant that starts an external application instead of showing a screen.
    /// </summary>
    public class ScreenfunctionExternalApp : ScreenFunction
    {
        /// <summary>
        /// Raw command line for the external application, kept as given; any variable tokens are
        /// left for the caller to resolve before starting it.
        /// </summary>
        public string CommandLine { get; set; }
    }
}
