using System;
using System.IO;
using System.Linq;
using SoltaRel.Extensions.Helpers;
using Xunit;

namespace SoltaRel.Tests
{
    /// <summary>
    /// Recent files and favourites (FileHistoryHelper) under a temp AppData folder. The entries
    /// with a preview picture (AddItem with a BitmapSource) need PresentationCore: not tested.
    /// </summary>
    public class RecentFilesTests : TempProfileTest
    {
        /// <summary>
        /// The stores are created once per process: point them at this test's folder.
        /// </summary>
        private FileHistoryHelper Fresh(FileHistoryHelper store, string name)
        {
            store.ConfigFileName = Path.Combine(Dir, name + ".json");
            store.PreviewImageFolder = Path.Combine(Dir, "PreviewImages", name);
            store.Clear();
            return store;
        }

        [Fact]
        public void AddRemoveClear_KeepTheListOnDisk()
        {
            var recent = Fresh(FileHistoryHelper.RecentFiles, "RecentItems");

            recent.AddItem("/docs/a.pdf", "");
            recent.AddItem("/docs/b.pdf", "");
            recent.AddItem("/DOCS/A.PDF", "");

            // A repeat (any case) moves to the front instead of being listed twice.
            Assert.Equal(new[] { "/DOCS/A.PDF", "/docs/b.pdf" }, recent.GetItems(cache: false).Select(p => p.FileName));

            recent.RemoveItem("/docs/a.pdf");
            Assert.Equal(new[] { "/docs/b.pdf" }, recent.GetItems(cache: false).Select(p => p.FileName));

            recent.Clear();
            Assert.False(File.Exists(recent.ConfigFileName));
            Assert.Empty(recent.GetItems());
        }

        [Fact]
        public void RecentListIsCapped_FavouritesAreNot()
        {
            var recent = Fresh(FileHistoryHelper.RecentFiles, "RecentItems");
            var favourites = Fresh(FileHistoryHelper.MyFavorites, "MyFavorites");

            for (int i = 0; i < 101; i++)
            {
                recent.AddItem($"/docs/{i}.pdf", "");
                favourites.AddItem($"/docs/{i}.pdf", "");
            }

            var items = recent.GetItems(cache: false);
            Assert.Equal(100, items.Count);
            Assert.Equal("/docs/100.pdf", items.First().FileName);
            Assert.DoesNotContain(items, p => p.FileName == "/docs/0.pdf");
            Assert.Equal(101, favourites.GetItems(cache: false).Count);
        }
    }
}
