/*
 * Shows the discover feed as a two-column staggered grid that loads more items as the user
 * scrolls. OnCreateView only inflates the layout. OnCreate, which Android calls before
 * OnCreateView, reads _view only after awaiting the first page of 36 items, so it relies on _view
 * having been stored by the time that await resumes. The scroll listener gets UpdateDataAdapter as
 * its callback to redraw the grid, and the static RefreshData reloads from the first page.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using FFImageLoading;
using FFImageLoading.Views;
using BribeVia.Droid.Adapters;
using BribeVia.Droid.ScrollListeners;
using BribeVia.Repository;
using BribeVia.Service;

namespace BribeVia.Droid.Fragments
{
    public class DiscoverFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// The loader and the adapter are static so RefreshData, which is static, can reach them;
        /// each new instance replaces them in OnCreate.
        /// </summary>
        static DiscoverLoader _discoverLoader;
        RecyclerView _mRecyclerView;
        static DiscoverRecycleAdapter _mAdapter;
        View _view;
        DiscoverInfiniteScrollListener _infiniteScrollListener;
        /// <summary>
        /// Page size for the first load, for each scroll load and for RefreshData.
        /// </summary>
        const int ItemsPerPage = 36;

        public DiscoverFragment() { }

        public override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _discoverLoader = new DiscoverLoader();

            await _discoverLoader.LoadMoreItems(ItemsPerPage);

            _mRecyclerView = _view.FindViewById<RecyclerView>(Resource.Id.recyclerGallery);
            // Two columns that scroll vertically.
            var layoutManager = new StaggeredGridLayoutManager(2, StaggeredGridLayoutManager.Vertical);
            _mRecyclerView.SetLayoutManager(layoutManager);
            _mAdapter = new DiscoverRecycleAdapter(_discoverLoader);
            _mRecyclerView.SetAdapter(_mAdapter);
            // Keeps up to 10 off-screen item views ready to reuse without rebinding.
            _mRecyclerView.SetItemViewCacheSize(10);

            // The listener gets the loader, adapter, layout manager and page size, with
            // UpdateDataAdapter as its callback.
            _infiniteScrollListener = new DiscoverInfiniteScrollListener(_discoverLoader,
                _mAdapter, layoutManager, ItemsPerPage, UpdateDataAdapter);
            _mRecyclerView.AddOnScrollListener(_infiniteScrollListener);
            Console.WriteLine("Discover: finished OnCreate");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.fragment_template, container, false);
            return _view;
        }

        /// <summary>
        /// Clears and reloads the first page, then tells the grid.
        /// </summary>
        public static async void RefreshData()
        {
            _discoverLoader.ClearAllItems();
            await _discoverLoader.LoadMoreItems(ItemsPerPage);
            _mAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Redraws the grid only when the loader holds at least one item card; with zero cards the
        /// adapter is left untouched.
        /// </summary>
        private void UpdateDataAdapter()
        {
            int count = _discoverLoader.ItemCards.Count;
            Console.WriteLine($"{count} outfits");
            if (count > 0)
            {
                _mAdapter.NotifyDataSetChanged();
            }
        }
    }
}
