/*
 * Value converter that hides UI for some conversion types. It returns Collapsed for PDF2Txt,
 * PDF2Word, PDF2Excel, PDF2PPT, Image2File, OFD2PDF and File2Image. It returns Visible for every
 * other ConvertType value and for any input that is not a ConvertType, including null.
 */
using System;
using TorlaVex.Tool.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SoltaRel.Extensions.Converters
{
    public class ExtensionVisibilityCvt : IValueConverter
    {

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way only, so a binding that writes back to its source throws
            // here.
            throw new NotImplementedException();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ConvertType convertType)
            {
                switch ( convertType )
                {
                    case ConvertType.PDF2Txt:
                    case ConvertType.PDF2Word:
                    case ConvertType.PDF2Excel:
                    case ConvertType.PDF2PPT:
                    case ConvertType.Image2File:
                    case ConvertType.OFD2PDF:
                    case ConvertType.File2Image:
                        {
                            return Visibility.Collapsed;
                        }
                }
            }
            return Visibility.Visible;
        }


    }
}
