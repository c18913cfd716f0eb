/*
 * Code-behind for a window that only loads its XAML component; it adds no fields, handlers or
 * logic of its own.
 */
using HandyControl.Properties.Langs;
using TorlaVex.Config.ConfigRelated;
using PelroDor.Pdf.Wpf.Controls;
using System.Windows;
using System.Windows.Controls;

namespace PdfTabPlug.Windows
{
    /// <summary>
    /// Interaction logic for SearchingWindow.xaml
    /// </summary>
    public partial class SearchingWindow : Window
    {
        public SearchingWindow()
        {
            InitializeComponent();
        }
    }
}
