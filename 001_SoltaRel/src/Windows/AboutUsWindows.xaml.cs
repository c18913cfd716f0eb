using TorlaVex.Config;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System;

namespace SoltaRel.Windows
{
    /// <summary>
    /// AboutUsWindows.xaml 的交互逻辑
    /// </summary>
    public partial class AboutUsWindows : Window
    {
        public AboutUsWindows()
        {
            InitializeComponent();
            AppNameTxt.Text = AccountConfig.AppName;
            // Shows the entry assembly's version, so it reflects the launched executable.
            VersionTxt.Text = Assembly.GetEntryAssembly().GetName().Version.ToString();
            PackageChannelTxt.Text = TorlaVex.Models.App.PublishPlatformEx.GetPaymentSuffix(TorlaVex.Config.AccountConfig.PackageChannel);
            // The logo swap waits for Loaded.
            Loaded += AboutUsWindows_Loaded;
        }

        private void AboutUsWindows_Loaded(object sender, RoutedEventArgs e)
        {
            if (TorlaVex.Config.AccountConfig.PackageChannel == TorlaVex.Models.App.PublishPlatform.PMall)
            {
                // Only the PMall channel replaces the logo, so other channels keep the image set
                // in the XAML. The pack URI points into the SoltaRel assembly's Resources, so the
                // file must stay built as a Resource there.
                image_set.Source = new BitmapImage(new Uri(@"pack://application:,,,/SoltaRel;component/Resources/64px.png", UriKind.Absolute));
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
