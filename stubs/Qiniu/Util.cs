// Stand-in for the Qiniu SDK (Qiniu.Util): access/secret key pair and the upload token built from it.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Qiniu.Util
{
    public class Mac
    {
        public Mac(string accessKey, string secretKey)
        {
            AccessKey = accessKey;
            SecretKey = secretKey;
        }

        public string AccessKey { get; }
        public string SecretKey { get; }

        /// <summary>
        /// "AccessKey:urlsafe-base64(HMAC-SHA1(SecretKey, data))".
        /// </summary>
        internal string Sign(string data)
        {
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(SecretKey ?? "")))
                return AccessKey + ":" + Base64.UrlSafeBase64Encode(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
        }
    }

    public static class Auth
    {
        /// <summary>
        /// Upload token: the signed, url-safe base64 policy, "AccessKey:sign:encodedPolicy".
        /// </summary>
        public static string CreateUploadToken(Mac mac, string jsonBody)
        {
            string encodedPolicy = Base64.UrlSafeBase64Encode(Encoding.UTF8.GetBytes(jsonBody));
            return mac.Sign(encodedPolicy) + ":" + encodedPolicy;
        }
    }

    internal static class Base64
    {
        public static string UrlSafeBase64Encode(byte[] data) => Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_');
    }
}
