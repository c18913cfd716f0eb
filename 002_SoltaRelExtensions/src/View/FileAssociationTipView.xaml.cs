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

        /// <summary>
        /// Sets the same four flags as FileAssociationPopupView; the no-remind checkbox is saved by
        /// its binding, not here.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            NetPower.Config.SettingConfig.SetCajReaderAsDefault = true;
            NetPower.Config.SettingConfig.SetCajAssociation = true;
            NetPower.Config.SettingConfig.SetPdfAssociation = true;
            NetPower.Config.SettingConfig.SetOfdAssociation = true;

            Close();
        }
    }
}
