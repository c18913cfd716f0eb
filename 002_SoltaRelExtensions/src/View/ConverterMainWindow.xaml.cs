/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace SoltaRel.Extensions.View {
    /// <summary>
    /// ConverterMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConverterMainWindow : UserControl {
        public ConverterMainWindow() {
            InitializeComponent();
        }
    }
}
