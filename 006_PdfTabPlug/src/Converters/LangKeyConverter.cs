using LantanexUI;
using System;
using System.Windows.Data;

namespace PdfTabPlug.Converters
{
    /// <summary>
    /// Shows the text of a language key, e.g. the search scope items.
    /// </summary>
    public class LangKeyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is string key ? CUI.GetLang(key) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
