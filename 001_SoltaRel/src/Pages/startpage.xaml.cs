using SoltaRel.ViewModels;
using LantanexUI;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SoltaRel.Extensions.Models;

namespace SoltaRel.Pages
{
    /// <summary>
    /// StartPage.xaml 的交互逻辑
    /// </summary>
    public partial class StartPage : Page
    {

        #region --- Constructor ---

        public StartPage()
        {
            InitializeComponent();
        }

        #endregion

        #region --- Public Properties ---

        /// <summary>
        /// Null until a StartPageVm is assigned as DataContext; callers must handle a missing view
        /// model.
        /// </summary>
        public StartPageVm Vm { get => DataContext as StartPageVm; }

        #endregion

        #region --- Event Methods ---

        /// <summary>
        /// Load runs on every Loaded event, so it can run again each time the page is navigated
        /// back to.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as StartPageVm)?.Load();
        }

        /// <summary>
        /// A conversion entry was chosen: it becomes the view model's SelectedMenuItem.
        /// </summary>
        private void MenuItemButton_Click(object sender, RoutedEventArgs e)
        {
            if (Vm != null && (sender as FrameworkElement)?.DataContext is ConvertMenuItemModel item)
            {
                Vm.SelectedMenuItem = item;
            }
        }


        #endregion
    }

    public class FileTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FileBtnTemplate { get; set; }

        public DataTemplate OpenBtnTemplate { get; set; }

        /// <summary>
        /// Anything that is not a FilePreviewItem, including null, gets the open button template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item is FilePreviewItem ? FileBtnTemplate : OpenBtnTemplate;
        }
    }

    /// <summary>
    /// A tile's preview picture, read into memory so that its file stays free to be replaced or
    /// deleted (a path bound straight to Image.Source keeps the file open).
    /// </summary>
    public class PreviewImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string path && File.Exists(path) ? CUI.LoadImage(path, 200) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
