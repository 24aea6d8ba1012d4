/*
 * Shows a two-column staggered grid of outfits that loads more as the user scrolls. The outfits
 * belong to a given user or, with the parameterless constructor, come from a loader without a
 * user. The user is saved as JSON in OnSaveInstanceState and restored in OnViewCreated, which then
 * loads the first page, builds the grid and attaches the scroll listener. When the user shown is
 * the signed-in profile, an empty-list message with a Create button is laid over the grid and
 * hidden once the first item view attaches.
 */
using System;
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
using Newtonsoft.Json;
using BribeVia.Droid.Adapters;
using BribeVia.Droid.ScrollListeners;
using BribeVia.Repository;
using BribeVia.Service;

namespace BribeVia.Droid.Fragments
{
    public class OutfitsFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Public so other code can reach this instance's loader; OnViewCreated replaces it when
        /// state is restored.
        /// </summary>
        public OutfitLoader OutfitsLoader;
        RecyclerView _mRecyclerView;
        RecyclerView.LayoutManager _mLayoutManager;
        OutfitRecycleAdapter _mAdapter;
        View _view;
        OutfitInfiniteScrollListener _infiniteScrollListener;
        const int ItemsPerPage = 36;
        User _user;
        /// <summary>
        /// True only when the user shown has the same Id as the signed-in profile.
        /// </summary>
        bool _personalProfile;

        public OutfitsFragment()
        {
            OutfitsLoader = new OutfitLoader();
        }

        /// <summary>
        /// Reads _user.Id whenever a profile is signed in, so user must not be null in that case.
        /// </summary>
        public OutfitsFragment(User user)
        {
            _user = user;
            if (Constants.OsApi.Profile != null && _user.Id == Constants.OsApi.Profile.Id)
            {
                _personalProfile = true;
            }
            OutfitsLoader = new OutfitLoader(_user);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.fragment_template, container, false);
            return _view;
        }

        public async override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Restores the user after recreation, and with it the personal flag and the loader of
            // that user's outfits, which the parameterless constructor could not know.
            if (savedInstanceState != null)
            {
                _user = JsonConvert.DeserializeObject<User>(savedInstanceState.GetString("User"));
                _personalProfile = _user != null && Constants.OsApi.Profile != null && _user.Id == Constants.OsApi.Profile.Id;
                OutfitsLoader = _user == null ? new OutfitLoader() : new OutfitLoader(_user);
            }

            // The grid and the scroll listener below are set up only after the first page of 36
            // outfits has loaded.
            await OutfitsLoader.LoadMoreItems(ItemsPerPage);

            _mLayoutManager = new LinearLayoutManager(Activity);
            _mRecyclerView = _view.FindViewById<RecyclerView>(Resource.Id.recyclerGallery);
            var layoutManager = new StaggeredGridLayoutManager(2, StaggeredGridLayoutManager.Vertical);
            _mRecyclerView.SetLayoutManager(layoutManager);
            _mAdapter = new OutfitRecycleAdapter(OutfitsLoader);
            _mRecyclerView.SetAdapter(_mAdapter);
            _mRecyclerView.SetItemViewCacheSize(10);

            _infiniteScrollListener = new OutfitInfiniteScrollListener(OutfitsLoader,
                _mAdapter, layoutManager, ItemsPerPage, UpdateDataAdapter);
            _mRecyclerView.AddOnScrollListener(_infiniteScrollListener);

            // The message is centred and inserted at child index 1 of the grid's RelativeLayout.
            // It stays until any child view attaches to the recycler, which happens as soon as an
            // outfit is shown.
            if (_personalProfile)
            {
                var outfitListLayout = _view.FindViewById<RelativeLayout>(Resource.Id.recyclerGalleryLayout);
                LayoutInflater layoutInflater = (LayoutInflater)this.Context.GetSystemService(Android.Content.Context.LayoutInflaterService);
                View messageContainer = layoutInflater.Inflate(Resource.Layout.loaded_list_message, null);
                var layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                layoutParams.AddRule(LayoutRules.CenterInParent);
                messageContainer.LayoutParameters = layoutParams;
                outfitListLayout.AddView(messageContainer, 1, layoutParams);

                // These ids belong to the inflated message layout; it is now inside _view, so a
                // search from _view finds them.
                var textViewMessage = _view.FindViewById<TextView>(Resource.Id.loaded_list_message_text);
                var loadedListButton = _view.FindViewById<Button>(Resource.Id.loaded_list_button);

                textViewMessage.Text = "You don't have any outfits yet. Create your first outfit by clicking the buton bellow and then Save it.";
                loadedListButton.Text = "Create";
                loadedListButton.Click += delegate
                {
                    MainActivity.TabViewPager.SetCurrentItem(TabsEnum.Create, true);
                };

                _mRecyclerView.ChildViewAttachedToWindow += delegate
                {
                    messageContainer.Visibility = ViewStates.Gone;
                };
            }
        }

        /// <summary>
        /// With no user, this stores the JSON text "null", which restores to a null _user and a
        /// loader without a user.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString("User", JsonConvert.SerializeObject(_user));
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Clears the loader and reloads the first page. An exception from the load is written to
        /// the console, and the grid is then not redrawn.
        /// </summary>
        public async void RefreshData()
        {
            OutfitsLoader.ClearAllItems();
            try
            {
                // Goes through the adapter's loader, which is the same object as OutfitsLoader.
                await _mAdapter.OutfitLoader.LoadMoreItems(ItemsPerPage);
                _mAdapter.NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }

        /// <summary>
        /// Callback given to the scroll listener; it redraws only when at least one outfit is
        /// loaded.
        /// </summary>
        private void UpdateDataAdapter()
        {
            int count = OutfitsLoader.Outfits.Count;
            Console.WriteLine($"{count} outfits");
            if (count > 0)
            {
                _mAdapter.NotifyDataSetChanged();
            }
        }
    }
}
