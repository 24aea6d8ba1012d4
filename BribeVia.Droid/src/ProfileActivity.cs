/*
 * Shows a user's profile screen. The user arrives as JSON in the "User" intent extra, sets the
 * toolbar title, and feeds two tab fragments, outfits and favorites, which a ViewPager shows
 * behind a TabLayout. The followers and following buttons open the same user in UserListActivity,
 * with the list kind passed as a JSON-encoded "Type" string. A follow button changes the follow
 * state through Util.Follow, or sends a signed-out viewer to LoginActivity instead. Each opening
 * is reported to the analytics service as a "user~" page.
 */
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Widget;
using Java.Lang;
using Newtonsoft.Json;
using BribeVia.Droid.Adapters;
using BribeVia.Droid.Fragments;
using BribeVia.Repository;
using Exception = System.Exception;
using Fragment = Android.Support.V4.App.Fragment;
using ICharSequence = Java.Lang.ICharSequence;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using User = BribeVia.Repository.User;

namespace BribeVia.Droid
{
    [Activity(
        Label = "Profile Activity", 
        Theme = "@style/Base.Theme.BribeVia",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ProfileActivity : AppActivity
    {
        private FavoritesFragment _favorites;
        private ViewPager _viewPager;
        private ICharSequence[] _titles;
        private OutfitsFragment _outfits;
        private Fragment[] _fragments;
        private Button _followersBtn;
        private Button _followingBtn;
        private User _user;
        private TabLayout _tabLayout;
        private LinearLayout _btnGroup;
        private Button _followBtn;
        private Toolbar _mToolbar;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            SetContentView(Resource.Layout.ProfileActivity);
            
            _tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            _viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);

            _followersBtn = FindViewById<Button>(Resource.Id.FollowersButton);
            _followingBtn = FindViewById<Button>(Resource.Id.FollowingButton);

            _btnGroup = FindViewById<LinearLayout>(Resource.Id.UserButtonsGroup);
            _followBtn = FindViewById<Button>(Resource.Id.FollowBtn);

            // The handler reads _user when it is clicked, not when it is attached, so it sees the
            // user that is deserialized further down in OnCreate.
            _followersBtn.Click += (sender, args) =>
            {

                var intent = new Android.Content.Intent(this, typeof(UserListActivity));
                intent.PutExtra("User", JsonConvert.SerializeObject(_user));
                // The value is serialized as a JSON string to match the DeserializeObject<string>
                // call in UserListActivity. The literal "followers" or "following" picks which
                // list that screen builds.
                intent.PutExtra("Type", JsonConvert.SerializeObject("followers"));
                StartActivity(intent);
            };

            _followingBtn.Click += (sender, args) =>
            {
                var intent = new Android.Content.Intent(this, typeof(UserListActivity));
                intent.PutExtra("User", JsonConvert.SerializeObject(_user));
                intent.PutExtra("Type", JsonConvert.SerializeObject("following"));
                StartActivity(intent);
            };
            
            _mToolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            // This has to run before the toolbar title is set and before SetupViewPager, because
            // both read _user.
            _user = JsonConvert.DeserializeObject<User>(Intent.GetStringExtra("User"));

            _mToolbar.Title = _user.Username;

            SetSupportActionBar(_mToolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            
            SetupViewPager();

            // Initialize is called on the shared analytics instance before TrackAppPage records
            // the page.
            Services.GaService.GetGaInstance().Initialize(this);
            
            Services.GaService.GetGaInstance().TrackAppPage("user~" + _user.Id);
        }

        public void SetupViewPager()
        {
            // The titles are in the same order as _fragments, so tab 0 is outfits and tab 1 is
            // favorites.
            _titles = Android.Runtime.CharSequence.ArrayFromStringArray(new[] { "OUTFITS", "FAVORITES" });
            _outfits = new OutfitsFragment(_user);
            _favorites = new FavoritesFragment(_user);

            _fragments = new Fragment[]
            {
                _outfits,
                _favorites
            };

            if (Constants.OsApi.Profile != null)
            {
                // Sets the starting label. It is "UNFOLLOW" when the signed-in profile's Following
                // list already has a user with this Id, and "FOLLOW" otherwise. With no profile
                // the layout's own text stays.
                _followBtn.Text = Constants.OsApi.Profile.Following.Find((x) => x.Id == _user.Id) != null ? "UNFOLLOW" : "FOLLOW";
            }

            _followBtn.Click += async (sender, args) =>
            {
                if (Constants.OsApi?.Profile == null)
                {
                    StartActivity(new Android.Content.Intent(this, typeof(LoginActivity)));
                    return;
                };

                // The boolean from Util.Follow sets both the selected state and the label: true
                // gives "UNFOLLOW" and false gives "FOLLOW".
                var decision = await Util.Follow(_user);

                _followBtn.Selected = decision;

                _followBtn.Text = decision ? "UNFOLLOW" : "FOLLOW";
            };

            _btnGroup.WeightSum = 2;

            _viewPager.Adapter = new TabsFragmentPagerAdapter(this.SupportFragmentManager, _fragments, _titles);

            // Creates one tab for each adapter page, with titles taken from _titles.
            _tabLayout.SetupWithViewPager(_viewPager);
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // The toolbar's up arrow arrives as Android.Resource.Id.Home and is handled the same
            // as the back key.
            if (item.ItemId == Android.Resource.Id.Home)
                OnBackPressed();

            return base.OnOptionsItemSelected(item);
        }
    }
}
