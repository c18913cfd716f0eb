/*
 * Multi-value converter that gives every tab an equal share of the available width, clamped
 * between MinWidth and MaxWidth.
 */
using System;
using System.Windows.Data;

namespace SoltaRel.Extensions.Converters
{
    public class TabbarItemWidthConverter : IMultiValueConverter
    {
        public double MinWidth { get; set; } = 64;
        public double MaxWidth { get; set; } = 192;
        public double OffsetWidth { get; set; } = 48;

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects exactly an int item count first and a double width second; any other shape
            // or type of input yields MinWidth.
            if (values.Length == 2
                && values[0] is int count
                && values[1] is double width)
            {
                // Guards the division below against a zero count.
                if (count == 0)
                {
                    return MinWidth;
                }
                // With the default widths, a width of 560 and a count of 4 give (560 - 48) / 4 =
                // 128. A width of 500 and a count of 10 give 45.2, which is raised to 64. A count
                // of 1 and a width of 1000 give 952, which is lowered to 192.
                double w = (width - OffsetWidth) / count;
                if (w < MinWidth)
                {
                    w = MinWidth;
                }
                else if (w > MaxWidth)
                {
                    w = MaxWidth;
                }
                return w;
            }
            else
            {
                return MinWidth;
            }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
