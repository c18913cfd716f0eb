// Stand-in for the TorlaVex SDK's ImageSourceHelper: loads an image from a pack URI.
using System;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TorlaVex.Tool.Utils
{
    public static class ImageSourceHelper
    {
        /// <summary>
        /// Loads the image at uri (a pack URI or file path), frozen so any thread may use it; null
        /// when it cannot be loaded.
        /// </summary>
        public static ImageSource GetBitImageSource(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return null;
            }
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(uri, UriKind.RelativeOrAbsolute);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception e)
            {
                Trace.WriteLine("ImageSourceHelper: " + uri + ": " + e.Message);
                return null;
            }
        }
    }
}
