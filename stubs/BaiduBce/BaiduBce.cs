// Stand-in for the Baidu BCE SDK (BOS): PutObject sends the file with the session credentials to the configured endpoint.
using BaiduBce.Auth;
using BaiduBce.Services.Bos.Model;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace BaiduBce
{
    public class BceClientConfiguration
    {
        public DefaultBceSessionCredentials Credentials { get; set; }

        /// <summary>
        /// Service address (from the settings); objects go to Endpoint/bucket/key.
        /// </summary>
        public string Endpoint { get; set; }
    }
}

namespace BaiduBce.Auth
{
    /// <summary>
    /// Temporary credentials: the key pair plus the session token sent as x-bce-security-token.
    /// </summary>
    public class DefaultBceSessionCredentials
    {
        public DefaultBceSessionCredentials(string accessKeyId, string secretKey, string sessionToken)
        {
            AccessKeyId = accessKeyId;
            SecretKey = secretKey;
            SessionToken = sessionToken;
        }

        public string AccessKeyId { get; }
        public string SecretKey { get; }
        public string SessionToken { get; }
    }
}

namespace BaiduBce.Services.Bos.Model
{
    /// <summary>
    /// Empty in this stub, while the SDK's response carries the uploaded object's ETag.
    /// </summary>
    public class PutObjectResponse
    {
    }
}

namespace BaiduBce.Services.Bos
{
    public class BosClient
    {
        private readonly BceClientConfiguration _config;

        public BosClient(BceClientConfiguration config)
        {
            _config = config;
        }

        /// <summary>
        /// PUT Endpoint/bucket/key with the file as body, signed with bce-auth-v1. A refusal throws the WebException.
        /// </summary>
        public PutObjectResponse PutObject(string bucketName, string key, FileInfo file)
        {
            Uri uri = new Uri(_config.Endpoint.TrimEnd('/') + "/" + bucketName + "/" + UriEncode(key, false));
            string date = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "PUT";
            request.ContentType = "application/octet-stream";
            request.ContentLength = file.Length;
            request.AllowWriteStreamBuffering = false;
            request.Headers["x-bce-date"] = date;
            request.Headers["x-bce-security-token"] = _config.Credentials.SessionToken;
            request.Headers["Authorization"] = Authorization(uri, date, file.Length);

            using (Stream body = request.GetRequestStream())
            using (FileStream source = file.OpenRead())
                source.CopyTo(body);
            // This stub returns a new empty response and makes no retries, and a failed request
            // surfaces as a WebException. The SDK wraps service errors in its own exception type
            // instead.
            using (request.GetResponse())
                return new PutObjectResponse();
        }

        private string Authorization(Uri uri, string date, long length)
        {
            string prefix = $"bce-auth-v1/{_config.Credentials.AccessKeyId}/{date}/1800";
            var headers = new[]
            {
                Tuple.Create("content-length", length.ToString(CultureInfo.InvariantCulture)),
                Tuple.Create("host", uri.Authority),
                Tuple.Create("x-bce-date", date),
            };
            string canonicalHeaders = string.Join("\n", headers.Select(h => h.Item1 + ":" + UriEncode(h.Item2, true)).OrderBy(h => h, StringComparer.Ordinal));
            string canonicalRequest = "PUT\n" + UriEncode(Uri.UnescapeDataString(uri.AbsolutePath), false) + "\n\n" + canonicalHeaders;
            string signingKey = HmacSha256Hex(_config.Credentials.SecretKey ?? "", prefix);
            return prefix + "/" + string.Join(";", headers.Select(h => h.Item1)) + "/" + HmacSha256Hex(signingKey, canonicalRequest);
        }

        private static string HmacSha256Hex(string key, string data)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                return string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// RFC 3986 percent-encoding of everything but unreserved characters (and '/' unless encodeSlash).
        /// </summary>
        private static string UriEncode(string value, bool encodeSlash)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~' || (c == '/' && !encodeSlash))
                    sb.Append(c);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
