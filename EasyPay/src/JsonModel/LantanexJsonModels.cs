/*
 * Bodies the account sends to the pay service and the replies it reads, with the fields the
 * requests set and the replies' readers use. Each reply wraps its data with a succ flag.
 */
using System.Collections.Generic;

namespace EasyPay.JsonModel
{
    public class WechatLoginJsonModel
    {
        public string openid { get; set; }
    }

    /// <summary>
    /// One request body for every call: each factory method sets only the fields its call needs,
    /// while packageName and ver are copied from AccountConfig when the instance is built, so
    /// AccountConfig must be filled before any model is created.
    /// </summary>
    public class LantanexJsonModel
    {
        public string packageName { get; set; } = AccountConfig.Lantanex_AUTH_PackageName;
        public string ver { get; set; } = AccountConfig.Lantanex_AUTH_PackageVersionCode;
        public string token { get; set; }
        public string openId { get; set; }
        public string loginPlatform { get; set; }
        public string[] functionIds { get; set; }
        public string userName { get; set; }
        public string price { get; set; }
        public string subject { get; set; }
        /// <summary>
        /// Nullable so it stays unset in every request except the one from GetPayQRCodeModel.
        /// </summary>
        public int? vipType { get; set; }
        public string attach { get; set; }
        public string body { get; set; }

        public static LantanexJsonModel GetUserTokenLoginModel(string token)
        {
            return new LantanexJsonModel { token = token };
        }

        public static LantanexJsonModel GetWechatUserInfoModel(string key)
        {
            // The openId field carries the given key, and loginPlatform "WX" marks it as a WeChat
            // user.
            return new LantanexJsonModel { openId = key, loginPlatform = "WX" };
        }

        public static LantanexJsonModel GetALIUserInfoModel(string key)
        {
            // Same shape as the WeChat body, with loginPlatform "ALI" marking an Alipay user.
            return new LantanexJsonModel { openId = key, loginPlatform = "ALI" };
        }

        public static LantanexJsonModel GetPriceItemModel(string[] ids)
        {
            return new LantanexJsonModel { functionIds = ids };
        }

        /// <summary>
        /// Price travels as text here, while the plan reply gives it as a double.
        /// </summary>
        public static LantanexJsonModel GetPayQRCodeModel(string userName, string price, string subject, int vipType)
        {
            return new LantanexJsonModel { userName = userName, price = price, subject = subject, vipType = vipType };
        }
    }

    public class LantanexUserInfoJsonModel
    {
        public string userId { get; set; }
        public bool isR { get; set; }
        public string timeExpire { get; set; }
        public string accessToken { get; set; }
    }

    /// <summary>
    /// Reply for the login and user info calls; succ and data are read together.
    /// </summary>
    public class LantanexWrapUserInfoJsonModel
    {
        public bool succ { get; set; }
        public LantanexUserInfoJsonModel data { get; set; }
    }

    public class LantanexPrivilegeJsonModel
    {
        public string functionId { get; set; }
        /// <summary>
        /// A number, unlike the string price sent in requests; buyCount may be absent.
        /// </summary>
        public double price { get; set; }
        public string subject { get; set; }
        public int? buyCount { get; set; }
    }

    public class LantanexWrapPrivilegeJsonModel
    {
        public bool succ { get; set; }
        public List<LantanexPrivilegeJsonModel> data { get; set; }
    }

    public class LantanexPurchaseJsonModel
    {
        public string outTradeId { get; set; }
        public string code_url { get; set; }
        public string qr_code { get; set; }
    }

    /// <summary>
    /// Reply to a payment request: outTradeId names the order, with code_url and qr_code in data.
    /// </summary>
    public class LantanexWrapPurchaseJsonModel
    {
        public bool succ { get; set; }
        public LantanexPurchaseJsonModel data { get; set; }
    }

    public class HttpPurchaseDataModel
    {
        public string tradeNo { get; set; }
        public string tradeUrl { get; set; }
    }

    /// <summary>
    /// A second purchase reply shape, with the order in tradeNo and its payment address in
    /// tradeUrl.
    /// </summary>
    public class HttpPurchaseMessageModel
    {
        public bool succ { get; set; }
        public HttpPurchaseDataModel data { get; set; }
    }
}
