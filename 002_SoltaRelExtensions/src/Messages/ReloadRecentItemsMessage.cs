namespace SoltaRel.Extensions.Messages
{
    /// <summary>
    /// 重新加载的最近使用的条目
    /// </summary>
    public class ReloadRecentItemsMessage
    {
    }
}
