/*
 * Lists a user's followers, or the users they follow, as chosen by the JSON "Type" extra; the user
 * itself comes as JSON in the "User" extra. If the passed user has no Followers list, the full
 * profile is fetched from Constants.OsApi before the adapter is built. A centred empty-state
 * message is placed over a two-column staggered grid and hidden as soon as any item view attaches.
 * On the signed-in user's own profile that message also gets a button leading to a MainActivity
 * tab. The page is tracked as "<type>~<id>".
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using BribeVia.Droid.Adapters;
using BribeVia.Repository;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using View = Android.Views.View;

namespace BribeVia.Droid
{
    [Activity(Label = "Loading...", Theme = "@style/Base.Theme.BribeVia", ScreenOrientation = ScreenOrientation.Portrait)]
    public class UserListActivity : AppActivity
    {
        private User _user;
        /// <summary>
        /// True only when the shown user's Id equals the signed-in profile's Id. It selects the
        /// empty-state wording and whether the button appears.
        /// </summary>
        private bool _personalProfile;
        private Toolbar _mToolbar;
        private string _type;
        private RecyclerView _mRecyclerView;
        private static UserRecycleAdapter _mAdapter;

        /// <summary>
        /// Because OnCreate is async void, the list and the empty-state views are built only after
        /// the awaits below finish. Until then only the toolbar shows.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.AppActivity_Empty);

            _mToolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            SetSupportActionBar(_mToolbar);

            _user = JsonConvert.DeserializeObject<User>(Intent.GetStringExtra("User"));

            if (Constants.OsApi.Profile != null && _user.Id == Constants.OsApi.Profile.Id) 
                _personalProfile = true;

            _type = JsonConvert.DeserializeObject<string>(Intent.GetStringExtra("Type"));

            // The toolbar shows "followers" or "following" while the profile loads, and the
            // username replaces it once a list is chosen.
            _mToolbar.Title = _type;

            // A user serialized without a Followers list (null) is replaced by the fetched
            // profile, which supplies both lists.
            if (_user.Followers == null)
            {
                _user = await Constants.OsApi.GetUserProfile(_user.Id);
            }
            
            await Constants.OsApi.GetUserProfile(_user.Id);
            
            // Only the values "followers" and "following" create an adapter here.
            if (_type == "followers")
            {
                _mAdapter = new UserRecycleAdapter(_user.Followers);

                _mToolbar.Title = _user.Username;
            }

            if (_type == "following")
            {
                _mAdapter = new UserRecycleAdapter(_user.Following);

                _mToolbar.Title = _user.Username;
            }

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);

            _mRecyclerView = FindViewById<RecyclerView>(Resource.Id.recycler_view);
            // Two columns that scroll vertically.
            var staggeredGridLayoutManager = new StaggeredGridLayoutManager(2, StaggeredGridLayoutManager.Vertical);
            _mRecyclerView.SetLayoutManager(staggeredGridLayoutManager);
            _mRecyclerView.SetAdapter(_mAdapter);
            // Keeps up to 30 off-screen item views ready for reuse without rebinding.
            _mRecyclerView.SetItemViewCacheSize(30);
            
            if (_personalProfile)
            {
                var uxContainer = FindViewById<RelativeLayout>(Resource.Id.Placeholder);

                var inflater = (Android.Views.LayoutInflater)GetSystemService(Android.Content.Context.LayoutInflaterService);
                var messageContainer =
                    inflater.Inflate(Resource.Layout.CenteredMessage, null);

                var lp = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                lp.AddRule(LayoutRules.CenterInParent);
                messageContainer.LayoutParameters = lp;
                    
                // The message is inserted at child index 1 of the placeholder. Once it is in the
                // content view, its text and button can be found with the activity's FindViewById.
                uxContainer.AddView(messageContainer, 1, lp);

                var text = FindViewById<TextView>(Resource.Id.CenteredMessageText);
                var followBtn = FindViewById<Button>(Resource.Id.FollowButton);

                text.Text = _type == "following"
                    ? "You haven't followed anyone yet. If you like what other users are doing you can click on their profile name and follow them to show up in this list."
                    : "You don't have any followers yet. Start creating outfits to show your style to other users and gather more fans.";

                followBtn.Text = _type == "following" ? "See outfits" : "Create";

                followBtn.Click += (sender, args) =>
                {
                    var intent = new Android.Content.Intent(this, typeof(MainActivity));
                    // "following" leads to the HOME tab and "followers" to EXPLORE. The tab is
                    // sent as the JSON form of the enum value.
                    intent.PutExtra("tab", JsonConvert.SerializeObject(_type == "following" ? TabsEnum.HOME : TabsEnum.EXPLORE));
                    StartActivity(intent);
                };

                // The message hides when the first item view attaches, so it stays visible only
                // while the list is empty.
                _mRecyclerView.ChildViewAttachedToWindow += (sender, args) =>
                {
                    messageContainer.Visibility = ViewStates.Gone;
                };
            }
            else
            {
                var uxContainer = FindViewById<RelativeLayout>(Resource.Id.Placeholder);

                var inflater = (Android.Views.LayoutInflater)GetSystemService(Android.Content.Context.LayoutInflaterService);
                var messageContainer =
                    inflater.Inflate(Resource.Layout.CenteredMessage, null);

                var lp = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                lp.AddRule(LayoutRules.CenterInParent);
                messageContainer.LayoutParameters = lp;
                    
                uxContainer.AddView(messageContainer, 1, lp);

                var text = FindViewById<TextView>(Resource.Id.CenteredMessageText);
                var followBtn = FindViewById<Button>(Resource.Id.FollowButton);

                // Empty lists on other users' profiles get no button.
                followBtn.Visibility = ViewStates.Gone;

                text.Text = _type == "following"
                    ? "This user hasn't followed anyone yet."
                    : "This user doesn't have any followers yet.";

                _mRecyclerView.ChildViewAttachedToWindow += (sender, args) =>
                {
                    messageContainer.Visibility = ViewStates.Gone;
                };
            }

            Services.GaService.GetGaInstance().TrackAppPage(_type + "~" + _user.Id);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                OnBackPressed();

            return base.OnOptionsItemSelected(item);
        }
    }
}
