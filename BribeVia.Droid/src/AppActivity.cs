using Android.OS;
using Android.Support.V7.App;

namespace BribeVia.Droid
{
    // Base of every activity of the app.
    public class AppActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Log.Info(GetType().Name + " created");
        }
    }
}
