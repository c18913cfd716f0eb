/*
 * Converts a CAJ file to PDF through a remote conversion service in a fixed sequence. First it
 * logs in again if the stored token is missing or at least 29 days old. Then it fetches temporary
 * object-storage credentials, uploads the file under a fresh GUID key and creates a conversion
 * task. It polls the task's status once a second, then fetches the download URL and saves the PDF
 * locally. The two public entry points differ only in where the PDF goes and what they return. All
 * steps share static state: the credential fields, the task key the service returns, and
 * ErrorInfo, which each failing step overwrites and the entry points hand back; the token and its
 * creation time live in SettingConfig and outlast a single call.
 */
using SoltaRel.Extensions.Core;
using SoltaRel.Extensions.Helpers;
using SoltaRel.Extensions.Models;
using TorlaVex.Config;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace SoltaRel.Extensions.API
{
    /// <summary>
    /// Every member is static, so concurrent conversions share one RestClient, one task key, one
    /// set of credentials and one ErrorInfo.
    /// </summary>
    public static class Caj2PdfWebApi
    {
        /// <summary>
        /// Windows API that reports whether the system has a network connection; in this class only
        /// IsConnectInternet calls it.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(int Description, int ReservedValue);
        /// <summary>
        /// Each endpoint URL is rebuilt from the CajConvertApi config value on every access by
        /// plain concatenation, so that base value has to end where a path segment can be appended.
        /// </summary>
        private static string LoginUrl => AppRuntime.Default.Host.Config["RemoteServices:CajConvertApi"] + "login";
        private static string GetAuthUrl => AppRuntime.Default.Host.Config["RemoteServices:CajConvertApi"] + "auth";
        private static string CreatetaskUrl => AppRuntime.Default.Host.Config["RemoteServices:CajConvertApi"] + "createtask";
        /// <summary>
        /// The status and detail URLs end in a slash because CajKey is appended directly as the
        /// last path segment.
        /// </summary>
        private static string TaskstatusUrl => AppRuntime.Default.Host.Config["RemoteServices:CajConvertApi"] + "taskstatus/";
        private static string filedetailUrl => AppRuntime.Default.Host.Config["RemoteServices:CajConvertApi"] + "filedetail/";
        /// <summary>
        /// Shared client for every service call; its 30000 ms timeout applies to each request,
        /// including every status poll.
        /// </summary>
        public static RestClient restClient = new RestClient() { Timeout = 30000 };
        /// <summary>
        /// Last failure message from whichever step failed. Successful steps other than Login leave
        /// it unchanged, so a successful conversion can still return a status text left by an
        /// earlier poll.
        /// </summary>
        public static string ErrorInfo { get; set; } = string.Empty;
        /// <summary>
        /// Task key returned by CreateTask. CheckTaskStatus and GetFiledetail append it to their
        /// URLs and refuse to run while it is empty; it keeps its value after a call ends.
        /// </summary>
        public static string CajKey { get; set; } = string.Empty;
        /// <summary>
        /// Temporary upload credentials filled by GetAuthKey and passed to the upload helper; they
        /// are fetched again before every upload.
        /// </summary>
        public static string accessKeyId { get; set; } = string.Empty;
        public static string secretAccessKey { get; set; } = string.Empty;
        public static string securityToken { get; set; } = string.Empty;

        /// <summary>
        /// Caj转PDF网络接口
        /// </summary>
        /// <param name="fileConvertTask"></param>
        /// <returns></returns>
        public static async Task<Tuple<bool, string>> ConvertCaj2PdfApi(FileConvertTaskModel fileConvertTask)
        {
            // Returns (success, message). The message is ErrorInfo on the normal path, and the
            // exception text when an unexpected error occurs while the system still reports a
            // connection.
            try
            {
                //判断Token是否过期
                if (CheckTokenInvalid())
                {
                    //Login接口
                    bool loginRet = Login();
                    // Returning here skips the upload entirely; ErrorInfo already holds Login's
                    // message.
                    if (!loginRet)
                    {
                        return Tuple.Create(false, ErrorInfo);
                    }
                }
                //获取对象存储服务侧的临时AccessKeyID和SecretAccessKey，用于上传文件
                bool isGetAuthKeySucceed = GetAuthKey();
                // Credentials are requested on every conversion, even when the token is still
                // valid.
                if (isGetAuthKeySucceed)
                {
                    //上传文件
                    string cajKey = Guid.NewGuid().ToString() + fileConvertTask.SourceFileExtension;
                    // The object key is a new GUID plus the source extension, e.g. a .caj source
                    // gives "<guid>.caj", so repeated uploads of the same file get different keys.
                    bool isPutFileSucceed = BdossHepler.PutFileToBDOSS(fileConvertTask.SourceFilePath, cajKey, accessKeyId, secretAccessKey, securityToken);
                    if (isPutFileSucceed)
                    {
                        //createtask
                        bool isCreateTaskSucceed = CreateTask(fileConvertTask.SourceFileName + fileConvertTask.SourceFileExtension, cajKey);
                        // CreateTask stores the service's task key in CajKey, which the polling
                        // and detail calls below depend on.
                        if (isCreateTaskSucceed)
                        {
                            // Up to 61 status checks (continueNum 0 through 60), with a one-second
                            // pause after each unfinished one. That is roughly a minute of waiting
                            // plus request time, and each check may itself take up to the
                            // 30-second client timeout.
                            for (int continueNum = 0; continueNum <= 60; continueNum++)
                            {
                                //etching status
                                bool isCheckTaskStatusSuccees = CheckTaskStatus();
                                if (isCheckTaskStatusSuccees)
                                {
                                    break;
                                }
                                await Task.Delay(1000);
                            }

                            // This runs whether or not polling saw a finished status. If the task
                            // is still pending, GetFiledetail returns false with the pending
                            // message in ErrorInfo and control falls through to the failure
                            // return.
                            bool isGetDetailSucceed = GetFiledetail(out string downloadUrl);
                            if (isGetDetailSucceed)
                            {
                                //下载文件
                                // CAJ to PDF is the result itself; the other types read Caj2PdfPath next.
                                string pdfPath = fileConvertTask.ConvertType == TorlaVex.Tool.Enums.ConvertType.CAJtoPDF ? fileConvertTask.SaveFilePath : fileConvertTask.Caj2PdfPath;
                                // Creates the target folder so the download can write the file;
                                // nothing happens if the folder already exists.
                                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(pdfPath));
                                // The download result alone decides success; ErrorInfo is returned
                                // alongside it unchanged.
                                bool ret = await FileDownloadHelper.DownloadFileAsync(downloadUrl, pdfPath);
                                return Tuple.Create(ret, ErrorInfo);
                            }
                        }
                    }
                }
                // Reached when any step before the download fails; the failing step has already
                // set ErrorInfo.
                return Tuple.Create(false, ErrorInfo);
            }
            catch (Exception ex)
            {
                // When the system reports no connection, the network message replaces the
                // exception text and is also stored in ErrorInfo. Otherwise the exception message
                // is returned and ErrorInfo is left untouched.
                if (!IsConnectInternet())
                {
                    ErrorInfo = "请检查网络连接是否正常";
                    return Tuple.Create(false, ErrorInfo);
                }
                return Tuple.Create(false, ex.Message);
            }
        }
        /// <summary>
        /// Caj转PDF网络接口
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <returns></returns>
        public static async Task<Tuple<bool, ConvertInfoModel, string>> OpenFileCaj2PdfApi(string sourcePath)
        {
            // Same pipeline as ConvertCaj2PdfApi, but the caller gives only a path. The output
            // location is derived here and returned in the ConvertInfoModel with every result,
            // success or failure.
            ConvertInfoModel convertInfo = new ConvertInfoModel();
            convertInfo.SourceFilePath = sourcePath;
            convertInfo.SourceFileName = System.IO.Path.GetFileNameWithoutExtension(sourcePath);
            convertInfo.SourceExtension = System.IO.Path.GetExtension(sourcePath);
            // The output folder is PackageName\CajConvert under the roaming AppData folder.
            string SavePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AccountConfig.PackageName + "\\CajConvert\\");
            // The download below needs the folder; only the local converter's helper program made it.
            System.IO.Directory.CreateDirectory(SavePath);
            // Symbols are stripped from the source name, ".pdf" is added, and the full path goes
            // through GetNewPathForDupes; the result is the exact download target.
            convertInfo.SavePath = TorlaVex.Tool.Utils.FileNameCheckHelper.GetNewPathForDupes(SavePath + "\\" + TorlaVex.Tool.Utils.FileNameCheckHelper.RemoveSymbolsFromFileName(convertInfo.SourceFileName) + ".pdf");
            convertInfo.SaveFileName = System.IO.Path.GetFileNameWithoutExtension(convertInfo.SavePath);
            // SaveExtension has no leading dot, unlike SourceExtension, which Path.GetExtension
            // returns with one (".caj").
            convertInfo.SaveExtension = "pdf";
            try
            {
                //判断Token是否过期
                if (CheckTokenInvalid())
                {
                    //Login接口
                    bool loginRet = Login();
                    if (!loginRet)
                    {
                        // Even on login failure the derived output info is returned, so the caller
                        // knows where the PDF would have gone.
                        return Tuple.Create(false, convertInfo, ErrorInfo);
                    }
                }
                //获取对象存储服务侧的临时AccessKeyID和SecretAccessKey，用于上传文件
                bool isGetAuthKeySucceed = GetAuthKey();
                if (isGetAuthKeySucceed)
                {
                    //上传文件
                    string cajKey = Guid.NewGuid().ToString() + convertInfo.SourceExtension;
                    // The upload uses the credentials GetAuthKey has just stored in the static
                    // fields.
                    bool isPutFileSucceed = BdossHepler.PutFileToBDOSS(convertInfo.SourceFilePath, cajKey, accessKeyId, secretAccessKey, securityToken);
                    if (isPutFileSucceed)
                    {
                        //createtask
                        bool isCreateTaskSucceed = CreateTask(convertInfo.SourceFileName + convertInfo.SourceExtension, cajKey);
                        if (isCreateTaskSucceed)
                        {
                            // Same 61-check, one-second polling as in ConvertCaj2PdfApi.
                            for (int continueNum = 0; continueNum <= 60; continueNum++)
                            {
                                //etching status
                                bool isCheckTaskStatusSuccees = CheckTaskStatus();
                                if (isCheckTaskStatusSuccees)
                                {
                                    break;
                                }
                                await Task.Delay(1000);
                            }

                            bool isGetDetailSucceed = GetFiledetail(out string downloadUrl);
                            if (isGetDetailSucceed)
                            {
                                //下载文件
                                bool ret = await FileDownloadHelper.DownloadFileAsync(downloadUrl, convertInfo.SavePath);
                                return Tuple.Create(ret, convertInfo, ErrorInfo);
                            }
                        }
                    }
                }
                return Tuple.Create(false, convertInfo, ErrorInfo);
            }
            catch (Exception ex)
            {
                if (!IsConnectInternet())
                {
                    ErrorInfo = "请检查网络连接是否正常";
                    return Tuple.Create(false, convertInfo, ErrorInfo);
                }
                return Tuple.Create(false, convertInfo, ex.Message);
            }
        }
        /// <summary>
        /// 登录接口
        /// </summary>
        /// <returns></returns>
        private static bool Login()
        {
            // Posts the login body and, on code 200, stores the token and its creation time in
            // SettingConfig. Other codes, or a non-success HTTP status, leave a message in
            // ErrorInfo and return false.
            try
            {
                RestRequest request = new RestRequest(LoginUrl, Method.POST, DataFormat.Json);
                CajLoginModel cajLoginModel = new CajLoginModel()
                {
                };
                request.AddJsonBody(cajLoginModel);
                IRestResponse restResponse = restClient.Post(request);
                // The body is parsed before the HTTP status is checked, so the service's msg can
                // also be reported for a non-success status.
                CajResponseModel cajResponseModel = JsonConvert.DeserializeObject<CajResponseModel>(restResponse.Content);
                if (restResponse.IsSuccessful)
                {
                    switch (cajResponseModel.code)
                    {
                        case 200:
                            {
                                ErrorInfo = "";
                                // The creation time is stored with the token; CheckTokenInvalid
                                // reads it.
                                SettingConfig.CajToken = cajResponseModel.token;
                                // Written in this fixed format so CheckTokenInvalid can parse it
                                // back with DateTime.TryParse.
                                SettingConfig.CajTokenCreatTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                return true;
                            }
                        case 400:
                            {
                                ErrorInfo = "用户名或密码错误";
                                return false;
                            }
                        // Any code other than 200 and 400 gets the generic undefined-status-code
                        // message.
                        default:
                            {
                                ErrorInfo = "返回未定义的状态码";
                                return false;
                            }
                    }
                }
                else
                {
                    // On a non-success HTTP status, the service's msg is reported whatever its
                    // code field holds.
                    ErrorInfo = cajResponseModel.msg;
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (!IsConnectInternet())
                {
                    ErrorInfo = "请检查网络连接是否正常";
                    return false;
                }
                ErrorInfo = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// 获取对象存储服务侧的临时AccessKeyID和SecretAccessKey，用于上传文件
        /// </summary>
        /// <returns></returns>
        private static bool GetAuthKey()
        {
            // Sends the stored token in a "token" header. On code 200 it copies the three
            // temporary credentials into the static fields that the upload step reads.
            try
            {
                RestRequest request = new RestRequest(GetAuthUrl, Method.GET);
                request.AddHeader("token", SettingConfig.CajToken);
                IRestResponse restResponse = restClient.Execute(request);
                CajResponseModel cajResponseModel = JsonConvert.DeserializeObject<CajResponseModel>(restResponse.Content);
                if (restResponse.IsSuccessful)
                {
                    switch (cajResponseModel.code)
                    {
                        case 200:
                            {
                                accessKeyId = cajResponseModel.accessKeyId;
                                secretAccessKey = cajResponseModel.secretAccessKey;
                                securityToken = cajResponseModel.securityToken;
                                return true;
                            }
                        // Codes 300 and 301 report an expiry value out of range, above 100000
                        // seconds or below 120 seconds.
                        case 300:
                            {
                                ErrorInfo = "过期时间不能大于100000秒";
                                return false;
                            }
                        case 301:
                            {
                                ErrorInfo = "过期时间不能小于120秒";
                                return false;
                            }
                        // A 401 returns false like the other codes. A new login is triggered only
                        // by CheckTokenInvalid in the entry points, never here.
                        case 401:
                            {
                                ErrorInfo = "暂未登录或token已经过期";
                                return false;
                            }
                        case 405:
                            {
                                ErrorInfo = "当前用户没有权限调用API";
                                return false;
                            }
                        default:
                            {
                                ErrorInfo = "返回未定义的状态码";
                                return false;
                            }
                    }
                }
                else
                {
                    ErrorInfo = cajResponseModel.msg;
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (!IsConnectInternet())
                {
                    ErrorInfo = "请检查网络连接是否正常";
                    return false;
                }
                ErrorInfo = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// 创建文件转换任务接口
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileKey"></param>
        /// <returns></returns>
        private static bool CreateTask(string fileName, string fileKey)
        {
            // Sends the display name (file name plus extension) and the uploaded object key as a
            // JSON body. On code 200, the key echoed back by the service becomes CajKey for the
            // status and detail calls.
            try
            {
                RestRequest request = new RestRequest(CreatetaskUrl, Method.GET);
                CajUploadModel cajUploadModel = new CajUploadModel()
                {
                    cajname = fileName,
                    cajkey = fileKey,
                };
                request.AddHeader("token", SettingConfig.CajToken);
                request.AddJsonBody(cajUploadModel);
                IRestResponse<CajResponseModel> restResponse = restClient.Post<CajResponseModel>(request);
                CajResponseModel cajResponseModel = JsonConvert.DeserializeObject<CajResponseModel>(restResponse.Content);
                if (restResponse.IsSuccessful)
                {
                    // Codes 406, 407, 408, 410 and 411 mean an existing key, an object missing
                    // from the bucket, a file over 200MB, missing parameters, and a key not in
                    // UUID format.
                    switch (cajResponseModel.code)
                    {
                        case 200:
                            {
                                CajKey = cajResponseModel.cajkey;
                                return true;
                            }
                        case 401:
                            {
                                ErrorInfo = "暂未登录或token已经过期";
                                return false;
                            }
                        case 405:
                            {
                                ErrorInfo = "当前用户没有权限调用API";
                                return false;
                            }
                        case 410:
                            {
                                ErrorInfo = "参数缺失";
                                return false;
                            }
                        case 406:
                            {
                                ErrorInfo = "CAJKEY已存在";
                                return false;
                            }
                        case 407:
                            {
                                ErrorInfo = "CAJ文件不存在于OSS桶中";
                                return false;
                            }
                        case 408:
                            {
                                ErrorInfo = "文件超过了200MB";
                                return false;
                            }
                        case 411:
                            {
                                ErrorInfo = "cajkey不符合uuid的格式。";
                                return false;
                            }
                        default:
                            {
                                ErrorInfo = "返回未定义的状态码";
                                return false;
                            }
                    }
                }
                else
                {
                    ErrorInfo = cajResponseModel.msg;
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (!IsConnectInternet())
                {
                    ErrorInfo = "请检查网络连接是否正常";
                    return false;
                }
                ErrorInfo = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// 检查转换文件转换状态
        /// </summary>
        private static bool CheckTaskStatus()
        {
            // Returns true only on code 200, the finished task. Codes 201 (waiting) and 202
            // (processing) return false with a status message, which keeps the callers polling.
            try
            {
                // Guards against polling before any task exists; CajKey starts empty and, within
                // this class, is set only by a successful CreateTask.
                if (string.IsNullOrEmpty(CajKey))
                {
                    ErrorInfo = "CajKey为空";
                    return false;
                }
                RestRequest request = new RestRequest(TaskstatusUrl + CajKey, Method.GET);
                request.AddHeader("token", SettingConfig.CajToken);
                IRestResponse restResponse = restClient.Execute(request);
                // Each call makes one request; the loop in the caller supplies the repeats.
                CajResponseModel cajResponseModel = JsonConvert.DeserializeObject<CajResponseModel>(restResponse.Content);
                if (restResponse.IsSuccessful)
                {
                    switch (cajResponseModel.code)
                    {
                        case 200:
                            {
                                return true;
                            }
                        case 201:
                            {
                                ErrorInfo = "等待处理中";
                                return false;
                            }
                        case 202:
                            {
                                ErrorInfo = "文件正在处理";
                                return false;
                            }
                        case 401:
                            {
                                ErrorInfo = "暂未登录或token已经过期";
                                return false;
                            }
                        case 404:
                            {
                                ErrorInfo = "没有找到该任务";
                                return false;
                            }
                        default:
                            {
                                ErrorInfo = "返回未定义的状态码";
                                return false;
                            }
                    }
                }
                else
                {
                    ErrorInfo = cajResponseModel.msg;
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (!IsConnectInternet())
                {
                    ErrorInfo = "请检查网络连接是否正常";
                    return false;
                }
                ErrorInfo = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// 获取转换文件转换后生成的PDF文件地址
        /// </summary>
        /// <param name="downloadUrl"></param>
        /// <returns></returns>
        private static bool GetFiledetail(out string downloadUrl)
        {
            // downloadUrl is an out parameter, so it must be assigned before any return; it stays
            // empty on every failure path.
            downloadUrl = "";
            try
            {
                if (string.IsNullOrEmpty(CajKey))
                {
                    ErrorInfo = "CajKey为空";
                    return false;
                }
                RestRequest request = new RestRequest(filedetailUrl + CajKey, Method.GET);
                request.AddHeader("token", SettingConfig.CajToken);
                IRestResponse restResponse = restClient.Execute(request);
                CajResponseModel cajResponseModel = JsonConvert.DeserializeObject<CajResponseModel>(restResponse.Content);
                if (restResponse.IsSuccessful)
                {
                    switch (cajResponseModel.code)
                    {
                        case 200:
                            {
                                // The PDF link is read from the nested task object of the
                                // response.
                                downloadUrl = cajResponseModel.task.pdfDownloadUrl;
                                return true;
                            }
                        case 201:
                            {
                                ErrorInfo = "等待处理中";
                                return false;
                            }
                        case 202:
                            {
                                ErrorInfo = "文件正在处理";
                                return false;
                            }
                        case 401:
                            {
                                ErrorInfo = "暂未登录或token已经过期";
                                return false;
                            }
                        case 404:
                            {
                                ErrorInfo = "没有找到该任务";
                                return false;
                            }
                        default:
                            {
                                ErrorInfo = "返回未定义的状态码";
                                return false;
                            }
                    }
                }
                else
                {
                    ErrorInfo = cajResponseModel.msg;
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (!IsConnectInternet())
                {
                    ErrorInfo = "请检查网络连接是否正常";
                    return false;
                }
                ErrorInfo = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// 检查Token有没有过期
        /// </summary>
        /// <returns></returns>
        private static bool CheckTokenInvalid()
        {
            // A missing creation time means no login has been stored yet, so a login is required.
            if (string.IsNullOrEmpty(SettingConfig.CajTokenCreatTime))
            {
                return true;
            }
            // A stored time that fails to parse falls through to false, so the existing token is
            // used as if valid.
            if (DateTime.TryParse(SettingConfig.CajTokenCreatTime, out DateTime creatTime))
            {
                // The age is compared as fractional days: a token 28.9 days old is kept, while one
                // 29.0 days old forces a new login.
                if ((DateTime.Now - creatTime).TotalDays >= 29)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 检查网络是否连接
        /// </summary>
        /// <returns></returns>
        public static bool IsConnectInternet()
        {
            // Returns whatever the Windows API reports; any exception from the call, such as the
            // DLL being unavailable, is treated as no connection.
            try
            {
                int Description = 0;
                return InternetGetConnectedState(Description, 0);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
