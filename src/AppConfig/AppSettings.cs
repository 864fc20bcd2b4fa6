using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace AppConfig
{
  [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
  internal sealed class AppSettings : ApplicationSettingsBase
  {
    private static AppSettings defaultInstance = ((AppSettings)(Synchronized(new AppSettings())));
    public static AppSettings Default { get { return defaultInstance; } }
    public AppSettings()
    {
    }
  }
}
