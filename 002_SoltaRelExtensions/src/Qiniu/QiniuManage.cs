/*
 * Uploads a conversion input file into the bucket under a GUID key that keeps the file's
 * extension, and marks the object for deletion after one day. Files under 100,000,000 bytes go
 * through the single form upload and larger ones through the resumable upload. Both paths return
 * the service's JSON reply.
 */
using Newtonsoft.Json;
using TorlaVex.Tool.Enums;
using Qiniu.Http;
using Qiniu.Storage;
using Qiniu.Util;
using System;
using System.IO;
using System.Threading.Tasks;

namespace SoltaRel.Extensions.Qiniu
{
    /// <summary>
    /// 七牛云文件上传下载api类
    /// </summary>
    public class QiniuManage : QiniuBase
    {
        public override int _DeleteAfterDays => 1;


        public async override Task<string> AsyncUploadFile(string FileName,ConvertType convertType, FileUploadProgressHandler progress = null)
        {
            FileInfo file = new FileInfo(FileName);
            string key = GetKey() + file.Extension;
            string token = GetToken();
            if (file.Length < 100000000)
            {
                return await AsyncUploadFile(token, key, FileName, progress);
            }
            else
            {
                return await AsyncResumableUploadFile(token, key, FileName, progress);
            }
        }


        public override Task<string> AsyncUploadFile(string FileName, ConvertType convertType, string failedReason, FileUploadProgressHandler progress = null)
        {
            // Only the plain overload is supported here; calling the failure-reason overload
            // throws.
            throw new NotSupportedException();
        }
    }
}
