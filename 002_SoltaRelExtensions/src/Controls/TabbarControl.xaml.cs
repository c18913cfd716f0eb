/*
 * Keeps the selected tab of a tab bar scrolled into view. The control subscribes to the selection
 * change of TabItems on its TabbarControlDataContext when it loads and whenever its data context
 * changes. On each change it asks the item container of the newly selected tab to bring itself
 * into view.
 */
using LantanexUI;
using LantanexUI.Mvvm;
using System.Windows;
using System.Windows.Controls;

namespace SoltaRel.Extensions.Controls
{
    /// <summary>
    /// TabbarControl.xaml 的交互逻辑
    /// </summary>
    public partial class TabbarControl : UserControl
    {
        /// <summary>
        /// Null when the DataContext is missing or is of another type; InitTabbarControlDataContext
        /// then returns without subscribing.
        /// </summary>
        public TabbarControlDataContext TabbarControlDataContext => DataContext as TabbarControlDataContext;
        public TabbarControl()
        {
            this.InitializeComponent();
        }

        private void InitTabbarControlDataContext()
        {
            if (TabbarControlDataContext is null)
            {
                return;
            }
            // Loaded and DataContextChanged can both run for the same context, so removing first
            // prevents a double subscription.
            this.TabbarControlDataContext.TabItems.SelectedItemChanged -= this.TabItems_SelectedItemChanged;

            this.TabbarControlDataContext.TabItems.SelectedItemChanged += this.TabItems_SelectedItemChanged;
        }

        /// <summary>
        /// 当当前选择项目发生改变时候，我们确保整个标签栏尽量让该选择项目可视
        /// </summary>
        private void TabItems_SelectedItemChanged(object sender, SelectedItemChangedEventArgs<TabbarItem> e)
        {
            if ( e.NewItem != null )
            {
                // ContainerFromItem returns null when no container has been generated for the item
                // yet, and the null-conditional call below tolerates that.
                FrameworkElement container = tabItemsControll.ItemContainerGenerator.ContainerFromItem(e.NewItem) as FrameworkElement;
                container?.BringIntoView();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.InitTabbarControlDataContext();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.InitTabbarControlDataContext();
        }


    }
}
