/*
 * Converts office files to PDF through a remote conversion API, and OFD files locally through the
 * OFDRW converter. On the remote path, File2PDFConvert uploads the source through APIHelp, then
 * passes the returned link and options as query parameters to the conversion endpoint. It polls a
 * progress endpoint with the token that comes back and downloads the finished PDF to the task's
 * save path. Failures are reported through the static ErrorInfo, which the entry point returns
 * with the result. The OFD methods try the PDFBox backend first and fall back to iText.
 */
using SoltaRel.Extensions.Core;
using SoltaRel.Extensions.Enums;
using SoltaRel.Extensions.Helpers;
using SoltaRel.Extensions.Models;
using SoltaRel.Extensions.Qiniu;
using Newtonsoft.Json;
using TorlaVex.Config;
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Utils;
using org.ofdrw.converter;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SoltaRel.Extensions.API
{
    /// <summary>
    /// 文件转换接口
    /// </summary>
    static class File2PDFConvertAPI
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        public static string ErrorInfo { get; set; }

        /// <summary>
        /// 文件转PDF
        /// </summary>
        /// <param name="model">转换信息</param>
        /// <param name="settings">转换设置</param>
        /// <returns></returns>
        public async static Task<Tuple<bool, string>> File2PDFConvert(FileConvertTaskModel model, SettingsModel settings)
        {
            // The whole pipeline runs on a thread-pool task, since the upload and the HTTP calls
            // inside it block.
            return await Task.Run(async () =>
            {
                bool flag = false;
                //上传文件，返回地址
                string url = APIHelp.UpdateToQiNiuCloud(model);
                flag = await InvokeAPIAsync(url, model, settings);
                return Tuple.Create(flag, ErrorInfo);
            });
        }
        /// <summary>
        /// 调用API
        /// </summary>
        /// <param name="url">文件连接</param>
        /// <param name="taskModel">转换信息</param>
        /// <returns></returns>
        private static async Task<bool> InvokeAPIAsync(string url, FileConvertTaskModel taskModel, SettingsModel Settings)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            // Every request carries the file link and the source extension as "type"; the options
            // below are added only when they apply.
            System.Collections.Specialized.NameValueCollection dic = new System.Collections.Specialized.NameValueCollection()
                    {
                        { "url", url},
                        { "type", taskModel.SourceFileExtension},
                    };
            // Excel-only options. The print-area setting maps NotUsed to 0, Used to 1 and
            // NotUsedButWithContent to 2, and any other value also sends 0.
            if (taskModel.ConvertType == ConvertType.Excel)
            {
                switch (Settings.ExcelUserPrintArea)
                {
                    case ExcelUserPrintAreaEnum.NotUsed:
                        dic.Add("exceluseprintarea", "0");
                        break;
                    case ExcelUserPrintAreaEnum.Used:
                        dic.Add("exceluseprintarea", "1");
                        break;
                    case ExcelUserPrintAreaEnum.NotUsedButWithContent:
                        dic.Add("exceluseprintarea", "2");
                        break;
                    default:
                        dic.Add("exceluseprintarea", "0");
                        break;
                }
                dic.Add("exceliscenter", Settings.Centered == true ? "1" : "0");
                // This flag is inverted: DisplayGridLines true sends excelnotshowgridlines=0, and
                // false sends 1.
                dic.Add("excelnotshowgridlines", Settings.DisplayGridLines == true ? "0" : "1");
            }
            if (Settings.IsMergeOnePdf)
            {
                // imagepdf=1 is sent only when IsMergeOnePdf is set; otherwise the parameter is
                // left out.
                dic.Add("imagepdf", "1");
            }
            //调用API
            string response = AliGetHttpResponse(AppRuntime.Default.Host.Config["RemoteServices:DocConvertApi"], dic, 180000);
            // The submit call allows 180000 ms (three minutes). An empty reply stands for any
            // failure, and the connection check only chooses which message is reported.
            if (string.IsNullOrEmpty(response))
            {
                if (!NetWorkHelp.IsConnectInternet()) { ErrorInfo = "网络异常"; } else { ErrorInfo = "接口参数错误"; }
                return false;
            }
            //用json来接收并获取token
            SoltaRel.Extensions.Qiniu.BaiduAPIHelepr.PdfMsg msg = JsonConvert.DeserializeObject<SoltaRel.Extensions.Qiniu.BaiduAPIHelepr.PdfMsg>(response);
            // "10000" is the only accepted submit code; any other code reports the raw response
            // text.
            if (msg.code != "10000")
            {
                ErrorInfo = "接口返回数据:" + response;
                return false;
            }
            string token = msg.result.token;
            // continueNum counts unusable poll replies in a row; reaching ten ends the wait with
            // an error.
            int continueNum = 0;
            // At most 500 polls, each preceded by a one-second pause, so the worst case is at
            // least 500 seconds plus up to 30 seconds per poll request. Running out of polls
            // returns false with ErrorInfo unchanged.
            for (int i = 0; i < 500; i++)
            {
                await Task.Delay(1000);
                System.Collections.Specialized.NameValueCollection dic2 = new System.Collections.Specialized.NameValueCollection()
                {
                    {"token",token},
                };
                //获取文档转换结果
                string resultData = AliGetHttpResponse(AppRuntime.Default.Host.Config["RemoteServices:ConvertProgressQuery"], dic2, 30000);
                //连续十次为空值为异常
                if (string.IsNullOrEmpty(resultData))
                {
                    if (++continueNum >= 10)
                    {
                        if (!NetWorkHelp.IsConnectInternet()) { ErrorInfo = "网络异常:网络连接异常"; } else { ErrorInfo = "接口返回数据为空:" + resultData; }
                        return false;
                    }
                }
                else
                {
                    // A non-empty reply resets the count, so only an unbroken run of bad replies
                    // can end the loop.
                    continueNum = 0;
                }
                SoltaRel.Extensions.Qiniu.BaiduAPIHelepr.PdfMsg pdfResult = JsonConvert.DeserializeObject<SoltaRel.Extensions.Qiniu.BaiduAPIHelepr.PdfMsg>(resultData);
                if (pdfResult == null)
                {
                    // A reply that parses to null counts toward the same limit and skips the
                    // status check for this round.
                    if (++continueNum >= 10)
                    {
                        if (!NetWorkHelp.IsConnectInternet()) { ErrorInfo = "网络异常:" + resultData; } else { ErrorInfo = "未知异常:" + resultData; }
                        return false;
                    }
                    continue;
                }
                // Status is compared case-insensitively. "Failed" ends the loop with the submit
                // response in ErrorInfo, "Done" starts the download, and any other status keeps
                // polling.
                if (string.Equals(pdfResult.result.status, "Failed", StringComparison.OrdinalIgnoreCase))
                {
                    ErrorInfo = "返回数据:" + response;
                    return false;
                }
                if (string.Equals(pdfResult.result.status, "Done", StringComparison.OrdinalIgnoreCase))
                {
                    return await DownLoadFiles(pdfResult.result.pdfurl, taskModel);
                }
            }
            return false;
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="taskModel"></param>
        /// <returns></returns>
        private static Task<bool> DownLoadFiles(string Url, FileConvertTaskModel taskModel)
        {
            // The download target is the task's SaveFilePath, and the download result becomes the
            // conversion result.
            return Helpers.FileDownloadHelper.DownloadFileAsync(Url, taskModel.SaveFilePath);
        }
        /// <summary>
        /// 获取HTTP响应
        /// </summary>
        /// <param name="url"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string GetHttpResponse(string url, NameValueCollection param, int Timeout)
        {
            // Builds url?key=value&key=value from the collection in its key order, appending keys
            // and values as given, and sends a GET. Any error, including a timeout or a
            // non-success HTTP status, yields an empty string.
            String strResult = string.Empty;
            StringBuilder builder = new StringBuilder();
            builder.Append(url);

            //添加参数
            if (param.Count > 0)
            {
                builder.Append("?");
                int i = 0;
                foreach (String key in param.Keys)
                {
                    if (i > 0)
                        builder.Append("&");
                    builder.AppendFormat("{0}={1}", key, param[key]);
                    i++;
                }
            }
            //创建request对象
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(builder.ToString());

            //GET是从服务器上获取数据，指定请求方式
            req.Method = "GET";
            req.ContentType = "application/json; charset=utf-8";
            req.Timeout = Timeout;
            // Every request carries this fixed Authorization header.
            req.Headers.Add("Authorization", "APPCODE YOUR_APPCODE");
            Stream stream = null;
            try
            {
                //请求接口并获得数据流
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                stream = rsp.GetResponseStream();

                //response对象显示返回的内容
                using (var reader = new StreamReader(stream))
                {
                    strResult = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                strResult = string.Empty;
            }
            finally
            {
                // Closes the response stream if one was obtained; on success the reader's using
                // block has already closed it.
                if (stream != null) { stream.Close(); }
            }
            return strResult;
        }
        /// <summary>
        /// AL获取HTTP响应
        /// </summary>
        /// <param name="url"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string AliGetHttpResponse(string url, NameValueCollection param, int Timeout)
        {
            // Same request building and error handling as GetHttpResponse; the conversion calls in
            // this class use this one.
            String strResult = string.Empty;
            StringBuilder builder = new StringBuilder();
            builder.Append(url);

            //添加参数
            if (param.Count > 0)
            {
                builder.Append("?");
                int i = 0;
                foreach (String key in param.Keys)
                {
                    if (i > 0)
                        builder.Append("&");
                    builder.AppendFormat("{0}={1}", key, param[key]);
                    i++;
                }
            }
            //创建request对象
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(builder.ToString());

            //GET是从服务器上获取数据，指定请求方式
            req.Method = "GET";
            req.ContentType = "application/json; charset=utf-8";
            req.Timeout = Timeout;
            req.Headers.Add("Authorization", "APPCODE YOUR_APPCODE");
            Stream stream = null;
            try
            {
                //请求接口并获得数据流
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                stream = rsp.GetResponseStream();

                //response对象显示返回的内容
                using (var reader = new StreamReader(stream))
                {
                    strResult = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                strResult = string.Empty;
            }
            finally
            {
                if (stream != null) { stream.Close(); }
            }
            return strResult;
        }

        /// <summary>
        /// Converts to the task's SaveFilePath on a thread-pool task. If the PDFBox backend throws,
        /// the conversion is retried with iText, and only the second exception's message is
        /// returned.
        /// </summary>
        public async static Task<Tuple<bool, string>> OFD2PDF(FileConvertTaskModel model)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // The backend is selected right before each ofd2pdf call, so each attempt runs
                    // with the backend chosen just before it.
                    org.ofdrw.converter.ConvertHelper.usePDFBox();
                    ConvertHelper.ofd2pdf(model.SourceFilePath, model.SaveFilePath);
                    return Tuple.Create(true, "");
                }
                catch (Exception)
                {
                    try
                    {
                        org.ofdrw.converter.ConvertHelper.useIText();
                        ConvertHelper.ofd2pdf(model.SourceFilePath, model.SaveFilePath);
                        return Tuple.Create(true, "");
                    }
                    catch (Exception ex2)
                    {
                        return Tuple.Create(false, ex2.Message);
                    }
                }
            });
        }

        /// <summary>
        /// OFD本地转换
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="convertInfo"></param>
        /// <returns></returns>
        public static bool OFD2PDF(string sourcePath, out ConvertInfoModel convertInfo)
        {
            // Synchronous variant that picks its own output path in PackageName\OfdConvert under
            // AppData. It returns that path through convertInfo whether or not the conversion
            // succeeds.
            convertInfo = new ConvertInfoModel();
            convertInfo.SourceFilePath = sourcePath;
            convertInfo.SourceFileName = System.IO.Path.GetFileNameWithoutExtension(sourcePath);
            convertInfo.SourceExtension = System.IO.Path.GetExtension(sourcePath);
            string SavePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AccountConfig.PackageName + "\\OfdConvert\\");
            // This creates the OfdConvert folder before the converter writes into it.
            if (!Directory.Exists(SavePath))
            {
                Directory.CreateDirectory(SavePath);
            }
            // Same symbol stripping and GetNewPathForDupes handling as the CAJ output path, with a
            // .pdf extension.
            convertInfo.SavePath = TorlaVex.Tool.Utils.FileNameCheckHelper.GetNewPathForDupes(SavePath + "\\" + TorlaVex.Tool.Utils.FileNameCheckHelper.RemoveSymbolsFromFileName(convertInfo.SourceFileName) + ".pdf");
            convertInfo.SaveFileName = System.IO.Path.GetFileNameWithoutExtension(convertInfo.SavePath);
            convertInfo.SaveExtension = "pdf";
            try
            {
                org.ofdrw.converter.ConvertHelper.usePDFBox();
                ConvertHelper.ofd2pdf(sourcePath, convertInfo.SavePath);
                return true;
            }
            catch (Exception)
            {
                try
                {
                    org.ofdrw.converter.ConvertHelper.useIText();
                    ConvertHelper.ofd2pdf(sourcePath, convertInfo.SavePath);
                    return true;
                }
                catch (Exception)
                {
                    // Both backends failed; the exception details are dropped and only false is
                    // returned.
                    return false;
                }
            }
        }

    }
}
