using System.Windows;
using System.Windows.Navigation;
using SoltaRel.Extensions.ViewModels.Converter;
using SoltaRel.Pages;
using SoltaRel.ViewModels;
using SoltaRel.Windows;

namespace SoltaRel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = GlobalVm.Default;

            var startPageVm = new StartPageVm();
            var converterVm = new ConverterMainViewModel();
            homeFrame.Content = new StartPage { DataContext = startPageVm };
            converterView.DataContext = converterVm;
            // A conversion picked on the start page is selected in the converter it switches to.
            startPageVm.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(StartPageVm.SelectedMenuItem))
                {
                    converterVm.SelectConvertType(startPageVm.SelectedMenuItem.ConvertType);
                }
            };

            // The frame shows the page of the selected tab.
            GlobalVm.Default.TabbarControlDataContext.TabItems.SelectedItemChanged += (sender, e) => pageFrame.Content = e.NewItem?.Page;
        }

        /// <summary>
        /// The tab pages are kept by the tab bar, not by the frame's journal, so closed tabs are
        /// not held here.
        /// </summary>
        private void PageFrame_Navigated(object sender, NavigationEventArgs e)
        {
            while (pageFrame.CanGoBack)
            {
                pageFrame.RemoveBackEntry();
            }
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            GlobalVm.Default.DragCommand.Execute(e);
        }

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            new AboutUsWindows { Owner = this }.ShowDialog();
        }
    }
}
