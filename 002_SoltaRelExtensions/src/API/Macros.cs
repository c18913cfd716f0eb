/*
 * Holds the request credentials, host and endpoint addresses used by the conversion calls;
 * GetHttpResponse sends AppCode in its Authorization header.
 */
namespace SoltaRel.Extensions.API
{
    public class Macros
    {
        //api 请求秘钥
        public const string AccessKey = "YOUR_ACCESS_KEY";
        //应用密钥 用于鉴权
        public const string AppSecret = "YOUR_APP_SECRET";
        //API 网关鉴权 code
        public const string AppCode = "YOUR_APP_CODE";
        //API 主机域名
        public const string _Host = "pdfconvert.api.bdymkt.com";
        //API请求签名
        public const string Signature = "AppCode/YOUR_APP_CODE";

        public const string ConvertToPDFAPIURL = @"http://doc2pdf.market.alicloudapi.com/v1/convert";

        /// <summary>
        /// Read from the host's configuration on every access, so the runtime host must be started;
        /// a missing key gives null.
        /// </summary>
        public static string PDFConvertAPIURL => SoltaRel.Extensions.Core.AppRuntime.Default.Host.Config["RemoteServices:PdfConvertApi"];

        public static string ConvertProgressQuery => SoltaRel.Extensions.Core.AppRuntime.Default.Host.Config["RemoteServices:ConvertProgressQuery"];

        /// <summary>
        /// 任务标识的自增索引
        /// </summary>
        public static int TaskIdIterator = 10000;
    }
}
