/*
 * Wraps the Qiniu storage SDK for uploading local files and streams into one bucket and for
 * building download links. The constructor fills QiniuConfig with fixed credentials, the bucket
 * name, a one-hour token lifetime and a CDN prefix from host configuration. GetKey makes object
 * names, and GetToken signs upload policies that also carry the subclass's DeleteAfterDays. The
 * async-named upload methods run on the calling thread and throw on a non-200 reply. The void
 * methods start a background thread and report code and body through a callback. Every upload
 * picks the Singapore zone when its hint contains as0 and East China otherwise; the static
 * constructor sets the upload hosts for both zones.
 */
using Newtonsoft.Json;
using Qiniu.Http;
using Qiniu.Storage;
using Qiniu.Util;
using SoltaRel.Extensions.Core;
using System;
using System.Threading.Tasks;
using System.Linq;
using System.IO;
using System.Threading;
using TorlaVex.Tool.Enums;
namespace SoltaRel.Extensions.Qiniu
{
    /// <summary>
    /// 七牛云文件上传下载api类
    /// </summary>
    public abstract class QiniuBase
    {
        #region 私有字段
        //定义access_key
        private string _Access_Key = "YOUR_QINIU_ACCESS_KEY";
        //定义secret_key
        private string _Secret_Key = "YOUR_QINIU_SECRET_KEY";
        //创建Bucket
        public string _Bucket => "pdfconver";

        /// <summary>
        /// Field initializers run per instance, so the CDN prefix is read from host configuration
        /// each time a subclass is constructed. GetAecsssUrl later prepends it to keys.
        /// </summary>
        private string _cdnurl = AppRuntime.Default.Host.Config["RemoteServices:QiniuCdnUrl"];

        /// <summary>
        /// Goes into every upload policy as DeleteAfterDays, so objects uploaded with this class's
        /// tokens expire after that many days. QiniuManage returns 1 and Qiniu_ErrorFile returns 7.
        /// </summary>
        public abstract int _DeleteAfterDays { get; }
        #endregion 私有字段
        #region 公有属性
        /// <summary>
        /// Settings for one bucket. The constructor fills only app_key, secret_key, bucket, expire
        /// and cdnurl, and leaves the other members at their defaults.
        /// </summary>
        public class QiniuConfigInfo
        {
            /// <summary>
            /// Qiniu.Key 七牛云key 
            /// </summary>
            public string app_key { get; set; }

            /// <summary>
            /// Qiniu.Secret 七牛云key的密钥
            /// </summary>
            public string secret_key { get; set; }

            /// <summary>
            /// Qiniu.Bucket 存储空间名称
            /// </summary>
            public string bucket { get; set; }

            /// <summary>
            /// Qiniu.UploadUrl 七牛云 上传域名
            ///  http://upload.cn-south-1.qiniu.com    华南（包括广州节点与深圳节点） 
            /// </summary>
            public string uploadurl { get; set; }

            /// <summary>
            /// Qiniu.CdnUrl 七牛云 CDN加速域名 cdn域名需要开启回源
            /// </summary>
            public string cdnurl { get; set; }

            /// <summary>
            /// Qiniu.NotifyEnabled 是否七牛回调，值为 true或为 false
            /// true为开启 false为关闭
            /// </summary>
            public string notifyenabled { get; set; }

            /// <summary>
            /// Qiniu.NotifyUrl 七牛回调url
            /// </summary>
            public string notifyurl { get; set; }

            /// <summary>
            /// Qiniu.SaveKey 上传文件保存的key，自己定义
            /// </summary>
            public string savekey { get; set; }

            /// <summary>
            /// Qiniu.Expire 上传token 失效时间
            /// </summary>
            public int expire { get; set; }

            /// <summary>
            /// Qiniu.MaxSize 文件大小限制
            /// </summary>
            public string maxsize { get; set; }

            /// <summary>
            /// Qiniu.MimeType 参数限制上传文件的类型返回格式为字符串
            /// </summary>
            public string mimetype { get; set; }

            /// <summary>
            /// Qiniu.Multiple 是否允许多个文件名
            /// </summary>
            public string multiple { get; set; }

            /// <summary>
            /// Qiniu.Token 非空则使用改Token进行上传
            /// </summary>
            public string token { get; set; }
        }

        /// <summary>
        /// The setter is private and only the constructor assigns it. The three properties below
        /// read their values from it.
        /// </summary>
        public QiniuConfigInfo QiniuConfig { get; private set; }

        public string AccessKey { get { return QiniuConfig.app_key; } }
        public string SecretKey { get { return QiniuConfig.secret_key; } }
        public string Bucket { get { return QiniuConfig.bucket; } }


        #endregion 公有属性

        #region 构造函数
        /// <summary>
        /// Runs once, before the first instance or static member is used. It changes the SDK's
        /// shared Zone objects, so the configured upload hosts apply to every Config in the process
        /// that selects either zone.
        /// </summary>
        static QiniuBase()
        {
            Zone.ZONE_CN_East.UpHost = AppRuntime.Default.Host.Config["RemoteServices:QiniuUploadHost"];
            Zone.ZONE_AS_Singapore.UpHost = AppRuntime.Default.Host.Config["RemoteServices:QiniuUploadHostAs0"];
        }

        public QiniuBase()
        {
            // expire is in seconds and feeds SetExpires in both GetToken overloads, so each upload
            // token is valid for one hour from signing.
            QiniuConfig = new QiniuConfigInfo()
            {
                app_key = _Access_Key,
                secret_key = _Secret_Key,
                bucket = _Bucket,
                expire = 3600,
                cdnurl = _cdnurl,
            };
        }

        #endregion 构造函数

        #region 获取公共代码

       public string GetKey()
        {
            // Format N gives 32 hex digits without hyphens. No extension is added; QiniuManage
            // appends one itself.
            return Guid.NewGuid().ToString("N");
        }

        public string GetKey(string filePath)
        {
            string filename = Path.GetFileNameWithoutExtension(filePath);
            // Example: report.pdf becomes report_ followed by 18 digits for year, month, day,
            // hour, minute, second and four fractional digits. hh is the 12-hour clock, so morning
            // and afternoon times share hour digits.
            return filename + "_" + DateTime.Now.ToString("yyyyMMddhhmmssffff");
        }

        /// <summary>
        /// 获取token用于上传文件
        /// </summary>
        /// <returns>返回token</returns>
        public string GetToken()
        {
            
            Mac mac = new Mac(this.AccessKey, this.SecretKey);
            PutPolicy putPolicy = new PutPolicy();
            // The scope is the bare bucket name, so the token is not bound to one key and the key
            // is chosen at upload time.
            putPolicy.Scope = Bucket;
            putPolicy.SetExpires(QiniuConfig.expire);
            putPolicy.DeleteAfterDays = _DeleteAfterDays;
            return Auth.CreateUploadToken(mac, putPolicy.ToJsonString());
        }

        /// <summary>
        /// 获取token用于上传文件
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetToken(string key)
        {
            Mac mac = new Mac(this.AccessKey, this.SecretKey);
            PutPolicy putPolicy = new PutPolicy();
            // A scope of bucket:key binds the token to that single key, so an upload under any
            // other name is refused.
            putPolicy.Scope = Bucket + ":" + key;
            putPolicy.SetExpires(QiniuConfig.expire);
            putPolicy.DeleteAfterDays = _DeleteAfterDays; ;
            return Auth.CreateUploadToken(mac, putPolicy.ToJsonString());
        }


        #endregion 获取公共代码

        #region 文件上传封装

        #region 异步任务上传
        public async Task<string> AsyncUploadFile(string token, string key, string filePath, FileUploadProgressHandler uph = null, string upload = null)
        {
            // Nothing inside is awaited, so the upload runs to completion on the caller's thread
            // and the returned task is already finished.
            Config config = new Config();
            /**
             根据七牛说明，上传的时候，现在服务器测试联通哪里速度快，传向哪里
             http://developer.qiniu.com/kodo/sdk/csharp#upload-file
             华东	Zone_z0	"http://upload.qiniu.com"
             华北	Zone_z1	"http://upload-z1.qiniu.com"
             华南	Zone_z2	"http://upload-z2.qiniu.com"
             东南亚   Zone_as0 "http://upload-as0.qiniu.com"
             北美	Zone_na0 "http://upload-na0.qiniu.com"
            **/
            //以新加坡为主
            if (!string.IsNullOrEmpty(upload) && upload.IndexOf("as0") > -1)
                config.Zone = Zone.ZONE_AS_Singapore;
            else
                config.Zone = Zone.ZONE_CN_East;

            //http://developer.qiniu.com/kodo/sdk/1289/csharp#7
            //关闭https会有风险
            config.UseHttps = false;
            //http://developer.qiniu.com/kodo/sdk/1289/csharp#8
            config.UseCdnDomains = true;//使用cdn
            // Unlike the other upload paths in this class, UseHttps is false here.
            config.ChunkSize = ChunkUnit.U512K;

            //创建文件上传对象
            FormUploader fu = new FormUploader(config);
            PutExtra putExtra = new PutExtra();
            //设置上传进度事件
            putExtra.ProgressHandler += (uploadedBytes, totalBytes) => { uph?.Invoke(uploadedBytes, totalBytes); };

            //进行文件上传
            var result = fu.UploadFile(filePath, key, token, null);
            // Any status other than 200 becomes an exception carrying the response text. On
            // success the body, a JSON object with the stored hash and key, is returned.
            if (result.Code != 200)
            {
                throw new Exception(result.Text);
            }

            return result.Text;
        }


        #endregion 异步任务上传

        #region 普通上传
        /// <summary>
        /// 普通上传，根据key生成token
        /// </summary>
        /// <param name="filePath">文件地址</param>
        /// <param name="result">返回代码：http://developer.qiniu.com/code/v6/csharp-sdk.html#file-upload</param>
        public void UploadFile(string FileName, ResultEnevtHandler result = null)
        {

            // The key is a bare GUID with no extension and the token covers the whole bucket. No
            // zone hint is passed on, so the upload goes to East China.
            string key = GetKey();
            string token = GetToken();
            UploadFile(token, key, FileName, result);
        }

        public static void UploadFile(string token, string key, string filePath, ResultEnevtHandler reh = null, string upload = null)
        {
            Config config = new Config();
            /**
             根据七牛说明，上传的时候，现在服务器测试联通哪里速度快，传向哪里
             http://developer.qiniu.com/code/v6/csharp-sdk.html#upload-file
             华东	Zone_z0	"http://upload.qiniu.com"
             华北	Zone_z1	"http://upload-z1.qiniu.com"
             华南	Zone_z2	"http://upload-z2.qiniu.com"
             东南亚   Zone_as0 "http://upload-as0.qiniu.com"
             北美	Zone_na0 "http://upload-na0.qiniu.com"
            **/
            //以新加坡为主
            if (!string.IsNullOrEmpty(upload) && upload.IndexOf("as0") > -1)
                config.Zone = Zone.ZONE_AS_Singapore;
            else
                config.Zone = Zone.ZONE_CN_East;

            //https://developer.qiniu.com/kodo/sdk/1289/csharp#7
            config.UseHttps = true;//关闭https会有风险
            //https://developer.qiniu.com/kodo/sdk/1289/csharp#8
            config.UseCdnDomains = true;//使用cdn
            //上传文件设置
            config.ChunkSize = ChunkUnit.U512K;
            //创建文件上传对象
            FormUploader fu = new FormUploader(config);

            //开启线程进行上传
            Thread t = new Thread(new ThreadStart(() =>
            {
                // This runs on a background thread, and reh is invoked on that thread with the
                // HTTP code, body and original path. A handler that touches UI has to marshal back
                // itself.
                var result = fu.UploadFile(filePath, key, token, null);
                reh?.Invoke(result.Code, result.Text, filePath);

            }));
            // A background thread does not keep the process alive, so an upload still running at
            // exit is abandoned.
            t.IsBackground = true;
            t.Start();
        }
        #endregion 普通上传

        #region 断点续传
        public async Task<string> AsyncResumableUploadFile(string filePath, FileUploadProgressHandler progress = null)
        {
            // Each call draws a fresh GUID key and a token scoped to exactly that key.
            string key = GetKey();
            string token = GetToken(key);

            return await AsyncResumableUploadFile(token, key, filePath, progress);
        }
        /// <summary>
        /// 上传文件断点续传，异步任务
        /// </summary>
        /// <param name="key">自定义上传key</param>
        /// <param name="filePath">文件地址</param>
        /// <returns></returns>
        public static async Task<string> AsyncResumableUploadFile(string token, string key, string filePath, FileUploadProgressHandler uph = null, string upload = null)
        {
            try
            {
                Config config = new Config();
                /**
                 根据七牛说明，上传的时候，现在服务器测试联通哪里速度快，传向哪里
                 http://developer.qiniu.com/code/v6/csharp-sdk.html#upload-file
                 华东	Zone_z0	"http://upload.qiniu.com"
                 华北	Zone_z1	"http://upload-z1.qiniu.com"
                 华南	Zone_z2	"http://upload-z2.qiniu.com"
                 东南亚   Zone_as0 "http://upload-as0.qiniu.com"
                 北美	Zone_na0 "http://upload-na0.qiniu.com"
                **/
                //以新加坡为主
                if (!string.IsNullOrEmpty(upload) && upload.IndexOf("as0") > -1)
                    config.Zone = Zone.ZONE_AS_Singapore;
                else
                    config.Zone = Zone.ZONE_CN_East;

                //https://developer.qiniu.com/kodo/sdk/1289/csharp#7
                config.UseHttps = true;//关闭https会有风险
                //https://developer.qiniu.com/kodo/sdk/1289/csharp#8
                config.UseCdnDomains = true;//使用cdn
                //上传文件设置
                config.ChunkSize = ChunkUnit.U512K;
                //创建文件上传对象
                ResumableUploader fu = new ResumableUploader(config);

                // The resume record name is derived from the file path and key, so a later attempt
                // with the same path and key can continue from the recorded progress. Up to 5
                // retries are allowed.
                var putExtra = new PutExtra
                {
                    //设置高级选项，断点续上传
                    MaxRetryTimes = 5,
                    ResumeRecordFile = ResumeHelper.GetDefaultRecordKey(filePath, key),
                };
                //设置上传进度事件
                putExtra.ProgressHandler += (uploadedBytes, totalBytes) => { uph?.Invoke(uploadedBytes, totalBytes); };
                //开始进行文件上传
                var result = fu.UploadFile(filePath, key, token, putExtra);

                // As in the form upload, a non-200 result becomes an exception with the response
                // text. The catch below only rethrows, which keeps the original stack.
                if (result.Code != 200)
                {
                    throw new Exception(result.Text);
                }
                return result.Text;
            }
            catch (Exception ex)
            {
                throw ;
            }
        }

        /// <summary>
        /// 断点续传
        /// </summary>
        /// <param name="filePath">文件地址</param>
        /// <param name="key">自定义上传key</param>
        /// <param name="result">返回代码：http://developer.qiniu.com/code/v6/csharp-sdk.html#file-upload</param>
        public void ResumableUploadFile(string filePath, ResultEnevtHandler result = null, FileUploadProgressHandler progress = null)
        {
            // A new key on each call also means a new resume record name, so a repeated call
            // starts a fresh upload instead of resuming an earlier one.
            string key = GetKey();
            string token = GetToken(key); //重新生成token
            ResumableUploadFile(token, key, filePath, result, progress);
        }

        /// <summary>
        /// 进行文件断点续传，开启线程
        /// </summary>
        /// <param name="token">文件token</param>
        /// <param name="key">自定义上传key</param>
        /// <param name="filePath">文件地址</param>
        /// <param name="result">返回代码：http://developer.qiniu.com/code/v6/csharp-sdk.html#file-upload</param>
        public static void ResumableUploadFile(string token, string key, string filePath, ResultEnevtHandler reh = null, FileUploadProgressHandler uph = null, string upload = null)
        {
            Config config = new Config();
            /**
             根据七牛说明，上传的时候，现在服务器测试联通哪里速度快，传向哪里
             http://developer.qiniu.com/code/v6/csharp-sdk.html#upload-file
             华东	Zone_z0	"http://upload.qiniu.com"
             华北	Zone_z1	"http://upload-z1.qiniu.com"
             华南	Zone_z2	"http://upload-z2.qiniu.com"
             东南亚   Zone_as0 "http://upload-as0.qiniu.com"
             北美	Zone_na0 "http://upload-na0.qiniu.com"
            **/
            //以新加坡为主
            if (!string.IsNullOrEmpty(upload) && upload.IndexOf("as0") > -1)
                config.Zone = Zone.ZONE_AS_Singapore;
            else
                config.Zone = Zone.ZONE_CN_East;

            //https://developer.qiniu.com/kodo/sdk/1289/csharp#7
            config.UseHttps = true;//关闭https会有风险
            //https://developer.qiniu.com/kodo/sdk/1289/csharp#8
            config.UseCdnDomains = true;//使用cdn
            //上传文件设置
            config.ChunkSize = ChunkUnit.U512K;
            //创建文件上传对象
            ResumableUploader fu = new ResumableUploader(config);

            // Unlike the async resumable variant, no MaxRetryTimes is set here, so the SDK's
            // default applies.
            var putExtra = new PutExtra
            {
                //设置高级选项，断点续上传
                ResumeRecordFile = ResumeHelper.GetDefaultRecordKey(filePath, key),
            };
            //设置上传进度事件
            putExtra.ProgressHandler += (uploadedBytes, totalBytes) => { uph?.Invoke(uploadedBytes, totalBytes); };

            //开启线程进行上传
            Thread t = new Thread(new ThreadStart(() =>
           {
               // Both the progress callbacks and the final result callback arrive on this
               // background thread.
               var result = fu.UploadFile(filePath, key, token, putExtra);
               reh?.Invoke(result.Code, result.Text, filePath);
           }));
            t.IsBackground = true;
            t.Start();
        }
        #endregion 断点续传 

        /// <summary>
        /// 获取上传配置
        /// </summary>
        /// <param name="upload">上传域名</param>
        public Config GetConfig(string upload = null)
        {
            // Builds the same HTTPS, CDN and 512 KB chunk settings as the upload methods, with the
            // same zone rule. The stream overloads below then receive one ready-made Config.
            Config config = new Config();
            /**
             根据七牛说明，上传的时候，现在服务器测试联通哪里速度快，传向哪里
             http://developer.qiniu.com/code/v6/csharp-sdk.html#upload-file
             华东	Zone_z0	"http://upload.qiniu.com"
             华北	Zone_z1	"http://upload-z1.qiniu.com"
             华南	Zone_z2	"http://upload-z2.qiniu.com"
             东南亚   Zone_as0 "http://upload-as0.qiniu.com"
             北美	Zone_na0 "http://upload-na0.qiniu.com"
            **/

            //以新加坡为主
            if (!string.IsNullOrEmpty(upload) && upload.IndexOf("as0") > -1)
                config.Zone = Zone.ZONE_AS_Singapore;
            else
                config.Zone = Zone.ZONE_CN_East;

            //https://developer.qiniu.com/kodo/sdk/1289/csharp#7
            config.UseHttps = true;//关闭https会有风险
            //https://developer.qiniu.com/kodo/sdk/1289/csharp#8
            config.UseCdnDomains = true;//使用cdn
            //上传文件设置
            config.ChunkSize = ChunkUnit.U512K;
            return config;
        }

        public void UploadStream(string token, string key, long flag, Stream fileStream, Config config, FlagResultEnevtHandler reh, FileUploadProgressHandler progress)
        {
            
            //创建文件上传对象
            ResumableUploader fu = new ResumableUploader(config);

            var putExtra = new PutExtra();
            //设置上传进度事件
            putExtra.ProgressHandler += (uploadedBytes, totalBytes) => { progress?.Invoke(uploadedBytes, totalBytes); };

            //开启线程进行上传
            Thread t = new Thread(new ThreadStart(() =>
            {
                // The stream is closed on the worker thread after the upload returns, so the
                // caller gives up ownership. flag is passed back unchanged so the callback can
                // tell concurrent uploads apart.
                var result = fu.UploadStream(fileStream, key, token, putExtra);
                fileStream.Close();
                reh?.Invoke(result.Code, result.Text, flag);
            }));
            t.IsBackground = true;
            t.Start();
        }

        public async Task<HttpResult> UploadStream(string token, string key, Stream fileStream, Config config, FileUploadProgressHandler progress)
        {


            //创建文件上传对象
            ResumableUploader fu = new ResumableUploader(config);

            var putExtra = new PutExtra();
            //设置上传进度事件
            putExtra.ProgressHandler += (uploadedBytes, totalBytes) => { progress?.Invoke(uploadedBytes, totalBytes); };


            // There is no thread and no await here: the upload runs on the caller's thread, and
            // the stream stays open for the caller to close.
            return fu.UploadStream(fileStream, key, token, putExtra);
        }
        #endregion 文件上传封装

        #region 文件下载封装
        /// <summary>
        /// 下载http://developer.qiniu.com/s3cm1wvnq/sdk/csharp.html#1
        /// 主要传入的是文件的key 主要两种文件下载方式
        /// 公开空间访问 直接的链接的方式访问，不需要进行权限验证  http://developer.qiniu.com/pili/sdk/3224/stream-storage-server-sdk-C-Sharp#15
        /// 私有空间访问 需要签发私有的下载链接，否则抛出空间未授权异常 http://developer.qiniu.com/pili/sdk/3224/stream-storage-server-sdk-C-Sharp#16
        /// </summary>
        /// <param name="key">文件唯一标示key</param>
        /// <returns>返回下载地址</returns>
        public string DownPublicFile(string key)
        {
            string domainOfBucket = AppRuntime.Default.Host.Config["RemoteServices:QiniuPublicDomain"];//生成下载的域名，通过七牛绑定生成
            // A public link is only the configured domain plus the key and carries no signature,
            // so it serves only objects that can be read publicly.
            string downpath = DownloadManager.CreatePublishUrl(domainOfBucket, key);
            return downpath;
        }
        public string DownPrivateFile(string key)
        {
            Mac mac = new Mac(this.AccessKey, this.SecretKey);
            //绑定域名
            string domainOfBucket = AppRuntime.Default.Host.Config["RemoteServices:QiniuPrivateDomain"];//生成下载的域名，通过七牛绑定生成，需要与发布时传入的key一致
            // The link is signed with the account keys and expires 3600 seconds after it is
            // created.
            string downloadUrl = DownloadManager.CreatePrivateUrl(mac, domainOfBucket, key, 3600);

            return downloadUrl;
        }
        #endregion 文件下载封装

        //其它文档参考
        //http://developer.qiniu.com/code            
        // 二进制资源下载http://developer.qiniu.com/article/developer/download-from-bucket.html

        #region 暂定
        /// <summary>
        /// 七牛回调信息
        /// </summary>
        public class CallInfo
        {
            public string key { get; set; }
        }
        #endregion

        /// <summary>
        /// 获取上传地址
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetAecsssUrl(string key)
        {
            // No separator is inserted. Key abc with a prefix ending in / yields prefix/abc, but a
            // prefix without a trailing slash runs straight into the key.
            return string.Format("{0}{1}", QiniuConfig.cdnurl, key);
        }
        #region 进度委托定义
        /// <summary>
        /// Receives cumulative byte counts from the SDK, on whatever thread performs the upload.
        /// </summary>
        public delegate void FileUploadProgressHandler(long uploadedBytes, long totalBytes);
        #endregion 进度委托定义


        /// <summary>
        /// Final result of a path-based background upload: HTTP code, response body and the
        /// uploaded file's path.
        /// </summary>
        public delegate void ResultEnevtHandler(int code, string result, string path);
        /// <summary>
        /// Same as the handler above, but it echoes the caller's flag instead of a path, for stream
        /// uploads.
        /// </summary>
        public delegate void FlagResultEnevtHandler(int code, string result, long flag);

        /// <summary>
        /// Subclasses decide the key and the retention. QiniuManage implements this overload and
        /// rejects the failure-reason one, while Qiniu_ErrorFile does the reverse.
        /// </summary>
        public abstract Task<string> AsyncUploadFile(string FileName,ConvertType convertType, FileUploadProgressHandler progress = null);
        /// <summary>
        /// 设置转换失败的标记
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="failedReason"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public abstract Task<string> AsyncUploadFile(string FileName, ConvertType convertType,string failedReason, FileUploadProgressHandler progress = null);
    }
}
