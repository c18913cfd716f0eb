using System;
using System.Windows.Data;

namespace PdfTabPlug.Converters
{
    /// <summary>
    /// True when the bound enum value equals the parameter; a radio button checked back sets the
    /// parameter, an unchecked one changes nothing.
    /// </summary>
    public class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool b && b)
            {
                return parameter;
            }
            return Binding.DoNothing;
        }
    }
}
