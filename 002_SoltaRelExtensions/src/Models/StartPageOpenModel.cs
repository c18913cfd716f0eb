using LantanexUI;
using TorlaVex.Tool.Utils;
using System.Windows.Media;

namespace SoltaRel.Extensions.Models
{
    /// <summary>
    /// No change notification, so views bound to it do not see later assignments.
    /// </summary>
    public class StartPageOpenModel 
    {
        /// <summary>
        /// Loaded at construction from a pack URI, so the resource must be compiled into the
        /// SoltaRel assembly.
        /// </summary>
        private ImageSource _img = ImageSourceHelper.GetBitImageSource("pack://application:,,,/SoltaRel;component/Resources/打开文件@2x.png");
        public ImageSource Imge
        {
            get { return _img; }
            set { _img = value; }
        }
        private string _txt;


        public string Txt
        {
            get { return _txt; }
            set { _txt = value; }
        }

    }
}
