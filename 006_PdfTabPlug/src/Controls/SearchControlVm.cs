/*
 * Drives text search and replace for a PDF editor page, passing the actual matching and selection
 * to the page's text-area edit tool or select edit tool, depending on EditMode. A search clears
 * old results, then follows the chain of results through Next and fills SearchResultCollection. A
 * current-page search runs inline, while an all-pages search runs on a worker task behind a modal
 * SearchingWindow. Replace-all likewise runs on a worker task behind a modal ReplacingWindow and
 * reports progress through ReplacingStepValue. Each background run owns a CancellationTokenSource
 * field; StopSearch or StopReplace cancels it, disposes it, nulls it and closes the window on the
 * dispatcher, and closing either window calls them too.
 */
using PelroDor.Pdf.Wpf;
using PelroDor.Pdf.Wpf.EditTools;
using PdfTabPlug.Enums;
using PdfTabPlug.Windows;
using LantanexUI;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace PdfTabPlug.Controls
{
    public class SearchControlVm : UIVm
    {
        /// <summary>
        /// Cancels the running all-pages search; it is null whenever no such search is running.
        /// </summary>
        private CancellationTokenSource _searchCTS;
        /// <summary>
        /// Cancels the running replace-all loop; it is null whenever no replace-all is running.
        /// </summary>
        private CancellationTokenSource _replaceCTS;
        /// <summary>
        /// Modal progress window shown while an all-pages search runs; StopSearch closes it and
        /// sets it to null.
        /// </summary>
        private SearchingWindow _searchingWindow;
        private ReplacingWindow _replacingWindow;
        private string _searchText;
        private SearchPageItem _selectedSearchPageItem;
        private bool _showSearchResult;
        private int _replacingStepValue;

        /// <summary>
        /// Text values are language keys. SearchCore and Search(string) match "L_Label_AllPages"
        /// literally to choose all-page scope, so any other item, the first one included, means the
        /// current page only.
        /// </summary>
        public ObservableCollection<SearchPageItem> SearchPageItems { get; } =
        [
            new SearchPageItem(){ Text = "L_Label_CurrentPage"},
            new SearchPageItem(){ Text = "L_Label_AllPages"},
        ];

        /// <summary>
        /// 搜索结果集合
        /// </summary>
        public ObservableCollection<PdfTextSearchResult> SearchResultCollection { get; } = [];

        public SearchControlVm()
        {
            // Starting on the first item makes the current page the default scope.
            SelectedSearchPageItem = SearchPageItems.FirstOrDefault();

            // Registers the results collection with WPF, using this instance as the lock object,
            // because SearchCore adds to it from a worker task during all-pages searches.
            BindingOperations.EnableCollectionSynchronization(SearchResultCollection, this);
        }

        public PdfEditorPageVm PageVm { get; set; }

        /// <summary>
        /// 搜索文本
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set => SetValue(ref _searchText, value, OnSearchTextChanged);
        }

        /// <summary>
        /// Every change of SearchText starts a fresh search and discards earlier results; an empty
        /// value just hides the result list.
        /// </summary>
        private void OnSearchTextChanged(string newValue, string oldValue)
        {
            Search(newValue);
        }

        private bool _ignoreCase = true;
        /// <summary>
        /// 忽略大小写
        /// </summary>
        public bool IgnoreCase
        {
            get => _ignoreCase;
            set => SetValue(ref _ignoreCase, value);
        }

        /// <summary>
        /// 搜索页面范围
        /// </summary>
        public SearchPageItem SelectedSearchPageItem
        {
            get => _selectedSearchPageItem;
            set => SetValue(ref _selectedSearchPageItem, value);
        }

        /// <summary>
        /// 显示搜索结果
        /// </summary>
        public bool ShowSearchResult
        {
            get => _showSearchResult;
            set => SetValue(ref _showSearchResult, value);
        }

        public PdfTextSearchResult SelectedSearchResult { get; private set; }

        /// <summary>
        /// 选择搜索文本
        /// </summary>
        public ICommand SelectSearchTextCommand => EnsureCommand<PdfTextSearchResult>(SelectSearchText);

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="text"></param>
        /// <param name="stringComparison">判断大小写</param>
        /// <param name="onlyCurrentPage">仅搜索当前页</param>
        /// <returns></returns>
        public PdfTextSearchResult Search(string text, StringComparison stringComparison, bool onlyCurrentPage)
        {
            // Text-edit mode searches through the text-area tool; any other mode is first switched
            // to Select. Any exception yields null, which SearchCore treats as no match.
            try
            {
                if (PageVm.EditMode == EditMode.TextEdit)
                {
                    return PageVm.TextAreaEditTool.Search(text, stringComparison, onlyCurrentPage);
                }
                else
                {
                    PageVm.EditMode = EditMode.Select;

                    return PageVm.SelectEditTool.Search(text, stringComparison, onlyCurrentPage);
                }
            }
            catch
            {
                return null;
            }
        }

        public void SelectSearchText(PdfTextSearchResult result)
        {
            SelectSearchTextCore(result);
        }

        /// <summary>
        /// 选中搜索文本
        /// </summary>
        /// <param name="result"></param>
        /// <param name="showTipDialog">是否显示警告提醒</param>
        /// <returns></returns>
        private bool SelectSearchTextCore(PdfTextSearchResult result, bool showTipDialog = true)
        {
            // Selection touches the editor, so a call from a worker thread, such as the
            // replace-all loop, is rerun synchronously on the UI thread and its result is
            // returned.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                return Application.Current.Dispatcher.Invoke(() => SelectSearchTextCore(result, showTipDialog));
            }

            // Recorded before any checks, so even a null or failed selection becomes the target of
            // ReplaceSearchText.
            SelectedSearchResult = result;

            try
            {
                if (PageVm.EditMode == EditMode.TextEdit)
                {
                    // A result whose text was edited after the search is disabled and left
                    // unselected; batch replacement turns the warning off.
                    if (PageVm.TextAreaEditTool.SearchResultIsChanged(result))
                    {
                        result.IsEnabled = false;

                        if (showTipDialog)
                        {
                            CUI.ShowWarningMessageBox(CUI.GetLang("L_Msg_SearchResult_TextIsChanged"));
                        }

                        return false;
                    }

                    PageVm.TextAreaEditTool.SelectText(result);

                    return true;
                }
                else
                {
                    // Outside text-edit mode the editor is moved to Select mode, so the select
                    // tool handles the selection.
                    PageVm.EditMode = EditMode.Select;

                    if (PageVm.SelectEditTool.SearchResultIsChanged(result))
                    {
                        result.IsEnabled = false;

                        if (showTipDialog)
                        {
                            CUI.ShowWarningMessageBox(CUI.GetLang("L_Msg_SearchResult_TextIsChanged"));
                        }

                        return false;
                    }

                    PageVm.SelectEditTool.SelectText(result);

                    return true;
                }
            }
            catch
            {
                // An exception counts as a failed selection, so replace steps skip that item.
                return false;
            }
        }

        private void SearchCore(string value, CancellationTokenSource cts)
        {
            try
            {
                // Ignoring case uses ordinal comparison, while case-sensitive matching uses
                // current-culture rules.
                var comparison = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.CurrentCulture;
                bool onlyCurrentPage = true;

                // A null scope or the all-pages item searches every page; any other item limits
                // the search to the current page.
                if (SelectedSearchPageItem == null || SelectedSearchPageItem.Text == "L_Label_AllPages")
                {
                    onlyCurrentPage = false;
                }

                var result = Search(value, comparison, onlyCurrentPage);

                if (result == null)
                {
                    return;
                }

                // Each result links to the next match. The walk stops at null or on cancellation,
                // such as when the searching window is closed, and results already added stay in
                // the collection.
                while (result != null)
                {
                    if (cts != null && cts.IsCancellationRequested)
                    {
                        break;
                    }

                    SearchResultCollection.Add(result);

                    result = result.Next(onlyCurrentPage);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="value"></param>
        public void Search(string value)
        {
            // Clears the selected result before the old results are discarded.
            SelectSearchText(null);

            SearchResultCollection.Clear();

            if (string.IsNullOrEmpty(value))
            {
                ShowSearchResult = false;
                return;
            }

            ShowSearchResult = true;

            // Compared by reference against the all-pages item. A null selection doesn't match, so
            // it runs inline here, even though SearchCore then treats null as all pages.
            if (SelectedSearchPageItem == SearchPageItems.FirstOrDefault(p => p.Text == "L_Label_AllPages"))
            {
                //搜索当前文档全部页面，显示搜索中窗口

                if (_searchCTS != null)
                {
                    // A previous search that is still running is cancelled, and its window closed,
                    // before a new one starts.
                    StopSearch();
                }

                _searchCTS = new CancellationTokenSource();

                // When the walk finishes, the task closes its own window through StopSearch.
                var task = Task.Run(() =>
                {
                    SearchCore(value, _searchCTS);

                    StopSearch();

                }, _searchCTS.Token);


                _searchingWindow = new SearchingWindow();
                _searchingWindow.Closing += _searchingWindow_Closing;
                _searchingWindow.Owner = Application.Current.MainWindow;
                _searchingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _searchingWindow.DataContext = this;
                // ShowDialog blocks this call until StopSearch closes the window or the user
                // closes it; a user close calls StopSearch through Closing.
                _searchingWindow.ShowDialog();
            }
            else
            {
                SearchCore(value, null);
            }
        }


        private void _searchingWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            StopSearch();
        }

        public ICommand SearchCommand => EnsureCommand<string>(Search);

        public ICommand StopSearchCommand => EnsureCommand(StopSearch);

        /// <summary>
        /// Repeated calls return early once the field is null.
        /// </summary>
        public void StopSearch()
        {
            if (_searchCTS == null)
                return;

            try
            {
                // Exceptions from Cancel are ignored so that disposal and window closing still
                // take place.
                _searchCTS.Cancel();
            }
            catch { }

            _searchCTS.Dispose();
            _searchCTS = null;

            if (_searchingWindow != null)
            {
                // StopSearch can run on the worker task, so closing the window is marshalled to
                // the UI thread. Close raises Closing, which calls StopSearch again; that call
                // returns early because the source is already null.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        _searchingWindow.Close();
                        _searchingWindow = null;
                    }
                    catch { }
                });
            }
        }

        /// <summary>
        /// The 1-based index of the item being replaced during replace-all, shown by
        /// ReplacingWindow through its DataContext; for three results it goes 1, 2, 3.
        /// </summary>
        public int ReplacingStepValue
        {
            get => _replacingStepValue;
            set => SetValue(ref _replacingStepValue, value);
        }


        /// <summary>
        /// 替换搜索文本
        /// </summary>
        public ICommand ReplaceSearchTextCommand => EnsureCommand<string>(ReplaceSearchText);

        /// <summary>
        /// 替换全部搜索文本
        /// </summary>
        public ICommand ReplaceSearchTextAllCommand => EnsureCommand<string>(ReplaceSearchTextAll);

        /// <summary>
        /// 替换搜索文本
        /// </summary>
        /// <param name="value"></param>
        public void ReplaceSearchText(string value)
        {
            // Replaces only the last selected result; when none is chosen, nothing happens.
            if (SelectedSearchResult == null)
                return;

            // Switching to text-edit mode first makes SelectSearchTextCore select through the
            // text-area tool, which InputTextAndUpdate then writes into.
            if (PageVm.EditMode != EditMode.TextEdit)
            {
                PageVm.EditMode = EditMode.TextEdit;
            }

            // The selection is redone with warnings off; if the text changed after the search,
            // nothing is replaced.
            if (SelectSearchTextCore(SelectedSearchResult, showTipDialog: false))
            {
                PageVm.TextAreaEditTool.InputTextAndUpdate(value);
            }
        }

        /// <summary>
        /// 替换全部搜索文本
        /// </summary>
        /// <param name="value"></param>
        public void ReplaceSearchTextAll(string value)
        {
            // Any previous replace-all run is cancelled before a new one starts.
            if (_replaceCTS != null)
            {
                StopReplace();
            }

            _replaceCTS = new CancellationTokenSource();

            var task = Task.Run(() =>
            {
                ReplaceSearchTextAllCore(value, _replaceCTS);

                StopReplace();

            }, _replaceCTS.Token);


            _replacingWindow = new ReplacingWindow();
            _replacingWindow.Closing += ReplacingWindow_Closing;
            _replacingWindow.Owner = Application.Current.MainWindow;
            _replacingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _replacingWindow.DataContext = this;
            _replacingWindow.ShowDialog();
        }

        private void ReplaceSearchTextAllCore(string value, CancellationTokenSource cts)
        {
            // Text-edit mode is set once, so every selection in the loop goes through the
            // text-area tool.
            if (PageVm.EditMode != EditMode.TextEdit)
            {
                PageVm.EditMode = EditMode.TextEdit;
            }

            int currentIndex = 1;

            // Walks the results in search order. Each item is selected on the UI thread by
            // SelectSearchTextCore, and items whose text changed are skipped without a warning.
            foreach (var item in SearchResultCollection)
            {
                if (cts != null && cts.IsCancellationRequested)
                {
                    break;
                }

                ReplacingStepValue = currentIndex++;

                if (SelectSearchTextCore(item, showTipDialog: false))
                {
                    PageVm.TextAreaEditTool.InputTextAndUpdate(value);
                }
            }
        }

        /// <summary>
        /// Mirrors StopSearch, for the replace-all run and its window.
        /// </summary>
        public void StopReplace()
        {
            if (_replaceCTS == null)
                return;

            try
            {
                _replaceCTS.Cancel();
            }
            catch { }

            _replaceCTS.Dispose();
            _replaceCTS = null;

            if (_replacingWindow != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        _replacingWindow.Close();
                        _replacingWindow = null;
                    }
                    catch { }
                });
            }
        }

        private void ReplacingWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            StopReplace();
        }
    }
}
