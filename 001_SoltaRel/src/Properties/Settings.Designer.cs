namespace SoltaRel.Properties {
    
    
    /// <summary>
    /// User settings of the Microsoft Store prompt (MicrosoftStoreHelper): how often it was shown
    /// and on which day (yyyy-MM-dd) it was shown last.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PopupCount {
            get {
                return ((int)(this["PopupCount"]));
            }
            set {
                this["PopupCount"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastPopupDate {
            get {
                return ((string)(this["LastPopupDate"]));
            }
            set {
                this["LastPopupDate"] = value;
            }
        }
    }
}
