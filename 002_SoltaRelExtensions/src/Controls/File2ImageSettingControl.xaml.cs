/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace SoltaRel.Extensions.Controls
{
    /// <summary>
    /// File2ImageSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class File2ImageSettingControl : UserControl
    {
        public File2ImageSettingControl()
        {
            this.InitializeComponent();
        }
    }
}
