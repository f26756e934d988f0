/*
 * Adds an empty constructor and two empty setting-event handler methods to the generated settings
 * class; nothing here subscribes those handlers.
 */
namespace TallyConsoleApplication.Properties {
    
    internal sealed partial class Settings {
        
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
