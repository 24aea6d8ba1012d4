// Stand-in for Android.Views and Android.Widget: views, layouts, the inflater, options menus, toasts, the expandable list and adapters.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Left = 3 }

    public class MotionEvent : Java.Lang.Object
    {
        internal int Step;
    }

    public class View : Java.Lang.Object
    {
        ViewStates _visibility;
        internal ViewGroup Host;
        internal string Gravity;
        internal bool NeedsLayout = true;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Selected { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public event EventHandler Click;

        public ViewStates Visibility
        {
            get => _visibility;
            set { _visibility = value; Device.RequestLayout(); }
        }

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        internal void RequestLayout()
        {
            NeedsLayout = true;
            Device.RequestLayout();
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        internal virtual bool Clickable => Click != null;
        internal virtual View Find(int id) => Id == id ? this : null;
        internal virtual IEnumerable<View> Kids => Enumerable.Empty<View>();
        internal virtual IEnumerable<View> Shown => Kids;
        internal virtual IEnumerable<(string Name, Action Tap)> Tabs => Enumerable.Empty<(string, Action)>();
        internal virtual string Describe() => null;
        internal virtual string Label(View child) => null;
        internal virtual bool TapChild(View child) => false;
        internal virtual void OnLayout() { }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => Children.Count;
        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, int index, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child, index);
        }

        public void AddView(View child, int index)
        {
            if (child.Host != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            Children.Insert(index < 0 ? Children.Count : index, child);
            child.Host = this;
            Device.RequestLayout();
        }

        public void RemoveView(View view)
        {
            // Unlike Android's removeView, this stub does not request a new layout after removing
            // the child.
            if (view != null && Children.Remove(view))
                view.Host = null;
        }

        public void RemoveAllViews()
        {
            foreach (var c in Children)
                c.Host = null;
            Children.Clear();
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        internal override View Find(int id) => base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
        internal override IEnumerable<View> Kids => Children;

        public class LayoutParams : Java.Lang.Object
        {
            public const int WrapContent = -2;
            /// <summary>
            /// Width and height are discarded in this stub, unlike Android, whose
            /// ViewGroup.LayoutParams stores them in its width and height fields.
            /// </summary>
            public LayoutParams(int width, int height) { }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context _context;
        LayoutInflater(Context context) { _context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = AppRes.Inflate(_context, resource);
            // With a root but attachToRoot false, this stub returns the view untouched, whereas
            // Android still uses the root to give the inflated view its layout parameters.
            if (root == null || !attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetVisible(bool visible);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal string Title;
        internal bool Visible = true;
        public int ItemId { get; internal set; }
        public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
    }

    sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu) => ((Menu)menu).Items.AddRange(AppRes.Menu(menuRes));
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        internal override string Describe() => string.IsNullOrEmpty(Text) ? null : "\"" + Text.Replace('\n', ' ') + "\"";
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        internal override bool Clickable => true;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        internal override bool Clickable => true;
    }

    public class CompoundButton : Button
    {
        bool _checked;
        public CompoundButton(Context context) : base(context) { }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                if (value && this is RadioButton && Host is RadioGroup g)
                    foreach (var r in g.Children.OfType<RadioButton>().Where(r => r != this))
                        r.Checked = false;
            }
        }

        public override bool PerformClick()
        {
            if (!(this is RadioButton) || !Checked)
                Checked = !Checked;
            return base.PerformClick();
        }

        internal override string Describe() => (base.Describe() + (Checked ? " [x]" : " [ ]")).Trim();
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        internal string Url;
        public ImageView(Context context) : base(context) { }
        internal override string Describe() => Url;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        internal override bool Clickable => true;
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public float WeightSum { get; set; }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
    }

    public enum LayoutRules { CenterInParent = 13 }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// The rule is dropped in this stub, while Android's RelativeLayout.LayoutParams
            /// records it and applies it when positioning the child.
            /// </summary>
            public void AddRule(LayoutRules verb) { }
        }
    }

    public enum ToastLength { Short, Long }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;
        Toast(string text) { _text = text; }
        /// <summary>
        /// The context and duration are ignored here; Android keeps the duration and shows the
        /// toast for a short or long time accordingly.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Device.Toast(_text);
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        public interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }
    }

    public class ArrayAdapter : Java.Lang.Object
    {
        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId)
        {
            // The array is read but its items are not kept, so the returned adapter holds nothing,
            // unlike Android, which fills the adapter with the array's text and uses the given
            // layout for its item views.
            AppRes.Array(textArrayResId);
            return new ArrayAdapter();
        }

        /// <summary>
        /// This stub ignores the resource, while Android uses it as the layout for drop-down item
        /// views.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object
    {
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public class ExpandableListView : AdapterView
    {
        BaseExpandableListAdapter _adapter;
        readonly HashSet<int> _open = new HashSet<int>();
        readonly Dictionary<View, (int G, int C)> _at = new Dictionary<View, (int, int)>();

        public ExpandableListView(Context context) : base(context) { }

        public event EventHandler<GroupExpandEventArgs> GroupExpand;
        public event EventHandler<ChildClickEventArgs> ChildClick;

        public void SetAdapter(BaseExpandableListAdapter adapter)
        {
            _adapter = adapter;
            RequestLayout();
        }

        public bool CollapseGroup(int groupPos)
        {
            if (!_open.Remove(groupPos))
                return false;
            RequestLayout();
            return true;
        }

        /// <summary>
        /// ExpandGroup is private in this stub, whereas Android exposes it publicly, so here a
        /// group opens only by tapping its header view.
        /// </summary>
        bool ExpandGroup(int groupPos)
        {
            if (!_open.Add(groupPos))
                return false;
            GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPos));
            RequestLayout();
            return true;
        }

        internal override void OnLayout()
        {
            RemoveAllViews();
            _at.Clear();
            for (int g = 0; g < (_adapter?.GroupCount ?? 0); g++)
            {
                Add(_adapter.GetGroupView(g, _open.Contains(g), null, this), g, -1);
                for (int c = 0, n = _open.Contains(g) ? _adapter.GetChildrenCount(g) : 0; c < n; c++)
                    Add(_adapter.GetChildView(g, c, c == n - 1, null, this), g, c);
            }
        }

        void Add(View view, int g, int c)
        {
            _at[view] = (g, c);
            AddView(view);
        }

        internal override string Label(View child) =>
            _at.TryGetValue(child, out var p) ? p.C < 0 ? $"[{p.G}]" : $"[{p.G}.{p.C}]" : null;

        internal override bool TapChild(View child)
        {
            if (!_at.TryGetValue(child, out var p))
                return false;
            if (p.C < 0 && !CollapseGroup(p.G))
                ExpandGroup(p.G);
            else if (p.C >= 0 && _adapter.IsChildSelectable(p.G, p.C))
                ChildClick?.Invoke(this, new ChildClickEventArgs(p.G, p.C));
            return true;
        }

        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }
            public int GroupPosition { get; }
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(int groupPosition, int childPosition) { GroupPosition = groupPosition; ChildPosition = childPosition; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
        }
    }
}
