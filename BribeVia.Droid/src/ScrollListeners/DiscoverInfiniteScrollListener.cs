/*
 * Connects the infinite-scroll base class to the discover loader, which fetches the next page.
 */
using System;
using System.Threading.Tasks;
using Android.Support.V7.Widget;
using BribeVia.Droid.Adapters;
using BribeVia.Service;

namespace BribeVia.Droid.ScrollListeners
{
    // Asks the discover loader for the next page near the end of the grid.
    public class DiscoverInfiniteScrollListener : InfiniteScrollListener
    {
        private readonly DiscoverLoader _loader;

        public DiscoverInfiniteScrollListener(
            DiscoverLoader loader,
            DiscoverRecycleAdapter adapter,
            StaggeredGridLayoutManager staggeredGridLayoutManager,
            int itemsPerPage,
            Action moreItemsLoadedCallback)
            : base(adapter, staggeredGridLayoutManager, itemsPerPage, moreItemsLoadedCallback)
        {
            _loader = loader;
        }

        /// <summary>
        /// Refuses while a page is already being fetched, so scrolling near the end does not start
        /// overlapping loads. It also stops once the loader reports there are no more pages.
        /// </summary>
        protected override bool CanLoadMoreItems => _loader.CanLoadMoreItems && !_loader.IsBusy;

        protected override Task LoadMoreItems(int itemsPerPage) => _loader.LoadMoreItems(itemsPerPage);
    }
}
