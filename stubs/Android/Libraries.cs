// Stand-in for the other libraries the app calls: BottomNavigationBar, FFImageLoading, AppCenter, Firebase and AndroidX.Work.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.StandIn;
using Android.Widget;
using BottomNavigationBar.Listeners;

namespace BottomNavigationBar.Listeners
{
    public interface IOnTabClickListener
    {
        void OnTabSelected(int position);
        void OnTabReSelected(int position);
    }
}

namespace BottomNavigationBar
{
    public class BottomBar : FrameLayout
    {
        List<string> _titles = new List<string>();
        IOnTabClickListener _listener;
        int _current;

        BottomBar(Context context) : base(context) { }

        // Sets the bar under the activity's content.
        public static BottomBar Attach(Activity activity, Bundle savedInstanceState)
        {
            var bar = new BottomBar(activity);
            activity.Decor.AddView(bar);
            return bar;
        }

        /// <summary>
        /// These four styling calls have empty bodies, so the bar looks the same whatever is
        /// passed, unlike the library, which applies them.
        /// </summary>
        public void SetTextAppearance(int resId) { }
        public void UseFixedMode() { }
        public void UseDarkTheme() { }
        public void SetActiveTabColor(Color activeTabColor) { }
        public void SetItems(int menuRes) => _titles = AppRes.Menu(menuRes).Select(m => m.Title).ToList();
        public void OnSaveInstanceState(Bundle outState) => outState.Map["STATE_CURRENT_SELECTED_TAB"] = _current;

        public void SetOnTabClickListener(IOnTabClickListener listener)
        {
            _listener = listener;
            if (_titles.Count > 0)
                listener?.OnTabSelected(_current);
        }

        public void SelectTabAtPosition(int position, bool animate)
        {
            if (position < 0 || position >= _titles.Count)
                throw new IndexOutOfRangeException("Can't select tab at position " + position + ". This BottomBar has no items at that position.");
            if (position == _current)
                return;
            _current = position;
            _listener?.OnTabSelected(position);
        }

        void Tap(int position)
        {
            if (position == _current)
                _listener?.OnTabReSelected(position);
            else
                SelectTabAtPosition(position, true);
        }

        internal override string Describe() => string.Join(" | ", _titles.Select((t, i) => i == _current ? $"[{t}]" : t));
        internal override IEnumerable<(string, Action)> Tabs => _titles.Select((t, i) => (t, (Action)(() => Tap(i))));
    }
}

namespace FFImageLoading.Views
{
    public class ImageViewAsync : ImageView
    {
        public ImageViewAsync(Context context) : base(context) { }
    }
}

namespace FFImageLoading.Work
{
    public class TaskParameter
    {
        readonly string _url;
        internal TaskParameter(string url) { _url = url; }

        // No download: the view keeps the URL it was given.
        public void Into(ImageView imageView) => imageView.Url = _url;
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();
        public Work.TaskParameter LoadUrl(string url) => new Work.TaskParameter(url);
    }
}

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        internal static bool Started;

        /// <summary>
        /// The secret is ignored and nothing is sent anywhere: only the Started flag is set and the
        /// service names are logged, unlike the SDK, which starts the services.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Started = true;
            Device.Log('I', "AppCenter", "Started with " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
    }

    public class ErrorAttachmentLog
    {
        internal string Text, FileName;
        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new ErrorAttachmentLog { Text = text, FileName = fileName };
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public static class Crashes
    {
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        // The crash report, kept in the device log and its attachments in <files dir>/error instead of being sent.
        internal static void Report(Exception e)
        {
            if (!AppCenter.Started)
                return;
            var attachments = GetErrorAttachments?.Invoke(new ErrorReport()) ?? Enumerable.Empty<ErrorAttachmentLog>();
            var dir = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.Context.FilesDir.AbsolutePath, "error")).FullName;
            foreach (var a in attachments)
                System.IO.File.WriteAllText(System.IO.Path.Combine(dir, a.FileName), a.Text);
            Device.Log('I', "AppCenterCrashes", "Crash report: " + e.GetType().FullName + string.Concat(attachments.Select(a => $", {a.FileName} ({a.Text.Length} chars)")));
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        /// <summary>
        /// Only logs, unlike Firebase, which deletes the instance id and its tokens.
        /// </summary>
        public void DeleteInstanceId() => Device.Log('I', "FirebaseInstanceId", "Instance id deleted");
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();
        /// <summary>
        /// Only logs, unlike Firebase, which registers the subscription with its server.
        /// </summary>
        public void SubscribeToTopic(string topic) => Device.Log('I', "FirebaseMessaging", "Subscribed to topic " + topic);
    }
}

namespace AndroidX.Work
{
    public class WorkerParameters : Java.Lang.Object { }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context appContext, WorkerParameters workerParams) { ApplicationContext = appContext.ApplicationContext; }
        public Context ApplicationContext { get; }

        public class Result : Java.Lang.Object
        {
            public static Result InvokeSuccess() => new Result();
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams) { }
        public abstract Result DoWork();
    }

    public abstract class WorkRequest : Java.Lang.Object
    {
        internal Type WorkerType;
        internal TimeSpan Interval;
    }

    public class PeriodicWorkRequest : WorkRequest
    {
        public class Builder
        {
            readonly PeriodicWorkRequest _request = new PeriodicWorkRequest();

            // The phone runs periodic work at most every 15 minutes.
            public static Builder From<T>(TimeSpan repeatInterval) where T : ListenableWorker
            {
                var b = new Builder();
                b._request.WorkerType = typeof(T);
                b._request.Interval = repeatInterval < TimeSpan.FromMinutes(15) ? TimeSpan.FromMinutes(15) : repeatInterval;
                return b;
            }

            public PeriodicWorkRequest Build() => _request;
        }
    }

    public enum ExistingPeriodicWorkPolicy { Keep }

    public class WorkManager : Java.Lang.Object
    {
        public static WorkManager Instance { get; } = new WorkManager();

        // Keep: while work of that name is queued, the new request is dropped.
        public void EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy existingPeriodicWorkPolicy, PeriodicWorkRequest periodicWork) =>
            Device.Enqueue(uniqueWorkName, periodicWork.WorkerType, periodicWork.Interval);
    }
}
