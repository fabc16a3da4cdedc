/*
 * Stand-in for the pay service, the complaint service and the WeChat and Alipay sign-in, which
 * can't be had outside their owners' network: a small HttpListener server on 127.0.0.1 answering
 * the paths the program calls, each answer computed from the request.
 * - Sign-in (a plain stand-in): the WeChat and Alipay sign-in pages are a form asking for an account
 *   name, posted so that no address before the last holds the redirect_uri; the answer moves on to
 *   the redirect_uri with a new code (WeChat code and state, Alipay auth_code) by a page, not an
 *   HTTP redirect. WeChat's access_token gives the openid of a code's account; the Alipay callback
 *   moves on to /?userId= with the account's Alipay id. threePartiesLogin gives the user named by
 *   openId and loginPlatform with a new accessToken; tokenLogin gives back the user a token belongs
 *   to. A user is known by its userId and by the openId it signed in with.
 * - Billing answers unpaid: no user is ever VIP and no order is ever paid.
 * - getPrice gives the plans it holds for the asked functionIds.
 * - weixin and alipay getQrCode and evritra createPayment open a new order for a known user.
 * - A multipart complaint is saved in a folder of its own: complaint.json and the photo.
 * Start: dotnet run --project stubs/ServiceStandIn -- <port> [complaint folder]
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ServiceStandIn
{
    public class Server : IDisposable
    {
        /// <summary>
        /// The plans on sale, in the order this service keeps them; buyCount is the plan's length in
        /// months, 13 meaning permanent.
        /// </summary>
        private static readonly (string functionId, double price, string subject, int buyCount)[] Plans =
        {
            ("0323", 25, "月度会员", 1),
            ("0321", 68, "年度会员", 12),
            ("0320", 88, "永久会员", 13),
            ("0322", 98, "永久会员", 13),
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly string complaintFolder;
        /// <summary>
        /// User id by the token issued to it.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// The known users, each by its userId and by the openId it signed in with.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> users = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// The sign-in services' id of each account, by platform and account name.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> accountIds = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// The account id each unused sign-in code stands for, by platform and code.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> signInCodes = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// An HTML answer.
        /// </summary>
        private record Page(string Html, int Status = 200);

        public string Address { get; }

        public Server(int port, string complaintFolder)
        {
            this.complaintFolder = complaintFolder;
            Address = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(Listen);
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var folder = Path.GetFullPath(args.Length > 1 ? args[1] : "complaints");
            using (var server = new Server(port, folder))
            {
                Console.WriteLine($"Pay, complaint and sign-in stand-in on {server.Address}; complaints go to {folder}. Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            object reply;
            try
            {
                reply = Answer(context.Request, body.ToArray());
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 400;
                reply = new { succ = false, msg = e.Message };
            }
            var page = reply as Page;
            var bytes = page != null ? Encoding.UTF8.GetBytes(page.Html) : JsonSerializer.SerializeToUtf8Bytes(reply);
            context.Response.ContentType = page != null ? "text/html; charset=utf-8" : "application/json";
            if (page != null)
                context.Response.StatusCode = page.Status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Answer(HttpListenerRequest request, byte[] body)
        {
            var path = request.Url.AbsolutePath;
            if (path == "/Statistics_branch/api/saveUserComplaints")
            {
                SaveComplaint(request.ContentType, body);
                return new { code = 200 };
            }
            switch (path)
            {
                case "/connect/qrconnect":
                    return SignIn(request, body, "weixin");
                case "/oauth2/publicAppAuthorize.htm":
                    return SignIn(request, body, "alipay");
                case "/sns/oauth2/access_token":
                    return signInCodes.TryRemove("weixin/" + request.QueryString["code"], out var openid)
                        ? new { openid }
                        : (object)new { errcode = 40029, errmsg = "invalid code" };
                case "/appPay/api/authorize/callback/alipay":
                    return signInCodes.TryRemove("alipay/" + request.QueryString["auth_code"], out var alipayId)
                        ? MoveOn(request.Url.GetLeftPart(UriPartial.Authority) + "/?userId=" + alipayId)
                        : new Page("<html><body>Unknown auth_code.</body></html>", 400);
            }
            var json = JsonNode.Parse(body);
            switch (path)
            {
                case "/appPay/api/user/info/threePartiesLogin":
                    var openId = Text(json, "openId");
                    var platform = Text(json, "loginPlatform");
                    if (string.IsNullOrEmpty(openId) || string.IsNullOrEmpty(platform))
                        return new { succ = false, msg = "openId and loginPlatform are needed" };
                    var userId = platform + "-" + openId;
                    users[userId] = users[openId] = true;
                    return UserReply(userId);
                case "/appPay/api/user/info/tokenLogin":
                    var token = Text(json, "token");
                    return token != null && tokens.TryGetValue(token, out var owner) ? UserReply(owner) : new { succ = false, msg = "unknown token" };
                case "/appPay/api/pay/price/getPrice":
                    var ids = json["functionIds"]?.AsArray().Select(v => (string)v).ToList() ?? new List<string>();
                    return new
                    {
                        succ = true,
                        data = Plans.Where(p => ids.Contains(p.functionId)).Select(p => new { p.functionId, p.price, p.subject, p.buyCount }).ToArray(),
                    };
                case "/appPay/api/weixin/order/getQrCode":
                    return users.ContainsKey(Text(json, "userName") ?? "")
                        ? new { succ = true, data = (object)new { outTradeId = NewOrder(out var wechatCode, "weixin", json), code_url = wechatCode } }
                        : UnknownUser();
                case "/appPay/api/alipay/order/getQrCode":
                    return users.ContainsKey(Text(json, "userName") ?? "")
                        ? new { succ = true, data = (object)new { out_trade_no = NewOrder(out var alipayCode, "alipay", json), qr_code = alipayCode } }
                        : UnknownUser();
                case "/appPay/api/evritra/order/createPayment":
                    return users.ContainsKey("LX-" + Text(json, "userId"))
                        ? new { succ = true, data = (object)new { tradeNo = NewOrder(out var tradeUrl, "evritra", json), tradeUrl } }
                        : UnknownUser();
            }
            return new { succ = false, msg = "no such path: " + path };
        }

        /// <summary>
        /// A sign-in page: asked for, the form; posted with an account name, a new code for that
        /// account's id on this platform, handed to the redirect_uri.
        /// </summary>
        private Page SignIn(HttpListenerRequest request, byte[] body, string platform)
        {
            var fields = request.HttpMethod == "POST" ? HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)) : request.QueryString;
            var redirect = fields["redirect_uri"];
            var account = fields["account"]?.Trim();
            if (string.IsNullOrEmpty(account))
            {
                var hidden = string.Concat(new[] { "redirect_uri", "state" }.Select(name => $"<input type=\"hidden\" name=\"{name}\" value=\"{WebUtility.HtmlEncode(fields[name])}\">"));
                return new Page($"<html><head><meta charset=\"utf-8\"><title>Sign in</title></head><body><form method=\"post\" action=\"{request.Url.AbsolutePath}\">"
                    + $"<p>{platform} account (stand-in): <input name=\"account\"></p>{hidden}<p><input type=\"submit\" value=\"Sign in\"></p></form></body></html>");
            }
            var id = accountIds.GetOrAdd(platform + "/" + account, _ => platform == "weixin" ? "o" + Guid.NewGuid().ToString("N").Substring(0, 16) : "2088" + Random.Shared.NextInt64(100000000000, 999999999999));
            var code = Guid.NewGuid().ToString("N");
            signInCodes[platform + "/" + code] = id;
            var query = platform == "weixin" ? $"code={code}&state={Uri.EscapeDataString(fields["state"] ?? "")}" : "auth_code=" + code;
            return MoveOn(redirect + (redirect.Contains('?') ? "&" : "?") + query);
        }

        /// <summary>
        /// A page that moves the browser on to the address, so that the browser itself navigates there.
        /// </summary>
        private static Page MoveOn(string address)
        {
            return new Page($"<html><head><meta http-equiv=\"refresh\" content=\"0; url={WebUtility.HtmlEncode(address)}\"></head><body>Signed in.</body></html>");
        }

        /// <summary>
        /// The user with a new access token; billing is a stand-in that never takes money, so the user
        /// is never VIP and has no expiry date.
        /// </summary>
        private object UserReply(string userId)
        {
            var accessToken = Guid.NewGuid().ToString("N");
            tokens[accessToken] = userId;
            return new { succ = true, data = new { userId, isR = false, timeExpire = "", accessToken } };
        }

        private static object UnknownUser()
        {
            return new { succ = false, msg = "unknown user" };
        }

        /// <summary>
        /// A new order number, and the payment text the QR code carries: the channel, the order, the
        /// plan and its price as the request gave them.
        /// </summary>
        private static string NewOrder(out string paymentText, string channel, JsonNode json)
        {
            var orderNo = DateTime.Now.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 8);
            var plan = Text(json, "subject") ?? Text(json, "productName");
            var price = Text(json, "price") ?? Text(json, "prices");
            paymentText = $"standin-pay://{channel}/{orderNo}?subject={Uri.EscapeDataString(plan ?? "")}&price={price}";
            return orderNo;
        }

        private static string Text(JsonNode json, string name)
        {
            var value = json?[name];
            return value == null ? null : value.GetValueKind() == JsonValueKind.String ? (string)value : value.ToJsonString();
        }

        /// <summary>
        /// Splits a multipart/form-data body into its fields and files and writes them to a new
        /// folder. The body is read as Latin-1 so that each byte stays one character.
        /// </summary>
        private void SaveComplaint(string contentType, byte[] body)
        {
            var boundary = "--" + Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)").Groups[1].Value;
            if (boundary == "--")
                throw new FormatException("not a multipart body");
            var folder = Directory.CreateDirectory(Path.Combine(complaintFolder, DateTime.Now.ToString("yyyyMMdd-HHmmss-") + Guid.NewGuid().ToString("N").Substring(0, 6))).FullName;
            var fields = new Dictionary<string, string>();
            foreach (var part in Encoding.Latin1.GetString(body).Split(boundary).Skip(1).TakeWhile(p => !p.StartsWith("--")))
            {
                var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var headers = part.Substring(0, split);
                var content = Encoding.Latin1.GetBytes(part.Substring(split + 4, part.Length - split - 6));
                var fileName = Regex.Match(headers, "\\bfilename=\"([^\"]*)\"");
                if (fileName.Success)
                    File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(fileName.Groups[1].Value)))), content);
                else
                    fields[Regex.Match(headers, "\\bname=\"([^\"]*)\"").Groups[1].Value] = Encoding.UTF8.GetString(content);
            }
            File.WriteAllText(Path.Combine(folder, "complaint.json"), JsonSerializer.Serialize(fields, new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }
    }
}
