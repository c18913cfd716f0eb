/*
 * Guides a new user toward opening a document: the open button calls GlobalVm.Default.OpenFile and
 * closes the guide once that call returns, while the close button only closes it.
 */
using System.Windows;

namespace SoltaRel.Extensions.View
{
    /// <summary>
    /// GuideUserView.xaml 的交互逻辑
    /// </summary>
    public partial class GuideUserView : Window
    {
        public GuideUserView()
        {
            InitializeComponent();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OpenFileBtn_Click(object sender, RoutedEventArgs e)
        {
            SoltaRel.ViewModels.GlobalVm.Default.OpenFile();
            Close();
        }
    }
}
