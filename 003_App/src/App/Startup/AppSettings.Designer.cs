using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace App.Startup
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.4.0.0")]
    internal sealed class AppSettings : ApplicationSettingsBase
    {
        private static AppSettings defaultInstance;

        public static AppSettings Default()
        {
            return defaultInstance;
        }

        static AppSettings()
        {
            defaultInstance = (AppSettings)SettingsBase.Synchronized(new AppSettings());
        }
    }
}
