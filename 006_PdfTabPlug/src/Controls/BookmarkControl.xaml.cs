using PelroDor.Pdf.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace PdfTabPlug.Controls
{
    /// <summary>
    /// BookmarkControl.xaml 的交互逻辑
    /// </summary>
    public partial class BookmarkControl : UserControl
    {
        /// <summary>
        /// Logic lives in BookmarkControlVm.
        /// </summary>
        public BookmarkControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A TreeView's selection cannot be bound, so the chosen bookmark is handed to the view model here.
        /// </summary>
        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is BookmarkControlVm vm)
            {
                vm.SelectedItem = e.NewValue as BookmarkItem;
            }
        }
    }
}
