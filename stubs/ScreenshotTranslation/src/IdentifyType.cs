// Stand-in for the ScreenshotTranslation library: the kinds of text recognition the start page offers.
namespace ScreenshotTranslation.Manager.Define
{
    /// <summary>
    /// What the OCR window recognises text from.
    /// </summary>
    public enum IdentifyType
    {
        /// <summary>截图识别</summary>
        Screenshot,
        /// <summary>图片识别</summary>
        Image,
    }
}
