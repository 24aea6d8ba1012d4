// Stand-in for the Android framework's app, content, OS, util, net and text types that the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android
{
    public static class Resource
    {
        public static class Id { public const int Home = 16908332; }
        public static class Layout { public const int SimpleSpinnerItem = 17367048, SimpleSpinnerDropDownItem = 17367049; }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
        public void PutString(string key, string value) => Map[key] = value;
        public string GetString(string key) => Map.TryGetValue(key, out var v) ? v as string : null;
        public ICollection<string> KeySet() => Map.Keys;
    }

    public enum BuildVersionCodes { O = 26, P = 28 }

    public static class Build
    {
        /// <summary>
        /// The level is fixed at P (28) in this stub, so version checks always take the P path;
        /// Android reports the device's own level.
        /// </summary>
        public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.P; }
    }

    public static class Environment
    {
        public static string DirectoryPictures => "Pictures";
    }

    public class OperationCanceledException : Java.Lang.RuntimeException { }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _s;
        internal Uri(string s) { _s = s; }
        public override string ToString() => _s;
    }
}

namespace Android.Text
{
    public static class TextUtils { }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object { }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, NewTask = 0x10000000 }

    public enum FileCreationMode { Private = 0 }

    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater", NotificationService = "notification";

        public virtual void StartActivity(Intent intent) => Device.StartActivity(intent, this);
        /// <summary>
        /// Only the layout inflater and notification services exist here, and any other name gives
        /// null; Android serves many more system services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) =>
            name == LayoutInflaterService ? LayoutInflater.From(this) : name == NotificationService ? App.NotificationManager.Instance : (Java.Lang.Object)null;
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Prefs.Get(name);
        public Resources Resources => Resources.Instance;
        public Context ApplicationContext => App.Application.Context;
        public Java.IO.File FilesDir => Dir("files");
        /// <summary>
        /// The directory is always created and returned here; Android can return null when external
        /// storage is not available.
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type) => Dir(Path.Combine("external", type ?? ""));

        static Java.IO.File Dir(string sub)
        {
            var path = Path.Combine(Device.Folder, sub);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    public class ComponentName : Java.Lang.Object { }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND", ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT", ExtraStream = "android.intent.extra.STREAM";
        internal const string ExtraIntent = "android.intent.extra.INTENT", ExtraTitle = "android.intent.extra.TITLE";
        internal Type Component;
        internal string Action, Mime;

        public Intent() { }
        /// <summary>
        /// The context is ignored and only the activity type is kept; Android builds a component
        /// name from the context's package.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }

        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);
        public string GetStringExtra(string name) => Extras?.GetString(name);
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Mime = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public static Intent CreateChooser(Intent target, string title) =>
            new Intent().SetAction(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        public override string ToString() => $"Intent {{ act={Action} cmp={Component?.Name} }}";

        Intent Put(string name, object value)
        {
            (Extras ??= new Bundle()).Map[name] = value;
            return this;
        }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutLong(string key, long value);
        bool Commit();
    }

    // Shared preferences kept as the phone keeps them: one XML file per name in the device's prefs folder.
    sealed class Prefs : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, Prefs> All = new Dictionary<string, Prefs>();
        readonly string _file;
        readonly Dictionary<string, long> _map = new Dictionary<string, long>();

        Prefs(string file)
        {
            _file = file;
            if (File.Exists(file))
                foreach (var e in XElement.Load(file).Elements())
                    _map[(string)e.Attribute("name")] = (long)e.Attribute("value");
        }

        internal static Prefs Get(string name)
        {
            var file = Path.Combine(Device.Folder, "prefs", name + ".xml");
            lock (All)
                return All.TryGetValue(file, out var p) ? p : All[file] = new Prefs(file);
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly Prefs _p;
            readonly Dictionary<string, long> _put = new Dictionary<string, long>();
            public Editor(Prefs p) { _p = p; }
            public ISharedPreferencesEditor PutLong(string key, long value) { _put[key] = value; return this; }

            /// <summary>
            /// Commit here always returns true, and a failed write throws instead; Android's commit
            /// returns false when the write fails.
            /// </summary>
            public bool Commit()
            {
                lock (_p._map)
                {
                    foreach (var kv in _put)
                        _p._map[kv.Key] = kv.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(_p._file));
                    new XElement("map", _p._map.Select(kv => new XElement("long", new XAttribute("name", kv.Key), new XAttribute("value", kv.Value)))).Save(_p._file);
                }
                return true;
            }
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        internal readonly FrameLayout Decor;
        internal readonly List<Dialog> Dialogs = new List<Dialog>();
        internal bool Finishing, Started, Resumed, MenuShown;
        IMenu _menu;

        public Activity() { Decor = new FrameLayout(this); }

        public Intent Intent { get; set; }
        public MenuInflater MenuInflater => new MenuInflater();
        internal virtual IMenu OptionsMenu => _menu ??= new Menu();

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnNewIntent(Intent intent) { }
        protected internal virtual void OnSaveInstanceState(Bundle outState) { }
        protected internal virtual void OnDestroy() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void Finish() => Device.Finish(this);
        public void RunOnUiThread(Action action) => Device.Ui(action);
        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null));

        public void SetContentView(View view)
        {
            Decor.RemoveAllViews();
            Decor.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View => Decor.FindViewById<T>(id);
    }

    public class Dialog : Java.Lang.Object
    {
        readonly Context _context;
        internal string Title;
        internal View Content;
        internal Support.V4.App.DialogFragment Owner;

        public Dialog(Context context) { _context = context; }
        public void SetTitle(string title) => Title = title;
        public void Show() => Device.Ui(() => { ((Activity)_context).Dialogs.Add(this); Device.RequestLayout(); });

        public void Dismiss()
        {
            if (((Activity)_context).Dialogs.Remove(this))
                Owner?.Dismissed();
        }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000 }

    public class PendingIntent : Java.Lang.Object
    {
        internal Intent[] Intents;
        internal bool OneShot, Sent;

        /// <summary>
        /// The request code and context are ignored, and each call makes a new object; Android
        /// matches an existing pending intent that has equal intents and request code.
        /// </summary>
        public static PendingIntent GetActivities(Context context, int requestCode, Intent[] intents, PendingIntentFlags flags) =>
            new PendingIntent { Intents = intents, OneShot = flags.HasFlag(PendingIntentFlags.OneShot) };
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text, Channel;
        internal bool AutoCancel;
        internal PendingIntent ContentIntent;
    }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel : Java.Lang.Object
    {
        internal readonly string Id;
        /// <summary>
        /// The name and importance are dropped and only the id is kept, while Android stores both
        /// on the channel.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        public static NotificationManager FromContext(Context context) => Instance;
        public void CreateNotificationChannel(NotificationChannel channel) => Device.AddChannel(channel.Id);
        public void Notify(int id, Notification notification) => Device.Notify(id, notification);
    }
}
