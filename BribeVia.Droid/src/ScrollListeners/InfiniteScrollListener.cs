using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Support.V7.Widget;

namespace BribeVia.Droid.ScrollListeners
{
    // Asks a loader for the next page once the grid is scrolled within a few items of its end,
    // as FavoriteInfiniteScrollListener does.
    public abstract class InfiniteScrollListener : RecyclerView.OnScrollListener
    {
        private const int LoadNextItemsThreshold = 5;
        private readonly RecyclerView.Adapter _adapter;
        private readonly StaggeredGridLayoutManager _staggeredGridLayoutManager;
        private readonly int _itemsPerPage;
        private readonly Action _moreItemsLoadedCallback;

        protected InfiniteScrollListener(RecyclerView.Adapter adapter, StaggeredGridLayoutManager staggeredGridLayoutManager,
            int itemsPerPage, Action moreItemsLoadedCallback)
        {
            _adapter = adapter;
            _staggeredGridLayoutManager = staggeredGridLayoutManager;
            _itemsPerPage = itemsPerPage;
            _moreItemsLoadedCallback = moreItemsLoadedCallback;
        }

        // True when the loader has more pages and is not loading one.
        protected abstract bool CanLoadMoreItems { get; }

        // Loads the next page; the loader marks itself busy before its first await.
        protected abstract Task LoadMoreItems(int itemsPerPage);

        public override async void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            try
            {
                base.OnScrolled(recyclerView, dx, dy);
                int[] lastVisibleItemPositions = { -1, -1, -1, -1, -1, -1 };
                int lastVisibleItemPosition = _staggeredGridLayoutManager.FindLastCompletelyVisibleItemPositions(lastVisibleItemPositions).LastOrDefault(item => item > -1);
                if (lastVisibleItemPosition == 0 || _adapter.ItemCount - lastVisibleItemPosition > LoadNextItemsThreshold || !CanLoadMoreItems)
                    return;

                Log.Info(GetType().Name + ": load more items requested");
                await LoadMoreItems(_itemsPerPage);
                _moreItemsLoadedCallback?.Invoke();
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }
    }
}
