/*
 * View model for one sidebar group of file previews. It exposes a thread-synchronized item
 * collection and flags for loading state and for which item actions are allowed.
 */
using SoltaRel.Extensions.Enums;
using LantanexUI;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace SoltaRel.Extensions.Models
{
    /// <summary>
    /// 侧边栏文件预览分组
    /// </summary>
    public class FilePreviewGroup : UIVm
    {
        /// <summary>
        /// 侧边栏文件类型
        /// </summary>
        private SidebarFileItems _sidebarFileType;

        /// <summary>
        /// 组名(最近文件,我的收藏)
        /// </summary>
        private string _groupName;

        private string _imagePath;
        private bool _isLoading;
        private bool _canDeleteItem;
        private bool _canFavoriteItem;

        public FilePreviewGroup()
        {
            // Registers Items for WPF collection synchronization with this group as the lock, so
            // code that updates Items off the UI thread must lock on the same group object.
            BindingOperations.EnableCollectionSynchronization(Items, this);
        }

        /// <summary>
        /// 侧边栏文件类型
        /// </summary>
        public SidebarFileItems SidebarFileType
        {
            get => _sidebarFileType;
            set => this.SetValue(ref _sidebarFileType, value);
        }

        /// <summary>
        /// 组名(最近文件,我的收藏)
        /// </summary>
        public string GroupName
        {
            get => _groupName;
            set => this.SetValue(ref _groupName, value);
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set { this.SetValue(ref _imagePath, value); }
        }

        /// <summary>
        /// Get-only and created once, so the collection registered in the constructor stays the one
        /// that is bound and synchronized.
        /// </summary>
        public ObservableCollection<FilePreviewItem> Items { get; } = new ObservableCollection<FilePreviewItem>();

        public bool IsLoading
        {
            get { return _isLoading; }
            set { this.SetValue(ref _isLoading, value); }
        }

        /// <summary>
        /// CanDeleteItem and CanFavoriteItem are only stored here; nothing in this class enforces
        /// them.
        /// </summary>
        public bool CanDeleteItem
        {
            get { return _canDeleteItem; }
            set { this.SetValue(ref _canDeleteItem, value); }
        }

        public bool CanFavoriteItem
        {
            get { return _canFavoriteItem; }
            set { this.SetValue(ref _canFavoriteItem, value); }
        }
    }
}
