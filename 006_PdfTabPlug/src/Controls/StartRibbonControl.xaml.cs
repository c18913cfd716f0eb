/*
 * Code-behind for the start ribbon's font color picker. Confirming applies the picked brush as the
 * page's font color, canceling discards it, and in both cases the color toggle button is
 * unchecked.
 */
using PelroDor.Pdf.Wpf;
using PdfTabPlug.Enums;
using LantanexUI;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using TorlaVex;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PdfTabPlug.Controls
{
    /// <summary>
    /// StartRibbonControl.xaml 的交互逻辑
    /// </summary>
    public partial class StartRibbonControl : UserControl
    {
        public StartRibbonControl()
        {
            InitializeComponent();
        }

        private void fontColorPicker_Confirmed(object sender, FunctionEventArgs<Color> e)
        {
            // The brush is applied only when the DataContext is a StartRibbonControlVm.
            if (DataContext is StartRibbonControlVm vm)
            {
                vm.PageVm.FontColor = fontColorPicker.SelectedBrush;
            }

            fontColorBtn.IsChecked = false;
        }

        private void fontColorPicker_Canceled(object sender, EventArgs e)
        {
            fontColorBtn.IsChecked = false;
        }
    }
}
