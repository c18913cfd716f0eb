/*
 * Value converter that picks a badge image for a conversion type. It loads the image through
 * ImageSourceHelper from resources packed into the SoltaRel.Extensions assembly, addressed by WPF
 * pack URIs. Each ConvertType case maps to one image path, and several types share the same image.
 * A value that is not a ConvertType, or that matches no case, falls through to the same image used
 * for the to-PDF group.
 */
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Utils;
using System;
using System.Windows.Data;

namespace SoltaRel.Extensions.Converters
{
    public class GetBgByConvertTypeCvt : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way only, so binding back to the source throws.
            throw new NotImplementedException();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ConvertType convertType)
            {
                switch ( convertType )
                {
                    // The four conversions that produce a PDF share one image, and that image is
                    // also the fallback after the switch.
                    case ConvertType.File2PDF:
                    case ConvertType.Txt2PDF:
                    case ConvertType.Pic2PDF:
                    case ConvertType.HTML2PDF:
                        {
                            return ImageSourceHelper.GetBitImageSource("pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/label_pdf@2x.png");
                        }
                    // PDF2Txt, PDF2Pic, PDF2HTML, PDF2File and PDFWatermargk all share a single
                    // image.
                    case ConvertType.PDF2Txt:
                    case ConvertType.PDF2Pic:
                    case ConvertType.PDF2HTML:
                    case ConvertType.PDF2File:
                    case ConvertType.PDFWatermargk:
                        {
                            return ImageSourceHelper.GetBitImageSource("pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_txt备份@2x.png");
                        }
                    // PDF2Word, PDF2Excel and PDF2PPT each get their own image, one per target
                    // format.
                    case ConvertType.PDF2Word:
                        {
                            return ImageSourceHelper.GetBitImageSource("pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/label_word@2x.png");
                        }
                    case ConvertType.PDF2Excel:
                        {
                            return ImageSourceHelper.GetBitImageSource("pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/label_excel@2x.png");
                        }
                    case ConvertType.PDF2PPT:
                        {
                            return ImageSourceHelper.GetBitImageSource("pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/label_ppt@2x.png");
                        }
                    // Image2File, OFD2PDF and File2Image each have their own image.
                    // ExtensionVisibilityCvt collapses these same three types, together with
                    // PDF2Txt and the three Office targets.
                    case ConvertType.Image2File:
                        {
                            return ImageSourceHelper.GetBitImageSource("pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_picture@2x.png");
                        }
                    case ConvertType.OFD2PDF:
                        {
                            return ImageSourceHelper.GetBitImageSource("pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ofd.png");
                        }
                    case ConvertType.File2Image:
                        {
                            return ImageSourceHelper.GetBitImageSource("pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/cad@2x.png");
                        }
                }
            }
            //根据枚举值给图片传路径
            return ImageSourceHelper.GetBitImageSource("pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/label_pdf@2x.png");
        }



    }
}
