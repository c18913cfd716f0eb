using System.Threading.Tasks;
using System.Windows;
using ABTestManager;
using LantanexUI;
using SoltaRel.Extensions.Core;
using SoltaRel.Extensions.Helpers;
using SoltaRel.Extensions.Messages;
using SoltaRel.Extensions.View;
using SoltaRel.Extensions.ViewModels;
using SoltaRel.Helper;
using SoltaRel.ViewModels;
using TorlaVex.AppBase;
using TorlaVex.Config;

namespace SoltaRel
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 全局视图模型
        /// </summary>
        public static GlobalVm Vm => GlobalVm.Default;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            SplashHelper.Show();

            // The first use of AppRuntime.Default starts the host, which reads appsettings.json.
            _ = AppRuntime.Default.Host;

            // The A/B config is fetched in the background; the roles fall back to their defaults
            // until it is there.
            Task.Run(() => new ABTestRelated().ABRouleConfig());

            Messenger.Default.Register<OpenSettingWindowMessage>(OpenSettingWindow);

            Vm.Args = e.Args;
            Vm.LangInit();
            Vm.Init();
            Vm.InitPlugs();

            MainWindow = new MainWindow();
            MainWindow.Show();

            SplashHelper.Close();

            if (e.Args.Length > 0)
            {
                Vm.OpenFile(e.Args[0]);
            }
            else
            {
                // LoadHelpDocument marks the first launch as done, so it is read before.
                bool firstLaunch = !AppManager.Current.DataManager.LocalStore.Has("HasLaunched");
                Vm.LoadHelpDocument();
                if (firstLaunch)
                {
                    new GuideUserView { Owner = MainWindow }.ShowDialog();
                }
            }

            MicrosoftStoreHelper.ShowStorePopup();

            if (!SettingConfig.FileAssociationPopupNoRemind)
            {
                bool pdfAssociation = SettingConfig.SetPdfAssociation;
                new FileAssociationPopupView { Owner = MainWindow }.ShowDialog();
                ApplyPdfAssociation(pdfAssociation);
            }
        }

        /// <summary>
        /// 打开设置界面
        /// </summary>
        private void OpenSettingWindow(object recipient, OpenSettingWindowMessage message)
        {
            bool pdfAssociation = SettingConfig.SetPdfAssociation;
            SettingWindow settingWindow = new SettingWindow
            {
                DataContext = new SettingViewModel(),
                Owner = MainWindow,
                ShowInTaskbar = false
            };
            settingWindow.ShowDialog();
            ApplyPdfAssociation(pdfAssociation);
        }

        /// <summary>
        /// Registers or unregisters the program for .pdf when SetPdfAssociation has changed.
        /// </summary>
        private static void ApplyPdfAssociation(bool oldValue)
        {
            bool newValue = SettingConfig.SetPdfAssociation;
            if (newValue == oldValue)
            {
                return;
            }

            AppAssociationsHelper helper = new AppAssociationsHelper();
            if (newValue)
            {
                helper.Regist();
            }
            else
            {
                helper.Unregist();
            }
        }
    }
}
