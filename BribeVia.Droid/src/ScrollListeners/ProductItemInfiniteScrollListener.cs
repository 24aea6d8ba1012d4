/*
 * Binds the base listener's paging to a ProductItemLoader. The base class watches how close the
 * grid is to its end, and this class supplies the loader's readiness and forwards each request for
 * another page.
 */
using System;
using System.Threading.Tasks;
using Android.Support.V7.Widget;
using BribeVia.Droid.Adapters;
using BribeVia.Service;

namespace BribeVia.Droid.ScrollListeners
{
    // Asks the product loader for the next page near the end of the grid.
    public class ProductItemInfiniteScrollListener : InfiniteScrollListener
    {
        private readonly ProductItemLoader _loader;

        public ProductItemInfiniteScrollListener(
            ProductItemLoader loader,
            ProductItemRecycleAdapter adapter,
            StaggeredGridLayoutManager staggeredGridLayoutManager,
            int itemsPerPage,
            Action moreItemsLoadedCallback)
            : base(adapter, staggeredGridLayoutManager, itemsPerPage, moreItemsLoadedCallback)
        {
            _loader = loader;
        }

        /// <summary>
        /// Requiring both conditions keeps a slow fetch from being started twice when scroll events
        /// arrive while one is still running.
        /// </summary>
        protected override bool CanLoadMoreItems => _loader.CanLoadMoreItems && !_loader.IsBusy;

        protected override Task LoadMoreItems(int itemsPerPage) => _loader.LoadMoreItems(itemsPerPage);
    }
}
