using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace PrideVex.Properties
{
  [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.2.0.0")]
    internal sealed class UserSettings : ApplicationSettingsBase
    {
      private static UserSettings defaultInstance = (UserSettings) SettingsBase.Synchronized(new UserSettings());

      public static UserSettings Default() => defaultInstance;
    }
}
