/*
 * Shows one user's favourite cards in a two-column staggered grid that grows page by page as the
 * user scrolls. OnViewCreated first restores the user from saved state if there is one, then
 * awaits a first page of 12 from a FavoriteLoader and binds an adapter to it. It then attaches a
 * FavoriteInfiniteScrollListener that loads further pages and calls back into UpdateDataAdapter.
 * The loader's ItemCards list is the state that the adapter, the listener and Add all share. Add
 * depends on the loader and adapter that OnViewCreated creates, and OnViewCreated needs the view
 * that OnCreateView stores.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using BribeVia.Droid.Adapters;
using BribeVia.Droid.ScrollListeners;
using BribeVia.Repository;
using BribeVia.Service;

namespace BribeVia.Droid.Fragments
{
    public class FavoritesFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Created in OnViewCreated; its ItemCards list is the one data source that the adapter,
        /// the scroll listener and Add read and change.
        /// </summary>
        private FavoriteLoader _loader;
        private RecyclerView _mRecyclerView;
        FavoriteRecycleAdapter _adapter;
        private View _view;
        private FavoriteInfiniteScrollListener _infiniteScrollListener;
        /// <summary>
        /// Page size for both the first load and every load the scroll listener starts.
        /// </summary>
        private const int ItemsPerPage = 12;
        BribeVia.Repository.User _user;
        bool _personalProfile;
        /// <summary>
        /// The empty-favourites message; only a personal profile has one.
        /// </summary>
        View _messageContainer;

        /// <summary>
        /// Used when the framework recreates the fragment: _user stays null here and is read back
        /// from the saved bundle in OnViewCreated.
        /// </summary>
        public FavoritesFragment()
        {

        }

        public FavoritesFragment(User u)
        {
            // Personal only when someone is signed in and owns this profile. A recreated fragment
            // works it out again once its user is restored.
            if (Constants.OsApi.Profile != null && u.Id == Constants.OsApi.Profile.Id)
            {
                this._personalProfile = true;

            }
            this._user = u;
        }
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the container adds the returned view itself.
            this._view = inflater.Inflate(Resource.Layout.FavoritesFragmentLayout, container, false);
            return this._view;
        }
        
        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The "User" key is the JSON that OnSaveInstanceState writes, so a recreated fragment
            // gets its user and personal flag back here.
            if (savedInstanceState != null)
            {
                this._user = Newtonsoft.Json.JsonConvert.DeserializeObject<BribeVia.Repository.User>(savedInstanceState.GetString("User"));
                this._personalProfile = Constants.OsApi.Profile != null && this._user.Id == Constants.OsApi.Profile.Id;
            }

            if(_view == null)
            {
                return;
            }
           
            _loader = new FavoriteLoader(this._user);
            // The first page is awaited before the adapter exists, so the grid starts with those
            // cards rather than with an empty list.
            await _loader.LoadMoreItems(ItemsPerPage);

            _mRecyclerView = _view.FindViewById<RecyclerView>(Resource.Id.favoritesProfileGrid);
            StaggeredGridLayoutManager layoutManager = new StaggeredGridLayoutManager(2, StaggeredGridLayoutManager.Vertical);
            _mRecyclerView.SetLayoutManager(layoutManager);

            _adapter = new FavoriteRecycleAdapter(_loader);
            _mRecyclerView.SetAdapter(_adapter);
            // Keeps up to 10 off-screen item views ready for reuse, so scrolling back does not
            // rebind them.
            _mRecyclerView.SetItemViewCacheSize(10);
            
            // The listener shares the same loader and adapter and calls UpdateDataAdapter after
            // each extra page it loads.
            _infiniteScrollListener = new FavoriteInfiniteScrollListener(_loader
                                , _adapter
                                , layoutManager
                                , FavoritesFragment.ItemsPerPage
                                , this.UpdateDataAdapter);
            _mRecyclerView.AddOnScrollListener(_infiniteScrollListener);

            // Personal profile specific configs 
            if (_personalProfile == true)
            {
                RelativeLayout profileLayout = _view.FindViewById<RelativeLayout>(Resource.Id.favoriteContainer);

                LayoutInflater inflater = (LayoutInflater)this.Context.GetSystemService(Context.LayoutInflaterService);
                _messageContainer = inflater.Inflate(Resource.Layout.InformationView, null);
                var lp = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                lp.AddRule(LayoutRules.CenterInParent);
                _messageContainer.LayoutParameters = lp;

                // Index 1 inserts the message after the layout's first child, so it is drawn above
                // that child and centred in the container.
                profileLayout.AddView(_messageContainer, 1, lp);
                
                // These ids are looked up after the information view was added to _view, so they
                // find its message text and button.
                TextView info = _view.FindViewById<TextView>(Resource.Id.infoMessage);
                Button btn = _view.FindViewById<Button>(Resource.Id.buttonRetry);

                info.Text = "You don't have any favorites yet. Discover items that you like by clicking the button bellow and use the \"heart\" icon to add them to your favorites.";
                btn.Text = "Discover";

                // Switches the profile pager to page 0, which is the outfits tab in
                // MainProfileFragment's title order.
                btn.Click += (object b, EventArgs c) => {
                    MainActivity.Profile.ViewPager.SetCurrentItem(0, true);
                };

                // The message is hidden as soon as any card view attaches; only Add makes it
                // visible again.
                _mRecyclerView.ChildViewAttachedToWindow += (object b, RecyclerView.ChildViewAttachedToWindowEventArgs c) => {
                    _messageContainer.Visibility = ViewStates.Gone;
                };
            }

        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Stored as JSON under "User", the key OnViewCreated reads back.
            outState.PutString("User", Newtonsoft.Json.JsonConvert.SerializeObject(this._user));
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Applies a favourite change to the shared card list on the UI thread, because the adapter
        /// is bound to that list. A favourited card goes to the top; an unfavourited one is looked
        /// up by type and Id and removed.
        /// </summary>
        public void Add(object x, bool favorited)
        {
            Activity.RunOnUiThread(() =>
            {
                if (favorited)
                {
                    _loader.ItemCards.Insert(0, x);
                    if (_loader.ItemCards.Count > 0)
                    {
                        _messageContainer.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    // For example, if x is an Outfit with Id 7, this finds the first card that is
                    // an Outfit with Id 7; cards of the other type map to null and never match.
                    // With no match the index is -1 and nothing is removed.
                    var indexToRemove = x is Outfit ? _loader.ItemCards.FindIndex(o => (o as Outfit)?.Id == (x as Outfit)?.Id) : _loader.ItemCards.FindIndex(p => (p as ProductItem)?.Id == (x as ProductItem)?.Id);
                    if (indexToRemove != -1 && indexToRemove < _loader.ItemCards.Count)
                    {
                        _loader.ItemCards.RemoveAt(indexToRemove);
                        // Removing the last card brings the empty-favourites message back.
                        if (_loader.ItemCards.Count == 0)
                        {
                            _messageContainer.Visibility = ViewStates.Visible;
                        }
                    }
                }

                // Rebinds the whole list on both paths, because the insert or removal position is
                // not reported to the adapter.
                _adapter.NotifyDataSetChanged();
            });
            
        }

        /// <summary>
        /// Called after each page loads. It refreshes and hides the message, if there is one, only
        /// when at least one card exists.
        /// </summary>
        void UpdateDataAdapter()
        {
            if(_loader.ItemCards.Count > 0)
            {
                _adapter.NotifyDataSetChanged();
                if (_messageContainer != null)
                    _messageContainer.Visibility = ViewStates.Gone;
            }
        }

    }
}
