/*
 * Uploads one local file to Baidu BOS, into the bucket "caj2pdf-api" under the object key given as
 * cajToken. It uses temporary session credentials and the endpoint read from the configuration key
 * RemoteServices:BaiduBosEndpoint.
 */
using BaiduBce;
using BaiduBce.Auth;
using BaiduBce.Services.Bos;
using BaiduBce.Services.Bos.Model;
using SoltaRel.Extensions.Core;


using System.IO;


namespace SoltaRel.Extensions.Helpers
{
    public static class BdossHepler
    {

        public static bool PutFileToBDOSS(string filePath, string cajToken, string AccessKeyId, string SecretAccessKey, string SecurityToken)
        {
            FileInfo file = new FileInfo(filePath);
            BceClientConfiguration config = new BceClientConfiguration();
            config.Credentials = new DefaultBceSessionCredentials(AccessKeyId, SecretAccessKey, SecurityToken);
            config.Endpoint = AppRuntime.Default.Host.Config["RemoteServices:BaiduBosEndpoint"];

            BosClient client = new BosClient(config);
            // Client exceptions are not caught, so they reach the caller; false is returned only
            // when PutObject yields null.
            PutObjectResponse putObjectFromFileResponse = client.PutObject("caj2pdf-api", cajToken, file);
            if (putObjectFromFileResponse != null)
            {
                return true;
            }
            return false;
        }


    }
}
