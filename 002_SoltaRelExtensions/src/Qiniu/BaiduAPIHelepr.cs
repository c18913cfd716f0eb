/*
 * Sends an HTTP GET to a conversion API, building the query string from a name/value collection
 * and attaching a fixed Host header and an X-Bce-Signature header, then returns the response body
 * as text. Nested classes describe JSON payloads. UploadMsgModel holds the hash and key of a
 * stored object. PdfMsg wraps a code, a message and a ResultModel with a task token, progress,
 * count, links and status.
 */
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace SoltaRel.Extensions.Qiniu
{
    public class BaiduAPIHelepr
    {
        private static string AccessKey = "YOUR_ACCESS_KEY";
        private static string AppSecret = "YOUR_APP_SECRET";
        private static string AppCode = "YOUR_APP_CODE";
        private static string _Host = @"pdfconvert.api.bdymkt.com";
        private static string Signature = "AppCode/YOUR_APP_CODE";


        public static string GetHttpResponse(string url, NameValueCollection param, int Timeout)
        {
            string result = "";//返回参数  
            StringBuilder builder = new StringBuilder();
            builder.Append(url);
            // An empty collection adds no question mark. Otherwise pairs are joined with & and
            // values are inserted as given, so {a:1, b:2} gives url?a=1&b=2, and a key with
            // several values yields them joined by commas.
            if (param.Count > 0)
            {
                builder.Append("?");
                int i = 0;
                foreach (var key in param.Keys)
                {
                    if (i > 0)
                        builder.Append("&");
                    builder.AppendFormat("{0}={1}", key, param[(string)key]);
                    i++;
                }
            }
            //创建Get请求  
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(builder.ToString());
            //请求方法  
            request.Method = "GET";

            //内容类型  
            request.ContentType = "application/json; charset=utf-8";

            // Timeout is in milliseconds and bounds the GetResponse call below.
            request.Timeout = Timeout;

            // The Host header is replaced with the fixed host, whatever host the URL names.
            request.Host = _Host;

            request.Headers["X-Bce-Signature"] = Signature;

            //获取响应内容  
            HttpWebResponse myHttpWebResponse = (HttpWebResponse)request.GetResponse();
            // GetResponse throws WebException for error statuses, so only successful replies reach
            // this read. The finally closes the stream even if reading fails.
            var resStream = myHttpWebResponse.GetResponseStream();
            try
            {
                using (StreamReader reader = new StreamReader(resStream))
                {
                    result = reader.ReadToEnd();
                }
            }
            finally
            {
                resStream.Close();
            }
            return result;
        }

        #region jsonClass

        public class UploadMsgModel
        {
            public string hash { get; set; }
            public string key { get; set; }
        }


        public class PdfMsg
        {
            public string code { get; set; }
            public string msg { get; set; }
            public ResultModel result { get; set; }
        }
        public class ResultModel
        {
            public string token { get; set; }
            public float progress { get; set; }
            public int count { get; set; }
            public string pdfurl { get; set; }
            public string fileurl { get; set; }

            public string status { get; set; }
        }
        #endregion
    }
}
