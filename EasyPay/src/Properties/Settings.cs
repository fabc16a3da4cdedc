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

        /// <summary>
        /// 微信登录页: the WeChat sign-in page the login window opens
        /// </summary>
        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("https://open.weixin.qq.com/connect/qrconnect")]
        public string WechatLoginUrl
        {
            get
            {
                return (string)this["WechatLoginUrl"];
            }
        }

        /// <summary>
        /// 微信换取openid: where a WeChat sign-in code is exchanged for the user's openid
        /// </summary>
        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("https://api.weixin.qq.com/sns/oauth2/access_token")]
        public string WechatTokenUrl
        {
            get
            {
                return (string)this["WechatTokenUrl"];
            }
        }

        /// <summary>
        /// 支付宝登录页: the Alipay sign-in page the login window opens
        /// </summary>
        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("https://openauth.alipay.com/oauth2/publicAppAuthorize.htm")]
        public string AlipayLoginUrl
        {
            get
            {
                return (string)this["AlipayLoginUrl"];
            }
        }
    }
}
