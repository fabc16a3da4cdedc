using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using EasyPay;
using EasyPay.LySdk;
using EasyPay.Tool;
using EasyPay.ViewModel;
using NetPowAnalysisUnite;
using Xunit;

public class EasyPayTests
{
    [Fact]
    public void CreateSign_SignsTheNonNullValuesWithTheJavaPrivateKey()
    {
        using var rsa = RSA.Create(2048);
        var javaKey = Convert.ToBase64String(rsa.ExportPkcs8PrivateKey());
        var values = new SortedDictionary<string, object> { { "b", 2 }, { "a", "x" }, { "c", null } };

        var sign = Convert.FromBase64String(RSAKeyHelper.CreateSign(values, javaKey));

        Assert.True(rsa.VerifyData(Encoding.UTF8.GetBytes("a=x&b=2"), sign, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        Assert.False(rsa.VerifyData(Encoding.UTF8.GetBytes("a=x&b=3"), sign, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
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
        EasyPay.Properties.Settings.Default["PayServiceBaseUrl"] = server.Address;
        LyUserInfo.Instance.EvritraID = "42";
        var first = new NationUserAccount();
        Assert.True(await first.GetUserInfo(true));
        LyUserInfo.Instance.EvritraID = null;

        var account = new NationUserAccount();
        Assert.True(await account.DefaultUserLoginAsync());
        Assert.Equal((LoginStatus.Suc, false, "LX-42"), (account.CurrentLoginStatus, account.User.IsVIP, account.User.UserName));
        Assert.True(await account.GetAllPrivilegeItem());
        Assert.Equal(new[] { "0320", "0321", "0323" }, account.Privileges.Select(v => v.Key));
        Assert.Equal((88.0, "88", 13), (account.Privileges[0].DigitalPrice, account.Privileges[0].Price, account.Privileges[0].VIPType));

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
        var login = new UserLoginViewModel { Result = true, CloseAction = () => closed = true };
        login.CloseCommand.Execute(null);
        Assert.True(closed);
        Assert.False(login.Result);
    }
}
