// Stand-in for the Qiniu SDK (Qiniu.Storage): put policy, zones, form and resumable upload over HTTP, download links.
using Newtonsoft.Json;
using Qiniu.Http;
using Qiniu.Util;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Qiniu.Storage
{
    public class PutPolicy
    {
        [JsonProperty("scope")]
        public string Scope { get; set; }

        /// <summary>
        /// Unix time (seconds) after which the token is refused.
        /// </summary>
        [JsonProperty("deadline")]
        public int Deadline { get; set; }

        [JsonProperty("deleteAfterDays", NullValueHandling = NullValueHandling.Ignore)]
        public int? DeleteAfterDays { get; set; }

        public void SetExpires(int expireInSeconds)
        {
            Deadline = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + expireInSeconds);
        }

        public string ToJsonString() => JsonConvert.SerializeObject(this);
    }

    /// <summary>
    /// A storage region and the host its uploads go to. A host written with its scheme is used as it stands; a bare host
    /// takes http or https from Config.UseHttps.
    /// </summary>
    public class Zone
    {
        private Zone()
        {
        }

        /// <summary>
        /// Empty until the program sets it from its settings.
        /// </summary>
        public string UpHost { get; set; } = string.Empty;

        public static Zone ZONE_CN_East { get; } = new Zone();
        public static Zone ZONE_AS_Singapore { get; } = new Zone();
    }

    public enum ChunkUnit
    {
        U512K = 512 * 1024,
    }

    public class Config
    {
        public Zone Zone { get; set; } = Zone.ZONE_CN_East;
        public bool UseHttps { get; set; }
        /// <summary>
        /// Never read in this stub, so uploads always go to Zone.UpHost; in the Qiniu SDK this flag
        /// chooses the zone's CDN upload hosts over its source hosts.
        /// </summary>
        public bool UseCdnDomains { get; set; }
        public ChunkUnit ChunkSize { get; set; } = ChunkUnit.U512K;

        internal string UpHostUrl()
        {
            string host = Zone.UpHost.TrimEnd('/');
            return host.Contains("://") ? host : (UseHttps ? "https://" : "http://") + host;
        }
    }

    public delegate void UploadProgressHandler(long uploadedBytes, long totalBytes);

    public class PutExtra
    {
        public UploadProgressHandler ProgressHandler;
        public int MaxRetryTimes { get; set; } = 3;

        /// <summary>
        /// Where the resumable upload notes how many bytes it has sent; deleted when the upload ends.
        /// </summary>
        public string ResumeRecordFile { get; set; }
    }

    public static class ResumeHelper
    {
        /// <summary>
        /// A record file in the temp folder named after the file, its modification time and the key.
        /// </summary>
        public static string GetDefaultRecordKey(string localFile, string key)
        {
            string id = localFile + ":" + File.GetLastWriteTimeUtc(localFile).Ticks + ":" + key;
            using (var sha1 = System.Security.Cryptography.SHA1.Create())
                return Path.Combine(Path.GetTempPath(), "qiniu_" + BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(id))).Replace("-", "") + ".resume");
        }
    }

    /// <summary>
    /// Form upload: one multipart POST (token, key, file) to the zone's upload host.
    /// </summary>
    public class FormUploader
    {
        private readonly Config _config;

        public FormUploader(Config config)
        {
            _config = config;
        }

        public HttpResult UploadFile(string localFile, string key, string token, PutExtra extra)
        {
            using (FileStream stream = File.OpenRead(localFile))
                return Upload.Post(_config, stream, Path.GetFileName(localFile), key, token, extra);
        }
    }

    /// <summary>
    /// Sends the data in chunks of Config.ChunkSize within one multipart POST and tries again up to MaxRetryTimes
    /// when no reply or a server error (5xx) comes back.
    /// </summary>
    public class ResumableUploader
    {
        private readonly Config _config;

        public ResumableUploader(Config config)
        {
            _config = config;
        }

        public HttpResult UploadFile(string localFile, string key, string token, PutExtra extra)
        {
            using (FileStream stream = File.OpenRead(localFile))
                return UploadStream(stream, key, token, extra, Path.GetFileName(localFile));
        }

        public HttpResult UploadStream(Stream stream, string key, string token, PutExtra extra)
        {
            return UploadStream(stream, key, token, extra, key);
        }

        private HttpResult UploadStream(Stream stream, string key, string token, PutExtra extra, string fileName)
        {
            long start = stream.CanSeek ? stream.Position : 0;
            int tries = Math.Max(1, (extra?.MaxRetryTimes ?? 0) + 1);
            HttpResult result = null;
            for (int i = 0; i < tries; i++)
            {
                // Each try sends the whole stream again from its start position as one form POST;
                // the Qiniu SDK's resumable upload instead sends the file in separate blocks and
                // chunks and sends again only those that failed.
                if (i > 0 && stream.CanSeek)
                    stream.Position = start;
                result = Upload.Post(_config, stream, fileName, key, token, extra);
                if (result.Code > 0 && result.Code < 500 || !stream.CanSeek)
                    break;
            }
            // The record file is only written and deleted in this stub, never read back, so an
            // interrupted upload starts over from the beginning; the Qiniu SDK reads the record to
            // continue after the blocks it has already sent.
            if (!string.IsNullOrEmpty(extra?.ResumeRecordFile) && File.Exists(extra.ResumeRecordFile))
                File.Delete(extra.ResumeRecordFile);
            return result;
        }
    }

    internal static class Upload
    {
        public static HttpResult Post(Config config, Stream data, string fileName, string key, string token, PutExtra extra)
        {
            string boundary = "----QiniuStandIn" + Guid.NewGuid().ToString("N");
            Encoding utf8 = new UTF8Encoding(false);
            StringBuilder head = new StringBuilder();
            head.Append("--").Append(boundary).Append("\r\nContent-Disposition: form-data; name=\"token\"\r\n\r\n").Append(token).Append("\r\n");
            if (key != null)
                head.Append("--").Append(boundary).Append("\r\nContent-Disposition: form-data; name=\"key\"\r\n\r\n").Append(key).Append("\r\n");
            head.Append("--").Append(boundary).Append("\r\nContent-Disposition: form-data; name=\"file\"; filename=\"").Append(fileName)
                .Append("\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            byte[] headBytes = utf8.GetBytes(head.ToString());
            byte[] tailBytes = utf8.GetBytes("\r\n--" + boundary + "--\r\n");
            long total = data.CanSeek ? data.Length - data.Position : -1;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(config.UpHostUrl());
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                request.AllowWriteStreamBuffering = total < 0;
                if (total >= 0)
                    request.ContentLength = headBytes.Length + total + tailBytes.Length;
                using (Stream body = request.GetRequestStream())
                {
                    body.Write(headBytes, 0, headBytes.Length);
                    byte[] buffer = new byte[(int)config.ChunkSize];
                    long sent = 0;
                    int read;
                    while ((read = data.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        body.Write(buffer, 0, read);
                        sent += read;
                        if (extra != null && !string.IsNullOrEmpty(extra.ResumeRecordFile))
                            File.WriteAllText(extra.ResumeRecordFile, sent.ToString());
                        extra?.ProgressHandler?.Invoke(sent, total < 0 ? sent : total);
                    }
                    body.Write(tailBytes, 0, tailBytes.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    return Read(response);
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                using (response)
                    return Read(response);
            }
            catch (Exception ex)
            {
                return new HttpResult { Code = -1, Text = ex.Message };
            }
        }

        private static HttpResult Read(HttpWebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return new HttpResult { Code = (int)response.StatusCode, Text = reader.ReadToEnd() };
        }
    }

    public static class DownloadManager
    {
        /// <summary>
        /// domain/key, the key url-escaped.
        /// </summary>
        public static string CreatePublishUrl(string domain, string fileName)
        {
            return domain.TrimEnd('/') + "/" + Uri.EscapeUriString(fileName);
        }

        /// <summary>
        /// The public link with e=deadline, signed: "...?e=deadline&amp;token=AccessKey:sign".
        /// </summary>
        public static string CreatePrivateUrl(Mac mac, string domain, string fileName, int expireInSeconds = 3600)
        {
            string url = CreatePublishUrl(domain, fileName);
            long deadline = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + expireInSeconds;
            url += (url.Contains("?") ? "&" : "?") + "e=" + deadline;
            return url + "&token=" + mac.Sign(url);
        }
    }
}
