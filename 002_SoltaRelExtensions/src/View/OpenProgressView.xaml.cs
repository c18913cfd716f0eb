/*
 * Progress window with no logic of its own beyond loading its XAML layout.
 */
using System.Windows;

namespace SoltaRel.Extensions.View
{
    /// <summary>
    /// OpenProgressView.xaml 的交互逻辑
    /// </summary>
    public partial class OpenProgressView : Window
    {
        public OpenProgressView()
        {
            InitializeComponent();
        }
    }
}
