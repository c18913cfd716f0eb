// Stand-in for the ScreenshotTranslation library: a plain window saying OCR and translation are not available here.
using System.Windows;
using System.Windows.Controls;

namespace ScreenshotTranslation.View
{
    /// <summary>
    /// Base of the stand-in windows: a title, one line of text and a close button.
    /// </summary>
    public class NotAvailableWindow : Window
    {
        public NotAvailableWindow(string title)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;

            var close = new Button { Content = "关闭", MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            close.Click += (s, e) => Close();

            var panel = new StackPanel { Margin = new Thickness(24) };
            panel.Children.Add(new TextBlock { Text = title + "在此版本中不可用。" });
            panel.Children.Add(close);
            Content = panel;
        }
    }
}
