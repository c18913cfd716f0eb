/*
 * Downloads a URL to a local file with WebClient, either raising caller-supplied callbacks or as
 * an awaitable Task<bool> that reports success.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;

namespace SoltaRel.Extensions.Helpers
{
    public  class FileDownloadHelper
    {
        public static void AsyncDownFile(string url, string filename ,object token , AsyncCompletedEventHandler completed,Action OnException)
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.DownloadFileCompleted += completed;
                try
                {
                    webClient.DownloadFileAsync(new Uri(url), filename, token);
                    completed?.Invoke(null, null);
                }
                catch (WebException)
                {
                    // Only WebException is caught; any other exception from building the Uri or
                    // starting the download propagates.
                    OnException?.Invoke();
                }
            }
        }
        /// <summary>
        /// 异步下载文件方法
        /// </summary>
        /// <param name="url">下载地址</param>
        /// <param name="filename">文件名</param>
        /// <returns>下载结果</returns>
        public static async Task<bool> DownloadFileAsync(string url, string filename)
        {
            // The TaskCompletionSource turns WebClient's completion event into an awaitable task;
            // its result is set either by that event or by the catch below.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            WebClient webClient = new WebClient();
            webClient.DownloadFileCompleted+=(sender, e) =>
            {
                // The client must outlive the return of DownloadFileAsync, so it is disposed in
                // the completion handler once the download has ended.
                webClient.Dispose();
               
                if (e.Error != null)
                {
                    tcs.SetResult(false);
                }
                else
                {
                    tcs.SetResult(true);
                }
            };
            try
            {
                webClient.DownloadFileAsync(new Uri(url), filename);
            }
            catch (Exception)
            {
                tcs.SetResult(false);
            }

            return await tcs.Task;
        }
    }
}
