/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace SoltaRel.Extensions.Controls
{
    /// <summary>
    /// Excel2PdfSettingsControl.xaml 的交互逻辑
    /// </summary>
    public partial class Excel2PdfSettingsControl : UserControl
    {
        public Excel2PdfSettingsControl()
        {
            this.InitializeComponent();
        }
    }
}
