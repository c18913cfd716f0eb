/*
 * Describes one entry in a list of conversion types: its ConvertType, description and icon, plus
 * the classification it belongs to with that classification's image. Both images are loaded lazily
 * from their paths through ImageSourceHelper and cached in public fields. Each path is therefore
 * read at most once per instance, unless the load returns null.
 */
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Utils;
using System.Windows.Media;

namespace SoltaRel.Extensions.Models
{
 public    class ConverterTypeListModel
    {
        public string ImagePath { get; set; }
        public ConvertType ConvertType { get; set; }
        public string ConvertTypeDesc { get; set; }

        public ImageSource _imageRes;
        public ImageSource ImageRes
        {
            get
            {
                if (_imageRes == null)
                {
                    _imageRes = ImageSourceHelper.GetBitImageSource(ImagePath);
                }
                return _imageRes;
            }
        }

        public string Classification { get; set; }
        public string ClassificationImgPath { get; set; }
        public ImageSource _classificationImg;
        public ImageSource ClassificationImg
        {
            get
            {
                if (_classificationImg == null)
                {
                    _classificationImg = ImageSourceHelper.GetBitImageSource(ClassificationImgPath);
                }
                return _classificationImg;
            }
        }
    }
}
