/*
 * Tests the pay library: RSA signing with a PKCS#8 key and converting that key to .NET XML form,
 * logout, restoring a saved login, loading plans, WeChat sign-in and the login dialog's cancel
 * command. The local pay server from ComplaintTests answers the network calls. The tests share the
 * store from LocalDataFactory, and a new NationUserAccount reads its token and LoginType from
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EasyPay;
using EasyPay.LySdk;
using EasyPay.Tool;
using EasyPay.ViewModel;
using NetPowAnalysisUnite;
using Xunit;

public class EasyPayTests
{
    /// <summary>The steps of a sign-in that the login window's browser drives.</summary>
    class SignInAccount : NationUserAccount
    {
        public string Url => LoginURL;
        public bool SignIn(Uri redirect) => GetUserInfoByRedirectURL(redirect);
    }

    [Fact]
    public void CreateSign_SignsTheNonNullValuesWithTheJavaPrivateKey()
    {
        using var rsa = RSA.Create(2048);
        var javaKey = Convert.ToBase64String(rsa.ExportPkcs8PrivateKey());
        // The null under "c" must be skipped and keys taken in sorted order, so the signed text is
        // "a=x&b=2".
        var values = new SortedDictionary<string, object> { { "b", 2 }, { "a", "x" }, { "c", null } };

        var sign = Convert.FromBase64String(RSAKeyHelper.CreateSign(values, javaKey));

        Assert.True(rsa.VerifyData(Encoding.UTF8.GetBytes("a=x&b=2"), sign, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        // Changing one value must fail verification, which shows that the signature covers the
        // values.
        Assert.False(rsa.VerifyData(Encoding.UTF8.GetBytes("a=x&b=3"), sign, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

        // About one key in forty has a private value with a leading zero byte, which the Java key drops.
        RSA shortKey;
        RSAParameters p;
        // The XML export of a key whose private value starts with a zero byte is the expected
        // result, so the converter must restore the dropped leading zeros.
        do p = (shortKey = RSA.Create(1024)).ExportParameters(true);
        while (!new[] { p.D, p.P, p.Q, p.DP, p.DQ, p.InverseQ }.Any(v => v[0] == 0));
        // .NET Framework imports the key only with each value at its full length, as .NET writes it.
        Assert.Equal(shortKey.ToXmlString(true), RSAKeyHelper.PrivateKeyJavaToDotNet(Convert.ToBase64String(shortKey.ExportPkcs8PrivateKey())));
    }

    [Fact]
    public void Logout_ClearsTheSavedLoginForTheNextAccount()
    {
        var localData = LocalDataFactory.GetLocalDataByCurrentEnv();
        localData.SetValue("token", "saved-token");
        localData.SetValue("LoginType", "Alipay");
        localData.SetValue("UserInfo", "{}");
        var saved = new NationUserAccount();
        Assert.Equal("saved-token", saved.accessToken);
        Assert.Equal(LoginType.Alipay, saved.LoginType);

        var account = new NationUserAccount();
        // Logout must remove the token and UserInfo from the store, so a fresh account afterwards
        // starts with no token.
        Assert.True(account.UserLogoutAsync());

        Assert.True(string.IsNullOrEmpty(new NationUserAccount().accessToken));
        Assert.Null(localData.GetValue("UserInfo"));
        Assert.Null(account.User);
        Assert.Equal(LoginStatus.Fail, account.CurrentLoginStatus);
    }

    [Fact]
    public async Task SavedLoginIsRestoredAndPlansLoadFromThePayService()
    {
        using var server = ComplaintTests.StartStandIn(AudioConversionTests.TempDir());
        // These URLs are set before any account is made, so every call in this test reaches the
        // local server.
        EasyPay.Properties.Settings.Default["PayServiceBaseUrl"] = server.Address;
        EasyPay.Properties.Settings.Default["WechatLoginUrl"] = server.Address + "/connect/qrconnect";
        EasyPay.Properties.Settings.Default["WechatTokenUrl"] = server.Address + "/sns/oauth2/access_token";
        // With EvritraID set, GetUserInfo(true) succeeds and the later user name LX-42 carries
        // this id. It is cleared afterwards so the next account relies only on the saved login.
        LyUserInfo.Instance.EvritraID = "42";
        var first = new NationUserAccount();
        Assert.True(await first.GetUserInfo(true));
        LyUserInfo.Instance.EvritraID = null;

        var account = new NationUserAccount();
        Assert.True(await account.DefaultUserLoginAsync());
        Assert.Equal((LoginStatus.Suc, false, "LX-42"), (account.CurrentLoginStatus, account.User.IsVIP, account.User.UserName));
        Assert.True(await account.GetAllPrivilegeItem());
        // Plans come back keyed 0320, 0321 and 0323. The first is priced 88, as the double 88.0
        // and the text "88", with VIP type 13.
        Assert.Equal(new[] { "0320", "0321", "0323" }, account.Privileges.Select(v => v.Key));
        Assert.Equal((88.0, "88", 13), (account.Privileges[0].DigitalPrice, account.Privileges[0].Price, account.Privileges[0].VIPType));

        var wechat = new SignInAccount { LoginType = LoginType.Wechat };
        using var http = new HttpClient();
        var form = await http.GetStringAsync(wechat.Url);
        // Every hidden name and value pair in the login form is copied and HTML-decoded, then
        // "account" is set before the form is posted to its action path.
        var fields = Regex.Matches(form, "name=\"(\\w+)\" value=\"([^\"]*)\"").ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        fields["account"] = "alice";
        var page = await (await http.PostAsync(server.Address + Regex.Match(form, "action=\"([^\"]+)\"").Groups[1].Value, new FormUrlEncodedContent(fields))).Content.ReadAsStringAsync();
        // The reply page carries the redirect after "url="; its decoded address holds the code
        // that SignIn exchanges for a token saved to the store.
        Assert.True(wechat.SignIn(new Uri(WebUtility.HtmlDecode(Regex.Match(page, "url=([^\"]+)").Groups[1].Value))));
        Assert.StartsWith("WX-", wechat.User.ShowName);
        Assert.Equal(wechat.accessToken, LocalDataFactory.GetLocalDataByCurrentEnv().GetValue("token"));
        var madeUp = new SignInAccount { LoginType = LoginType.Wechat };
        // A code the server never issued must fail and leave User null.
        Assert.False(madeUp.SignIn(new Uri("https://www.paysite.example?code=made-up&state=STATE")));
        Assert.Null(madeUp.User);

        // A saved token the server never issued must make the restore fail and leave the account
        // logged out.
        LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("token", "never-issued");
        var stranger = new NationUserAccount();
        Assert.False(await stranger.DefaultUserLoginAsync());
        Assert.Equal(LoginStatus.Fail, stranger.CurrentLoginStatus);
        Assert.Null(stranger.User);
    }

    [Fact]
    public void LoginDialogCancelClosesWithFalse()
    {
        var closed = false;
        // Result starts true so the test can see that CloseCommand sets it to false and also calls
        // CloseAction.
        var login = new UserLoginViewModel { Result = true, CloseAction = () => closed = true };
        login.CloseCommand.Execute(null);
        Assert.True(closed);
        Assert.False(login.Result);
    }
}
