/*
 * Converts a Base64 PKCS#8 RSA private key, as Java exports it, into the RSAKeyValue XML that
 * RSACryptoServiceProvider.FromXmlString reads, and signs request parameters with it. CreateSign
 * joins the non-null pairs in key order, converts the key through PrivateKeyJavaToDotNet on every
 * call, and returns a Base64 SHA-256 PKCS#1 v1.5 signature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using System.Security.Cryptography;

namespace EasyPay
{
    /// <summary>
    /// RSA密钥转换
    /// </summary>
    public static class RSAKeyHelper
    {
        /// <summary>
        /// 将Java编码的RSA私钥转成.Net编码
        /// </summary>
        /// <param name="privateKey">java编码的RSA私钥</param>
        /// <returns></returns>
        public static string PrivateKeyJavaToDotNet(string privateKey)
        {
            // Invalid Base64 throws FormatException, and the cast throws InvalidCastException when
            // the parsed key is not an RSA CRT private key.
            byte[] bytes = Convert.FromBase64String(privateKey);
            var privateKeyParam = (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(bytes);
            var parameters = new Dictionary<string, BigInteger>();
            parameters.Add("Modulus", privateKeyParam.Modulus); //N
            parameters.Add("Exponent", privateKeyParam.PublicExponent); //E
            parameters.Add("P", privateKeyParam.P);
            parameters.Add("Q", privateKeyParam.Q);
            parameters.Add("DP", privateKeyParam.DP);
            parameters.Add("DQ", privateKeyParam.DQ);
            parameters.Add("InverseQ", privateKeyParam.QInv);
            parameters.Add("D", privateKeyParam.Exponent);
            StringBuilder sb = new StringBuilder("<RSAKeyValue>");
            // For a 2048-bit key this is 256: D is padded to 256 bytes and P, Q, DP, DQ and
            // InverseQ to (256 + 1) / 2 = 128, so a 127-byte DP gets one zero byte in front.
            // Modulus and Exponent keep their own length.
            int modulusLength = privateKeyParam.Modulus.ToByteArrayUnsigned().Length;
            foreach (var parameter in parameters)
            {
                // .NET imports D only as long as the modulus and the other private values only half
                // as long, so a leading zero byte that the big integer drops is put back.
                byte[] value = parameter.Value.ToByteArrayUnsigned();
                int length = parameter.Key == "D" ? modulusLength : parameter.Key == "Modulus" || parameter.Key == "Exponent" ? value.Length : (modulusLength + 1) / 2;
                sb.Append(string.Format("<{0}>{1}</{0}>", parameter.Key, Convert.ToBase64String(new byte[length - value.Length].Concat(value).ToArray())));
            }
            sb.Append("</RSAKeyValue>");
            return sb.ToString();
        }

        /// <summary>
        /// 拼接请求参数
        /// </summary>
        /// <param name="keyValues"></param>
        /// <param name="privateKey"></param>
        /// <returns></returns>
        public static string CreateSign(SortedDictionary<string, object> keyValues, string privateKey)
        {
            // Pairs follow the SortedDictionary's key order and null values are left out, e.g.
            // {b=2, a=1, c=null} signs "a=1&b=2"; values use their default string form with no
            // encoding.
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> item in keyValues)
            {
                if (item.Value != null)
                {
                    sb.Append(string.Format("{0}={1}&", item.Key, item.Value));
                }
            }
            // TrimEnd drops the trailing "&"; with no non-null values an empty string is signed.
            byte[] content = System.Text.Encoding.UTF8.GetBytes(sb.ToString().TrimEnd('&'));
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(PrivateKeyJavaToDotNet(privateKey));
                content = rsa.SignData(content, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                return Convert.ToBase64String(content);
            }
        }
    }
}
