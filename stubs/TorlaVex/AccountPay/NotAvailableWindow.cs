// Stand-in for the TorlaVex SDK's pay and sign-in views: a plain window saying they are not available here.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace TorlaVex.AccountPay
{
    internal static class NotAvailableWindow
    {
        internal const string Message = "Purchase and sign-in are not available here.";

        /// <summary>
        /// Gives window the plain content: the message and a close button.
        /// </summary>
        internal static void Fill(Window window, string title)
        {
            window.Title = title;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            Button close = new Button { Content = "OK", Width = 80, Margin = new Thickness(0, 16, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true, IsCancel = true };
            close.Click += (s, e) => window.Close();
            StackPanel panel = new StackPanel { Margin = new Thickness(24) };
            panel.Children.Add(new TextBlock { Text = Message, TextWrapping = TextWrapping.Wrap, MaxWidth = 360 });
            panel.Children.Add(close);
            window.Content = panel;
        }

        /// <summary>
        /// Shows the window modally on the application's UI thread; without a WPF application it
        /// only writes the message to Trace.
        /// </summary>
        internal static void Show(string title, string detail)
        {
            Trace.WriteLine(title + " (" + detail + "): " + Message, "AccountPay");
            Application app = Application.Current;
            if (app == null)
            {
                return;
            }
            Action show = () =>
            {
                Window window = new Window { WindowStartupLocation = WindowStartupLocation.CenterScreen, ShowInTaskbar = false };
                Fill(window, title);
                Window owner = app.MainWindow;
                if (owner != null && owner.IsVisible)
                {
                    window.Owner = owner;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                window.ShowDialog();
            };
            if (app.Dispatcher.CheckAccess())
            {
                show();
            }
            else
            {
                app.Dispatcher.Invoke(show);
            }
        }
    }
}
