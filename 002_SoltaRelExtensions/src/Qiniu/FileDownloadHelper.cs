/*
 * Starts a WebClient download from a URL into a file and hooks the completed handler, passing
 * token as the user state that handler receives. OnException runs only when starting the download
 * throws WebException; failures during the transfer arrive through the completed event's
 * arguments.
 */
namespace SoltaRel.Extensions.Qiniu
{
    using System;
    using System.ComponentModel;
    using System.Net;
    public class FileDownloadHelper
    {
        public static void AsyncDownFile(string url, string filename, object token, AsyncCompletedEventHandler completed, Action OnException)
        {
            using (WebClient downclient = new WebClient())
            {
                //此方法不在UI线程中下载，Web客户端将调用它来运行任何处理程序，而这些处理程序有可能会对UI 线程中运行的任何内容造成阻止。
                downclient.DownloadFileCompleted += completed;
                try
                {
                    downclient.DownloadFileAsync(new Uri(url), filename,token);
                }
                catch (WebException) 
                {
                    OnException?.Invoke();
                }
            }
        }
    }
}
