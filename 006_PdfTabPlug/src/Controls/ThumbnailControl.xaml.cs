/*
 * Code-behind for the thumbnail list. It keeps the selected thumbnail scrolled into view. An
 * insert button on a thumbnail opens a context menu that inserts a page before or after that
 * thumbnail's page, through commands on the view model's PageVm.
 */
using TorlaVex;
using TorlaVex.AnalysisReport;
using PelroDor.Pdf;
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Wpf.EditTools;
using PelroDor.Pdf.Wpf.Extensions;
using PdfTabPlug.Enums;
using LantanexUI;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using System.Windows;
using System.Windows.Controls;

namespace PdfTabPlug.Controls
{
    /// <summary>
    /// ThumbnailControl.xaml 的交互逻辑
    /// </summary>
    public partial class ThumbnailControl : UserControl
    {
        public ThumbnailControl()
        {
            InitializeComponent();
        }

        public ThumbnailControlVm Vm => DataContext as ThumbnailControlVm;

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BringSelectedItemIntoView();
        }

        private void BringSelectedItemIntoView()
        {
            if (listBox.SelectedItem != null)
            {
                // Scrolling is deferred to the dispatcher and preceded by UpdateLayout, so the
                // newly selected item's container exists before ScrollIntoView runs.
                listBox.Dispatcher.BeginInvoke(() =>
                {
                    listBox.UpdateLayout();
                    listBox.ScrollIntoView(listBox.SelectedItem);
                });
            }
        }

        /// <summary>
        /// 创建插入菜单
        /// </summary>
        /// <param name="btn"></param>
        /// <returns></returns>
        private ContextMenu CreateInsertPageMenu(Button btn)
        {
            var menu = new ContextMenu();

            // Menu items are added only when the button belongs to a ThumbnailItem; otherwise an
            // empty menu is returned. Both commands receive that item's page index as their
            // parameter.
            if (btn.DataContext is ThumbnailItem item)
            {
                menu.Items.Add(new MenuItem()
                {
                    Header = CUI.GetLang("L_PdfTab_InsertPage_Before"),
                    Command = Vm.PageVm.InsertPageBeforeCommand,
                    CommandParameter = item.PageIndex
                });

                menu.Items.Add(new MenuItem()
                {
                    Header = CUI.GetLang("L_PdfTab_InsertPage_After"),
                    Command = Vm.PageVm.InsertPageAfterCommand,
                    CommandParameter = item.PageIndex
                });
            }

            menu.PlacementTarget = btn;

            return menu;
        }

        private void insertPageBtn_Click(object sender, RoutedEventArgs e)
        {
            // Records a custom analytics event before the menu opens.
            AnalysisReportHelper.Report_CustomEvent("操作界面-插入新页");

            var btn = sender as Button;

            // A new menu is built on every click so its commands target this button's page, and it
            // opens at once instead of waiting for a right-click.
            btn.ContextMenu = CreateInsertPageMenu(btn);
            btn.ContextMenu.IsOpen = true;
        }
    }
}
