/*
 * Shows a ribbon whose tabs are RibbonItem entries held in a RibbonItemCollection on a
 * RibbonControlDataContext. When a data context arrives, the control subscribes to that
 * collection's selection change and unsubscribes from the previous context. On each selection
 * change it sets ShowRibbonContent to false for the OFD-to-PDF main tool and to true for any other
 * tool. Items are added through AddRibbonItem, which also selects the first item when nothing is
 * selected yet.
 */
using LantanexUI;
using LantanexUI.Mvvm;
using SoltaRel.Extensions.Core;
using Microsoft.Extensions.Logging;
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Utils;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SoltaRel.Extensions.Controls
{
    /// <summary>
    /// RibbonControl.xaml 的交互逻辑
    /// </summary>
    public partial class RibbonControl : UserControl
    {
       
        /// <summary>
        /// 是否显示Ribbon内容
        /// </summary>
        public bool ShowRibbonContent
        {
            get { return (bool)GetValue(ShowRibbonContentProperty); }
            set { SetValue(ShowRibbonContentProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the ribbon content stays visible until an item with the OFD-to-PDF
        /// tool type is selected.
        /// </summary>
        public static readonly DependencyProperty ShowRibbonContentProperty =
         DependencyProperty.Register("ShowRibbonContent", typeof(bool), typeof(RibbonControl), new PropertyMetadata(true));

        public RibbonControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 当DataContext发生改变时候，更改绑定的数据
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the old context keeps a replaced data context from still toggling
            // this control's content.
            if(e.OldValue is RibbonControlDataContext oldDataContext)
            {
                oldDataContext.RibbonItems.SelectedItemChanged -= RibbonItems_SelectedItemChanged;
            }

            if(e.NewValue is RibbonControlDataContext newDataContext)
            {
                // Removing before adding leaves exactly one subscription from this handler, even
                // if it was already attached to this collection.
                newDataContext.RibbonItems.SelectedItemChanged -= RibbonItems_SelectedItemChanged;
                newDataContext.RibbonItems.SelectedItemChanged += RibbonItems_SelectedItemChanged;
            }
        }

        /// <summary>
        /// 当选择的RibbonItem发生改变时候，同步控制RibbonContent的显示和隐藏
        /// </summary>
        private void RibbonItems_SelectedItemChanged(object sender, SelectedItemChangedEventArgs<RibbonItem> e)
        {
            // 对于ConvertType.OFD2PDF
            if ( e.NewItem.ToolType == MainToolType.MainOFD2PDFTool )
            {
                // Hides the content area for this one tool only; selecting any other tool restores
                // it in the else branch.
                ShowRibbonContent = false;
            }

            else
            {
                ShowRibbonContent = true;
            }
        }
    }

    /// <summary>
    /// 描述RibbonControl的数据上下文类型
    /// </summary>
    public class RibbonControlDataContext : UIVm
    {
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        /// <summary>
        /// Getter-only and created once, so the control's subscription stays attached to the same
        /// collection for the lifetime of this data context.
        /// </summary>
        public RibbonItemCollection RibbonItems { get; } = new RibbonItemCollection();

        public RibbonControlDataContext()
        {
            _logger = AppRuntime.Default.CreateLogger<RibbonControlDataContext>();
        }

        /// <summary>
        /// 添加一个RibbonItem
        /// </summary>
        public void AddRibbonItem(string header, object content, MainToolType mainTool)
        {
            RibbonItem item = new RibbonItem()
            {
                Header = header,
                Content = content,
                ToolType = mainTool
            };
            RibbonItems.Add(item);
            // 选择第一个
            if (RibbonItems.SelectedItem is null)
            {
                // Only the first added item is auto-selected. For example, adding A and then B
                // leaves A selected, and later additions never change the selection.
                RibbonItems.SelectedItem = RibbonItems.FirstOrDefault();
            }
        }
    }

    //RibbonControl集合
    public class RibbonItemCollection : SelectionCollection<RibbonItemCollection, RibbonItem>
    {
    }

    //RibbonControl数据模型
    public class RibbonItem : SelectionItem<RibbonItemCollection, RibbonItem>
    {
        private string _header;
        public string Header { get => _header; set => SetValue(ref _header, value); }

        private object _content;
        public object Content { get => _content; set => SetValue(ref _content, value); }

        private MainToolType _toolType;

        /// <summary>
        /// Read by RibbonControl on each selection change to decide whether the content area is
        /// shown.
        /// </summary>
        public MainToolType ToolType { get => _toolType; set => _toolType = value; }
    }
}
