namespace ELVAZO.NetworkClient.Debug.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The folder the client's session logs are written to.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%APPDATA%/ELVAZO Network Client .NET/Log")]
        public string LogPath {
            get {
                return ((string)(this["LogPath"]));
            }
        }
        
        /// <summary>
        /// Base address of the log service that faulty logs are sent to.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.logservice.example/newsadmin/ws/")]
        public string LogServiceUrl {
            get {
                return ((string)(this["LogServiceUrl"]));
            }
        }
    }
}
