namespace SoltaRel.Extensions.Messages
{
    /// <summary>
    /// 打开设置窗口的消息
    /// </summary>
    public class OpenSettingWindowMessage
    {
    }
}
