/*
 * Exposes three read-only application settings: a help page address, a locale code and a license
 * server address. Each is read from the application's configuration, with the value in its
 * DefaultSettingValue attribute as the fallback.
 */
namespace SupportLib {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class SupportLibConf : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Wrapped with Synchronized so every caller shares one instance whose access is
        /// synchronized.
        /// </summary>
        private static SupportLibConf defaultInstance = ((SupportLibConf)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new SupportLibConf())));
        
        public static SupportLibConf Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Application-scoped, so there is no setter and the value changes only through the
        /// configuration file.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://userarea.cynerex.com/lk/help.aspx")]
        public string HelpUrl {
            get {
                // The indexer returns object, so the value is cast to string.
                return ((string)(this["HelpUrl"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("RU")]
        public string Locale {
            get {
                // Defaults to "RU" when the configuration gives no value.
                return ((string)(this["Locale"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.72:1011")]
        public string LicenseServerUrl {
            get {
                return ((string)(this["LicenseServerUrl"]));
            }
        }
    }
}
