namespace DIHOFA.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\DIHOFA\\")]
        public string DIHOFA_Hot_Folder {
            get {
                return ((string)(this["DIHOFA_Hot_Folder"]));
            }
            set {
                this["DIHOFA_Hot_Folder"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DIHOFA")]
        public string Application_AE_Title {
            get {
                return ((string)(this["Application_AE_Title"]));
            }
            set {
                this["Application_AE_Title"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("JDCOM")]
        public string Target_AE_Title {
            get {
                return ((string)(this["Target_AE_Title"]));
            }
            set {
                this["Target_AE_Title"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("localhost")]
        public string Target_Host {
            get {
                return ((string)(this["Target_Host"]));
            }
            set {
                this["Target_Host"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5104")]
        public ushort Target_Port {
            get {
                return ((ushort)(this["Target_Port"]));
            }
            set {
                this["Target_Port"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int Maximum_Files_To_Send {
            get {
                return ((int)(this["Maximum_Files_To_Send"]));
            }
            set {
                this["Maximum_Files_To_Send"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\DIHOFA_Failed")]
        public string Failed_Files_Folder {
            get {
                return ((string)(this["Failed_Files_Folder"]));
            }
            set {
                this["Failed_Files_Folder"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EraseSentFiles {
            get {
                return ((bool)(this["EraseSentFiles"]));
            }
            set {
                this["EraseSentFiles"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MoveFailedFiles {
            get {
                return ((bool)(this["MoveFailedFiles"]));
            }
            set {
                this["MoveFailedFiles"] = value;
            }
        }
    }
}
