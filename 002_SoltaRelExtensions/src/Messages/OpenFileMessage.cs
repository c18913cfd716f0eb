namespace SoltaRel.Extensions.Messages
{
    /// <summary>
    /// 要求打开文件的消息
    /// </summary>
    public class OpenFileMessage
    {
        /// <summary>
        /// 要打开的文件名
        /// </summary>
        public string FileName { get; set; }
    }
}
