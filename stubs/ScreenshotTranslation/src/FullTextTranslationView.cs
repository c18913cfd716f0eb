// Stand-in for the ScreenshotTranslation library: the full-text translation window, a plain window saying translation is not available here.
namespace ScreenshotTranslation.View
{
    /// <summary>
    /// 全文翻译窗口
    /// </summary>
    public class FullTextTranslationView : NotAvailableWindow
    {
        public FullTextTranslationView() : base("全文翻译")
        {
        }
    }
}
