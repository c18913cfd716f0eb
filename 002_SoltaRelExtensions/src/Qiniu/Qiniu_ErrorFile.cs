/*
 * Uploads a file whose conversion failed and keeps it for seven days. The object name combines
 * error_, the time-stamped base name, the conversion type and the original file name. The form
 * upload's JSON reply is returned as is, and the key it reports is read back to build a CDN
 * address.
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
    public class Qiniu_ErrorFile : QiniuBase
    {
        public override int _DeleteAfterDays => 7;

        public override async Task<string> AsyncUploadFile(string FileName, ConvertType convertType, FileUploadProgressHandler progress = null)
        {
            throw new NotSupportedException();
        }

        public async override Task<string> AsyncUploadFile(string FileName,ConvertType convertType,string failedReason, FileUploadProgressHandler progress = null)
        {
            FileInfo file = new FileInfo(FileName);
            // Example: a.pdf gives error_a_ plus 18 digits, then _, the ConvertType value
            // formatted as its enum name, then _a.pdf.
            string key = string.Format("error_{0}_{1}_{2}", GetKey(FileName), convertType, file.Name );
            string token = GetToken();

          string result =   await AsyncUploadFile(token, key, FileName, progress);
            string pKey = JsonConvert.DeserializeObject<BaiduAPIHelepr.UploadMsgModel>(result).key;

            string url = GetAecsssUrl(pKey);
            return result;
        }
    }
}
