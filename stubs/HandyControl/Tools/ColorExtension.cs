// Stand-in for HandyControl: Tools.Extension.ColorExtension, colour text parsing used by the stand-in ColorPicker.
using System;
using System.Windows.Media;

namespace HandyControl.Tools.Extension
{
    public static class ColorExtension
    {
        /// <summary>
        /// Parses "#RGB", "#RRGGBB", "#AARRGGBB" or a colour name; false when the text is no colour.
        /// </summary>
        public static bool TryParseColor(this string text, out Color color)
        {
            color = default;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            try
            {
                color = (Color)ColorConverter.ConvertFromString(text.Trim());
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
