// Stand-in for the Android support libraries (v4 fragments, pager, drawer, content; v7 app compat, toolbar, recycler; design tabs).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        internal bool Created;
        internal string Tag;

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public FragmentManager FragmentManager { get; internal set; }
        public Bundle Arguments { get; set; }
        internal View View;

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnDestroyView() { }
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { SupportFragmentManager = new FragmentManager(this); }
        public FragmentManager SupportFragmentManager { get; }

        /// <summary>
        /// Each fragment writes into a new bundle that is then dropped, so outState gets no
        /// fragment state and Attach always hands fragments null, unlike the support library, which
        /// saves fragment state in outState and restores it on re-creation.
        /// </summary>
        protected internal override void OnSaveInstanceState(Bundle outState)
        {
            foreach (var f in SupportFragmentManager.Active.ToList())
                f.OnSaveInstanceState(new Bundle());
        }

        protected internal override void OnDestroy()
        {
            foreach (var f in SupportFragmentManager.Active.ToList())
                SupportFragmentManager.Detach(f);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity Host;
        internal readonly Dictionary<string, Fragment> Tagged = new Dictionary<string, Fragment>();
        internal readonly List<Fragment> Active = new List<Fragment>();

        internal FragmentManager(FragmentActivity host) { Host = host; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => tag != null && Tagged.TryGetValue(tag, out var f) ? f : null;

        // The fragment's lifecycle up to a view in its container, as the phone runs it.
        internal View Attach(Fragment f, ViewGroup container)
        {
            f.Activity = Host;
            f.FragmentManager = this;
            Active.Add(f);
            if (!f.Created)
            {
                f.Created = true;
                f.OnCreate(null);
            }
            f.View = f.OnCreateView(LayoutInflater.From(Host), container, null);
            if (f.View != null)
                f.OnViewCreated(f.View, null);
            f.OnActivityCreated(null);
            return f.View;
        }

        internal void Detach(Fragment f)
        {
            if (f.View != null)
                f.OnDestroyView();
            f.View?.Host?.RemoveView(f.View);
            f.View = null;
            Active.Remove(f);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly List<Fragment> _removed = new List<Fragment>();
        internal readonly FragmentManager Manager;
        internal FragmentTransaction(FragmentManager manager) { Manager = manager; }

        public FragmentTransaction Remove(Fragment fragment) { _removed.Add(fragment); return this; }
        /// <summary>
        /// The name is ignored and no back stack is kept, so Back does not undo the transaction as
        /// it does in the support library.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) => this;

        /// <summary>
        /// Runs at once rather than being scheduled as the library's commit is, and acts only on
        /// removed DialogFragments by dismissing them; other removed fragments stay attached.
        /// </summary>
        internal void Commit()
        {
            foreach (var f in _removed)
                (f as DialogFragment)?.Dismiss();
        }
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public void Show(FragmentTransaction transaction, string tag)
        {
            transaction.Commit();
            var fm = transaction.Manager;
            Tag = tag;
            if (tag != null)
                fm.Tagged[tag] = this;
            Dialog = new Dialog(fm.Host) { Owner = this };
            Dialog.Content = fm.Attach(this, null);
            Dialog.Show();
        }

        public void Dismiss() => Dialog?.Dismiss();

        internal void Dismissed()
        {
            if (Tag != null && FragmentManager.FindFragmentByTag(Tag) == this)
                FragmentManager.Tagged.Remove(Tag);
            FragmentManager.Detach(this);
        }
    }

    public abstract class FragmentPagerAdapter : V4.View.PagerAdapter
    {
        readonly FragmentManager _fm;
        protected FragmentPagerAdapter(FragmentManager fm) { _fm = fm; }

        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) => position;

        // As on the phone: a fragment already made for this pager and position is attached again.
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var tag = $"android:switcher:{container.Id}:{GetItemId(position)}";
            var f = _fm.FindFragmentByTag(tag);
            if (f == null)
                _fm.Tagged[tag] = f = GetItem(position);
            var view = _fm.Attach(f, container);
            if (view != null)
                container.AddView(view);
            return f;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => _fm.Detach((Fragment)@object);
        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    public class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();

            public Builder(Context context, string channelId) { _n.Channel = channelId; }

            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            /// <summary>
            /// The icon is ignored, unlike the library, which sets it as the notification's large
            /// icon.
            /// </summary>
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            /// <summary>
            /// Returns the same Notification on every call, while the library builds a new one each
            /// time.
            /// </summary>
            public Notification Build() => _n;

            /// <summary>
            /// The icon id is not kept on the notification, unlike the library, which sets it as
            /// the small icon.
            /// </summary>
            public Builder SetSmallIcon(int icon)
            {
                AppRes.File("drawable", icon);
                return this;
            }
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => AppRes.Color(id);
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Device.ContentUri(authority, file.AbsolutePath);
    }
}

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1, PositionNone = -2;
        internal readonly List<ViewPager> Pagers = new List<ViewPager>();

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new NotSupportedException("Required method destroyItem was not overridden");
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        public void NotifyDataSetChanged()
        {
            foreach (var p in Pagers.ToList())
                p.DataSetChanged();
        }
    }

    public class ViewPager : ViewGroup
    {
        sealed class Page { public int Pos; public Java.Lang.Object Obj; }
        readonly List<Page> _pages = new List<Page>();
        readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        PagerAdapter _adapter;
        int _current, _limit = 1;
        bool _laidOut, _changed;

        public ViewPager(Context context, IAttributeSet attrs) : base(context) { }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public int CurrentItem => _current;

        public int OffscreenPageLimit
        {
            get => _limit;
            set { _limit = Math.Max(1, value); if (_laidOut) Populate(); }
        }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    foreach (var p in _pages)
                        _adapter.DestroyItem(this, p.Pos, p.Obj);
                    _pages.Clear();
                    _adapter.Pagers.Remove(this);
                }
                _adapter = value;
                _current = 0;
                value?.Pagers.Add(this);
                if (_laidOut)
                    Populate();
                else
                    RequestLayout();
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        /// <summary>
        /// smoothScroll is ignored and listeners only get OnPageSelected, never OnPageScrolled or
        /// OnPageScrollStateChanged, which the support library's pager also sends while it moves.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count <= 0)
                return;
            item = Math.Clamp(item, 0, _adapter.Count - 1);
            var changed = item != _current;
            _current = item;
            if (_laidOut)
                Populate();
            if (changed)
                foreach (var l in _listeners.ToList())
                    l.OnPageSelected(item);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            SetCurrentItem(_current + e.Step, true);
            return true;
        }

        internal void DataSetChanged()
        {
            _changed = true;
            if (_laidOut)
                Populate();
        }

        internal override void OnLayout()
        {
            _laidOut = true;
            Populate();
        }

        // Keeps the pages within the offscreen limit of the current one, as the phone's pager does.
        void Populate()
        {
            if (_adapter == null)
                return;
            var n = _adapter.Count;
            if (_changed)
            {
                _changed = false;
                foreach (var p in _pages.ToList())
                {
                    var pos = _adapter.GetItemPosition(p.Obj);
                    if (pos == PagerAdapter.PositionNone)
                        Destroy(p);
                    else if (pos >= 0)
                        p.Pos = pos;
                }
            }
            _current = Math.Clamp(_current, 0, Math.Max(0, n - 1));
            foreach (var p in _pages.Where(p => Math.Abs(p.Pos - _current) > _limit || p.Pos >= n).ToList())
                Destroy(p);
            for (var pos = Math.Max(0, _current - _limit); pos <= Math.Min(n - 1, _current + _limit); pos++)
                if (!_pages.Any(p => p.Pos == pos))
                    _pages.Add(new Page { Pos = pos, Obj = _adapter.InstantiateItem(this, pos) });
        }

        void Destroy(Page p)
        {
            _pages.Remove(p);
            _adapter.DestroyItem(this, p.Pos, p.Obj);
        }

        internal View PageView(int pos)
        {
            var page = _pages.FirstOrDefault(p => p.Pos == pos);
            return page == null ? null : Children.FirstOrDefault(v => _adapter.IsViewFromObject(v, page.Obj));
        }

        internal override IEnumerable<View> Shown => PageView(_current) is View v ? new[] { v } : Enumerable.Empty<View>();
        internal override string Describe() => _adapter == null ? null : $"page {_current}/{_adapter.Count}";
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    public class DrawerLayout : ViewGroup
    {
        readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();
        internal readonly List<View> Open = new List<View>();

        public DrawerLayout(Context context) : base(context) { }

        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
        }

        public void AddDrawerListener(IDrawerListener listener) => _listeners.Add(listener);
        public bool IsDrawerOpen(int gravity) => Drawer(gravity) is View d && Open.Contains(d);

        /// <summary>
        /// Listeners get a single OnDrawerSlide at offset 1 and then OnDrawerOpened straight away,
        /// with no animation in between, unlike the support library's drawer; CloseDrawers does the
        /// same with offset 0.
        /// </summary>
        public void OpenDrawer(View drawerView)
        {
            if (drawerView.Host != this || drawerView.Gravity == null)
                throw new Java.Lang.IllegalArgumentException("View " + drawerView + " is not a sliding drawer");
            if (Open.Contains(drawerView))
                return;
            Open.Add(drawerView);
            foreach (var l in _listeners.ToList())
            {
                l.OnDrawerSlide(drawerView, 1);
                l.OnDrawerOpened(drawerView);
            }
        }

        public void CloseDrawers()
        {
            foreach (var d in Open.ToList())
            {
                Open.Remove(d);
                foreach (var l in _listeners.ToList())
                {
                    l.OnDrawerSlide(d, 0);
                    l.OnDrawerClosed(d);
                }
            }
        }

        // The drawer toggle's Home button: opens the start drawer, or closes it when open.
        internal void Toggle()
        {
            var d = Drawer((int)GravityFlags.Left);
            if (d == null)
                return;
            // On close this shuts every open drawer, unlike the library's toggle, which closes
            // only the start drawer.
            if (Open.Contains(d))
                CloseDrawers();
            else
                OpenDrawer(d);
        }

        View Drawer(int gravity) => Children.FirstOrDefault(c => c.Gravity != null && ((c.Gravity.Contains("right") || c.Gravity.Contains("end")) ? 5 : 3) == (gravity & 7));
        internal override IEnumerable<View> Shown => Children.Where(c => c.Gravity == null);
    }
}

namespace Android.Support.V7.App
{
    using Toolbar = Android.Support.V7.Widget.Toolbar;

    public class AppCompatActivity : V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar)
        {
            toolbar.Title ??= Device.Label(this);
            SupportActionBar = new ActionBar(toolbar);
        }

        internal override IMenu OptionsMenu => SupportActionBar?.Bar.Menu ?? base.OptionsMenu;
    }

    public class ActionBar : Java.Lang.Object
    {
        internal readonly Toolbar Bar;
        internal ActionBar(Toolbar bar) { Bar = bar; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => Bar.Home = showHomeAsUp;
        /// <summary>
        /// This call and the next have empty bodies, so the bar is not changed, unlike the
        /// library's ActionBar.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) => Bar.ShowTitle = showTitle;
        public void SetTitle(int resId) => Bar.Title = AppRes.String(resId);
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, V4.Widget.DrawerLayout.IDrawerListener
    {
        readonly V4.Widget.DrawerLayout _drawer;

        public ActionBarDrawerToggle(Android.App.Activity activity, V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _drawer = drawerLayout;
        }

        public virtual void OnDrawerOpened(Android.Views.View drawerView) { }
        public virtual void OnDrawerClosed(Android.Views.View drawerView) { }
        public virtual void OnDrawerSlide(Android.Views.View drawerView, float slideOffset) { }
        /// <summary>
        /// SyncState and OnConfigurationChanged have empty bodies, so no drawer indicator is drawn
        /// or updated, unlike the library's toggle.
        /// </summary>
        public void SyncState() { }
        public void OnConfigurationChanged(Configuration newConfig) { }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item?.ItemId != Android.Resource.Id.Home)
                return false;
            _drawer.Toggle();
            return true;
        }
    }
}

namespace Android.Support.V7.Widget
{
    using View = Android.Views.View;

    public class Toolbar : ViewGroup
    {
        internal bool Home, ShowTitle = true;

        public Toolbar(Context context) : base(context) { }

        public string Title { get; set; }
        public IMenu Menu { get; } = new Menu();

        internal override string Describe()
        {
            var items = ((Menu)Menu).Items.Where(i => i.Visible).Select(i => AppRes.Name(i.ItemId)).ToList();
            var parts = new[] { ShowTitle && Title != null ? $"\"{Title}\"" : null, Home ? "home" : null, items.Count > 0 ? "menu: " + string.Join(" ", items) : null };
            return string.Join(" ", parts.Where(p => p != null));
        }
    }

    public class RecyclerView : ViewGroup
    {
        // Items that fill the screen before any scroll.
        const int Screenful = 6;
        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        readonly List<OnScrollListener> _listeners = new List<OnScrollListener>();
        Adapter _adapter;
        LayoutManager _layout;
        int _scrolledTo;

        public RecyclerView(Context context) : base(context) { }

        public event EventHandler<ChildViewAttachedToWindowEventArgs> ChildViewAttachedToWindow;

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.Views.Remove(this);
            _adapter = adapter;
            adapter?.Views.Add(this);
            RemoveAllViews();
            _holders.Clear();
            _scrolledTo = 0;
            RequestLayout();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            _layout = layout;
            layout.View = this;
            RequestLayout();
        }

        /// <summary>
        /// The size is ignored and no item views are cached, unlike the library.
        /// </summary>
        public void SetItemViewCacheSize(int size) { }
        public void AddOnScrollListener(OnScrollListener listener) => _listeners.Add(listener);

        // Binds the items on the screen: a screenful, or all of them up to where it was scrolled.
        internal override void OnLayout()
        {
            if (_adapter == null || _layout == null)
                return;
            var n = Math.Min(_adapter.ItemCount, Math.Max(Screenful, _scrolledTo));
            while (_holders.Count > n)
            {
                RemoveView(_holders[^1].ItemView);
                _holders.RemoveAt(_holders.Count - 1);
            }
            for (var i = 0; i < n; i++)
            {
                var type = _adapter.GetItemViewType(i);
                var attach = i == _holders.Count || _holders[i].ItemViewType != type;
                if (attach)
                {
                    var h = _adapter.OnCreateViewHolder(this, type);
                    h.ItemViewType = type;
                    if (i < _holders.Count)
                    {
                        RemoveView(_holders[i].ItemView);
                        _holders[i] = h;
                    }
                    else
                        _holders.Add(h);
                }
                _holders[i].AdapterPosition = i;
                _adapter.OnBindViewHolder(_holders[i], i);
                if (attach)
                {
                    AddView(_holders[i].ItemView, i);
                    // The event args carry no view, unlike the library's, which hold the child
                    // that was attached.
                    ChildViewAttachedToWindow?.Invoke(this, new ChildViewAttachedToWindowEventArgs());
                }
            }
        }

        internal void ScrollToEnd()
        {
            _scrolledTo = _adapter?.ItemCount ?? 0;
            OnLayout();
            foreach (var l in _listeners.ToList())
                l.OnScrolled(this, 0, 100 * _scrolledTo);
        }

        internal override string Describe() => $"items {_adapter?.ItemCount ?? 0}";
        internal override string Label(View child) => $"[{_holders.FindIndex(h => h.ItemView == child)}]";

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;

            public void NotifyDataSetChanged()
            {
                foreach (var v in Views)
                    v.RequestLayout();
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int ItemViewType;
            internal readonly View ItemView;
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView View;
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }

        public class ChildViewAttachedToWindowEventArgs : EventArgs { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }

    public class StaggeredGridLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;
        readonly int _spans;

        /// <summary>
        /// The orientation is ignored; only the span count is kept.
        /// </summary>
        public StaggeredGridLayoutManager(int spanCount, int orientation) { _spans = spanCount; }

        // Per span, the last item on the screen; items go to the spans in turn.
        public int[] FindLastCompletelyVisibleItemPositions(int[] into)
        {
            into ??= new int[_spans];
            if (into.Length < _spans)
                throw new Java.Lang.IllegalArgumentException("Provided int[]'s size must be more than or equal to span count.");
            var n = View?.ChildCount ?? 0;
            for (var s = 0; s < _spans; s++)
                into[s] = n > s ? s + (n - 1 - s) / _spans * _spans : -1;
            return into;
        }
    }
}

namespace Android.Support.Design.Widget
{
    using ViewPager = Android.Support.V4.View.ViewPager;

    public class TabLayout : ViewGroup
    {
        ViewPager _pager;

        public TabLayout(Context context) : base(context) { }

        /// <summary>
        /// Only the pager is kept; the library also builds tabs from the adapter's titles and links
        /// tab and page selection through listeners.
        /// </summary>
        public void SetupWithViewPager(ViewPager viewPager) => _pager = viewPager;

        List<string> Titles => Enumerable.Range(0, _pager?.Adapter?.Count ?? 0).Select(i => _pager.Adapter.GetPageTitleFormatted(i)?.ToString()).ToList();

        internal override string Describe() =>
            Titles.Count == 0 ? null : string.Join(" | ", Titles.Select((t, i) => i == _pager.CurrentItem ? $"[{t}]" : t));

        internal override IEnumerable<(string, Action)> Tabs => Titles.Select((t, i) => (t, (Action)(() => _pager.SetCurrentItem(i, true))));
    }

    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
    }
}
