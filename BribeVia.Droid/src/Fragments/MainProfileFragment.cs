/*
 * Hosts a profile screen with two tabs, outfits and favourites, shown in a ViewPager linked to a
 * TabLayout, together with followers, following and follow buttons. SetupViewPager decides what
 * the tabs hold. With no user and nobody signed in, both tabs are login screens. With no user but
 * a signed-in profile, it shows that profile's OutfitsFragment and FavoritesFragment. If a user is
 * already set, it wires the follow button instead. OnViewCreated and every UserProfileChanged
 * event call it with resetUser true, so those paths always rebuild from the current signed-in
 * profile. OnCreateView subscribes to that event and OnDestroyView removes the handler.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Newtonsoft.Json;
using BribeVia.Droid.Adapters;
using BribeVia.Repository;

namespace BribeVia.Droid.Fragments
{
    public class MainProfileFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Public so other code can reach the favourites tab, for example to call its Add method.
        /// </summary>
        public FavoritesFragment Favorites;
        /// <summary>
        /// Public so FavoritesFragment's Discover button can switch pages.
        /// </summary>
        public ViewPager ViewPager;
        /// <summary>
        /// Tab titles in pager order: index 0 is outfits and index 1 is favourites, matching the
        /// order of _fragments.
        /// </summary>
        readonly Java.Lang.ICharSequence[] _titles = Android.Runtime.CharSequence.ArrayFromStringArray(new string[] { "OUTFITS", "FAVORITES" });
        OutfitsFragment _outfits;
        Android.Support.V4.App.Fragment[] _fragments;
        Button _followersBtn;
        Button _followingBtn;
        User _user;
        TabLayout _tabLayout;
        LinearLayout _btnGroup;
        Button _followBtn;
        View _view;
        public OutfitsFragment Outfits { get { return _outfits; } }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.UserProfileLayout, container, false);
            _tabLayout = _view.FindViewById<TabLayout>(Resource.Id.profileTabLayout);
            ViewPager = _view.FindViewById<ViewPager>(Resource.Id.profilePager);
            _followersBtn = _view.FindViewById<Button>(Resource.Id.profileFollowersButton);
            _followingBtn = _view.FindViewById<Button>(Resource.Id.profileFollowingButton);
            _btnGroup = _view.FindViewById<LinearLayout>(Resource.Id.buttonGroup);
            _followBtn = _view.FindViewById<Button>(Resource.Id.addFriendButton);

            // Any sign-in or profile change rebuilds the tabs for the new profile, until
            // OnDestroyView takes the handler off.
            Constants.OsApi.UserProfileChanged += OSApi_UserProfileChanged;

            // Both list buttons ask a signed-out user to log in; otherwise they open
            // UserListActivity with _user and the list type, each serialized as JSON.
            _followersBtn.Click += (object sender, EventArgs e) => {
                if(Constants.OsApi.Profile == null)
                {
                    this.StartLogin();
                }
                else
                {
                    Android.Content.Intent intent = new Android.Content.Intent(Activity, typeof(UserListActivity));
                    intent.PutExtra("User", Newtonsoft.Json.JsonConvert.SerializeObject(_user));
                    intent.PutExtra("Type", Newtonsoft.Json.JsonConvert.SerializeObject("followers"));
                    StartActivity(intent);
                }
            };

            _followingBtn.Click += (object sender, EventArgs e) => {
                if(Constants.OsApi.Profile == null)
                {
                    this.StartLogin();
                }
                else
                {
                    Android.Content.Intent intent = new Android.Content.Intent(Activity, typeof(UserListActivity));
                    intent.PutExtra("User", Newtonsoft.Json.JsonConvert.SerializeObject(_user));
                    intent.PutExtra("Type", Newtonsoft.Json.JsonConvert.SerializeObject("following"));
                    StartActivity(intent);
                }
            };

            return _view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            this.SetupViewPager(true);
        }

        /// <summary>
        /// Clears _user when resetUser is true, so the branch below builds the tabs from whatever
        /// profile is signed in now. The else branch runs only when resetUser is false and a user
        /// is already set.
        /// </summary>
        public void SetupViewPager(bool resetUser = false)
        {

            if (resetUser)
            {
                this._user = null;
            }
            // Before OnCreateView the pager and buttons are not found yet, so nothing more can be
            // built.
            if(_view == null)
            {
                return;
            }
            
            if (this._user == null)
            {
                if (Constants.OsApi.Profile == null)
                {
                    // A separate LoginFragment for each tab page.
                    this._fragments = new Android.Support.V4.App.Fragment[2] { new LoginFragment(), new LoginFragment() };
                }
                else
                {
                    this._user = Constants.OsApi.Profile;
                    Console.WriteLine("user following: " + this._user.Following.Count);

                    _outfits = new OutfitsFragment(this._user);
                    Favorites = new FavoritesFragment(this._user);
                    
                    // Outfits returns the _outfits just created, so both tabs belong to the same
                    // user.
                    this._fragments = new Android.Support.V4.App.Fragment[2]
                    {
                        Outfits,
                        Favorites
                    };
                }
                // Keeps both pages alive off-screen, so neither tab is destroyed when the other is
                // shown.
                ViewPager.OffscreenPageLimit = this._fragments.Length;
            }
            else
            {
                if (Constants.OsApi.Profile != null)
                {
                    // The label depends on whether the signed-in profile's Following list has an
                    // entry whose Id matches _user.
                    _followBtn.Text = Constants.OsApi.Profile.Following.Find(x => x.Id == this._user.Id) != null ? "UNFOLLOW" : "FOLLOW";
                }
                
                _followBtn.Click += async (object b, EventArgs c) => {
                    if (Constants.OsApi?.Profile == null)
                    {
                        Android.Content.Intent intent = new Android.Content.Intent(this.Activity, typeof(LoginActivity));
                        this.StartActivity(intent);
                    }
                    else
                    {
                        // The flag returned by Util.Follow sets both the button's selected state
                        // and its label.
                        var isSelected = await Util.Follow(_user);

                        _followBtn.Selected = isSelected;
                        _followBtn.Text = isSelected ? "UNFOLLOW" : "FOLLOW";
                    }
                };

                _btnGroup.WeightSum = 2;
            }

            // A new adapter is made on every call, so the pager shows the fragments chosen above
            // and not the previous ones.
            ViewPager.Adapter = new TabsFragmentPagerAdapter(this.FragmentManager, this._fragments, this._titles);
            _tabLayout.SetupWithViewPager(ViewPager);
        }
        
        void StartLogin()
        {
            // Started from the application context rather than an activity, which is why Android
            // requires the NewTask flag.
            Android.Content.Intent intent = new Android.Content.Intent(Android.App.Application.Context, typeof(LoginActivity));
            intent.AddFlags(ActivityFlags.NewTask);
            intent.PutExtra("message", "The user must be logged in for this feature to work. Please login by tapping the button below.");
            Android.App.Application.Context.StartActivity(intent);
        }

        void OSApi_UserProfileChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any sign-in or profile change discards the current user and rebuilds the tabs from
            // the signed-in profile.
            this.SetupViewPager(true);
        }

        public override void OnDestroyView()
        {
            // Removing the handler here stops later profile changes from rebuilding tabs on a view
            // that no longer exists.
            Constants.OsApi.UserProfileChanged -= OSApi_UserProfileChanged;
            base.OnDestroyView();
        }

        
    }
}
