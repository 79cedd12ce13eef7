//------------------------------------------------------------------------------
// Строго типизированный класс ресурсов для Resources.resx (SQL журнала отчётов и текст согласия).
//------------------------------------------------------------------------------

namespace Welletec.AU.DiagnosticNotificationPlugin.Properties {
    using System;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welletec.AU.DiagnosticNotificationPlugin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Database_CreateReportTable {
            get {
                return ResourceManager.GetString("Database_CreateReportTable", resourceCulture);
            }
        }

        internal static string Database_CreateErrorTable {
            get {
                return ResourceManager.GetString("Database_CreateErrorTable", resourceCulture);
            }
        }

        internal static string Database_CreateMessageTable {
            get {
                return ResourceManager.GetString("Database_CreateMessageTable", resourceCulture);
            }
        }

        internal static string Database_PreFillMessageTable {
            get {
                return ResourceManager.GetString("Database_PreFillMessageTable", resourceCulture);
            }
        }

        internal static string ErrorTable_SelectErrorID {
            get {
                return ResourceManager.GetString("ErrorTable_SelectErrorID", resourceCulture);
            }
        }

        internal static string MessageAndErrorTables_SelectMessage {
            get {
                return ResourceManager.GetString("MessageAndErrorTables_SelectMessage", resourceCulture);
            }
        }

        internal static string ReportTable_Insert {
            get {
                return ResourceManager.GetString("ReportTable_Insert", resourceCulture);
            }
        }

        internal static string ReportTable_Remove {
            get {
                return ResourceManager.GetString("ReportTable_Remove", resourceCulture);
            }
        }

        internal static string ReportTable_SelectAll {
            get {
                return ResourceManager.GetString("ReportTable_SelectAll", resourceCulture);
            }
        }

        internal static string ReportTable_UpdateSentFlag {
            get {
                return ResourceManager.GetString("ReportTable_UpdateSentFlag", resourceCulture);
            }
        }

        internal static string SendReport_LicenseMessage {
            get {
                return ResourceManager.GetString("SendReport_LicenseMessage", resourceCulture);
            }
        }
    }
}
