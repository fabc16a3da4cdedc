/*
 * Signs a user in through a WeChat or Alipay web login shown in a modal browser dialog, or through
 * a saved access token or an SDK account ID, then loads the user's profile and prices from the pay
 * service and requests payment QR codes. UserLoginAsync opens the dialog, WebBrowser_Navigating
 * and NavigationURLIsMatch catch the redirect, and GetUserInfoByRedirectURL turns its query into a
 * user key that GetUserInfo posts to the service. Each successful profile load stores the returned
 * token and the login type, which the constructor reads back so GetUserInfoByToken can log in
 * again on a later start. GetPurchaseQRCode leaves the order number in OrderNo, and Purchase
 * copies it into its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.IO;
using RestSharp;
using DataFormat = RestSharp.DataFormat;
using Newtonsoft.Json.Linq;
using EasyPay.JsonModel;
using System.Windows.Navigation;
using System.Windows.Controls;
using EasyPay.Tool;
using NetPowAnalysisUnite;
using System.Runtime.InteropServices;
using EasyPay.Model;
using EasyPay.LySdk;

namespace EasyPay
{
    public class NationUserAccount : BaseUserAccount
    {
        #region URL
        /// <summary>
        /// Dialog and browser of the login in progress; OpenLoginWeb replaces both on each call,
        /// and the navigation handlers read them.
        /// </summary>
        private Window window;
        private WebBrowser webBrowser;
        /// <summary>
        /// Redirect address caught by WebBrowser_Navigating; UserLoginAsync reads it after the
        /// dialog closes and resets it, so null there means the dialog closed without reaching the
        /// redirect.
        /// </summary>
        private Uri redirectUrl;
        /// <summary>
        /// Both redirect addresses go through UrlEncode, so every byte is percent-encoded, e.g. "/"
        /// becomes "%2f".
        /// </summary>
        protected string LoginURL
        {
            get
            {
                if (this.LoginType == LoginType.Wechat)
                {
                    // response_type=code makes the redirect carry a "code" query value, which
                    // GetWeChatUserKeyByCode later exchanges for an openid.
                    return $"{ Properties.Settings.Default.WechatLoginUrl }?appid={ AccountConfig.WeChatLogin_WebURL_Arg_APPID }&redirect_uri={ UrlEncode(@"https://www.paysite.example") }&response_type=code&scope=snsapi_login&state=STATE#wechat_redirect";
                }
                return $"{ Properties.Settings.Default.AlipayLoginUrl }?app_id={ AccountConfig.ALILogin_WebURL_Arg_APPID }&scope=auth_base&redirect_uri={ UrlEncode(Properties.Settings.Default.PayServiceBaseUrl + "/appPay/api/authorize/callback/alipay") }";
            }
        }
        #endregion

        /// <summary>
        /// Third-party user key: the WeChat openid or Alipay userId from the redirect, or the
        /// service userId after a token login; the third-party profile request is built from it.
        /// </summary>
        protected string userKey { get; set; }
        /// <summary>
        /// Order number from the latest GetPurchaseQRCode call; Purchase reads it right after that
        /// call.
        /// </summary>
        private string OrderNo { get; set; }

        #region Token
        public string accessToken { get; set; }
        #endregion
        public override UserAccountType AccountType
        {
            get
            {
                return UserAccountType.Nation;
            }
        }

        public LoginType LoginType = LoginType.Wechat;
        /// <summary>
        /// Timeout is in milliseconds, so each request gives up after 30 seconds.
        /// </summary>
        protected RestClient restClient = new RestClient { Timeout = 30000 };

        /// <summary>
        /// Static, so shared by all instances; UserLogoutAsync empties it.
        /// </summary>
        public static List<QRCodeModel> QRCodes = new List<QRCodeModel>();

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        /// <summary>
        /// Restores the token and login type that SaveToken stored; a missing or unknown login type
        /// leaves the WeChat default. FailOnDeserializationError makes a body that can't be parsed
        /// come back with an ErrorException, which IsResultOK rejects.
        /// </summary>
        public NationUserAccount()
        {
            this.restClient.FailOnDeserializationError = true;
            this.accessToken = LocalDataFactory.GetLocalDataByCurrentEnv().GetValue("token");
            var type = LocalDataFactory.GetLocalDataByCurrentEnv().GetValue("LoginType");
            switch (type)
            {
                case "Wechat":
                    this.LoginType = LoginType.Wechat;
                    break;
                case "Alipay":
                    this.LoginType = LoginType.Alipay;
                    break;
            }
        }

        /// <summary>
        /// Exchanges the authorization code from the WeChat redirect with a GET to the token URL,
        /// passing app ID, secret and code as query parameters, and keeps the returned openid in
        /// userKey for the profile request that follows.
        /// </summary>
        private bool GetWeChatUserKeyByCode(string code)
        {
            var request = new RestRequest(AddParamToURL(Properties.Settings.Default.WechatTokenUrl + "?grant_type=authorization_code", new KeyValuePair<string, string>("appid", AccountConfig.WeChatLogin_WebURL_Arg_APPID), new KeyValuePair<string, string>("secret", AccountConfig.WeChatLogin_AUTHURL_Arg_Secret), new KeyValuePair<string, string>("code", code)));
            // Forces the content type so RestSharp deserializes the body as JSON whatever type the
            // server declares.
            request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };
            var result = this.restClient.Get<WechatLoginJsonModel>(request);
            var weChatLoginInfo = result.Data;
            this.userKey = weChatLoginInfo.openid;
            return true;
        }
        #region Login

        #region app

        /// <summary>
        /// Blocks the calling UI thread until the login dialog closes, because OpenLoginWeb waits
        /// in ShowDialog; only the profile requests run on the thread pool. Status goes Loading,
        /// then Suc or Fail.
        /// </summary>
        public override Task<bool> UserLoginAsync()
        {
            // GetLoginType decides WeChat or Alipay before LoginURL is read, since the URL and the
            // later redirect parsing both depend on it.
            LoginType = GetLoginType();
            this.CurrentLoginStatus = LoginStatus.Loading;
            OpenLoginWeb(LoginURL);
            return Task.Run<bool>(() =>
            {
                if (redirectUrl == null)
                {
                    this.CurrentLoginStatus = LoginStatus.Fail;
                    return false;
                }
                bool result = this.GetUserInfoByRedirectURL(redirectUrl);
                // Cleared so a later login can't reuse this redirect.
                redirectUrl = null;
                if (result)
                {
                    this.CurrentLoginStatus = LoginStatus.Suc;
                    return result;
                }
                this.CurrentLoginStatus = LoginStatus.Fail;
                return result;
            });
        }

        /// <summary>
        /// Logs in with the saved access token; with no token it returns false without any request.
        /// When the token request fails IsResultOK, it falls back to the third-party profile
        /// request built from userKey and the current LoginType.
        /// </summary>
        public Task<bool> GetUserInfoByToken()
        {
            return Task.Run<bool>(() =>
            {
                if (!string.IsNullOrEmpty(accessToken))
                {
                    var requestModel = LantanexJsonModel.GetUserTokenLoginModel(accessToken);
                    var request = new RestRequest(Properties.Settings.Default.PayServiceBaseUrl + "/appPay/api/user/info/tokenLogin", Method.POST, DataFormat.Json);
                    request.AddJsonBody(requestModel);
                    var result = this.restClient.Post<LantanexWrapUserInfoJsonModel>(request);
                    if (IsResultOK(result))
                    {
                        var lantanexWrapUserInfoJsonModel = result.Data;
                        var userId = lantanexWrapUserInfoJsonModel.data.userId;
                        var vip = lantanexWrapUserInfoJsonModel.data.isR;
                        var expireDate = string.Empty;
                        // The expiry is reformatted as yyyy-MM-dd; text DateTime.TryParse can't
                        // read leaves ExpiredDate empty.
                        if (DateTime.TryParse(lantanexWrapUserInfoJsonModel.data.timeExpire, out var tempDate))
                        {
                            expireDate = tempDate.ToString("yyyy-MM-dd");
                        }
                        this.userKey = lantanexWrapUserInfoJsonModel.data.userId;
                        // UserName is the service userId here and ShowName the value GetUserInfo
                        // stored under "falseName", so after a third-party login the displayed
                        // name stays the same on later token logins.
                        User = new UserInfo()
                        {
                            ExpiredDate = expireDate,
                            IsVIP = vip,
                            UserName = userKey,
                            ShowName = GetFalseUserName(),
                        };
                        // The service may hand back a new token; SaveToken keeps it together with
                        // the login type and ignores a blank value.
                        SaveToken(lantanexWrapUserInfoJsonModel.data.accessToken);
                        SetUserCache();
                        return true;
                    }
                    else
                    {
                        // userKey holds the WeChat openid or Alipay userId only when an earlier
                        // login in this instance set it.
                        if (this.LoginType == LoginType.Wechat)
                        {
                            requestModel = LantanexJsonModel.GetWechatUserInfoModel(userKey);
                        }
                        else
                        {
                            requestModel = LantanexJsonModel.GetALIUserInfoModel(userKey);
                        }
                        return GetUserInfo(requestModel);
                    }
                }
                return false;
            });
        }

        #endregion

        #region 外部登录


        /// <summary>
        /// Needs the UI thread: it creates a WPF window owned by the main window and waits in
        /// ShowDialog until WebBrowser_Navigating sets DialogResult or the user closes the window.
        /// The return value is true only when the redirect was reached.
        /// </summary>
        private bool? OpenLoginWeb(string url)
        {
            window = new Window
            {
                Height = 560,
                Width = 480,
                ResizeMode = ResizeMode.NoResize,
            };

            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            webBrowser = new WebBrowser();
            webBrowser.Navigating += WebBrowser_Navigating;
            webBrowser.Navigated += WebBrowser_Navigated;
            window.Content = webBrowser;
            webBrowser.Navigate(url);
            var result = window.ShowDialog();
            // The closed window's browser control is released; each login makes a new one.
            webBrowser.Navigated -= WebBrowser_Navigated;
            webBrowser.Dispose();
            return result;
        }

        /// <summary>
        /// Percent-encodes every UTF-8 byte as lowercase hex, letters and digits included, e.g.
        /// "ab" becomes "%61%62".
        /// </summary>
        private string UrlEncode(string str)
        {
            StringBuilder sb = new StringBuilder();
            byte[] byStr = System.Text.Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < byStr.Length; i++)
            {
                sb.Append(@"%" + Convert.ToString(byStr[i], 16));
            }
            return (sb.ToString());
        }

        //这个方法表示是否获取到了返回
        private bool NavigationURLIsMatch(Uri url)
        {
            // WeChat matches any URL containing the redirect site. Alipay matches only a pay
            // service URL whose path is exactly "/", so the callback path itself does not match
            // and the browser keeps following the service's redirects.
            if (LoginType == LoginType.Wechat)
            {
                return url.OriginalString.Contains("https://www.paysite.example");
            }
            else
            {
                var result = url.OriginalString.Contains(Properties.Settings.Default.PayServiceBaseUrl) && url.AbsolutePath == "/";
                if (result)
                {
                    InternetSetOption(IntPtr.Zero, 42, IntPtr.Zero, 0);
                }
                return result;
            }
        }

        /// <summary>
        /// 将keyValues里面的键值对参数添加到URL后面，如:
        /// </summary>
        /// <param name="URL"></param>
        /// <param name="keyValues"></param>
        protected string AddParamToURL(string URL, params KeyValuePair<string, string>[] keyValues)
        {
            // Each pair is appended as "&key=value" with no encoding, so URL must already carry a
            // query; e.g. "u?grant_type=x" with (a,1),(b,2) gives "u?grant_type=x&a=1&b=2".
            StringBuilder sb = new StringBuilder();
            foreach (var item in keyValues)
            {
                sb.Append("&" + item.Key + "=" + item.Value);
            }
            return URL + sb.ToString();
        }

        private void WebBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            // Applied again after each navigation.
            SuppressScriptErrors(this.webBrowser, true);
        }

        //导航事件，检查当前窗口是否跳转到了最终的地址
        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // On the first matching navigation the URI is kept and setting DialogResult closes the
            // dialog, so ShowDialog in OpenLoginWeb returns true; the HasValue check stops a
            // second set, and the handler then unsubscribes.
            if (NavigationURLIsMatch(e.Uri))
            {
                this.redirectUrl = e.Uri;
                if (!window.DialogResult.HasValue)
                {
                    window.DialogResult = true;
                    this.webBrowser.Navigating -= WebBrowser_Navigating;
                }
            }
        }
        #endregion
        /// <summary>
        /// 设置js脚本错误静默，来灭活因html/js问题而引发的WebBrowser弹出的非常烦人的 js脚本错误提示窗口
        /// </summary>
        /// <param name="browser">当前WebBrowser实例</param>
        /// <param name="silent">true：静默</param>
        public static void SuppressScriptErrors(WebBrowser browser, bool silent)
        {
            // Reads by reflection the private field that holds the browser's COM object and sets
            // its Silent property late-bound; when the field is absent or still null nothing
            // happens.
            var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;

            object objComWebBrowser = fiComWebBrowser.GetValue(browser);
            if (objComWebBrowser == null) return;

            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { silent });
        }

        /// <summary>
        /// OK needs status 200, no exception and deserialized data. If T has a "succ" property, its
        /// value's text must also parse as true: "True" passes, "False" or "1" fail. Types without
        /// "succ" pass on those HTTP checks alone.
        /// </summary>
        public bool IsResultOK<T>(IRestResponse<T> restResponse)
        {
            if (restResponse.StatusCode == HttpStatusCode.OK && restResponse.ErrorException == null && restResponse.Data != null)
            {
                var succProp = typeof(T).GetProperty("succ");
                if (succProp != null)
                {
                    if (bool.TryParse(succProp.GetValue(restResponse.Data).ToString(), out bool isSucc) && isSucc)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }


        #endregion

        #region Privilege


        /// <summary>
        /// Posts the price IDs, maps each returned entry to a PrivilegeItem and stores them sorted
        /// by PrivilegeItem's default comparer; Privileges keeps its old value on failure.
        /// CurrentLPrivilegeStatus goes Loading, then Suc or Fail.
        /// </summary>
        public override Task<bool> GetAllPrivilegeItem(string[] priceIds)
        {
            return Task.Run<bool>(() =>
            {
                CurrentLPrivilegeStatus = PrivilegeStatus.Loading;
                var requestModel = LantanexJsonModel.GetPriceItemModel(priceIds);
                var request = new RestRequest(Properties.Settings.Default.PayServiceBaseUrl + "/appPay/api/pay/price/getPrice", Method.POST, DataFormat.Json);
                request.AddJsonBody(requestModel);
                var result = this.restClient.Post<LantanexWrapPrivilegeJsonModel>(request);
                if (IsResultOK(result))
                {
                    var lantanexPrivilegeJsonModel = result.Data;
                    // VIPType takes the entry's buyCount, which GetPurchaseQRCode later sends as
                    // the VIP length or type.
                    Privileges = lantanexPrivilegeJsonModel.data.Select(v => new PrivilegeItem
                    {
                        Key = v.functionId,
                        Price = v.price.ToString(),
                        DigitalPrice = v.price,
                        Title = v.subject,
                        VIPType = v.buyCount,
                    }).OrderBy(v => v).ToArray();
                    CurrentLPrivilegeStatus = PrivilegeStatus.Suc;
                    return true;
                }
                CurrentLPrivilegeStatus = PrivilegeStatus.Fail;
                return false;
            });
        }
        #endregion

        #region 购买
        /// <summary>
        /// The pay type comes from GetPayType, not from the login type.
        /// </summary>
        public override Task<PayResult> Purchase(PrivilegeItem privilegeItem)
        {
            return Purchase(privilegeItem, GetPayType());
        }

        /// <summary>
        /// Success means GetPurchaseQRCode returned a non-empty payment URL; it goes into
        /// SuccessMessage with the order number the same call left in OrderNo. An empty URL gives a
        /// failed result with neither.
        /// </summary>
        private Task<PayResult> Purchase(PrivilegeItem privilegeItem, LoginType payType)
        {
            return Task.Run<PayResult>(() =>
            {
                var url = GetPurchaseQRCode(privilegeItem, payType);
                if (string.IsNullOrEmpty(url))
                {
                    return new PayResult
                    {
                        IsSuccess = false,
                        UserAccountType = this.AccountType,
                    };
                }
                return new PayResult
                {
                    IsSuccess = true,
                    UserAccountType = this.AccountType,
                    SuccessMessage = url,
                    PurchaseOrder = this.OrderNo
                };
            });
        }
        #endregion

        #region Helper

        /// <summary>
        /// Blank values are ignored; otherwise token and current LoginType are written to local
        /// storage on every call, even for an unchanged token, so the constructor can restore both.
        /// </summary>
        protected void SaveToken(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                if (value != this.accessToken)
                {
                    accessToken = value;
                }
                LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("token", value);
                LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("LoginType", LoginType.ToString());
            }
        }

        /// <summary>
        /// Posts a third-party login model; on success builds User with UserName = userKey and
        /// ShowName = userId, saves the returned token and stores userId under "falseName" for
        /// later token logins. On failure it returns false and leaves User as it was.
        /// </summary>
        protected bool GetUserInfo(LantanexJsonModel lantanexJsonModel)
        {
            var request = new RestRequest(Properties.Settings.Default.PayServiceBaseUrl + "/appPay/api/user/info/threePartiesLogin", Method.POST, DataFormat.Json);
            request.AddJsonBody(lantanexJsonModel);
            var result = this.restClient.Post<LantanexWrapUserInfoJsonModel>(request);
            if (IsResultOK(result))
            {
                var lantanexWrapUserInfoJsonModel = result.Data;
                var userId = lantanexWrapUserInfoJsonModel.data.userId;
                var vip = lantanexWrapUserInfoJsonModel.data.isR;
                var expireDate = string.Empty;
                if (DateTime.TryParse(lantanexWrapUserInfoJsonModel.data.timeExpire, out var tempDate))
                {
                    expireDate = tempDate.ToString("yyyy-MM-dd");
                }
                User = new UserInfo()
                {
                    ExpiredDate = expireDate,
                    IsVIP = vip,
                    UserName = userKey,
                    ShowName = userId
                };
                SaveToken(lantanexWrapUserInfoJsonModel.data.accessToken);
                SaveFalseUserName(lantanexWrapUserInfoJsonModel.data.userId);
                SetUserCache();
                return true;
            }
            return false;
        }

        private string GetFalseUserName()
        {
            return LocalDataFactory.GetLocalDataByCurrentEnv().GetValue("falseName");
        }

        private void SaveFalseUserName(string falseUserName)
        {
            LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("falseName", falseUserName);
        }

        /// <summary>
        /// Returns a payment URL and sets OrderNo, or returns an empty string on failure. The
        /// subject is the item title plus "-" and the channel code, e.g. title "T" on Win10_Huawei
        /// gives "T-WN", and "T-" on an unmapped platform.
        /// </summary>
        protected string GetPurchaseQRCode(PrivilegeItem privilegeItem, LoginType payType)
        {
            var current = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

            // Install time joins FirstLaunchTime and the last write time of the application folder
            // with "-".
            var installTime = UserAccountHelper.FirstLaunchTime + "-" + current.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
            var payUserName = this.ChangedChannelName();
            //联想版
            if (UserAccountHelper.CurrentLoginWay == Enums.LoginWay.EvritraSDK && payType == LoginType.Wechat)
            {
                // With the EvritraSDK login way and WeChat pay, the order goes to CreatePaymentUrl
                // with the SDK user ID and token instead of the QR code endpoints; tradeNo becomes
                // the order number and tradeUrl the result.
                var request = new RestRequest(AccountConfig.CreatePaymentUrl, Method.POST, DataFormat.Json);
                // partnerOrder is a 17-digit timestamp down to milliseconds followed by a random
                // number from 1000 to 9998, 21 characters in all; vipLength is 0 when VIPType is
                // null.
                var createPaymentModel = new CreatePaymentModel
                {
                    userId = LyUserInfo.Instance.EvritraID,
                    token = LyUserInfo.Instance.Token,
                    functionId = privilegeItem.Key,
                    partnerOrder = DateTime.Now.ToString("yyyyMMddHHmmssfff") + new Random().Next(1000, 9999),
                    packageName = AccountConfig.Lantanex_AUTH_PackageName,
                    productName = privilegeItem.Title + "-" + payUserName,
                    productDesc = privilegeItem.Title + "-" + payUserName,
                    vipLength = privilegeItem.VIPType ?? 0,
                    price = privilegeItem.DigitalPrice,
                    prices = privilegeItem.DigitalPrice.ToString(),
                    installDate = installTime,
                    ver = AccountConfig.Lantanex_AUTH_PackageVersionCode
                };
                request.AddJsonBody(createPaymentModel);
                var result = this.restClient.Post<HttpPurchaseMessageModel>(request);
                // IsSuccessful needs a completed request with a success status; IsResultOK adds
                // the data and "succ" checks.
                if (result.IsSuccessful && IsResultOK(result))
                {
                    OrderNo = result.Data.data.tradeNo;
                    return result.Data.data.tradeUrl;
                }
                else
                {
                    return string.Empty;
                }
            }


            // This path needs a logged-in User and a VIPType with a value; .Value throws
            // InvalidOperationException when it is null.
            var userName = this.User.UserName;
            var price = privilegeItem.Price;
            var subject = privilegeItem.Title + "-" + payUserName;
            var vipType = privilegeItem.VIPType.Value;

            var requestModel = LantanexJsonModel.GetPayQRCodeModel(userName, price, subject, vipType);
            var url = string.Empty;
            // The install time goes in attach for WeChat and in body for Alipay, and each pay type
            // has its own QR code endpoint.
            if (payType == LoginType.Wechat)
            {
                requestModel.attach = installTime;
                url = Properties.Settings.Default.PayServiceBaseUrl + "/appPay/api/weixin/order/getQrCode";
            }
            else
            {
                requestModel.body = installTime;

                url = Properties.Settings.Default.PayServiceBaseUrl + "/appPay/api/alipay/order/getQrCode";
            }
            var request1 = new RestRequest(url, Method.POST, DataFormat.Json);
            request1.AddJsonBody(requestModel);
            var result1 = this.restClient.Post<LantanexWrapPurchaseJsonModel>(request1);
            if (IsResultOK(result1))
            {
                // The WeChat order number comes from the typed outTradeId; the Alipay one is read
                // from data.out_trade_no in the raw JSON text.
                if (payType == LoginType.Wechat)
                {
                    OrderNo = result1.Data.data.outTradeId;
                }
                else
                {
                    var jObject = JObject.Parse(result1.Content);
                    OrderNo = jObject["data"]["out_trade_no"].ToString();
                }
                // Takes code_url when it is not null, otherwise qr_code.
                return result1.Data.data.code_url ?? result1.Data.data.qr_code;
            }
            else
            {
                return string.Empty;
            }
        }

        private static bool
            IsResultOK(string result)
        {
            if (string.IsNullOrWhiteSpace(result))
            {
                return false;
            }
            var finalResult = JObject.Parse(result);
            if (result.Contains(@"succ"))
            {
                return Convert.ToBoolean(finalResult[@"succ"]);
            }
            return true;
        }

        /// <summary>
        /// Maps the current platform to the short channel code added to payment subjects; platforms
        /// not listed give an empty string.
        /// </summary>
        private string ChangedChannelName()
        {
            switch (UserAccountHelper.CurrentPlatform)
            {
                // 微软商店:
                case DataServicesPlatform.MSStore:
                    return "WO";
                // 360:
                case DataServicesPlatform.Win10_360Store:
                    return "WQ";
                // 腾讯:
                case DataServicesPlatform.Win10_Tencent:
                    return "WT";
                // 联想:
                case DataServicesPlatform.Win10_Lexiang:
                    return "WL";
                // 控制版:
                case DataServicesPlatform.Win10_SoftwareControl:
                    return "WK";
                // 华为:
                case DataServicesPlatform.Win10_Huawei:
                    return "WN";
                // 华硕:
                case DataServicesPlatform.Win10_AsusStore:
                    return "WH";
                // 三星:
                case DataServicesPlatform.Win10_SamsungStore:
                    return "WLC";
                // 联合:
                case DataServicesPlatform.Win10_Unite:
                    return "WLL";
                default: break;
            }
            return "";
        }

        #region 登录信息处理区
        /// <summary>
        /// A WeChat redirect carries a "code" that is first exchanged for an openid, while an
        /// Alipay redirect carries "userId" directly. Either key then goes to GetUserInfo; a
        /// missing parameter returns false.
        /// </summary>
        protected bool GetUserInfoByRedirectURL(Uri URL)
        {
            if (this.LoginType == LoginType.Wechat)
            {
                var code = Get3rdUserPrimaryKeyValueByName(URL, "code");
                if (code != null && GetWeChatUserKeyByCode(code))
                {
                    var requestModel = LantanexJsonModel.GetWechatUserInfoModel(userKey);
                    return GetUserInfo(requestModel);
                }
            }
            else
            {
                this.userKey = Get3rdUserPrimaryKeyValueByName(URL, "userId");
                if (this.userKey != null)
                {
                    var requestModel = LantanexJsonModel.GetALIUserInfoModel(userKey);
                    return GetUserInfo(requestModel);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the value of the first query pair whose name equals primaryKeyName ignoring
        /// case, or null; pairs with no "=" or more than one are skipped, and values are not
        /// URL-decoded. E.g. "?code=abc&amp;state=STATE" with "code" gives "abc".
        /// </summary>
        protected string Get3rdUserPrimaryKeyValueByName(Uri URL, string primaryKeyName)
        {
            var result = URL.Query.Replace("?", "").Split('&').FirstOrDefault(v =>
            {
                if (!string.IsNullOrWhiteSpace(v))
                {
                    var kv = v.Split('=');
                    if (kv.Length == 2)
                    {
                        if (kv[0].Equals(primaryKeyName, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
                return false;
            });
            return result == null ? null : result.Split('=')[1];
        }
        #endregion


        #endregion

        /// <summary>
        /// Clears the saved token, display name and user cache, the in-memory user data and the
        /// shared QR code list, and sets status Fail; the saved login type is kept for the next
        /// start.
        /// </summary>
        public override bool UserLogoutAsync()
        {
            this.accessToken = null;
            LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("token", "");
            LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("falseName", "");
            LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("UserInfo", null);
            this.userKey = null;
            this.User = null;
            this.CurrentLoginStatus = LoginStatus.Fail;
            QRCodes.Clear();
            return true;
        }

        /// <summary>
        /// Token-only login that also drives CurrentLoginStatus: Loading, then Suc or Fail.
        /// </summary>
        public override async Task<bool> DefaultUserLoginAsync(bool useCache = true)
        {
            this.CurrentLoginStatus = LoginStatus.Loading;
            var flag = await GetUserInfoByToken();
            if (flag)
            {
                this.CurrentLoginStatus = LoginStatus.Suc;
            }
            else
            {
                this.CurrentLoginStatus = LoginStatus.Fail;
            }
            return flag;
        }

        /// <summary>
        /// Tries the SDK login first; on success the SDK ID goes into LyUserInfo so that
        /// GetUserInfo(true) takes its third-party path with that ID.
        /// </summary>
        public override async Task<bool> AutoLoginAsync(bool isAutoLogin)
        {
            var result = await EvritraHelper.TryLoginAsync(isAutoLogin);
            if (result)
            {
                LyUserInfo.Instance.EvritraID = EvritraHelper.EvritraId;
                return await GetUserInfo(true);
            }
            this.CurrentLoginStatus = LoginStatus.Loading;
            this.CurrentLoginStatus = LoginStatus.Fail;
            return false;
        }

        /// <summary>
        /// Token login that leaves CurrentLoginStatus untouched.
        /// </summary>
        public override async Task<bool> GetUserInfo()
        {
            return await GetUserInfoByToken();
        }

        /// <summary>
        /// With an SDK ID set, posts a third-party login using that ID as openId; otherwise falls
        /// back to the token login. Status changes only when ChangeLoginStatus is true.
        /// </summary>
        public override Task<bool> GetUserInfo(bool ChangeLoginStatus)
        {
            return Task.Run(async () =>
            {
                var flag = false;
                if (!string.IsNullOrEmpty(LyUserInfo.Instance.EvritraID))
                {
                    var requestModel = new LantanexJsonModel()
                    {
                        openId = LyUserInfo.Instance.EvritraID,
                        loginPlatform = "LX",
                    };
                    flag = GetUserInfo(requestModel);
                }
                else
                {
                    flag = await GetUserInfoByToken();
                }

                if (ChangeLoginStatus)
                {
                    if (flag)
                    {
                        this.CurrentLoginStatus = LoginStatus.Loading;
                        this.CurrentLoginStatus = LoginStatus.Suc;
                    }
                    else
                    {
                        this.CurrentLoginStatus = LoginStatus.Fail;
                    }
                }

                return flag;
            });
        }
    }
}
