/*
 * The tab list with a selected item. Its two internal flags, both true by default, tell the
 * selection handler whether to record history.
 */
using LantanexUI.Mvvm;

namespace SoltaRel.Extensions.Controls
{
    public class TabbarItemCollection : SelectionCollection<TabbarItemCollection, TabbarItem>
    {
        public TabbarItemCollection() : base()
        {
        }

        internal bool PushBackHistory { get; set; } = true;

        internal bool ClearForwardHistory { get; set; } = true;
    }
}
