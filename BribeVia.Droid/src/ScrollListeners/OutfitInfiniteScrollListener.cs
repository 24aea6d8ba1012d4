/*
 * Binds the base listener's paging to an OutfitLoader. The base class decides when the grid is
 * near its end, and this class reports whether the loader can take a request and forwards the page
 * size to it.
 */
using System;
using System.Threading.Tasks;
using Android.Support.V7.Widget;
using BribeVia.Droid.Adapters;
using BribeVia.Service;

namespace BribeVia.Droid.ScrollListeners
{
    // Asks the outfit loader for the next page near the end of the grid.
    public class OutfitInfiniteScrollListener : InfiniteScrollListener
    {
        private readonly OutfitLoader _loader;

        public OutfitInfiniteScrollListener(
            OutfitLoader loader,
            OutfitRecycleAdapter adapter,
            StaggeredGridLayoutManager staggeredGridLayoutManager,
            int itemsPerPage,
            Action moreItemsLoadedCallback)
            : base(adapter, staggeredGridLayoutManager, itemsPerPage, moreItemsLoadedCallback)
        {
            _loader = loader;
        }

        /// <summary>
        /// A loader with pages left but already fetching one must not be asked again, so OnScrolled
        /// returns early unless both checks pass.
        /// </summary>
        protected override bool CanLoadMoreItems => _loader.CanLoadMoreItems && !_loader.IsBusy;

        protected override Task LoadMoreItems(int itemsPerPage) => _loader.LoadMoreItems(itemsPerPage);
    }
}
