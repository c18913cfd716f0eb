/*
 * Keeps the bookmark tree that the bookmark panel binds to. SetItemsByDocument rebuilds Items from
 * a PdfDocument's bookmarks, recursively turning each PdfBookmark into a BookmarkItem that keeps
 * its source in Tag. The panel's code-behind writes the TreeView selection into SelectedItem,
 * which raises SelectedItemChanged so listeners can read the new item from this view model. In the
 * designer a fixed sample tree replaces real data, and BookmarkItem reports itself expanded there
 * so the sample shows fully open.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using LantanexUI;
using PelroDor.Pdf.Net;

namespace PdfTabPlug.Controls
{
    public class BookmarkControlVm : UIVm
    {
        public BookmarkControlVm() : base()
        {
            // Registers this view model as the lock WPF takes when it reads Items, so the bound
            // tree can follow changes made off the UI thread as long as those changes hold the
            // same lock.
            BindingOperations.EnableCollectionSynchronization(Items, this);
            //设计样例
            if (IsInDesignMode)
            {
                // Runs only in the designer: the cleared collection is filled with a fixed
                // two-level sample so the layout can be previewed without opening a document.
                Items.Clear();
                var item1 = new BookmarkItem
                {
                    Text = "一、引言"
                };
                var item2 = new BookmarkItem
                {
                    Text = "二、社会主义的理念和意义"
                };
                item2.Children.Add(new BookmarkItem
                {
                    Text = "1.社会主义的起源和发展"
                });
                item2.Children.Add(new BookmarkItem
                {
                    Text = "2.社会主义的基本理念"
                });
                item2.Children.Add(new BookmarkItem
                {
                    Text = "3.社会主义的历史意义和现实意义"
                });
                var item3 = new BookmarkItem
                {
                    Text = "三、社会主义的特点和优势"
                };
                item3.Children.Add(new BookmarkItem
                {
                    Text = "1.社会主义的公有制和计划经济",
                });
                item3.Children.Add(new BookmarkItem
                {
                    Text = "1.社会主义的公有制和计划经济"
                });
                item3.Children.Add(new BookmarkItem
                {
                    Text = "3.社会主义的科技创新和可持续发展"
                });
                var item4 = new BookmarkItem
                {
                    Text = "四、社会主义制度的实践与成果"
                };
                item4.Children.Add(new BookmarkItem
                {
                    Text = "1.社会主义国家和社会主义建设的经验"
                });
                item4.Children.Add(new BookmarkItem
                {
                    Text = "2.社会主义国家在科技、教育、文化等领域的成果"
                });
                item4.Children.Add(new BookmarkItem
                {
                    Text = "3.社会主义制度对世界的影响"
                });
                var item5 = new BookmarkItem
                {
                    Text = "五、面对新时代社会主义的课题与发展"
                };
                item5.Children.Add(new BookmarkItem
                {
                    Text = "1.新时代中国特色社会主义的新阶段"
                });
                item5.Children.Add(new BookmarkItem
                {
                    Text = "2.中国特色社会主义实践的挑战和机遇"
                });
                item5.Children.Add(new BookmarkItem
                {
                    Text = "3.面对新时代中国特色社会主义的不断前进"
                });
                var item6 = new BookmarkItem
                {
                    Text = "六、结语"
                };
                Items.Add(item1);
                Items.Add(item2);
                Items.Add(item3);
                Items.Add(item4);
                Items.Add(item5);
                Items.Add(item6);




            }
        }

        private BookmarkItem _selectedItem;
        public BookmarkItem SelectedItem
        {
            get => _selectedItem;
            // Routes the assignment through UIVm.SetValue with OnSelectedItemChanged as the change
            // callback, so the event below is raised from there and not from the setter itself.
            set => SetValue(ref _selectedItem, value, OnSelectedItemChanged);
        }

        private void OnSelectedItemChanged(BookmarkItem newItem, BookmarkItem oldItem)
        {
            // The event carries no data, so handlers read SelectedItem from the sender. Both item
            // parameters go unused here.
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SelectedItemChanged;

        public void SetItemsByDocument(PdfDocument doc)
        {
            // Clears before the checks, so a null document, a document without a bookmark list, or
            // an empty list all leave the tree empty instead of still showing the previous
            // document's bookmarks.
            Items.Clear();
            if(doc == null || doc.Bookmarks == null || doc.Bookmarks.Count == 0)
            {
                return;
            }
            foreach (var bookMark in doc.Bookmarks)
            {
                // Only top-level bookmarks are added here; CreateBookmarkItem brings in all their
                // descendants.
                Items.Add(CreateBookmarkItem(bookMark));
            }
        }

        BookmarkItem CreateBookmarkItem(PdfBookmark bookmark)
        {
            // Tag keeps the source PdfBookmark so a selection handler can reach the bookmark
            // behind the item. The recursion goes as deep as the bookmarks are nested.
            BookmarkItem item = new BookmarkItem { Tag = bookmark, Text = bookmark.Title };
            // A null or empty Childs list makes a leaf, and the null-conditional stops a null list
            // from throwing.
            if (bookmark.Childs?.Count > 0)
            {
                foreach (var childBookmark in bookmark.Childs)
                {
                    item.Children.Add(CreateBookmarkItem(childBookmark));
                }
            }
            return item;
        }

        public ObservableCollection<BookmarkItem> Items { get; } = new ObservableCollection<BookmarkItem>();
    }

    public class BookmarkItem : UIVm
    {
        private string _text;
        public string Text
        {
            get => _text;
            set => SetValue(ref _text, value);
        }

        private ObservableCollection<BookmarkItem> _children;
        public ObservableCollection<BookmarkItem> Children {
            get
            {
                //双检锁，避免线程不安全问题
                if(_children == null)
                {
                    // Double-checked creation locked on this instance, so two threads reading
                    // Children at once get the same collection. The collection is created only on
                    // first read.
                    lock(this)
                    {
                        if(_children == null)
                        {
                            _children = new ObservableCollection<BookmarkItem>();
                        }
                    }
                }
                return _children;
            }
        }

        private bool _isExpanded;
        public bool IsExpanded { 
            // In the designer every item reports expanded whatever was stored, so the sample tree
            // appears open. At run time the stored value is returned.
            get => IsInDesignMode || _isExpanded;
            set => SetValue(ref _isExpanded, value);
        }

        public object Tag { get; set; }
    }
}
