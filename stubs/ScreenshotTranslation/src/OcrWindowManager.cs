// Stand-in for the ScreenshotTranslation library: opens a plain window saying OCR is not available here.
using System.Windows;
using ScreenshotTranslation.Manager.Define;
using ScreenshotTranslation.View;

namespace ScreenshotTranslation.Manager
{
    /// <summary>
    /// Opens the OCR window.
    /// </summary>
    public class OcrWindowManager
    {
        public static OcrWindowManager Instance { get; } = new OcrWindowManager();

        /// <summary>
        /// Shows the OCR window over owner (the main window when null).
        /// </summary>
        public void OpenOcrWindow(Window owner, IdentifyType identifyType)
        {
            var window = new NotAvailableWindow(identifyType == IdentifyType.Image ? "图片识别" : "截图识别")
            {
                Owner = owner ?? Application.Current?.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
            window.ShowDialog();
        }
    }
}
