/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace SoltaRel.Extensions.Controls
{
    /// <summary>
    /// Image2FileSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class Image2FileSettingControl : UserControl
    {
        public Image2FileSettingControl()
        {
            this.InitializeComponent();
        }
    }
}
