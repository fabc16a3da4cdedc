using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace FormatFactory.Properties
{
    /// <summary>
    /// 用户设置
    /// </summary>
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.1.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        public Settings()
        {
        }

        /// <summary>
        /// 首次安装时间
        /// </summary>
        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string FirstInstallTime
        {
            get
            {
                return (string)this["FirstInstallTime"];
            }
            set
            {
                this["FirstInstallTime"] = value;
            }
        }

        /// <summary>
        /// 投诉服务地址
        /// </summary>
        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("https://feedback.example/Statistics_branch/api/saveUserComplaints")]
        public string ComplaintsUrl
        {
            get
            {
                return (string)this["ComplaintsUrl"];
            }
        }
    }
}
