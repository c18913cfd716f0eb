/*
 * Models a conversion menu for WPF binding: a header with an image and an observable list of
 * items. Each item names a ConvertType with a description and has a normal image and a checked
 * image. Every image is loaded from its path through ImageSourceHelper on first read and cached in
 * a public backing field.
 */
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Utils;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace SoltaRel.Extensions.Models
{
   public  class ConvertMenuModel
    {
        public string Header { get; set; }
        public string HeaderImgPath { get; set; }
        public ImageSource _HeaderImg;
        public ImageSource HeaderImg {
            get {
                // The load runs once per instance. A later change to HeaderImgPath has no effect
                // while the cached image is non-null, and a null result is loaded again on the
                // next read.
                if (_HeaderImg == null)
                {
                    _HeaderImg = ImageSourceHelper.GetBitImageSource(HeaderImgPath);
                }
                return _HeaderImg;
            }
        }
        public ObservableCollection<ConvertMenuItemModel> MenuItems { get; set; }
    }
    public class ConvertMenuItemModel
    {
        public string ImagePath { get; set; }
        public string CheckIImagePath { get; set; }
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
        public ImageSource _checkImageRes;
        public ImageSource CheckImageRes
        {
            get
            {
                if (_checkImageRes == null)
                {
                    _checkImageRes = ImageSourceHelper.GetBitImageSource(CheckIImagePath);
                }
                return _checkImageRes;
            }
        }
    }
}
