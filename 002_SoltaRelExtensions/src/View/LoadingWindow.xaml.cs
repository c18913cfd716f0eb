/*
 * Code-behind for a WPF window; the constructor just builds the XAML-declared contents by calling
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace SoltaRel.Extensions.View {
    /// <summary>
    /// LoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingWindow : Window {
        public LoadingWindow() {
            InitializeComponent();
        }
    }
}
