/*
 * Adds a constructor and two event handlers to the Settings class, all with empty bodies; neither
 * handler is attached here.
 */
using System.Security.Policy;

namespace KDPackageBuilder_MainApp.Properties {
    internal sealed partial class Settings {
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
