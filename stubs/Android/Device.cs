// The device: runs the app as the phone does (UI thread, activity stack, lifecycles, drawer, dialogs, toasts, chooser,
// notifications, clock and periodic work) and takes the user's typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Work;
using SkiaSharp;

namespace Android.StandIn
{
    public static class Device
    {
        sealed class Work { public string Name; public Type Worker; public TimeSpan Every; public DateTimeOffset Due; }

        static readonly object Lock = new object();
        static readonly List<string> Toasts = new List<string>();
        static readonly List<(int Id, Notification N)> Notes = new List<(int, Notification)>();
        static readonly HashSet<string> Channels = new HashSet<string>();
        static readonly List<Work> Works = new List<Work>();
        static readonly Dictionary<string, string> Uris = new Dictionary<string, string>();
        static readonly List<Activity> Stack = new List<Activity>();
        static BlockingCollection<Action> _queue;
        static Thread _ui;
        static TextWriter _out;
        static Intent _chooser;
        static TimeSpan _offset;
        static int _pending, _layout, _running;
        internal static int Ops, Http;
        internal static string Folder;

        public static DateTimeOffset Now => DateTimeOffset.UtcNow + _offset;
        static Activity Top => Stack.LastOrDefault();

        // Starts the app's launcher activity; the device's output goes to standard output, the app's console then goes to the log.
        public static void Launch(Assembly app)
        {
            _out = Console.Out;
            Console.SetOut(Console.Error);
            Folder = PCLStorage.FileSystem.DeviceDirectory;
            Directory.CreateDirectory(Folder);
            AppRes.Load(app);
            Application.Context = new Application();
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            _queue = new BlockingCollection<Action>();
            _ui = new Thread(Loop) { IsBackground = true, Name = "main" };
            _ui.Start();
            var main = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Post(() => Start(new Intent(Application.Context, main) { Flags = ActivityFlags.NewTask }));
            WaitIdle(15000);
        }

        // Reads commands, one a line, until quit or the end of the input.
        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null && Command(line))
            {
            }
            _queue.CompleteAdding();
        }

        public static bool Command(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            Print("> " + line.Trim());
            if (words[0] == "quit")
                return false;
            Post(() => Do(words[0], words.Skip(1).ToArray()));
            WaitIdle(5000);
            return true;
        }

        static void Do(string command, string[] a)
        {
            var all = string.Join(" ", a);
            var but = string.Join(" ", a.Take(a.Length - 1));
            if (a.Length == 0 && !(command is "screen" or "back" or "notification"))
                command = "";
            switch (command)
            {
                case "screen":
                    Screen();
                    break;
                case "tap":
                    var n = a.Length > 1 && int.TryParse(a[^1], out var k) ? k : 0;
                    Tap(n > 0 ? but : all, Math.Max(n, 1));
                    break;
                case "type":
                    if (Find<TextView>(a.FirstOrDefault()) is TextView t)
                        t.Text = string.Join(" ", a.Skip(1));
                    break;
                case "menu":
                    Menu(all);
                    break;
                case "swipe":
                    Find<ViewPager>(but)?.OnTouchEvent(new MotionEvent { Step = a[^1] == "left" ? 1 : -1 });
                    break;
                case "scroll":
                    Find<RecyclerView>(all)?.ScrollToEnd();
                    break;
                case "back":
                    Back();
                    break;
                case "time" when double.TryParse(all.Trim('+', 'h'), out var hours):
                    _offset += TimeSpan.FromHours(hours);
                    RunDue();
                    break;
                case "notification":
                    TapNotification();
                    break;
                default:
                    Print("unknown command");
                    break;
            }
        }

        // The UI thread: runs posted work and async continuations one at a time; an exception escaping them crashes the app.
        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Crash(e);
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        internal static void Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            if (!_queue.TryAdd(action))
                Interlocked.Decrement(ref _pending);
        }

        internal static void Ui(Action action)
        {
            if (Thread.CurrentThread == _ui)
                action();
            else
                Post(action);
        }

        // Idle: nothing queued or running on the UI thread, no async-void operation, request or work outstanding, for a short settle time.
        static void WaitIdle(int bound)
        {
            var clock = Stopwatch.StartNew();
            long quiet = -1;
            while (clock.ElapsedMilliseconds < bound)
            {
                if (Volatile.Read(ref _pending) + Volatile.Read(ref Ops) + Volatile.Read(ref Http) + Volatile.Read(ref _running) > 0)
                    quiet = -1;
                else if (quiet < 0)
                    quiet = clock.ElapsedMilliseconds;
                else if (clock.ElapsedMilliseconds - quiet >= 150)
                    return;
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// A crash here ends the activities without OnDestroy and leaves the process and its static
        /// state running; on Android the uncaught exception ends the process.
        /// </summary>
        static void Crash(Exception e)
        {
            Print($"crash: {e.GetType().FullName}: {e.Message}");
            Log('E', "AndroidRuntime", e.ToString());
            Microsoft.AppCenter.Crashes.Crashes.Report(e);
            foreach (var a in Stack)
                a.Finishing = true;
            Stack.Clear();
            _chooser = null;
        }

        internal static void Print(string s)
        {
            lock (Lock)
                _out.WriteLine(s);
        }

        internal static void Log(char level, string tag, string message)
        {
            lock (Lock)
                Console.Error.WriteLine($"{level}/{tag}: {message}");
        }

        internal static void RequestLayout()
        {
            if (Interlocked.Exchange(ref _layout, 1) == 0)
                Post(LayoutPass);
        }

        // Lays out the views that asked for it: pagers make their pages, lists bind their items.
        static void LayoutPass()
        {
            _layout = 0;
            foreach (var a in Stack.ToList())
            {
                Lay(a.Decor);
                foreach (var d in a.Dialogs.ToList())
                    Lay(d.Content);
            }
        }

        static void Lay(View v)
        {
            if (v == null || v.Visibility == ViewStates.Gone)
                return;
            if (v.NeedsLayout)
            {
                v.NeedsLayout = false;
                v.OnLayout();
            }
            foreach (var c in v.Kids.ToList())
                Lay(c);
        }

        internal static string Label(Activity a) => a.GetType().GetCustomAttribute<ActivityAttribute>()?.Label;

        internal static void StartActivity(Intent intent, Context from)
        {
            if (!(from is Activity) && !intent.Flags.HasFlag(ActivityFlags.NewTask))
                throw new AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            Post(() => Start(intent));
        }

        static void Start(Intent intent)
        {
            // A chooser intent starts nothing here. It is only held for the screen command until
            // back or a crash clears it, so the shared intent never reaches an app; Android shows
            // the system chooser and delivers the user's pick.
            if (intent.Action == Intent.ActionChooser)
            {
                _chooser = intent;
                return;
            }
            var top = Top;
            // Only explicit intents work here: an intent with just an action has no component, so
            // CreateInstance throws on it, while Android resolves such an intent to a matching
            // app.
            var a = (Activity)Activator.CreateInstance(intent.Component);
            a.Intent = intent;
            Pause(top);
            Stack.Add(a);
            Print("start: " + a.GetType().Name);
            // OnCreate and OnPostCreate always get a null bundle here; Android passes the saved
            // state when it recreates an activity.
            a.OnCreate(null);
            if (!a.Finishing)
            {
                LayoutPass();
                a.Started = true;
                a.OnStart();
                a.OnPostCreate(null);
                a.MenuShown = a.OnCreateOptionsMenu(a.OptionsMenu);
                Resume(a);
            }
            if (top != null && Stack.Contains(top))
            {
                Stop(top);
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    Remove(top);
            }
        }

        /// <summary>
        /// Pausing only clears the flag here and runs no pause callback, unlike Android, which
        /// calls onPause.
        /// </summary>
        static void Pause(Activity a)
        {
            if (a == null || !a.Resumed)
                return;
            a.Resumed = false;
        }

        static void Resume(Activity a)
        {
            if (a.Finishing || a.Resumed)
                return;
            if (!a.Started)
            {
                a.Started = true;
                a.OnStart();
            }
            a.Resumed = true;
            a.OnResume();
        }

        /// <summary>
        /// Stopping here calls only OnSaveInstanceState and never an onStop, which Android calls
        /// when an activity leaves the screen.
        /// </summary>
        static void Stop(Activity a)
        {
            if (!a.Started)
                return;
            a.Started = false;
            a.OnSaveInstanceState(new Android.OS.Bundle());
        }

        internal static void Finish(Activity a)
        {
            a.Finishing = true;
            Post(() => Remove(a));
        }

        static void Remove(Activity a)
        {
            if (!Stack.Contains(a))
                return;
            a.Finishing = true;
            var wasTop = a == Top;
            Pause(a);
            Stack.Remove(a);
            if (wasTop && Top != null)
                Resume(Top);
            Stop(a);
            a.OnDestroy();
        }

        static void Back()
        {
            var a = Top;
            if (_chooser != null)
                _chooser = null;
            else if (a == null)
                return;
            else if (a.Dialogs.Count > 0)
                a.Dialogs[^1].Dismiss();
            else if (All(a.Decor).OfType<DrawerLayout>().FirstOrDefault(d => d.Open.Count > 0) is DrawerLayout drawer)
                drawer.CloseDrawers();
            else
                a.OnBackPressed();
        }

        static void Menu(string name)
        {
            var a = Top;
            if (a == null)
                return;
            IMenuItem item = name == "home"
                ? (a as AppCompatActivity)?.SupportActionBar?.Bar.Home == true ? new MenuItem { ItemId = Android.Resource.Id.Home } : null
                : a.MenuShown ? ((Menu)a.OptionsMenu).Items.FirstOrDefault(i => i.Visible && AppRes.Name(i.ItemId) == name) : null;
            if (item == null)
                Print("no menu item: " + name);
            else
                a.OnOptionsItemSelected(item);
        }

        static IEnumerable<View> All(View v) => new[] { v }.Concat(v.Kids.ToList().SelectMany(All));

        static IEnumerable<View> Visible(View v) =>
            v == null || v.Visibility != ViewStates.Visible ? Enumerable.Empty<View>() : new[] { v }.Concat(v.Shown.ToList().SelectMany(Visible));

        static IEnumerable<View> OpenDrawers(Activity a) => All(a.Decor).OfType<DrawerLayout>().SelectMany(d => d.Open).ToList();

        // What the user can touch: the dialog on top, else an open drawer, else the activity (nothing under the chooser).
        static View Front()
        {
            var a = Top;
            return a == null || _chooser != null ? null : a.Dialogs.Count > 0 ? a.Dialogs[^1].Content : OpenDrawers(a).FirstOrDefault() ?? a.Decor;
        }

        static T Find<T>(string name) where T : View
        {
            var v = Visible(Front()).OfType<T>().FirstOrDefault(x => AppRes.Name(x.Id) == name || (x as TextView)?.Text == name);
            if (v == null)
                Print("not found: " + name);
            return v;
        }

        static void Tap(string name, int n)
        {
            var hits = new List<Action>();
            foreach (var v in Visible(Front()))
            {
                if (AppRes.Name(v.Id) == name || (v as TextView)?.Text == name)
                    hits.Add(() => Press(v));
                hits.AddRange(v.Tabs.Where(t => t.Name == name).Select(t => t.Tap));
            }
            if (hits.Count < n)
                Print("not found: " + name);
            else
                hits[n - 1]();
        }

        // A touch goes to the first clickable view from the one touched up to the window, or to the list that holds it.
        static void Press(View v)
        {
            for (; v != null; v = v.Host)
            {
                if (v.Clickable)
                {
                    if (v.Enabled)
                        v.PerformClick();
                    return;
                }
                if (v.Host != null && v.Host.TapChild(v))
                    return;
            }
        }

        static void Screen()
        {
            var a = Top;
            if (a == null)
                Print("(no activity)");
            else
            {
                Print(a.GetType().Name);
                Tree(a.Decor, 1, null);
                foreach (var d in OpenDrawers(a))
                {
                    Print("drawer:");
                    Tree(d, 1, null);
                }
                foreach (var d in a.Dialogs)
                {
                    Print($"dialog \"{d.Title}\":");
                    Tree(d.Content, 1, null);
                }
            }
            lock (Lock)
            {
                foreach (var t in Toasts)
                    Print("toast: " + t);
                Toasts.Clear();
                if (_chooser != null)
                    Print(Chooser());
                foreach (var (_, note) in Notes)
                    Print($"notification: \"{note.Title}\" \"{note.Text}\"");
            }
        }

        // One line per view that shows something (an id, text, state or image); plain layouts only pass their children on.
        static void Tree(View v, int depth, string label)
        {
            if (v == null || v.Visibility != ViewStates.Visible)
                return;
            var name = AppRes.Name(v.Id);
            var info = string.Join(" ", new[] { v.Describe(), v.Enabled ? null : "disabled", v.Selected ? "selected" : null }.Where(s => !string.IsNullOrEmpty(s)));
            var shown = v.Shown.ToList();
            if (label != null || info.Length > 0 || (name != null && (shown.Count > 0 || !(v is ViewGroup))))
            {
                Print(new string(' ', 2 * depth) + (label != null ? label + " " : "") + v.GetType().Name + (name != null ? " #" + name : "") + (info.Length > 0 ? " " + info : ""));
                depth++;
            }
            foreach (var c in shown)
                Tree(c, depth, v.Label(c));
        }

        /// <summary>
        /// A text that is already waiting is not added again, and waiting toasts stay until the
        /// next screen command; Android queues every toast and hides each one after its duration.
        /// </summary>
        internal static void Toast(string text)
        {
            lock (Lock)
                if (!Toasts.Contains(text))
                    Toasts.Add(text);
        }

        internal static Android.Net.Uri ContentUri(string authority, string path)
        {
            var manifest = XDocument.Load(Path.Combine(AppRes.AppDir, "Properties", "AndroidManifest.xml"));
            if (!manifest.Descendants("provider").Any(p => ((string)p.Attribute(AppRes.A + "authorities"))?.Split(';').Contains(authority) == true))
                throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            // The path part is the file's path under the device folder, whereas FileProvider maps
            // the file through the path names in the provider's paths file.
            var uri = $"content://{authority}/{Path.GetRelativePath(Folder, path).Replace('\\', '/')}";
            lock (Lock)
                Uris[uri] = path;
            return new Android.Net.Uri(uri);
        }

        static string Chooser()
        {
            var target = (Intent)_chooser.Extras.Map[Intent.ExtraIntent];
            var s = $"chooser \"{_chooser.Extras.GetString(Intent.ExtraTitle)}\": {target.Mime}";
            if (target.GetStringExtra(Intent.ExtraText) is string text)
                s += $" text=\"{text}\"";
            if (target.Extras.Map.TryGetValue(Intent.ExtraStream, out var uri))
            {
                s += " stream=" + uri;
                if (Uris.TryGetValue(uri.ToString(), out var file) && File.Exists(file))
                {
                    var info = SKBitmap.DecodeBounds(file);
                    s += $" {info.Width}x{info.Height}";
                }
            }
            return s;
        }

        internal static void AddChannel(string id)
        {
            lock (Lock)
                Channels.Add(id);
        }

        internal static void Notify(int id, Notification n)
        {
            lock (Lock)
            {
                if (!Channels.Contains(n.Channel))
                {
                    Log('W', "NotificationService", "No Channel found for " + n.Channel);
                    return;
                }
                Notes.RemoveAll(x => x.Id == id);
                Notes.Add((id, n));
            }
        }

        static void TapNotification()
        {
            Notification n;
            lock (Lock)
            {
                if (Notes.Count == 0)
                {
                    Print("no notification");
                    return;
                }
                n = Notes[^1].N;
                if (n.AutoCancel)
                    Notes.RemoveAt(Notes.Count - 1);
            }
            var p = n.ContentIntent;
            if (p == null || (p.OneShot && p.Sent))
                return;
            p.Sent = true;
            // Every intent is created and started in order here; Android creates only the top one
            // and builds the others when the user goes back to them.
            foreach (var intent in p.Intents)
                Post(() => Start(intent));
        }

        /// <summary>
        /// No minimum interval applies here, while WorkManager raises any periodic interval under
        /// 15 minutes to 15.
        /// </summary>
        internal static void Enqueue(string name, Type worker, TimeSpan every)
        {
            lock (Lock)
                if (!Works.Exists(w => w.Name == name))
                    Works.Add(new Work { Name = name, Worker = worker, Every = every, Due = Now });
            RunDue();
        }

        // Runs, on a worker thread, each periodic work whose due time the clock has passed.
        static void RunDue()
        {
            List<Work> due;
            lock (Lock)
            {
                // Work falls due only on enqueue and when the time command moves the clock;
                // WorkManager runs it on the real clock, subject to its constraints.
                due = Works.Where(w => w.Due <= Now).ToList();
                foreach (var w in due)
                    w.Due = Now + w.Every;
            }
            foreach (var w in due)
                OnWorkThread(() => ((Worker)Activator.CreateInstance(w.Worker, Application.Context, new WorkerParameters())).DoWork());
        }

        // Runs on a pool thread whose awaits continue on the pool through WorkContext, each counted as running work.
        static void OnWorkThread(Action action)
        {
            Interlocked.Increment(ref _running);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                SynchronizationContext.SetSynchronizationContext(new WorkContext());
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log('E', "WorkerWrapper", e.ToString());
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(null);
                    Interlocked.Decrement(ref _running);
                }
            });
        }

        sealed class WorkContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => OnWorkThread(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Device.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Ui(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref Ops);
            public override void OperationCompleted() => Interlocked.Decrement(ref Ops);
            public override SynchronizationContext CreateCopy() => this;
        }

        // Counts the app's HTTP requests in flight, so that a command waits for the answers.
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref Http);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref Http);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
