/*
 * Binds the window to its view model and hands it the window and its Close method.
 */
using System.Windows;

namespace PdfPrint;

/// <summary>
/// XBulkPrintWindow.xaml 的交互逻辑
/// </summary>
public partial class XBulkPrintWindow : Window
{
    public XBulkPrintWindow(XBulkPrintWindowVm vm)
    {
        InitializeComponent();
        DataContext = vm;
        vm.View = this;
        vm.CloseAction = Close;
    }
}
