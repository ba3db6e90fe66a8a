//------------------------------------------------------------------------------
// The user's settings and their defaults, written in the form the settings designer uses.
// The shortcut defaults: with photos Keys.F10 (121) with Ctrl+Alt (Control 2 | Alt 1),
// without photos Keys.F11 (122) with Ctrl+Alt; ApplicationController's defaults are the same.
//------------------------------------------------------------------------------

namespace BlackScreenDesktopWPF.Properties {
    
    
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsAppBeingLaunchedFirstTime {
            get {
                return ((bool)(this["IsAppBeingLaunchedFirstTime"]));
            }
            set {
                this["IsAppBeingLaunchedFirstTime"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AppLanguageCultureName {
            get {
                return ((string)(this["AppLanguageCultureName"]));
            }
            set {
                this["AppLanguageCultureName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SecondsToWaitBeforeHideBlackScreen {
            get {
                return ((int)(this["SecondsToWaitBeforeHideBlackScreen"]));
            }
            set {
                this["SecondsToWaitBeforeHideBlackScreen"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int ShowBlackScreenFor {
            get {
                return ((int)(this["ShowBlackScreenFor"]));
            }
            set {
                this["ShowBlackScreenFor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("45")]
        public int ShowBlackScreenAfter {
            get {
                return ((int)(this["ShowBlackScreenAfter"]));
            }
            set {
                this["ShowBlackScreenAfter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection Tags {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["Tags"]));
            }
            set {
                this["Tags"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool RestartCountdown {
            get {
                return ((bool)(this["RestartCountdown"]));
            }
            set {
                this["RestartCountdown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowCountdown {
            get {
                return ((bool)(this["ShowCountdown"]));
            }
            set {
                this["ShowCountdown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowBlackScreenWithImages {
            get {
                return ((bool)(this["ShowBlackScreenWithImages"]));
            }
            set {
                this["ShowBlackScreenWithImages"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FlickrApiKey {
            get {
                return ((string)(this["FlickrApiKey"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ApplicationWebsite {
            get {
                return ((string)(this["ApplicationWebsite"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowWindowsReminders {
            get {
                return ((bool)(this["ShowWindowsReminders"]));
            }
            set {
                this["ShowWindowsReminders"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("121")]
        public int BlackScreenWithPhotosKey {
            get {
                return ((int)(this["BlackScreenWithPhotosKey"]));
            }
            set {
                this["BlackScreenWithPhotosKey"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int BlackScreenWithPhotosModifiers {
            get {
                return ((int)(this["BlackScreenWithPhotosModifiers"]));
            }
            set {
                this["BlackScreenWithPhotosModifiers"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("122")]
        public int BlackScreenWithoutPhotosKey {
            get {
                return ((int)(this["BlackScreenWithoutPhotosKey"]));
            }
            set {
                this["BlackScreenWithoutPhotosKey"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int BlackScreenWithoutPhotosModifiers {
            get {
                return ((int)(this["BlackScreenWithoutPhotosModifiers"]));
            }
            set {
                this["BlackScreenWithoutPhotosModifiers"] = value;
            }
        }
    }
}
