namespace Zennetro.Properties {

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        // The account of a user who has not signed in (the guest account of MDSettings).
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(global::Arsenal.Core.Utils.Constants.GuessNameUser)]
        public string LocalUser {
            get {
                return ((string)(this["LocalUser"]));
            }
            set {
                this["LocalUser"] = value;
            }
        }
    }
}
