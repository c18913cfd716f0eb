// Stand-in for the Qiniu SDK (Qiniu.Http): the server's status code and reply body of a request.
namespace Qiniu.Http
{
    public class HttpResult
    {
        /// <summary>
        /// HTTP status, or -1 when no reply came (Text then holds the error).
        /// </summary>
        public int Code { get; set; }
        public string Text { get; set; }
    }
}
