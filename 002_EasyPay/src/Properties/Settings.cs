using System.Configuration;
using System.Diagnostics;

namespace EasyPay.Properties
{
    /// <summary>
    /// 用户设置
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// 不再提醒挽留弹窗
        /// </summary>
        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool NotRemindAgain
        {
            get
            {
                return (bool)this["NotRemindAgain"];
            }
            set
            {
                this["NotRemindAgain"] = value;
            }
        }

        /// <summary>
        /// 支付服务地址: the pay service's base address, to which the account appends each call's path
        /// </summary>
        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("https://pay.paysite.example")]
        public string PayServiceBaseUrl
        {
            get
            {
                return (string)this["PayServiceBaseUrl"];
            }
        }
    }
}
