/*
 * Manages the open tabs of a tab bar: an observable TabItems collection with a selected item, plus
 * back and forward history kept in two stacks. When the selection changes, the handler pushes the
 * previously selected tab onto the back stack and normally clears the forward stack. GoBack and
 * GoForward change the selection through the private SelectTab overload, which switches those two
 * steps off for that one change by setting flags on TabItems. CloseTab unloads and removes a tab,
 * purges it from history, picks a new selection, and opens the sample file once no tab is left.
 */
using SoltaRel.ViewModels;
using LantanexUI;
using LantanexUI.Mvvm;
using Microsoft.Extensions.Logging;
using TorlaVex;
using TorlaVex.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace SoltaRel.Extensions.Controls
{
    public class TabbarControlDataContext : UIVm
    {
        private readonly ILogger _logger;
        public TabbarItemCollection TabItems { get; } = new TabbarItemCollection();
        private readonly Stack<TabbarItem> _forwardHistory = new Stack<TabbarItem>();
        private readonly Stack<TabbarItem> _backHistory = new Stack<TabbarItem>();

        public TabbarControlDataContext()
        {
            // Registers this object as the lock WPF takes when its bindings access TabItems. This
            // lets the collection stay bound while other threads change it under the same lock.
            BindingOperations.EnableCollectionSynchronization(TabItems, this);
            _logger = SoltaRel.Extensions.Core.AppRuntime.Default.CreateLogger<TabbarControlDataContext>();


            if (IsInDesignMode)
            {
                OpenNewTab(new TabPage() { Title = "我为祖国献石油.pdf" }, @"pack://application:,,,/SoltaRel.Extensions;component/Resources/pdf.ico", false);
                OpenNewTab(new TabPage() { Title = "社会主义好.pdf" }, @"pack://application:,,,/SoltaRel.Extensions;component/Resources/pdf.ico", false);
                OpenNewTab(new TabPage() { Title = "万恶的资本主义.pdf" }, @"pack://application:,,,/SoltaRel.Extensions;component/Resources/pdf.ico", false);
            }


            CloseTabCommand = new UICommand<TabbarItem>(CloseTab);
            GoBackCommand = new UICommand(GoBack);

            GoForwardCommand = new UICommand(GoForward);

            TabItems.SelectedItemChanged += TabItems_SelectedItemChanged;
        }

        private void TabItems_SelectedItemChanged(object? sender, SelectedItemChangedEventArgs<TabbarItem> e)
        {
            if (e.NewItem != e.OldItem)
            {
                if (e.OldItem != null)
                {
                    // PushBackHistory and ClearForwardHistory are true except while the private
                    // SelectTab overload assigns SelectedItem for GoBack or GoForward; those two
                    // methods update the stacks themselves.
                    if (TabItems.PushBackHistory)
                    {
                        PushBackHistory(e.OldItem, TabItems.ClearForwardHistory);
                    }
                }
            }
        }

        public bool CanGoForward => _forwardHistory.Count > 0;
        public bool CanGoBack => _backHistory.Count > 0;

        public System.Windows.Input.ICommand GoBackCommand { get; }
        public System.Windows.Input.ICommand GoForwardCommand { get; }

        /// <summary>
        /// Mirrors GoBack. The tab being left is pushed onto the back stack with
        /// clearForwardHistory false, so the rest of the forward stack stays usable.
        /// </summary>
        public void GoForward()
        {
            if (!CanGoForward)
                return;

            var newItem = PopForwardHistory();
            if (newItem == null)
                return;

            var oldItem = TabItems.SelectedItem;
            SelectTab(newItem, false, false);
            if (oldItem != null)
            {
                PushBackHistory(oldItem, false);
            }
        }
        /// <summary>
        /// Example: the user selects A, then B, then C, so the back stack is [A, B] with B on top.
        /// GoBack pops B, selects it without touching history, and pushes C, leaving back [A] and
        /// forward [C].
        /// </summary>
        public void GoBack()
        {
            if (!CanGoBack)
                return;

            var newItem = PopBackHistory();
            if (newItem == null)
                return;

            var oldItem = TabItems.SelectedItem;
            SelectTab(newItem, false, false);
            if (oldItem != null)
            {
                PushForwardHistory(oldItem);
            }
        }
        private TabbarItem? PopBackHistory()
        {
            if (_backHistory.Count <= 0)
                return null;

            // Pops until it finds a tab still in TabItems. If the stack runs out first, the last
            // popped tab is returned, and SelectTab ignores it because it is not in TabItems.
            TabbarItem? tab = _backHistory.Pop();
            while (!TabItems.Contains(tab) && _backHistory.Count > 0)
            {
                tab = _backHistory.Pop();
            }

            OnPropertyChanged(nameof(CanGoBack));
            return tab;
        }
        private void PushBackHistory(TabbarItem item, bool clearForwardHistory = false)
        {
            // A tab already anywhere in the stack is not pushed again, so through this path each
            // tab appears at most once and keeps its older position.
            if (_backHistory.Contains(item))
                return;

            _backHistory.Push(item);
            OnPropertyChanged(nameof(CanGoBack));

            if (clearForwardHistory)
            {
                _forwardHistory.Clear();
                OnPropertyChanged(nameof(CanGoForward));
            }
        }

        private TabbarItem? PopForwardHistory()
        {
            if (_forwardHistory.Count <= 0)
                return null;

            TabbarItem? tab = _forwardHistory.Pop();
            while (!TabItems.Contains(tab) && _forwardHistory.Count > 0)
            {
                tab = _forwardHistory.Pop();
            }

            OnPropertyChanged(nameof(CanGoForward));
            return tab;
        }
        private void PushForwardHistory(TabbarItem item)
        {
            if (_forwardHistory.Contains(item))
                return;
            _forwardHistory.Push(item);
            OnPropertyChanged(nameof(CanGoForward));

        }

        /// <summary>
        /// Rebuilds the stack without item by popping everything into temp and pushing it back,
        /// which keeps the remaining order. Returns whether any copy was removed.
        /// </summary>
        private bool RemoveStackItem(Stack<TabbarItem> stack, TabbarItem item)
        {
            int count = 0;
            Stack<TabbarItem> temp = new Stack<TabbarItem>();
            while (stack.Count > 0)
            {
                var tab = stack.Pop();
                if (tab == item)
                    count++;
                else
                    temp.Push(tab);
            }

            while (temp.Count > 0)
            {
                stack.Push(temp.Pop());
            }

            return count > 0;
        }

        /// <summary>
        /// The forward stack is searched only when the tab was not found in the back stack.
        /// </summary>
        private void RemoveHistory(TabbarItem item)
        {
            if (RemoveStackItem(_backHistory, item))
            {
                OnPropertyChanged(nameof(CanGoBack));
            }
            else if (RemoveStackItem(_forwardHistory, item))
            {
                OnPropertyChanged(nameof(CanGoForward));
            }
        }

        public System.Windows.Input.ICommand CloseTabCommand { get; }
        /// <summary>
        /// 查询是否允许关闭标签
        /// </summary>
        public Func<TabbarItem?, bool> CanCloseTabCheck { get; set; }
        /// <summary>
        /// 关闭指定标签页
        /// </summary>
        public void CloseTab(TabbarItem tabbarItem)
        {
            if (tabbarItem == null)
                return;
            // While CanCloseTabCheck is null, every tab may close. When the check returns false,
            // nothing changes.
            if (CanCloseTabCheck != null && !CanCloseTabCheck(tabbarItem))
            {
                return;
            }

            if (tabbarItem != null)
            {
                TabItems.Remove(tabbarItem);
                // The view model's UnloadCore runs before a new tab is selected.
                tabbarItem.Page?.PageVm?.Unload();

                if (TabItems.SelectedItem == tabbarItem)
                {
                    TabItems.SelectedItem = null;
                }

                RemoveHistory(tabbarItem);

                // After the current tab closes, the new selection comes from the back history
                // first, then the forward history, then the first remaining tab.
                if (TabItems.Count > 0 && TabItems.SelectedItem == null)
                {
                    if (CanGoBack)
                        GoBack();
                    else if (CanGoForward)
                        GoForward();
                    
                    if (TabItems.SelectedItem == null)
                        TabItems.SelectedItem = TabItems.FirstOrDefault();
                }

                // Detaches the page and its DataContext from this item, then requests an immediate
                // garbage collection.
                tabbarItem.Page.DataContext = null;
                tabbarItem.Page = null;
                tabbarItem = null;
                GC.Collect();
            }

            // Closing the last tab opens AccountConfig.SampleFilePath through
            // GlobalVm.Default.OpenFile.
            if (TabItems.Count == 0)
            {
                SoltaRel.ViewModels.GlobalVm.Default.OpenFile(AccountConfig.SampleFilePath);
            }

        }
        /// <summary>
        /// Only removes the tab. There is no close check, no Unload, no history cleanup, no
        /// reselection and no sample file.
        /// </summary>
        public void ForcedCloseTab(TabbarItem? tabbarItem)
        {
            if (tabbarItem != null)
            {
                TabItems.Remove(tabbarItem);
            }
        }
        /// <summary>
        /// 关闭当前选中的标签页
        /// </summary>
        public void CloseSelectedTab()
        {
            if (TabItems.SelectedItem == null)
                return;
            CloseTab(TabItems.SelectedItem);
        }


        public void ForcedCloseSelectedTab()
        {
            if (TabItems.SelectedItem == null)
                return;
            ForcedCloseTab(TabItems.SelectedItem);
        }

        public bool TabIsOpened(string id)
        {
            var item = TabItems.FirstOrDefault(p => p.Id == id);
            return item != null;
        }
        /// <summary>
        /// If a tab with the same id is already open, it is selected and returned, and page is not
        /// used. Otherwise a new unchecked item is added at the end, or at index 0 when insert0 is
        /// set.
        /// </summary>
        public TabbarItem OpenNewTab(TabPage page, string id, string iconPath, bool select = true, bool insert0 = false, bool closeabled = true)
        {
            var item = TabItems.FirstOrDefault(p => p.Id == id);
            if (item != null)
            {
                SelectTab(item);
                return item;
            }

            TabbarItem tab = new TabbarItem()
            {
                Id = id,
                Page = page,
                IconPath = iconPath,
                IsChecked = false,
                Closeabled = closeabled
            };

            if (insert0)
                TabItems.Insert(0, tab);
            else
                TabItems.Add(tab);

            if (select)
            {
                SelectTab(tab);
            }

            return tab;
        }

        public TabbarItem OpenNewTab(TabPage page, string iconPath, bool select = true, bool insert0 = false, bool closeabled = true)
        {
            // A fresh Guid id means this overload always adds a new tab.
            return OpenNewTab(page, Guid.NewGuid().ToString(), iconPath, select, insert0, closeabled);
        }


        public TabbarItem? SelectTab(string id)
        {
            var item = TabItems.FirstOrDefault(p => p.Id == id);
            if (item != null)
            {
                // Assigns SelectedItem directly, so the history flags stay true: the old tab is
                // pushed onto the back stack and the forward stack is cleared.
                TabItems.SelectedItem = item;
            }
            return item;
        }

        public void SelectTab(TabbarItem item)
        {
            SelectTab(item, true, true);
        }
        private void SelectTab(TabbarItem? item, bool pushBackHistory, bool clearForwardHistory)
        {
            if (item == null)
            {
                TabItems.SelectedItem = null;
                return;
            }

            // A tab that is not in TabItems, or is already selected, is ignored without touching
            // history.
            if (!TabItems.Contains(item))
                return;

            if (TabItems.SelectedItem == item)
                return;

            // TabItems_SelectedItemChanged reads these flags if this assignment raises it. They
            // are reset to true right after, so any other selection change records history
            // normally.
            TabItems.PushBackHistory = pushBackHistory;
            TabItems.ClearForwardHistory = clearForwardHistory;
            TabItems.SelectedItem = item;
            TabItems.PushBackHistory = true;
            TabItems.ClearForwardHistory = true;
        }
    }
}
