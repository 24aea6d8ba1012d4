/*
 * Launch screen that logs any intent extras and records the analytics page "splashscreen". On
 * every resume it resets Firebase messaging registration and starts MainActivity, passing on a
 * "tab" extra if one came in. NoHistory removes the splash from the back stack once MainActivity
 * is shown.
 */
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Firebase.Iid;
using Firebase.Messaging;
using BribeVia.Droid.Services;
using Android.Util;

namespace BribeVia.Droid
{
    [Activity(
            Theme = "@style/BribeVia.Splash", 
            MainLauncher = true, 
            NoHistory = true,
            Icon = "@drawable/ic_launcher",
            ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashActivity : AppActivity
    {
        static readonly string Tag = "X:" + typeof(SplashActivity).Name;
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    // GetString returns null for extras that are not strings, so those values log
                    // as empty.
                    var value = Intent.Extras.GetString(key);
                    Log.Debug(Tag, "Key: {0} Value: {1}", key, value);
                }
            }

            Log.Debug(Tag, "SplashActivity.OnCreate");

            GaService.GetGaInstance().Initialize(this);

            GaService.GetGaInstance().TrackAppPage("splashscreen");
        }

        protected override void OnResume()
        {
            base.OnResume();
            ConfigureFireBase();
            // MainActivity is started from a thread-pool task rather than from the UI thread.
            Task startupWork = new Task(() => { SimulateStartup(); });
            startupWork.Start();
        }

        async void SimulateStartup()
        {
            Log.Debug(Tag, "Performing some startup work that takes a bit of time.");
            Log.Debug(Tag, "Startup work is finished - starting MainActivity.");

            var mainActivity = new Android.Content.Intent(Application.Context, typeof(MainActivity));

            // The tab extra is passed on unchanged, so whatever chose a tab for the splash also
            // chooses it for MainActivity.
            if (this.Intent.GetStringExtra("tab") != null)
                mainActivity.PutExtra("tab", this.Intent.GetStringExtra("tab"));
            
            StartActivity(mainActivity);
        }
        
        void ConfigureFireBase()
        {
            // DeleteInstanceId is a blocking call, so it runs off the UI thread. The instance id
            // is deleted first, and the "allDevices" topic subscription follows on the same task.
            Task.Run(() =>
            {
                FirebaseInstanceId.Instance.DeleteInstanceId();
                FirebaseMessaging.Instance.SubscribeToTopic("allDevices");
            });
        }
    }
}
