/*
 * Hosts the app's main screen: a bottom bar of five tabs (Profile, Discover, Create, Products,
 * Outfits), each with a matching page in a side drawer, plus the toolbar menu, crash reporting and
 * a connectivity warning. OnCreate builds two MainTabAdapter instances in the same tab order, one
 * for the content pager and one for the drawer pager. A tab click in OnTabSelected moves both
 * pagers to the same index, then updates the menu items and the toolbar title. Static fields hold
 * the current tab, the drawer and the pagers, so other code can reach them and the chosen tab
 * outlives a single activity instance. The file ends with the drawer toggle subclass and three
 * RecyclerView view holders.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using BottomNavigationBar;
using BottomNavigationBar.Listeners;
using FFImageLoading.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using BribeVia.Droid.Adapters;
using BribeVia.Droid.Fragments;
using BribeVia.Droid.Services;
using BribeVia.Repository;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.IO;
using Android.Views;
using Android.Widget;
using AndroidX.Work;
using Java.Lang;
using Plugin.Connectivity.Abstractions;
using DrawerLayout = Android.Support.V4.Widget.DrawerLayout;
using Object = Java.Lang.Object;
using Timer = System.Timers.Timer;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace BribeVia.Droid
{
    [Activity(Label = "BribeVia", Icon = "@drawable/ic_launcher", Theme = "@style/Base.Theme.BribeVia",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : AppActivity, IOnTabClickListener, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Filled from the "Outfit" JSON intent extra in OnCreate and left here for other code to
        /// read; this file only logs its Id.
        /// </summary>
        public static Outfit OutfitToLoad;

        /// <summary>
        /// Static read access to the profile tab, which is replaced each time a MainActivity is
        /// constructed.
        /// </summary>
        public static Fragments.MainProfileFragment Profile => _profileTab;

        /// <summary>
        /// Log file source; its contents are attached to crash reports when a current log file
        /// exists at startup.
        /// </summary>
        private readonly ILogService _logService = new LogService();

        /// <summary>
        /// Static, so the last chosen tab carries over into the next MainActivity instance; OnStart
        /// moves the pager to it.
        /// </summary>
        public static TabsEnum CurrentTab = TabsEnum.Create;
        /// <summary>
        /// Cleared after the first OnTabSelected call, which then cannot overwrite CurrentTab.
        /// </summary>
        private bool _firstTabSelect = true;
        public static DrawerLayout DrawerLayout;
        public static NonSwipeableViewPager LeftDrawer;

        public const string PrefsName = "MyPrefsFile";
        public static AppTabViewPager TabViewPager;

        private static Fragments.MainProfileFragment _profileTab;
        private readonly DiscoverFragment _discoverTab;

        private BottomBar _bottomBar;
        private readonly CreateFragment _createTab;

        public static long TimeSinceOpened;

        private Toolbar _toolbar;
        private MyActionBarDrawerToggle _drawerToggle;

        private readonly ProfileLeftDrawerFragment _profileLeftDrawerFragment;
        private readonly ProfileLeftDrawerFragment _discoverLeftDrawerFragment;
        private CreateLeftDrawerFragment _createLeftDrawerFragment;
        private ProductsLeftDrawerFragment _productsLeftDrawerFragment;
        private readonly ProductsFragment _productsTab;
        private static OutfitsFragment _outfitsTab;
        private readonly OutfitsLeftDrawerFragment _outfitsLeftDrawerFragment;

        private MainTabAdapter _bottomMainTabAdapter;
        private IMenuItem _sortMenuItem;
        private IMenuItem _saveMenuItem;
        private MainTabAdapter _mainTabsAdapter;
        private ConnectivityChangedEventHandler _connectivityChanged;

        /// <summary>
        /// Reads the adapter's count, so it works only after OnCreate has assigned
        /// _bottomMainTabAdapter; with all five tabs added it is 5.
        /// </summary>
        private int TotalTabs => _bottomMainTabAdapter.Count;

        public MainActivity()
        {
            // Records the open time at construction; OnCreate records it again, so the later call
            // wins.
            SetOpenTime();
            _profileTab = new MainProfileFragment();
            _discoverTab = new DiscoverFragment();
            _createTab = new CreateFragment();
            _productsTab = new ProductsFragment();
            // Stored in static fields so the static RefreshOutfitsData can reach the newest
            // instance.
            _outfitsTab = new OutfitsFragment();
            _profileLeftDrawerFragment = new ProfileLeftDrawerFragment();
            _discoverLeftDrawerFragment = new ProfileLeftDrawerFragment();
            // The static DrawerLayout is only assigned in OnCreate. At this point it is still null
            // on first launch, or it holds a previous instance's layout. OnCreate therefore
            // rebuilds these two fragments once the real layout is found.
            _createLeftDrawerFragment = new CreateLeftDrawerFragment(DrawerLayout);
            _productsLeftDrawerFragment = new ProductsLeftDrawerFragment(DrawerLayout);
            _outfitsLeftDrawerFragment = new OutfitsLeftDrawerFragment();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            AppCenter.Start("YOUR_APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));

            // The attachment callback is registered only when a current log file already exists.
            // The logs are read when a report is built, not at this point.
            if (System.IO.File.Exists(_logService.GetCurrentLogPath()))
            {
                Crashes.GetErrorAttachments = (report) =>
                {
                    var logs = _logService.GetLogs();
                    ErrorAttachmentLog log = ErrorAttachmentLog.AttachmentWithText(logs, "log.txt");
                    return new[] { log };
                };
            }

            SetOpenTime();

            // Logs each extra as a string; GetString is applied to every key, whatever type the
            // extra holds.
            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    var value = Intent.Extras.GetString(key);
                    Log.Debug($"Key: {key} Value: {value}");
                }
            }

            var view = LayoutInflater.From(this).Inflate(Resource.Layout.main_activity, null);
            SetContentView(view);

            if (Intent.GetStringExtra("Outfit") != null)
            {
                OutfitToLoad = JsonConvert.DeserializeObject<Outfit>(Intent.GetStringExtra("Outfit"));
                Log.Info($"Outfit id to be loaded:{OutfitToLoad.Id}");
            }

            // The tab arrives as JSON text and is deserialized into TabsEnum; it sets the static
            // CurrentTab that OnStart applies.
            if (Intent.GetStringExtra("tab") != null)
            {
                CurrentTab = JsonConvert.DeserializeObject<TabsEnum>(Intent.GetStringExtra("tab"));
            }

            // Initialized before any page tracking, including the "main" page tracked at the end
            // of OnCreate.
            GaService.GetGaInstance().Initialize(this);

            // The order added here is the page index. Both pagers and the TabsEnum casts rely on
            // it, e.g. Create is page 2.
            _bottomMainTabAdapter = new MainTabAdapter(SupportFragmentManager);
            _bottomMainTabAdapter.AddFragment(_profileTab, "Profile");
            _bottomMainTabAdapter.AddFragment(_discoverTab, "Discover");
            _bottomMainTabAdapter.AddFragment(_createTab, "Create");
            _bottomMainTabAdapter.AddFragment(_productsTab, "Products");
            _bottomMainTabAdapter.AddFragment(_outfitsTab, "Outfits");

            DrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

            // Recreated so these drawer pages hold this instance's DrawerLayout rather than the
            // value seen in the constructor.
            _createLeftDrawerFragment = new CreateLeftDrawerFragment(DrawerLayout);
            _productsLeftDrawerFragment = new ProductsLeftDrawerFragment(DrawerLayout);

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            LeftDrawer = FindViewById<NonSwipeableViewPager>(Resource.Id.left_drawer);

            TabViewPager = FindViewById<AppTabViewPager>(Resource.Id.view_pager);

            // Both setups read TotalTabs, so they must run after the bottom adapter is filled
            // above.
            SetUpLeftDrawerViewPager(LeftDrawer);
            SetUpViewPager(TabViewPager);

            // Attach receives the saved bundle, so the bottom bar can restore the state it wrote
            // in OnSaveInstanceState.
            _bottomBar = BottomBar.Attach(this, bundle);

            _bottomBar.SetTextAppearance(Resource.Style.BottomBarSelectd);
            _bottomBar.UseFixedMode();
            _bottomBar.UseDarkTheme();

            _bottomBar.SetActiveTabColor(new Color(ContextCompat.GetColor(this, Resource.Color.tab_selected_color)));

            _bottomBar.SetItems(Resource.Menu.bottom_navigation);
            _bottomBar.SetOnTabClickListener(this);

            // Hands the bottom bar to the content pager's page-change listener.
            TabViewPager.AddOnPageChangeListener(new ViewPageListenerForActionBar(_bottomBar));

            // MyActionBarDrawerToggle reacts only to drawers whose Tag is 0, so the toolbar icon
            // follows this drawer.
            LeftDrawer.Tag = 0;

            SetSupportActionBar(_toolbar);

            _drawerToggle = new MyActionBarDrawerToggle(
                this,
                DrawerLayout,
                Resource.String.openDrawer,
                Resource.String.closeDrawer
            );

            DrawerLayout.AddDrawerListener(_drawerToggle);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            // Aligns the toolbar icon with the drawer's current open or closed state; OnPostCreate
            // repeats this after state restore.
            _drawerToggle.SyncState();

            // A periodic job repeating every NotificationsWorker.ReminderInterval minutes. It is
            // enqueued under a unique name, so a later OnCreate keeps the one already queued.
            var notificationsRequest = PeriodicWorkRequest.Builder.From<NotificationsWorker>(TimeSpan.FromMinutes(NotificationsWorker.ReminderInterval)).Build();

            WorkManager.Instance.EnqueueUniquePeriodicWork("notifications", ExistingPeriodicWorkPolicy.Keep, notificationsRequest);

            SetupCheckInternet();

            GaService.GetGaInstance().TrackAppPage("main");
        }

        private void SetupCheckInternet()
        {
            Log.Info("SetupCheckInternet");
            // Shared by the local function and the timer handler; a non-null toast means a warning
            // is pending.
            Toast toast = null;
            Timer checkForInternetTimer = new Timer();
            // Runs on each timer tick and shows the latest warning toast, if any, again.
            checkForInternetTimer.Elapsed += delegate
            {
                toast?.Show();
            };

            // Each weak-connection call creates a new toast for the timer to show. The timer stays
            // running until a later call finds the internet back and a toast exists. Then it
            // stops, the toast is dropped, and the activity restarts if no products were loaded.
            void SetupToast()
            {
                if (Util.DoIHaveInternet())
                {
                    if (toast != null)
                    {
                        toast.Dispose();
                        toast = null;
                        checkForInternetTimer.Stop();

                        if (ProductsFragment.ProductItemLoader.ProductItems.Count == 0)
                        {
                            StartActivity(new Intent(Android.App.Application.Context, typeof(MainActivity)));
                            Finish();
                        }
                    }
                }
                else
                {
                    toast = Toast.MakeText(this, "Your internet connection seems weak. The app might not function properly.", ToastLength.Long);
                    // 1 * 1000 ms, so the warning toast is shown again about once a second until
                    // the timer stops.
                    checkForInternetTimer.Interval = 1 * 1000;
                    checkForInternetTimer.Enabled = true;
                }
            }

            // At start the check runs only when offline; when online, nothing happens until a
            // connectivity change.
            if (!Util.DoIHaveInternet())
            {
                SetupToast();
            }

            // Connectivity changes re-run the check in both directions. On loss it starts warning,
            // and on recovery it stops the timer. OnDestroy takes the handler off again.
            _connectivityChanged = delegate (object sender, ConnectivityChangedEventArgs args)
            {
                SetupToast();
            };
            CrossConnectivity.Current.ConnectivityChanged += _connectivityChanged;
        }

        protected override void OnDestroy()
        {
            // The connectivity source is process-wide, so the handler must be removed or it keeps
            // calling into a finished activity.
            CrossConnectivity.Current.ConnectivityChanged -= _connectivityChanged;
            base.OnDestroy();
        }

        private void SetOpenTime()
        {
            Log.Info("SetOpenTime");
            // Stores the current wall-clock time in milliseconds since the Unix epoch, not a
            // duration.
            TimeSinceOpened = JavaSystem.CurrentTimeMillis();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Log.Info($"New intent: {intent}");
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Applies the tab from the intent or from an earlier instance each time the activity
            // becomes visible.
            TabViewPager?.SetCurrentItem((int)CurrentTab, false);
        }

        private void SetUpViewPager(ViewPager viewPager)
        {
            // Keeps all five pages alive while switching tabs, so each fragment keeps its state.
            viewPager.OffscreenPageLimit = TotalTabs;
            viewPager.Adapter = _bottomMainTabAdapter;
        }

        /// <summary>
        /// Builds the drawer pager with one page per tab, in the same order as the content pager.
        /// </summary>
        private void SetUpLeftDrawerViewPager(ViewPager viewPager)
        {
            viewPager.OffscreenPageLimit = TotalTabs;
            _mainTabsAdapter = new MainTabAdapter(SupportFragmentManager);
            _mainTabsAdapter.AddFragment(_profileLeftDrawerFragment, "Profile");
            _mainTabsAdapter.AddFragment(_discoverLeftDrawerFragment, "Discover");
            _mainTabsAdapter.AddFragment(_createLeftDrawerFragment, "Create");
            _mainTabsAdapter.AddFragment(_productsLeftDrawerFragment, "Products");
            _mainTabsAdapter.AddFragment(_outfitsLeftDrawerFragment, "Outfits");

            viewPager.Adapter = _mainTabsAdapter;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            Log.Info("On save instance state");

            // Records whether the left drawer is open as the string "Opened" or "Closed" under
            // "DrawerState".
            if (DrawerLayout.IsDrawerOpen((int)GravityFlags.Left))
                outState.PutString("DrawerState", "Opened");
            else
                outState.PutString("DrawerState", "Closed");

            base.OnSaveInstanceState(outState);

            // Written after the base call, into the same bundle that BottomBar.Attach reads in
            // OnCreate.
            _bottomBar.OnSaveInstanceState(outState);
        }

        public void OnTabSelected(int position)
        {
            // Casts the bar position straight to TabsEnum, so the enum values must match the
            // adapter order.
            TabsEnum currentTab = (TabsEnum)position;
            Log.Info($"{currentTab} selected");

            // The first selection does not overwrite CurrentTab, so the tab from the intent or
            // from a previous instance survives. OnStart then moves the pager to it.
            if (!_firstTabSelect)
            {
                CurrentTab = currentTab;
            }

            TabViewPager.SetCurrentItem((int)currentTab, false);
            _firstTabSelect = false;

            SetDrawers(currentTab);

            // The menu items stay null until OnCreateOptionsMenu runs. Any selection before that
            // leaves them at their defaults: sort hidden, save shown.
            if (_sortMenuItem != null)
            {
                if (currentTab == TabsEnum.Products)
                {
                    _sortMenuItem.SetVisible(true);
                }
                else
                {
                    _sortMenuItem.SetVisible(false);
                }
            }

            if (_saveMenuItem != null)
            {
                if (currentTab == TabsEnum.Create)
                {
                    _saveMenuItem.SetVisible(true);
                }
                else
                {
                    _saveMenuItem.SetVisible(false);
                }
            }

            // Each tab sets its own title and logs a page view; a position outside the five cases
            // changes neither.
            if (SupportActionBar != null)
            {
                switch (currentTab)
                {
                    case TabsEnum.Profile:
                        SupportActionBar.SetTitle(Resource.String.app_name_short);
                        GaService.GetGaInstance().TrackAppPage("profile");
                        break;
                    case TabsEnum.Discover:
                        SupportActionBar.SetTitle(Resource.String.discover_title);
                        GaService.GetGaInstance().TrackAppPage("discover");
                        break;
                    case TabsEnum.Create:
                        SupportActionBar.SetTitle(Resource.String.create_title);
                        GaService.GetGaInstance().TrackAppPage("create");
                        break;
                    case TabsEnum.Products:
                        SupportActionBar.SetTitle(Resource.String.products_title);
                        GaService.GetGaInstance().TrackAppPage("products");
                        break;
                    case TabsEnum.Outfits:
                        SupportActionBar.SetTitle(Resource.String.outfits_title);
                        GaService.GetGaInstance().TrackAppPage("outfits");
                        break;
                }
            }
        }


        public void OnTabReSelected(int position)
        {
            Log.Info("OnTabReSelected");
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Log.Info("OnOptionsItemSelected");
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // The home button opens or closes the drawer through the toggle.
                    _drawerToggle.OnOptionsItemSelected(item);
                    return true;
                case Resource.Id.miOutfitsSort:
                    // The old "dialog" fragment is removed in the same transaction, so at most one
                    // sort dialog is tagged "dialog". The back stack entry lets Back undo it.
                    var ft = SupportFragmentManager.BeginTransaction();
                    var prev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }

                    ft.AddToBackStack(null);
                    var fragment = ProductsSortFragment.NewInstance(null);
                    fragment.Show(ft, "dialog");
                    return true;
                case Resource.Id.miOutfitsSave:
                    // A null profile means no one is logged in. The ShareActivity launch is then
                    // stored on LoginActivity as its success callback instead of being started
                    // directly.
                    if (Constants.OsApi.Profile == null)
                    {
                        LoginActivity.OnSuccessHandler = () =>
                        {
                            StartActivity(new Intent(this, typeof(ShareActivity)));
                        };
                        StartActivity(new Intent(this, typeof(LoginActivity)));
                    }
                    else
                    {
                        Intent intent = new Intent(this, typeof(ShareActivity));
                        StartActivity(intent);
                    }

                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        private void SetDrawers(TabsEnum position)
        {
            Log.Info("SetDrawers");
            // The drawer pager is not swipeable, so it changes pages only here, staying on the
            // page that matches the tab.
            LeftDrawer.SetCurrentItem((int)position, false);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            Log.Info("OnCreateOptionsMenu");
            MenuInflater.Inflate(Resource.Menu.outfits, menu);
            // The start matches the default Create tab: sort is hidden and save is shown.
            // OnTabSelected toggles them afterwards.
            _sortMenuItem = _toolbar.Menu.FindItem(Resource.Id.miOutfitsSort).SetVisible(false);
            _saveMenuItem = _toolbar.Menu.FindItem(Resource.Id.miOutfitsSave).SetVisible(true);

            return base.OnCreateOptionsMenu(menu);
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // Sync the toggle state after onRestoreInstanceState has occurred.
            _drawerToggle.SyncState();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Forwarded so the toggle can update its icon after a configuration change.
            _drawerToggle.OnConfigurationChanged(newConfig);
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            Log.Info("OnItemClick");
            System.Console.WriteLine("item " + position.ToString());
        }

        /// <summary>
        /// Static so other screens can refresh both outfit lists; the null checks cover the case
        /// where no activity or profile list exists yet.
        /// </summary>
        public static void RefreshOutfitsData()
        {
            _outfitsTab?.RefreshData();
             _profileTab?.Outfits?.RefreshData();
        }

        public static void CloseDrawers()
        {
            DrawerLayout?.CloseDrawers();
        }
    }

    /// <summary>
    /// ActionBarDrawerToggle that forwards drawer events only for drawer views tagged 0. Other
    /// drawers open and close without moving the toolbar icon.
    /// </summary>
    public class MyActionBarDrawerToggle : Android.Support.V7.App.ActionBarDrawerToggle
    {
        private Android.Support.V7.App.AppCompatActivity _mHostActivity;
        private int _mOpenedResource;
        private int _mClosedResource;

        public MyActionBarDrawerToggle(Android.Support.V7.App.AppCompatActivity host, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openedResource, int closedResource) :
            base(host, drawerLayout, openedResource, closedResource)
        {
            _mHostActivity = host;
            _mOpenedResource = openedResource;
            _mClosedResource = closedResource;
        }

        public override void OnDrawerOpened(View drawerView)
        {
            // Tag holds a Java object, and the cast turns it back into an int; MainActivity sets
            // the left drawer's Tag to 0.
            if ((int)drawerView.Tag == 0)
            {
                base.OnDrawerOpened(drawerView);
            }
        }

        public override void OnDrawerClosed(View drawerView)
        {
            if ((int)drawerView.Tag == 0)
            {
                base.OnDrawerClosed(drawerView);
            }
        }

        public override void OnDrawerSlide(View drawerView, float slideOffset)
        {
            if ((int)drawerView.Tag == 0)
            {
                base.OnDrawerSlide(drawerView, slideOffset);
            }
        }
    }

    /// <summary>
    /// Holds the views of an outfit row. Only MainView is set by the constructor; the other
    /// properties stay null until the adapter assigns them.
    /// </summary>
    public class OutfitViewHolder : RecyclerView.ViewHolder
    {
        public View MainView { get; set; }
        public TextView Title { get; set; }
        public TextView Author { get; set; }
        public TextView Action { get; set; }
        public ImageViewAsync Image { get; set; }
        public ImageButton Favorite { get; set; }
        public OutfitViewHolder(View view) : base(view)
        {
            MainView = view;
        }
    }

    /// <summary>
    /// Product row holder; the constructor sets only MainView, and the adapter fills Title, Image
    /// and Favorite.
    /// </summary>
    public class ProductItemViewHolder : RecyclerView.ViewHolder
    {
        public View MainView { get; set; }
        public TextView Title { get; set; }
        public ImageViewAsync Image { get; set; }
        public ImageButton Favorite { get; set; }
        public ProductItemViewHolder(View view) : base(view)
        {
            MainView = view;
        }
    }

    /// <summary>
    /// Product row with a checkbox instead of a favorite button; as with the other holders, only
    /// MainView is set here.
    /// </summary>
    public class ProductItemCheckboxViewHolder : RecyclerView.ViewHolder
    {
        public View MainView { get; set; }
        public TextView Title { get; set; }
        public CheckBox Checkbox { get; set; }
        public ImageViewAsync Image { get; set; }
        public ProductItemCheckboxViewHolder(View view) : base(view)
        {
            MainView = view;
        }
    }
}
