/*
 * Converts a whole-number zoom percentage to a float scale and back: 150 becomes 1.5f, and 1.5f
 * becomes 150.
 */
using System;
using System.Windows.Data;

namespace PdfTabPlug.Converters
{
    public class ZoomIntToFloatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int i)
            {
                return i / 100f;
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is float f)
            {
                // The cast truncates instead of rounding. Any other value type returns
                // Binding.DoNothing, so the target keeps its value.
                return (int)(f * 100);
            }
            return Binding.DoNothing;
        }
    }
}
