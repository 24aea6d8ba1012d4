/*
 * Builds the outfit-creation screen from five ViewPagers, one for each clothing section (headwear,
 * top, bottom, shoe, accessory). Each pager is filled by a ProductItemGalleryAdapter over the
 * items CreateLoader loads for that section. The pagers, adapters and loaders sit in static fields
 * keyed by section name, so the left drawer and the products list can call RefreshData or add
 * items to a section directly. OnCreateView must run first, because it creates the dictionaries
 * and loaders those callers read. AddItems then fills the pagers and, if MainActivity holds an
 * outfit to load, puts its pieces into each section and switches to the Create tab.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using BribeVia.Droid.Adapters;
using BribeVia.Repository;
using BribeVia.Service;

namespace BribeVia.Droid.Fragments
{
    public class CreateFragment : Android.Support.V4.App.Fragment
    {
        View _view;
        /// <summary>
        /// Static so other fragments reach the same loader; a new one replaces it on each
        /// OnCreateView.
        /// </summary>
        public static CreateLoader CreateLoader;
        /// <summary>
        /// Loads one category at a time for RefreshData; the drawer and products fragments set its
        /// Categories before they call RefreshData.
        /// </summary>
        public static ProductItemLoader ProductItemLoader;
        public static ViewPager HeadwearSection;
        public static ViewPager TopSection;
        public static ViewPager BottomSection;
        public static ViewPager ShoeSection;
        public static ViewPager AccessorySection;
        /// <summary>
        /// Keys are the singular names "headwear", "top", "bottom", "shoe" and "accessory", and
        /// Adapters uses the same keys, so a lookup with another spelling such as "shoes" throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, ViewPager> Sections;
        public static Dictionary<string, ProductItemGalleryAdapter> Adapters;
        /// <summary>
        /// Item count that RefreshData passes to LoadMoreItems.
        /// </summary>
        public static int Limit = 100;
        /// <summary>
        /// Kept so the static RefreshData has an activity to build new adapters with.
        /// </summary>
        public static FragmentActivity ThisActivity;
        public Button ShareBtn;

        public CreateFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.fragment_create, container, false);
            ThisActivity = this.Activity;
            HeadwearSection = _view.FindViewById<ViewPager>(Resource.Id.headwearViewPager);
            TopSection = _view.FindViewById<ViewPager>(Resource.Id.topViewPager);
            BottomSection = _view.FindViewById<ViewPager>(Resource.Id.bottomViewPager);
            ShoeSection = _view.FindViewById<ViewPager>(Resource.Id.shoeViewPager);
            AccessorySection = _view.FindViewById<ViewPager>(Resource.Id.accessoryViewPager);
            ShareBtn = _view.FindViewById<Button>(Resource.Id.shareBtn);
            // With no signed-in profile, the share screen opens only after login: the handler
            // stored on LoginActivity.OnSuccessHandler starts ShareActivity, and this click
            // returns without starting it itself.
            ShareBtn.Click += delegate
            {
                if (Constants.OsApi.Profile == null){
                    LoginActivity.OnSuccessHandler = delegate { StartActivity(new Intent(Activity, typeof(ShareActivity))); };
                    StartActivity(new Intent(Activity, typeof(LoginActivity)));
                    return;
                }
                StartActivity(new Intent(Activity, typeof(ShareActivity)));
            };
            // Fresh dictionaries on each view creation, because Add throws on a key already
            // present and a recreated view would otherwise hit the old keys.
            Adapters = new Dictionary<string, ProductItemGalleryAdapter>();
            Sections = new Dictionary<string, ViewPager>();
            Sections.Add("headwear", HeadwearSection);
            Sections.Add("top", TopSection);
            Sections.Add("bottom", BottomSection);
            Sections.Add("shoe", ShoeSection);
            Sections.Add("accessory", AccessorySection);
            // Each pager keeps two pages on either side of the current one alive, so nearby items
            // are not rebuilt while swiping.
            var pagesNumber = 2;
            foreach (var section in Sections.Keys)
            {
                Sections[section].OffscreenPageLimit = pagesNumber;
            }

            CreateLoader = new CreateLoader();
            ProductItemLoader = new ProductItemLoader();

            // Not awaited: OnCreateView returns the view at once, and the pagers get their
            // adapters when loading finishes.
            AddItems();

            return _view;
        }

        /// <summary>
        /// Starts CreateLoader.DownloadNewItems after the base call; it runs independently of the
        /// AddItems call started in OnCreateView.
        /// </summary>
        public async override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            await CreateLoader.DownloadNewItems();
        }

        /// <summary>
        /// Waits for CreateLoader.LoadItems, then gives every section a new adapter over that
        /// section's item list and shows page 20 of each without animation.
        /// </summary>
        async void AddItems()
        {
            await CreateLoader.LoadItems();

            Adapters.Add("headwear", new ProductItemGalleryAdapter(Activity, CreateLoader.HeadwearProductItems));
            Sections["headwear"].Adapter = Adapters["headwear"];
            Adapters.Add("top", new ProductItemGalleryAdapter(Activity, CreateLoader.TopProductItems));
            Sections["top"].Adapter = Adapters["top"];
            Adapters.Add("bottom", new ProductItemGalleryAdapter(Activity, CreateLoader.BottomProductItems));
            Sections["bottom"].Adapter = Adapters["bottom"];
            Adapters.Add("shoe", new ProductItemGalleryAdapter(Activity, CreateLoader.ShoeProductItems));
            Sections["shoe"].Adapter = Adapters["shoe"];
            Adapters.Add("accessory", new ProductItemGalleryAdapter(Activity, CreateLoader.AccessoryProductItems));
            Sections["accessory"].Adapter = Adapters["accessory"];
            var newIndex = 20;

            Sections["headwear"].SetCurrentItem(newIndex, false);
            Sections["top"].SetCurrentItem(newIndex, false);
            Sections["bottom"].SetCurrentItem(newIndex, false);
            Sections["shoe"].SetCurrentItem(newIndex, false);
            Sections["accessory"].SetCurrentItem(newIndex, false);

            // When MainActivity holds an outfit to open, the Create tab is selected and each of
            // the outfit's five pieces is added at index 10 of its section's adapter; each pager
            // is then moved to page 10.
            if (MainActivity.OutfitToLoad != null)
            {
                var outfit = MainActivity.OutfitToLoad;
                newIndex = 10;
                MainActivity.TabViewPager.SetCurrentItem(TabsEnum.Create, true);
                Adapters["headwear"].AddView(outfit.Headwear, newIndex);
                Adapters["top"].AddView(outfit.Top, newIndex);
                Adapters["bottom"].AddView(outfit.Bottom, newIndex);
                Adapters["shoe"].AddView(outfit.Shoes, newIndex);
                Adapters["accessory"].AddView(outfit.Accessory, newIndex);
                // Setting the adapter again after NotifyDataSetChanged makes the pager rebuild its
                // pages from the changed data before SetCurrentItem moves it to index 10.
                foreach (var section in Adapters.Keys)
                {
                    Adapters[section].NotifyDataSetChanged();
                    Sections[section].Adapter = Adapters[section];
                    Adapters[section].GetItemPosition(newIndex);
                    Sections[section].SetCurrentItem(newIndex, false);
                }
            }
        }

        /// <summary>
        /// Reloads Limit items for ProductItemLoader.Categories and shows them in the section the
        /// first category belongs to, replacing that section's adapter. For example, if
        /// Categories[0] maps to "tops", the "top" pager gets a new adapter over
        /// ProductItemLoader.ProductItems. A result that is none of the five names leaves every
        /// section as it was. Categories must hold at least one numeric string, because int.Parse
        /// reads its first entry.
        /// </summary>
        static public async void RefreshData()
        {
            ProductItemLoader.ClearAllItems();
            await ProductItemLoader.LoadMoreItems(Limit);
            // GetCategorySection returns plural names, which the cases map to the singular
            // dictionary keys.
            switch (Constants.GetCategorySection(int.Parse(ProductItemLoader.Categories[0])))
            {
                case "tops":
                    Adapters["top"] = new ProductItemGalleryAdapter(ThisActivity, ProductItemLoader.ProductItems);
                    Sections["top"].Adapter = Adapters["top"];
                    break;
                case "bottoms":
                    Adapters["bottom"] = new ProductItemGalleryAdapter(ThisActivity, ProductItemLoader.ProductItems);
                    Sections["bottom"].Adapter = Adapters["bottom"];
                    break;
                case "headwears":
                    Adapters["headwear"] = new ProductItemGalleryAdapter(ThisActivity, ProductItemLoader.ProductItems);
                    Sections["headwear"].Adapter = Adapters["headwear"];
                    break;
                case "accessories":
                    Adapters["accessory"] = new ProductItemGalleryAdapter(ThisActivity, ProductItemLoader.ProductItems);
                    Sections["accessory"].Adapter = Adapters["accessory"];
                    break;
                case "shoes":
                    Adapters["shoe"] = new ProductItemGalleryAdapter(ThisActivity, ProductItemLoader.ProductItems);
                    Sections["shoe"].Adapter = Adapters["shoe"];
                    break;
                default:
                    break;
            }

        }
    }
}
