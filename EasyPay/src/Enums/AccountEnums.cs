/*
 * The account's states and kinds: login and privilege loading status, the platform build, the
 * account type and the way a user signs in.
 */
namespace EasyPay
{
    public enum LoginStatus
    {
        Loading,
        Suc,
        Fail,
    }

    public enum PrivilegeStatus
    {
        None,
        Loading,
        Suc,
        Fail,
    }

    public enum Platform
    {
        win32,
        uwp,
    }

    public enum UserAccountType
    {
        Nation,
        Microsoft,
    }
}

namespace EasyPay.Enums
{
    public enum LoginWay
    {
        /// <summary>
        /// 联想SDK登录
        /// </summary>
        EvritraSDK,
        /// <summary>
        /// 微信、支付宝网页登录
        /// </summary>
        Web,
    }
}
