using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SoltaRel.Extensions.View
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window
    {
        public SettingWindow()
        {
            InitializeComponent();
            Loaded += SettingWindow_Loaded;
        }

        /// <summary>
        /// Only the 梦幻渠道 channel swaps the icon; other channels keep image_set as the XAML leaves
        /// it.
        /// </summary>
        private void SettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (TorlaVex.Config.AccountConfig.PackageChannel == TorlaVex.Models.App.PublishPlatform.梦幻渠道)
            {
                // The pack URI needs 64px.png built as a Resource in the SoltaRel assembly, or
                // loading throws.
                image_set.Source = new BitmapImage(new Uri("pack://application:,,,/SoltaRel;component/Resources/64px.png"));
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
