/*
 * Value converter that returns a one-letter label for a conversion type. It returns "P" for the
 * four to-PDF types and for PDF2PPT, "C" for the from-PDF group including PDFWatermargk, "W" for
 * PDF2Word and "E" for PDF2Excel.
 */
using TorlaVex.Tool.Enums;
using System;
using System.Windows.Data;

namespace SoltaRel.Extensions.Converters
{
    public class GetTextByConvertTypeCvt : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ConvertType convertType)
            {
                switch ( convertType )
                {
                    case ConvertType.File2PDF:
                    case ConvertType.Txt2PDF:
                    case ConvertType.Pic2PDF:
                    case ConvertType.HTML2PDF:
                        {
                            // PDF2PPT below returns the same letter, so the letter alone does not
                            // tell these cases apart, while GetBgByConvertTypeCvt gives them
                            // different images.
                            return "P";
                        }
                    case ConvertType.PDF2Txt:
                    case ConvertType.PDF2Pic:
                    case ConvertType.PDF2HTML:
                    case ConvertType.PDF2File:
                    case ConvertType.PDFWatermargk:
                        {
                            return "C";
                        }
                    case ConvertType.PDF2Word:
                        {
                            return "W";
                        }
                    case ConvertType.PDF2Excel:
                        {
                            return "E";
                        }
                    case ConvertType.PDF2PPT:
                        {
                            return "P";
                        }
                }
            }
            // Reached for ConvertType values without a case, such as Image2File, OFD2PDF or
            // File2Image, and for input that is not a ConvertType, including null.
            return "C";
        }

    }
}
