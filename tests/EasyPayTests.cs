using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using EasyPay;
using EasyPay.Tool;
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
}
