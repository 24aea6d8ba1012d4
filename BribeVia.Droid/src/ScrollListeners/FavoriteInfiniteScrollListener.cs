/*
 * Loads the next page of favourites when the user scrolls close to the end of the grid. On each
 * scroll event it takes the last completely visible card position, compares it with the adapter's
 * item count and, within 5 cards of the end, asks the shared loader for another page. It then runs
 * the callback FavoritesFragment supplies to refresh the adapter. The loader's IsBusy flag, set
 * here before the await, keeps overlapping scroll events from starting a second load.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using BribeVia.Service;
using BribeVia.Droid.Adapters;

namespace BribeVia.Droid.ScrollListeners
{
    public class FavoriteInfiniteScrollListener : RecyclerView.OnScrollListener
    {
        /// <summary>
        /// Number of cards from the end at which the next page is requested.
        /// </summary>
        private const int LoadNextItemsThreshold = 5;
        private readonly object _scrollLockObject = new object();

        private readonly FavoriteLoader _loader;
        private readonly FavoriteRecycleAdapter _adapter;
        private readonly StaggeredGridLayoutManager _staggeredGridLayoutManager;
        /// <summary>
        /// Page size passed to every LoadMoreItems call; FavoritesFragment supplies 12.
        /// </summary>
        private readonly int _itemsPerPage;
        private readonly Action _moreItemsLoadedCallback;

        public FavoriteInfiniteScrollListener(
            FavoriteLoader loader,
            FavoriteRecycleAdapter adapter,
            StaggeredGridLayoutManager staggeredGridLayoutManager,
            int itemsPerPage,
            Action moreItemsLoadedCallback)
        {
            this._loader = loader;
            this._adapter = adapter;
            this._staggeredGridLayoutManager = staggeredGridLayoutManager;
            this._itemsPerPage = itemsPerPage;
            this._moreItemsLoadedCallback = moreItemsLoadedCallback;
        }

        public override async void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            try
            {
                Console.WriteLine("outfit: listening for scroll");

                base.OnScrolled(recyclerView, dx, dy);

                Int32 visibleItemCount = recyclerView.ChildCount;
                Int32 totalItemCount = _adapter.ItemCount;

                // The buffer starts at -1 in every slot; the layout manager fills one slot per
                // span, so with two columns only the first two are written.
                int[] lastVisibleItemPositions = { -1, -1, -1, -1, -1, -1 };
                // Takes the last slot that holds a real position, which is the last span's entry.
                // For example, [10, 11, -1, -1, -1, -1] gives 11.
                int lastVisibleItemPosition = _staggeredGridLayoutManager.FindLastCompletelyVisibleItemPositions(lastVisibleItemPositions).LastOrDefault(item => item > -1);

                // LastOrDefault returns 0 when every slot is still -1, so "no completely visible
                // card" also stops here, along with a grid scrolled to its first card.
                if (lastVisibleItemPosition == 0)
                {
                    return;
                }

                Console.WriteLine("totalFavoriteCount: " + totalItemCount);
                Console.WriteLine("currentPosition: " + lastVisibleItemPosition);
                Console.WriteLine("LoadNextFavoriteThreshold: " + LoadNextItemsThreshold);

                // For example, with 12 cards and last position 8, 12 - 8 = 4 is within 5, so a
                // load is considered; with last position 6 the gap is 6 and nothing happens.
                if (totalItemCount - lastVisibleItemPosition <= LoadNextItemsThreshold)
                {
                    Console.WriteLine("totalFavoriteCount - currentPosition <= LoadNextItemsThreshold");
                               
                    if (_loader.CanLoadMoreItems && !_loader.IsBusy)
                    {
                        Console.WriteLine("totalFavoriteCount - currentPosition <= LoadNextOutfitThreshold");

                        // Set before awaiting, so scroll events that arrive while this page loads
                        // skip the block above.
                        _loader.IsBusy = true;

                        Log.Info(nameof(OutfitInfiniteScrollListener), "Load more items requested");

                        await _loader.LoadMoreItems(_itemsPerPage);

                        if (_moreItemsLoadedCallback != null)
                        {
                            Console.WriteLine("_moreOutfitLoadedCallback();");

                            _moreItemsLoadedCallback();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }
    }
}
