/*
 * Holds the thumbnail items for one PDF document and keeps the selection in step with the
 * document's current page. SetItemsByDocument rebuilds the list and selects the item for the
 * current page. Selecting an item, from the UI or from code, moves the document's current page to
 * that item's index. SetSelectedItemByPage and UpdateItemSourceByPage find their items by page
 * index.
 */
using TorlaVex;
using PelroDor.Pdf;
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Wpf;
using PelroDor.Pdf.Wpf.EditTools;
using PdfTabPlug.Enums;
using LantanexUI;
using Microsoft.Extensions.Logging;
using HandyControl.Tools.Extension;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace PdfTabPlug.Controls
{
    public class ThumbnailControlVm : UIVm
    {
        private ThumbnailItem _selectedItem;

        /// <summary>
        /// 基础页面
        /// </summary>
        public PdfEditorPageVm PageVm { get; set; }

        /// <summary>
        /// 缩略图集合
        /// </summary>
        public ObservableCollection<ThumbnailItem> Items { get; } = [];

        /// <summary>
        /// 选定的缩略图项目
        /// </summary>
        public ThumbnailItem SelectedItem
        {
            get => _selectedItem;
            set => SetValue(ref _selectedItem, value, OnSelectedItemChanged);
        }

        private void OnSelectedItemChanged(ThumbnailItem newItem, ThumbnailItem oldItem)
        {
            if (newItem == null)
                return;

            var page = newItem.Page;
            var doc = page.Document;

            // The guard skips redundant writes. When SetItemsByDocument selects the page that is
            // already current, the indexes are equal and nothing is set.
            if (doc.Pages.CurrentIndex != page.PageIndex)
            {
                doc.Pages.CurrentIndex = page.PageIndex;
            }
        }


        public ThumbnailControlVm()
        {
            // Lets bindings observe Items from other threads, with this instance as the lock
            // object.
            BindingOperations.EnableCollectionSynchronization(Items, this);

            // In the designer, two blank 180 by 220 pages supply preview content.
            if (IsInDesignMode)
            {
                var doc = PdfDocument.CreateNew();

                for (int i = 0; i < 2; i++)
                {
                    var page = doc.Pages.InsertPageAt(i, 180, 220);
                    Items.Add(new ThumbnailItem(page));
                }
            }
        }

        /// <summary>
        /// 设置缩略图项目集合
        /// </summary>
        /// <param name="doc"></param>
        public void SetItemsByDocument(PdfDocument doc)
        {
            // A null or empty document clears the selection and then the items, leaving both
            // empty.
            if (doc == null || doc.Pages.Count == 0)
            {
                SelectedItem = null;
                Items.Clear();
                return;
            }

            Items.Clear();


            //填充数据
            foreach (var item in doc.Pages)
            {
                var vm = new ThumbnailItem(item);

                Items.Add(vm);

                // Selection is set during filling, so the current page's item is selected as soon
                // as it is added.
                if (doc.Pages.CurrentPage == item)
                {
                    SelectedItem = vm;
                }
            }
        }

        /// <summary>
        /// 通过页面对象设置选定的缩略图项目
        /// </summary>
        /// <param name="page"></param>
        public void SetSelectedItemByPage(PdfPage page)
        {
            // Selects null when no item has that page index.
            SelectedItem = Items.FirstOrDefault(p => p.PageIndex == page.PageIndex);
        }

        /// <summary>
        /// 更新指定索引缩略图项目的源
        /// </summary>
        /// <param name="pageIndex"></param>
        public void UpdateItemSourceByPage(int pageIndex)
        {
            // An index with no matching item is ignored.
            var item = Items.FirstOrDefault(p => p.PageIndex == pageIndex);

            if (item != null)
            {
                item.UpdateSource();
            }
        }
    }
}
