/*
 * Asks the user to confirm a save: OK sets DialogResult to true and Cancel sets it to false, and
 * each then closes the window. The plain close button closes without setting DialogResult, which
 * ShowDialog then reports as false.
 */
using System.Windows;

namespace SoltaRel.Extensions.View
{
    /// <summary>
    /// FileSaveTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FileSaveTipWindow : Window
    {
        public FileSaveTipWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CencelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
