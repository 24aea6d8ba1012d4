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
        private readonly ProductItemLoader _mySimpleItemLoader;

        public ProductItemInfiniteScrollListener(
            ProductItemLoader mySimpleItemLoader,
            ProductItemRecycleAdapter myRecyclerAdapter,
            StaggeredGridLayoutManager staggeredGridLayoutManager,
            int itemsPerPage,
            Action moreItemsLoadedCallback)
            : base(myRecyclerAdapter, staggeredGridLayoutManager, itemsPerPage, moreItemsLoadedCallback)
        {
            _mySimpleItemLoader = mySimpleItemLoader;
        }

        protected override bool CanLoadMoreItems => _mySimpleItemLoader.CanLoadMoreItems && !_mySimpleItemLoader.IsBusy;

        protected override Task LoadMoreItems(int itemsPerPage) => _mySimpleItemLoader.LoadMoreItems(itemsPerPage);
    }
}
