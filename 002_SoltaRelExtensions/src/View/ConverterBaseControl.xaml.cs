/*
 * Code-behind for a WPF user control; the constructor only builds the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace SoltaRel.Extensions.View
{
    /// <summary>
    /// ConverterBaseControl.xaml 的交互逻辑
    /// </summary>
    public partial class ConverterBaseControl : UserControl
    {
        public ConverterBaseControl()
        {
            InitializeComponent();
        }
    }
}
