// Stand-in for the LantanexUI library: CUI, language texts, message boxes, images and resource loading for WPF.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LantanexUI
{
    public enum CUIMessageBoxResult
    {
        OK,
        Cancel,
    }

    public static class CUI
    {
        /// <summary>
        /// The text of a language key from the application's resources (merged language
        /// dictionaries), formatted with args; the key itself when there is no such text or no
        /// WPF application.
        /// </summary>
        public static string GetLang(string key, params object[] args)
        {
            if (key == null)
                return null;
            string text = null;
            try
            {
                text = FindLang(key);
            }
            catch (Exception)
            {
                // No WPF here (PresentationFramework missing): the key stands for its text.
            }
            if (text == null)
                return key;
            if (args != null && args.Length > 0)
            {
                try
                {
                    return string.Format(text, args);
                }
                catch (FormatException)
                {
                    return text;
                }
            }
            return text;
        }

        // Kept apart so PresentationFramework is loaded only when a language text is looked up.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string FindLang(string key)
        {
            return Application.Current?.TryFindResource(key) as string;
        }

        public static CUIMessageBoxResult ShowConfirmationMessageBox(string message)
        {
            var result = ShowMessageBox(message, MessageBoxButton.OKCancel, MessageBoxImage.Question);
            return result == MessageBoxResult.OK ? CUIMessageBoxResult.OK : CUIMessageBoxResult.Cancel;
        }

        public static void ShowWarningMessageBox(string message)
        {
            ShowMessageBox(message, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowErrorMessageBox(string message)
        {
            ShowMessageBox(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private static MessageBoxResult ShowMessageBox(string message, MessageBoxButton button, MessageBoxImage image)
        {
            var app = Application.Current;
            if (app == null)
                return MessageBox.Show(message ?? string.Empty, string.Empty, button, image);
            return app.Dispatcher.Invoke(() =>
            {
                var owner = app.MainWindow;
                var caption = owner?.Title ?? string.Empty;
                return owner != null && owner.IsVisible
                    ? MessageBox.Show(owner, message ?? string.Empty, caption, button, image)
                    : MessageBox.Show(message ?? string.Empty, caption, button, image);
            });
        }

        /// <summary>
        /// Loads an image file decoded at the given pixel width, without keeping the file open.
        /// </summary>
        public static BitmapImage LoadImage(string path, int decodePixelWidth)
        {
            var image = new BitmapImage();
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.DecodePixelWidth = decodePixelWidth;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Sets the culture for texts, formatting and parsing of this thread and of new threads.
        /// </summary>
        public static void SetUILanguage(string name)
        {
            var culture = CultureInfo.GetCultureInfo(name);
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>
        /// Merges the language dictionary at the pack URI into the application's resources, after
        /// the ones merged before, so its keys win and keys it lacks keep their earlier text. A
        /// language that has no dictionary leaves the resources as they are.
        /// </summary>
        public static void SetAppLanguage(string uri)
        {
            var app = Application.Current;
            if (app == null)
                return;
            ResourceDictionary dictionary;
            try
            {
                dictionary = LoadXaml<ResourceDictionary>(uri);
            }
            catch (System.IO.IOException)
            {
                return;
            }
            if (dictionary != null)
                app.Resources.MergedDictionaries.Add(dictionary);
        }

        /// <summary>
        /// The application resource of that key as T, or null when there is none.
        /// </summary>
        public static T LoadAppResource<T>(string key) where T : class
        {
            if (key == null)
                return null;
            return Application.Current?.TryFindResource(key) as T;
        }

        /// <summary>
        /// Loads a compiled XAML resource ("/Assembly;component/path.xaml" or a pack URI).
        /// </summary>
        public static T LoadXaml<T>(string uri) where T : class
        {
            var kind = uri.StartsWith("pack:", StringComparison.OrdinalIgnoreCase) ? UriKind.Absolute : UriKind.Relative;
            return Application.LoadComponent(new Uri(uri, kind)) as T;
        }
    }
}
