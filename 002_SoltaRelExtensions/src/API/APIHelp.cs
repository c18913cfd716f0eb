/*
 * Static helpers for remote calls. GetHttpResponse sends a GET whose query string is built from a
 * NameValueCollection and returns the body text, or an empty string on any failure.
 * UpdateToQiNiuCloud uploads a conversion task's input through the shared QiniuManage on
 * GlobalVm.Default, reads the key from the JSON reply, and returns that key's access URL escaped.
 * If any step throws, it reports the exception and returns null.
 */
using SoltaRel.Extensions.Enums;
using SoltaRel.Extensions.Models;
using SoltaRel.Extensions.Qiniu;
using SoltaRel.ViewModels;
using TorlaVex.AnalysisReport;
using TorlaVex.Config;
using TorlaVex.Tool.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace SoltaRel.Extensions.API
{
    internal class APIHelp
    {

        public static string GetHttpResponse(string url, NameValueCollection param, int Timeout, string Headers, string host = null)
        {
            string strResult = string.Empty;

            //构造GET请求URL
            StringBuilder getUrl = new StringBuilder();
            getUrl.Append(url);
            // Keys and values are appended as given. With url "base" and params a=1 and b=2 the
            // result is "base?a=1&b=2"; an empty collection leaves the url unchanged.
            if (param.Count > 0)
            {
                getUrl.Append("?");
                int i = 0;
                foreach (string key in param.Keys)
                {

                    if (i > 0) getUrl.Append("&");
                    getUrl.AppendFormat("{0}={1}", key, param[key]);
                    i++;
                }
            }

            #region HttpWebRequest 请求
            HttpWebRequest getWebReq = (HttpWebRequest)WebRequest.Create(getUrl.ToString());
            getWebReq.Method = "GET";
            getWebReq.ContentType = "application/json; charset=utf-8";
            getWebReq.Timeout = Timeout;
            if (host != null)
            {
                getWebReq.Host = host;
            }
            // The Headers argument becomes the value of the single X-Bce-Signature header; it is
            // not parsed as a set of headers.
            getWebReq.Headers["X-Bce-Signature"] = Headers;
            Stream getstream = null;
            #endregion

            #region HttpWebRequest 响应
            try
            {
                HttpWebResponse getWebRes = (HttpWebResponse)getWebReq.GetResponse();
                getstream = getWebRes.GetResponseStream();
                using (StreamReader sr = new StreamReader(getstream))
                {
                    strResult = sr.ReadToEnd();
                }
                #endregion
            }
            catch (Exception)
            {
                strResult = string.Empty;
            }
            finally { getstream?.Close(); }
            return strResult;
        }
        public static string UpdateToQiNiuCloud(FileConvertTaskModel arg)
        {
            try
            {
                QiniuManage QiniuYunManage = GlobalVm.Default.QiniuYunManage;

                string filePath = string.Empty;

                // CAJ tasks upload the intermediate PDF at Caj2PdfPath instead of the original CAJ
                // file.
                if (arg.ConverterFileType == ConverterFileType.CajConverter)
                {
                    filePath = arg.Caj2PdfPath;
                }
                else
                {
                    filePath = arg.SourceFilePath;
                }

                Task<string> UploadMsg = QiniuYunManage.AsyncUploadFile(filePath, arg.ConvertType, null);
                // Wait blocks the calling thread until the upload finishes. A failed upload
                // surfaces here as an AggregateException and lands in the catch.
                UploadMsg.Wait();
                BaiduAPIHelepr.UploadMsgModel Msgmodel = JsonConvert.DeserializeObject<BaiduAPIHelepr.UploadMsgModel>(UploadMsg.Result);
                string Key = Msgmodel.key;//得到dowload的key字段
                string url2 = QiniuYunManage.GetAecsssUrl(Key);
                // The whole access URL is percent-escaped, so reserved characters such as ':' and
                // '/' become %3A and %2F.
                url2 = Uri.EscapeDataString(url2);
                return url2;
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_Exception(ex, "");
            }
            return null;

        }
    }
}
