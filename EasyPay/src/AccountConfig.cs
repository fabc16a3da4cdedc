/*
 * The app's account settings, written once by UserAccountHelper.Initialize and read by the
 * account when it calls the login and pay services.
 */
namespace EasyPay
{
    public static class AccountConfig
    {
        public static string WeChatLogin_WebURL_Arg_APPID;
        public static string WeChatLogin_AUTHURL_Arg_Secret;
        public static string ALILogin_WebURL_Arg_APPID;
        public static string Lantanex_AUTH_PackageName;
        public static string Lantanex_AUTH_Salt;
        public static string Lantanex_AUTH_PackageVersionCode;

        /// <summary>
        /// 联想SDK版下单地址
        /// </summary>
        public static string CreatePaymentUrl = Properties.Settings.Default.PayServiceBaseUrl + "/appPay/api/evritra/order/createPayment";
    }
}
