/*
 * Wraps a native login library called through P/Invoke, plus signed JSON POSTs to a payment REST
 * service. InitSDK starts the native library the first time it is called and remembers success.
 * TryGetToken reads the login-status JSON and caches the token, and TryLoginAsync can show the
 * login dialog before trading that token for an ID. Every request body starts from
 * CreateRequestBaseInfo, gets extra fields, and then CreateSignedData signs it and adds "sign".
 * The class keeps its state in static fields (lastToken, sdkInited, EvritraId), and the library is
 * closed on application exit if it was started.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using HandyControl.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EasyPay.LySdk;
using System.Threading.Tasks;

namespace EasyPay
{
    public static class EvritraHelper
    {
        #region 系统回调声明

        /// <summary>
        /// 登录回调函数
        /// </summary>
        /// <param name="loginInfo">包含当前登录信息</param>
        private delegate void LYSDK_LOGIN_CALLBACK([Out] StringBuilder loginInfo);

        /// <summary>
        /// 登出回调函数
        /// </summary>
        /// <param name="errorInfo">包含登出信息</param>
        private delegate void LYSDK_LOGOUT_CALLBACK([Out] int errorInfo);
        #endregion

        /// <summary>
        /// Every DllImport below loads this native DLL by name.
        /// </summary>
        const string SdkFileName = "LYSDK2.dll";       //Sdk文件名

        /// <summary>
        /// This is the HttpClient base address, and the relative trade, refund and token paths
        /// below resolve against it.
        /// </summary>
        const string DomainUrl = "https://cloud-rest.lenovomm.com/";    //发起交易请求的域名
        /// <summary>
        /// Sent as the "realm" header, but only when CreateHttpClient is called with withHead true.
        /// </summary>
        public const string RealmUrl = "pcapp.lenovomm.com";    //业务域名

        const string CreateTradeUrl = "cloud-intermodal-core/api/v1/pay/trade";    //下单URL
        const string QueryTradeUrl = "cloud-intermodal-core/api/v1/pay/query/trade";    //查询订单URL
        const string RequestRefundUrl = "cloud-intermodal-core/api/v1/pay/refund";    //申请退款URL
        const string GetEvritraIDUrl = "cloud-intermodal-core/api/v1/oauth/token";  //获取联想ID URL

        const string PayCallbackUrl = "https://pay.payments.example/appPay/api/evritra/order/payCallback";    //支付回调URL
        /// <summary>
        /// RequestRefundAsync sends this as the refundNotify field.
        /// </summary>
        const string RefundCallbackUrl = "https://pay.payments.example/appPay/api/evritra/order/refundCallback";  //退款回调URL

        /// <summary>
        /// Cached token; null means it has not been read yet or Logout has cleared it, so the next
        /// TryGetToken asks the SDK again.
        /// </summary>
        static string lastToken = null;
        /// <summary>
        /// This is true only after LidInit returns 0, so a failed init is tried again on the next
        /// call.
        /// </summary>
        static bool sdkInited = false;
        /// <summary>
        /// The delegates live in static fields so they stay reachable while native code holds their
        /// function pointers; otherwise the garbage collector could reclaim them.
        /// </summary>
        static LYSDK_LOGIN_CALLBACK LoginCallBack;
        static LYSDK_LOGOUT_CALLBACK LogoutCallBack;

        static readonly Random random = new Random();
        /// <summary>
        /// Set by TryGetEvritraIDAsync on success; Logout does not clear it.
        /// </summary>
        public static string EvritraId = null;

        /// <summary>
        /// Application.Current must be non-null when this class is first used, because the static
        /// constructor subscribes to its Exit event.
        /// </summary>
        static EvritraHelper()
        {
            Application.Current.Exit += delegate
            {
                if (sdkInited)
                {
                    LYSDK_LidClose();
                }
            };
        }

        /// <summary>
        /// LidInit gets these values as strings, and CreateRequestBaseInfo puts them in every
        /// signed request.
        /// </summary>
        public const long EvritraMchID = 0;    //联想商户号
        public const long EvritraAppID = 0;   //联想游戏ID
        /// <summary>
        /// Passed to LidInit in appInfo and used as the signing key in CreateSignedData.
        /// </summary>
        public const string EvritraAuthKey = "YOUR_RSA_PRIVATE_KEY";    //私钥

        #region SDK 方法声明
        /// <summary>
        /// The native calls return int codes, and InitSDK treats 0 as success.
        /// </summary>
        [DllImport(SdkFileName)]
        private static extern int LYSDK_LidInit([In] StringBuilder appInfo, [In] LYSDK_LOGIN_CALLBACK login_listener, [In] LYSDK_LOGOUT_CALLBACK logout_listener);
        [DllImport(SdkFileName)]
        private static extern int LYSDK_LidClose();
        /// <summary>
        /// Writes the login-status JSON into loginInfo, up to bufLen characters.
        /// </summary>
        [DllImport(SdkFileName)]
        private static extern int LYSDK_LidGetLoginStatus([Out] StringBuilder loginInfo, [In] int bufLen);
        [DllImport(SdkFileName)]
        private static extern int LYSDK_LidLogin([In] IntPtr hwndParent = default);
        [DllImport(SdkFileName)]
        private static extern int LYSDK_LidLogout();
        #endregion

        /// <summary>
        /// 初始化联想SDK
        /// </summary>
        /// <returns>成功返回true</returns>
        private static bool InitSDK()
        {
            try
            {
                if (sdkInited == false)
                {
                    // The values are serialized as strings, so mchId 0 becomes "0"; note the key
                    // here is "appid", while request bodies use "appId".
                    Dictionary<string, string> appInfo = new Dictionary<string, string>
                    {
                        { "mchId", EvritraMchID.ToString() },
                        { "appid", EvritraAppID.ToString() },
                        { "key", EvritraAuthKey },
                    };
                    StringBuilder sbAppInfo = new StringBuilder(JsonConvert.SerializeObject(appInfo));
                    // Both callbacks only write to the console; no state changes when the SDK
                    // reports a login or logout.
                    LoginCallBack = (StringBuilder info) =>
                    {
                        Console.Write($"Evritra SDK Login Info:{info?.ToString()}");
                    };
                    LogoutCallBack = (int code) =>
                    {
                        Console.Write($"Evritra SDK Logout Code:{code}");
                    };
                    int rs = LYSDK_LidInit(sbAppInfo, LoginCallBack, LogoutCallBack);
                    sdkInited = rs == 0;
                    // On code 7005 the user is shown a message box about system time and network;
                    // init still counts as failed.
                    if (rs == 7005)
                    {
                        MessageBox.Show("联想后台认证失败，请检查系统时间和网络连接是否正常");
                    }
                }
            }catch(Exception)
            { 
            }
            // Any exception, for example the DLL failing to load, is swallowed, and the current
            // sdkInited value (false on a first failure) is returned.
            return sdkInited;
        }

        /// <summary>
        /// 尝试获取Token
        /// </summary>
        /// <param name="token">返回Token</param>
        /// <returns>获取成功返回true</returns>
        public static bool TryGetToken(out string token)
        {
            // Once a token is cached, it is returned without asking the SDK again until Logout
            // resets it.
            if (lastToken == null)
            {
                if (InitSDK())
                {
                    StringBuilder loginInfo = new StringBuilder(1024);
                    // The return code is ignored; only whether the buffer is empty decides what
                    // happens next.
                    LYSDK_LidGetLoginStatus(loginInfo, loginInfo.Capacity);
                    if (!string.IsNullOrEmpty(loginInfo.ToString()))
                    {
                        // Expects JSON shaped like
                        // {"loginInfo":{"loginstatus":true,"token":"..."}}; malformed JSON or a
                        // missing key throws here and is not caught.
                        JToken loginInfoJsonString = JObject.Parse(loginInfo.ToString())["loginInfo"];
                        bool status = (bool)loginInfoJsonString["loginstatus"];
                        if (status == true)
                        {
                            lastToken = (string)loginInfoJsonString["token"];
                        }
                    }
                }
            }
            token = lastToken;
            // Each call pushes the token to LyUserInfo, including null when no token was found.
            LyUserInfo.Instance.Token = token;

            return token != null;
        }

        /// <summary>
        /// 使用联想SDK登录
        /// </summary>
        /// <param name="showLoginDialog">是否显示登录窗口</param>
        /// <returns>登录成功返回true</returns>
        public static async Task<bool> TryLoginAsync(bool showLoginDialog)
        {
            if (InitSDK())
            {
                // The dialog opens only when no token is available, with the main window as
                // parent. TryGetEvritraIDAsync then calls TryGetToken again, and because lastToken
                // is still null it reads the status fresh.
                if (!TryGetToken(out _) && showLoginDialog)
                {
                    LYSDK_LidLogin(WindowHelper.GetHandle(Application.Current.MainWindow));
                }
                return await TryGetEvritraIDAsync();
            }
            return false;
        }

        /// <summary>
        /// 登出联想账号
        /// </summary>
        public static void Logout()
        {
            // The token is cleared before the SDK call, so it is dropped even when init fails.
            lastToken = null;
            if (InitSDK())
            {
                LYSDK_LidLogout();
            }
        }

        /// <summary>
        /// 创建一个Http连接
        /// </summary>
        /// <param name="withHead">是否携带Token和realm标头</param>
        /// <param name="token">如果携带标头，请指定token</param>
        /// <returns>返回创建的Http连接</returns>
        private static HttpClient CreateHttpClient(bool withHead, string token)
        {
            // A new client is created for each request, and callers dispose it with using.
            HttpClient client = new HttpClient
            {
                BaseAddress = new Uri(DomainUrl),
            };
            // Only the ID request passes true; the trade and refund calls send no token or realm
            // header.
            if (withHead)
            {
                client.DefaultRequestHeaders.Add("token", token);
                client.DefaultRequestHeaders.Add("realm", RealmUrl);
            }
            return client;
        }

        /// <summary>
        /// 创建请求所需的基本数据
        /// </summary>
        /// <returns>返回带有基本数据的字典</returns>
        private static SortedDictionary<string, object> CreateRequestBaseInfo() =>
            new SortedDictionary<string, object>
            {
                { "mchId", EvritraMchID}, //联想商户号
                { "appId", EvritraAppID }, //联想游戏ID
                { "nonce", Guid.NewGuid().ToString("N") },
                { "timestamp", new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds().ToString() },
                { "version", "1.0" },
                { "signType", "RSA2" }
            };

        /// <summary>
        /// 获取已签名的JSON数据
        /// </summary>
        /// <param name="dic">基础数据</param>
        private static string CreateSignedData(SortedDictionary<string, object> dic)
        {
            // The signature covers the dictionary before "sign" is added, so the sign field is not
            // part of what is signed. Calling this twice on the same dictionary throws, because
            // Add rejects a duplicate key.
            string sign = RSAKeyHelper.CreateSign(dic, EvritraAuthKey); //RSA签名
            dic.Add("sign", sign);
            return JsonConvert.SerializeObject(dic);
        }

        /// <summary>
        /// 尝试获取联想ID
        /// </summary>
        /// <returns>成功时返回true</returns>
        private static async Task<bool> TryGetEvritraIDAsync()
        {
            if (TryGetToken(out string token))
            {
                var dic = CreateRequestBaseInfo();
                // The version is overridden before signing, so the signature covers "2.0".
                dic["version"] = "2.0";
                string jsonData = CreateSignedData(dic);
                using (HttpClient client = CreateHttpClient(true, token))
                {
                    StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                    // The HTTP status is not checked; success depends only on "message" equalling
                    // "success" in any letter case.
                    JObject rs = JObject.Parse(await (await client.PostAsync(GetEvritraIDUrl, content)).Content.ReadAsStringAsync());
                    if ("success".Equals((string)rs["message"], StringComparison.OrdinalIgnoreCase))
                    {
                        EvritraId = (string)rs["data"]["evritraId"];
                        return true;
                    }
                }
            }
            return false;
        }




        /// <summary>
        /// 获取登录状态
        /// </summary>
        /// <returns>返回当前登录状态</returns>
        public static int GetLoginStatus()
        {
            // Returns the native return code only; the status text is thrown away, and InitSDK is
            // not called first.
            StringBuilder sb = new StringBuilder(1024);
            return LYSDK_LidGetLoginStatus(sb, sb.Capacity);
        }

        /// <summary>
        /// [废弃接口]通过联想交易号查询交易状态
        /// </summary>
        /// <param name="tradeNo">联想交易号</param>
        /// <returns>查询成功时返回true</returns>
        [Obsolete("直接使用联想的创单接口，记录不会写入自家数据库")]
        public static async Task<bool> QueryTradeStatusAsync(string tradeNo)
        {
            var dic = CreateRequestBaseInfo();
            // Convert.ToInt64 throws FormatException on a non-numeric tradeNo before any request
            // is sent.
            dic.Add("tradeNo", Convert.ToInt64(tradeNo));
            string jsonData = CreateSignedData(dic);
            using (HttpClient client = CreateHttpClient(false, null))
            {
                StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                JObject rs = JObject.Parse(await (await client.PostAsync(QueryTradeUrl, content)).Content.ReadAsStringAsync());
                if ("success".Equals((string)rs["message"], StringComparison.OrdinalIgnoreCase))
                {
                    // Only payStatus 1 counts as paid; any other value returns false.
                    return (byte)rs["payStatus"] == 1 ? true : false;
                }
            }
            return false;
        }

        /// <summary>
        /// 通过联想交易号申请退款
        /// </summary>
        /// <param name="tradeNo">联想交易号</param>
        /// <param name="price">退款金额,单位：分。</param>
        /// <returns>申请成交时返回true</returns>
        public static async Task<bool> RequestRefundAsync(string tradeNo, int price)
        {
            var dic = CreateRequestBaseInfo();
            dic.Add("tradeNo", Convert.ToInt64(tradeNo));
            // The amount is in fen, so 600 requests a refund of 6.00 yuan.
            dic.Add("refundAmount", price);
            dic.Add("refundNotify", RefundCallbackUrl);
            string jsonData = CreateSignedData(dic);
            using (HttpClient client = CreateHttpClient(false, null))
            {
                StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                JObject rs = JObject.Parse(await (await client.PostAsync(RequestRefundUrl, content)).Content.ReadAsStringAsync());
                if ("success".Equals((string)rs["message"], StringComparison.OrdinalIgnoreCase))
                {
                    // True means only that the service accepted the request, not that the refund
                    // is finished; the result arrives at RefundCallbackUrl.
                    return true;
                }
            }
            return false;
        }
    }
}
