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
        private readonly OutfitLoader _mySimpleItemLoader;

        public OutfitInfiniteScrollListener(
            OutfitLoader mySimpleItemLoader,
            OutfitRecycleAdapter myRecyclerAdapter,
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
