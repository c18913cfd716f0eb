/*
 * Plain window whose content comes wholly from its markup, loaded in the constructor.
 */
using System.Windows;

namespace SoltaRel
{
    /// <summary>
    /// StartupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StartupWindow : Window
    {
        public StartupWindow()
        {
            InitializeComponent();
        }
    }
}
