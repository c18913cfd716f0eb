/*
 * One tab in the bar: an id used to find an already open tab, an icon path, a closeable flag, and
 * the page it shows, which CloseTab later sets to null.
 */
using LantanexUI.Mvvm;

namespace SoltaRel.Extensions.Controls
{
    public class TabbarItem : SelectionItem<TabbarItemCollection, TabbarItem>
    {
        /// <summary>
        /// Id is a plain auto-property without change notification, unlike the properties below.
        /// </summary>
        public string Id { get; set; } = default!;
        string? _iconPath;
        public string? IconPath
        {
            get { return _iconPath; }
            set
            {
                SetValue(ref _iconPath, value);
            }
        }

        bool _closeabled;
        public bool Closeabled
        {
            get { return _closeabled; }
            set
            {
                SetValue(ref _closeabled, value);
            }
        }

        TabPage _page = default!;
        /// <summary>
        /// 页面
        /// </summary>
        public TabPage? Page
        {
            get
            {
                return _page;
            }
            set
            {
                SetValue(ref _page, value);
            }
        }
    }
}
