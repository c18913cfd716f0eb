/*
 * Converts a PDF to a document, spreadsheet or presentation through a remote service.
 * PDF2DocumentConvert uploads the source with APIHelp.UpdateToQiNiuCloud. InvokeAPIAsync then
 * submits the returned file URL with the target type, polls the progress endpoint with the
 * returned token, and downloads the finished file to the task's SaveFilePath. Failure detail
 * travels through the static ErrorInfo, which each conversion clears first and reads last, so all
 * calls share one slot. GetHttpResponse sends every request as a GET and reports any error as an
 * empty string.
 */
using SoltaRel.Extensions.Helpers;
using SoltaRel.Extensions.Models;
using static SoltaRel.Extensions.Qiniu.BaiduAPIHelepr;
using Newtonsoft.Json;
using TorlaVex.Tool.Utils;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace SoltaRel.Extensions.API
{
    internal class PDF2DocumentMacros
    {
        //应用密钥 用于鉴权
        public const string AppSecret = "YOUR_APP_SECRET";
        //API 网关鉴权 code
        public const string AppCode = "YOUR_APP_CODE";
        //API 主机域名
        public const string _Host = "pdfconvert.api.bdymkt.com";
        //API请求签名
        public const string Signature = "AppCode/YOUR_APP_CODE";
        public const string PDFConvertAPIURL = @"http://pdf2doc.market.alicloudapi.com/v1/convert";
        public const string ConvertProgressQuery = @"https://api.duhuitech.com/q";
        /// <summary>
        /// 任务标识的自增索引
        /// </summary>
        public static int TaskIdIterator = 10000;
    }

    static class PDF2Document
    {
        #region 字段属性
        /// <summary>
        /// 错误信息
        /// </summary>
        public static string ErrorInfo { get; set; }

        #endregion

        #region Convert
        /// <summary>
        /// PDF转换Doc，Excel，PPT
        /// </summary>
        public static async Task<Tuple<bool, string>> PDF2DocumentConvert(FileConvertTaskModel model, SettingsModel settings)
        {
            return await Task.Run(async () =>
            {
                ErrorInfo = string.Empty;
                bool result = false;

                string url = APIHelp.UpdateToQiNiuCloud(model);
                result = await InvokeAPIAsync(url, model, settings);

                return Tuple.Create(result, ErrorInfo);
            });
        }

        #endregion

        #region Method 

        /// <summary>
        /// 调用转换 API
        /// </summary>
        /// <param name="url">文件下载地址</param>
        private static async Task<bool> InvokeAPIAsync(string url, FileConvertTaskModel taskModel, SettingsModel Settings)
        {
            // An empty URL means the upload gave nothing back; in that case ErrorInfo stays empty.
            if (string.IsNullOrEmpty(url))
                return false;

            NameValueCollection dic = new NameValueCollection
            {
                // APIHelp hands the URL over escaped and GetHttpResponse escapes every value, so
                // it is unescaped here to reach the service escaped once.
                { "url", Uri.UnescapeDataString(url) },
                { "type",taskModel.SaveFileExtension}
            };

            //当PDF转Excel；若为 “1” ，则提取转换好的 Excel文件，将所有数据放到一个 Sheet 中
            dic.Add("excelonesheet", "1");
            //选项参数 ocr 可以帮助您解决该问题。启用参数后，Excel 的布局分析会检测并跳过 PDF 格式大且看起来不整齐的情况。 如果是这样，PDF 将发送到 OCR 以获取文本信息。
            //设置为“1”这意味着每个 PDF 文档在被定向到表格布局分析之前都会进行 OCR。
            //设置为“2”即 PDF 判断大且看起来不像 Excel 布局。 它直接发送到 Excel 的本机 PDF 布局分析。只有在运行校验时文档均未返回布局格式，或未能返回正确的表格格式，再单独使用 OCR Flag = 1 进行提取。

            //是否开启OCR
            if (Settings.IsCheckOcr)
                dic.Add("ocr", "2");
            else
                dic.Add("ocr", "0");

            // The submit call waits up to 180000 ms (three minutes); each progress poll below
            // waits up to 30000 ms.
            var content = GetHttpResponse(Macros.PDFConvertAPIURL, dic, 180000);

            // Empty content means the request failed inside GetHttpResponse; the connectivity
            // check only picks which message is stored.
            if (string.IsNullOrEmpty(content))
            {
                ErrorInfo = NetWorkHelp.IsConnectInternet() ? "接口参数错误" : "网络异常";
                return false;
            }

            var msg = JsonConvert.DeserializeObject<PdfMsg>(content);

            // The service marks an accepted job with code "10000"; any other code stores the raw
            // response and stops.
            if (msg.code != "10000")
            {
                ErrorInfo = "接口返回数据:" + content;
                return false;
            }

            var token = msg.result.token;
            // continueNum counts back-to-back empty replies, and a non-empty reply resets it. Ten
            // empties in a row end the job, while isolated ones only skip a round.
            int continueNum = 0;
            // There are at most 500 polls, each preceded by a one-second wait. An unfinished job
            // is therefore given up after at least 500 seconds and returns false with ErrorInfo
            // still empty.
            for (int i = 0; i < 500; i++)
            {
                await Task.Delay(1000);
                NameValueCollection dic2 = new NameValueCollection
                {
                    { "token", token },
                };
                var resultData = GetHttpResponse(Macros.ConvertProgressQuery, dic2, 30000);

                if (string.IsNullOrEmpty(resultData))
                {
                    if (++continueNum >= 10)
                    { 
                        ErrorInfo = NetWorkHelp.IsConnectInternet() ? "网络异常:网络连接异常" : "接口返回数据为空:" + resultData;
                        return false;
                    }
                    else
                        continue;
                }
                else
                    continueNum = 0;

                var pdfResult = JsonConvert.DeserializeObject<PdfMsg>(resultData);

                if (pdfResult == null)
                {
                    if (++continueNum >= 10)
                    { 
                        ErrorInfo = NetWorkHelp.IsConnectInternet() ? "网络异常:" + resultData : "未知异常:" + resultData;
                        return false;
                    }
                    else
                        continue;
                }

                // Statuses other than Failed and Done, compared case-insensitively, leave the loop
                // waiting for the next poll.
                if (string.Equals(pdfResult.result.status,"Failed", StringComparison.OrdinalIgnoreCase))
                {
                    ErrorInfo = "返回数据:" + content;
                    return false;
                }

                if (string.Equals(pdfResult.result.status, "Done", StringComparison.OrdinalIgnoreCase))
                {
                    // The download result becomes the conversion result.
                    return await DownLoadFiles(pdfResult.result.fileurl, taskModel);
                }
            }
            return false;
        }

        /// <summary>
        /// 下载文件到本地
        /// </summary>
        private static async Task<bool> DownLoadFiles(string Url, FileConvertTaskModel taskModel)
        {
            return await FileDownloadHelper.DownloadFileAsync(Url, taskModel.SaveFilePath);
        }



        #region GetHttpResponse
        /// <summary>
        /// Appends the parameters as a query string, with keys raw, values escaped by
        /// Uri.EscapeDataString, and a null value sent as empty. For example, url="a b" and
        /// type="docx" give "?url=a%20b&amp;type=docx". With no parameters the URL is used as is.
        /// </summary>
        public static string GetHttpResponse(string url, NameValueCollection param, int Timeout)
        {
            string result = string.Empty;
            StringBuilder builder = new StringBuilder();
            builder.Append(url);
            if (param.Count > 0)
            {
                builder.Append("?");
                int i = 0;
                foreach (string key in param.Keys)
                {
                    if (i > 0)
                        builder.Append("&");

                    builder.AppendFormat("{0}={1}", key, Uri.EscapeDataString(param[key] ?? string.Empty));
                    i++;
                }
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(builder.ToString());
            request.Method = "GET";
            request.ContentType = "application/json; charset=utf-8";
            request.Timeout = Timeout;
            // The Timeout property is in milliseconds, and the Authorization header is built from
            // Macros.AppCode.
            request.Headers.Add("Authorization", "APPCODE " + Macros.AppCode);

            Stream stream = null;

            // Any failure, including timeouts and HTTP error statuses, is swallowed and returns an
            // empty string, which callers read as a failed request.
            try
            {
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                stream = response.GetResponseStream();
                using (StreamReader reader = new StreamReader(stream))
                {
                    result = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                result = string.Empty;
            }
            finally
            {
                // Closing the stream in finally also covers a failure while reading.
                stream?.Close();
            }
            return result;
        }
        #endregion

        #endregion
    }
}
