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

        
    }
}
