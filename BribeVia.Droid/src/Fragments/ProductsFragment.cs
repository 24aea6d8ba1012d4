/*
 * Shows a two-column staggered grid of products that loads more as the user scrolls, and lets the
 * user move products into the Create screen. OnCreate runs before OnCreateView and reads _view
 * only after awaiting the first page. It then wires the grid, a filter button that opens the left
 * drawer, and two buttons: Load All sends the current categories to CreateFragment, and Load adds
 * each checked product to its section there. The checked list and the Load button are static, so
 * the static ProductItemCheckChange, which takes a product and its checkbox, can update them.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Views;
using BribeVia.Droid.Adapters;
using BribeVia.Droid.ScrollListeners;
using BribeVia.Repository;
using BribeVia.Service;

namespace BribeVia.Droid.Fragments
{
    public class ProductsFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Static so ProductsSortFragment can change ProductsSort and then call RefreshData.
        /// </summary>
        public static ProductItemLoader ProductItemLoader;
        RecyclerView _mRecyclerView;
        RecyclerView.LayoutManager _mLayoutManager;
        static ProductItemRecycleAdapter _mAdapter;
        public static List<ProductItem> ProductItems;
        View _view;
        ProductItemInfiniteScrollListener _infiniteScrollListener;
        /// <summary>
        /// Products checked for loading, kept in step with _checkboxes; the Load click clears it.
        /// </summary>
        static List<ProductItem> _checkedItems;
        static List<CheckBox> _checkboxes;
        static Button _loadBtn;
        Android.Support.Design.Widget.FloatingActionButton _filterFab;
        const int ItemsPerPage = 36;
        Button _loadAllBtn;

        public ProductsFragment() { }

        public override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ProductItems = new List<ProductItem>();
            _checkedItems = new List<ProductItem>();
            _checkboxes = new List<CheckBox>();

            ProductItemLoader = new ProductItemLoader();
            await ProductItemLoader.LoadMoreItems(ItemsPerPage);

            _mLayoutManager = new LinearLayoutManager(Activity);
            _mRecyclerView = _view.FindViewById<RecyclerView>(Resource.Id.recyclerGallery);
            var layoutManager = new StaggeredGridLayoutManager(2, StaggeredGridLayoutManager.Vertical);
            _mRecyclerView.SetLayoutManager(layoutManager);
            _mAdapter = new ProductItemRecycleAdapter(ProductItemLoader);
            _mRecyclerView.SetAdapter(_mAdapter);
            _mRecyclerView.SetItemViewCacheSize(10);

            _infiniteScrollListener = new ProductItemInfiniteScrollListener(ProductItemLoader,
                _mAdapter, layoutManager, ItemsPerPage, UpdateDataAdapter);
            _mRecyclerView.AddOnScrollListener(_infiniteScrollListener);

            _loadAllBtn = _view.FindViewById<Button>(Resource.Id.loadAll);
            _loadBtn = _view.FindViewById<Button>(Resource.Id.load);
            _filterFab = _view.FindViewById<Android.Support.Design.Widget.FloatingActionButton>(Resource.Id.filterFab);
            _filterFab.Click += delegate
            {
                MainActivity.DrawerLayout.OpenDrawer(MainActivity.LeftDrawer);
            };

            // Switches to the Create tab, hands these categories to CreateFragment's loader and
            // reloads that section there. The array reference is shared, not copied. Categories
            // must have a numeric first entry, because int.Parse reads it.
            _loadAllBtn.Click += delegate
            {
                Console.WriteLine("loadAll.Click: " + ProductItemLoader.Categories?.ToString());
                MainActivity.TabViewPager.SetCurrentItem(TabsEnum.Create, true);
                CreateFragment.ProductItemLoader.Categories = ProductItemLoader.Categories;
                Console.WriteLine("_mySimpleItemLoader.categories: " + ProductItemLoader.Categories?.ToString());
                CreateFragment.RefreshData();
                Console.WriteLine("section updated: " + Constants.GetCategorySection(int.Parse(ProductItemLoader.Categories[0])));
            };

            // Each checked product goes into the section named by its first Section, at index 10,
            // and that pager moves there. "shoes" is renamed "shoe" to match CreateFragment's
            // keys. Products with no sections are skipped, but the checked list is still cleared.
            _loadBtn.Click += delegate
            {
                var newIndex = 10;

                MainActivity.TabViewPager.SetCurrentItem(TabsEnum.Create, true);
                foreach (var productItem in _checkedItems)
                {
                    if (productItem.Sections.Count > 0)
                    {
                        var name = productItem.Sections[0].Name;
                        if (name == "shoes") name = "shoe";
                        CreateFragment.Adapters[name].AddView(productItem, newIndex);
                        CreateFragment.Adapters[name].NotifyDataSetChanged();
                        CreateFragment.Sections[name].Adapter = CreateFragment.Adapters[name];
                        CreateFragment.Adapters[name].GetItemPosition(newIndex);
                        _mAdapter.NotifyDataSetChanged();
                        CreateFragment.Sections[name].SetCurrentItem(newIndex, false);
                    }
                }
                _checkedItems.Clear();
                _loadBtn.Text = "Load";
                _loadBtn.Enabled = false;
            };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.fragment_products, container, false);
            return _view;
        }

        /// <summary>
        /// Static so ProductsSortFragment can call it after changing the sort. A failing load is
        /// logged and leaves the grid unrefreshed, with the loader already cleared.
        /// </summary>
        public static async void RefreshData()
        {
            ProductItemLoader.ClearAllItems();
            try
            {
                await ProductItemLoader.LoadMoreItems(ItemsPerPage);
                _mAdapter.NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }

        /// <summary>
        /// Callback given to the scroll listener; it redraws only when at least one product is
        /// loaded.
        /// </summary>
        private void UpdateDataAdapter()
        {
            int count = ProductItemLoader.ProductItems.Count;
            Console.WriteLine($"{count} items");
            if (count > 0)
            {
                _mAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Adds or removes the product and its checkbox according to the checkbox's new state, then
        /// updates the Load button. With three products checked it shows "Load (3)" and is enabled;
        /// at zero it shows "Load" and is disabled. A product added twice is stored twice, and
        /// Remove takes out one copy.
        /// </summary>
        public static void ProductItemCheckChange(ProductItem p, CheckBox checkBox)
        {
            if (checkBox.Checked)
            {
                _checkedItems.Add(p);
                _checkboxes.Add(checkBox);
            }
            else
            {
                _checkedItems.Remove(p);
                _checkboxes.Remove(checkBox);
            }
            if (_checkedItems.Count > 0)
            {
                _loadBtn.Text = "Load (" + _checkedItems.Count.ToString() + ")";
                _loadBtn.Enabled = true;
            }
            else
            {
                _loadBtn.Text = "Load";
                _loadBtn.Enabled = false;
            }
        }
    }
}
