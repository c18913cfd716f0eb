/*
 * Code-behind for a ribbon control that only loads its XAML content and adds no handlers or state
 * of its own.
 */
using LantanexUI;
using PdfTabPlug.Enums;
using PdfTabPlug.Windows;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using System.Windows;
using System.Windows.Controls;

namespace PdfTabPlug.Controls
{
    /// <summary>
    /// ToolsRibbonControl.xaml 的交互逻辑
    /// </summary>
    public partial class ToolsRibbonControl : UserControl
    {
        public ToolsRibbonControl()
        {
            InitializeComponent();
        }     
    }
}
