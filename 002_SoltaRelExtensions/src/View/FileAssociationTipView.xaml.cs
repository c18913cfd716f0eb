/*
 * Shows a tip asking whether to take over CAJ, PDF and OFD file associations. OK turns on the four
 * SettingConfig flags, including the default CAJ reader flag, and closes; Cancel closes without
 * changing any setting.
 */
using System.Windows;

namespace SoltaRel.Extensions.View
{
    /// <summary>
    /// FileAssociationTipView.xaml 的交互逻辑
    /// </summary>
    public partial class FileAssociationTipView : Window
    {
        public FileAssociationTipView()
        {
            InitializeComponent();
        }

        private void CencelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            TorlaVex.Config.SettingConfig.SetCajReaderAsDefault = true;
            TorlaVex.Config.SettingConfig.SetCajAssociation = true;
            TorlaVex.Config.SettingConfig.SetPdfAssociation = true;
            TorlaVex.Config.SettingConfig.SetOfdAssociation = true;

            Close();
        }
    }
}
