namespace KDPackageBuilder_MainApp.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.1.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("7")]
        public int Index_LastKDocTypeFilter {
            get {
                return ((int)(this["Index_LastKDocTypeFilter"]));
            }
            set {
                this["Index_LastKDocTypeFilter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastPackageFolder {
            get {
                return ((string)(this["LastPackageFolder"]));
            }
            set {
                this["LastPackageFolder"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Enable_WarnIfFolderNonEmpty {
            get {
                return ((bool)(this["Enable_WarnIfFolderNonEmpty"]));
            }
            set {
                this["Enable_WarnIfFolderNonEmpty"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Enable_SearchKDocs {
            get {
                return ((bool)(this["Enable_SearchKDocs"]));
            }
            set {
                this["Enable_SearchKDocs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Option_OnlySearchInMainKDocsFolders {
            get {
                return ((bool)(this["Option_OnlySearchInMainKDocsFolders"]));
            }
            set {
                this["Option_OnlySearchInMainKDocsFolders"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool State_KDPackageBuildOptionsExpander {
            get {
                return ((bool)(this["State_KDPackageBuildOptionsExpander"]));
            }
            set {
                this["State_KDPackageBuildOptionsExpander"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Enable_UseExternalFilesSubFolder {
            get {
                return ((bool)(this["Enable_UseExternalFilesSubFolder"]));
            }
            set {
                this["Enable_UseExternalFilesSubFolder"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("_KDPackageBuilderLog_")]
        public string LogNamePrefix {
            get {
                return ((string)(this["LogNamePrefix"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("_KDPackageArchive_")]
        public string PackageArchiveNamePrefix {
            get {
                return ((string)(this["PackageArchiveNamePrefix"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("_KControllerTraceLog_")]
        public string BraverioRPC_ControllerTracer_LogNamePrefix {
            get {
                return ((string)(this["BraverioRPC_ControllerTracer_LogNamePrefix"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("_KServerTraceLog_")]
        public string BraverioRPC_ServerTracer_LogNamePrefix {
            get {
                return ((string)(this["BraverioRPC_ServerTracer_LogNamePrefix"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{dd-MM-yyyy}_{HH-mm-ss}")]
        public string DateTimeStampFormat {
            get {
                return ((string)(this["DateTimeStampFormat"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public uint BraverioRPC_WaitStartTimeoutInSec {
            get {
                return ((uint)(this["BraverioRPC_WaitStartTimeoutInSec"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public uint BraverioRPC_WaitExitTimeoutInSec {
            get {
                return ((uint)(this["BraverioRPC_WaitExitTimeoutInSec"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Welletec.KDPackageBuilder.KDPackageBuildParameters BuildParameters {
            get {
                return ((global::Welletec.KDPackageBuilder.KDPackageBuildParameters)(this["BuildParameters"]));
            }
            set {
                this["BuildParameters"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public uint PackageFoldersList_MaxSize {
            get {
                return ((uint)(this["PackageFoldersList_MaxSize"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/200" +
            "1/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::KDPackageBuilder_MainApp.FoldersList PackageFoldersList {
            get {
                return ((global::KDPackageBuilder_MainApp.FoldersList)(this["PackageFoldersList"]));
            }
            set {
                this["PackageFoldersList"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(".a3d.m3d.cdw.frw.kdw.spw.t3d")]
        public string KDocExtension {
            get {
                return ((string)(this["KDocExtension"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ru-RU")]
        public string DefaultLanguage {
            get {
                return ((string)(this["DefaultLanguage"]));
            }
        }
    }
}
