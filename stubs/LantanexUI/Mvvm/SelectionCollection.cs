// Stand-in for the LantanexUI library: Mvvm.SelectionCollection / SelectionItem, a collection with one selected item.
using System;
using System.Collections.ObjectModel;

namespace LantanexUI.Mvvm
{
    /// <summary>
    /// Items know their collection; SelectedItem and the items' IsChecked follow each other, and
    /// SelectedItemChanged is raised once per change.
    /// </summary>
    public class SelectionCollection<TCollection, TItem> : ObservableCollection<TItem>
        where TCollection : SelectionCollection<TCollection, TItem>
        where TItem : SelectionItem<TCollection, TItem>
    {
        public event EventHandler<SelectedItemChangedEventArgs<TItem>> SelectedItemChanged;

        private TItem _selectedItem;
        public TItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (ReferenceEquals(_selectedItem, value))
                    return;
                var oldItem = _selectedItem;
                _selectedItem = value;
                if (oldItem != null)
                    oldItem.SetChecked(false);
                if (value != null)
                    value.SetChecked(true);
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(SelectedItem)));
                OnSelectedItemChanged(new SelectedItemChangedEventArgs<TItem>(oldItem, value));
            }
        }

        protected virtual void OnSelectedItemChanged(SelectedItemChangedEventArgs<TItem> e)
        {
            SelectedItemChanged?.Invoke(this, e);
        }

        protected override void InsertItem(int index, TItem item)
        {
            base.InsertItem(index, item);
            Attach(item);
        }

        protected override void SetItem(int index, TItem item)
        {
            Detach(this[index]);
            base.SetItem(index, item);
            Attach(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            Detach(item);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.Collection = null;
            base.ClearItems();
        }

        private void Attach(TItem item)
        {
            if (item == null)
                return;
            item.Collection = (TCollection)this;
            // An item added already checked becomes the selection.
            if (item.IsChecked)
                SelectedItem = item;
        }

        private void Detach(TItem item)
        {
            if (item != null && ReferenceEquals(item.Collection, this))
                item.Collection = null;
        }

        internal void ItemCheckedChanged(TItem item, bool isChecked)
        {
            if (isChecked)
                SelectedItem = item;
            else if (ReferenceEquals(SelectedItem, item))
                SelectedItem = null;
        }
    }

    /// <summary>
    /// An item of a SelectionCollection; checking it selects it in its collection.
    /// </summary>
    public class SelectionItem<TCollection, TItem> : UIVm
        where TCollection : SelectionCollection<TCollection, TItem>
        where TItem : SelectionItem<TCollection, TItem>
    {
        public TCollection Collection { get; internal set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (SetValue(ref _isChecked, value))
                {
                    Collection?.ItemCheckedChanged((TItem)this, value);
                }
            }
        }

        internal void SetChecked(bool value)
        {
            SetValue(ref _isChecked, value, nameof(IsChecked));
        }
    }

    public class SelectedItemChangedEventArgs<TItem> : EventArgs
    {
        public SelectedItemChangedEventArgs(TItem oldItem, TItem newItem)
        {
            OldItem = oldItem;
            NewItem = newItem;
        }

        public TItem OldItem { get; }
        public TItem NewItem { get; }
    }
}
