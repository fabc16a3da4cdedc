/*
 * Names the keys for the project file folder and the interface language settings.
 */
using Newtonsoft.Json.Linq;

namespace FormatFactory.Utility
{
    public enum SettingEnum
    {
        ProjectFileFolder,
        Language,
      
    }
}
