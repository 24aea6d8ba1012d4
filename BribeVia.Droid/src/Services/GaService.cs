using Android.Content;

namespace BribeVia.Droid.Services
{
    // Page tracking; no analytics service is at hand, so page views go to the app's log.
    public class GaService
    {
        static readonly GaService Instance = new GaService();
        bool _initialized;

        public static GaService GetGaInstance()
        {
            return Instance;
        }

        public void Initialize(Context context)
        {
            _initialized = true;
        }

        public void TrackAppPage(string page)
        {
            if (_initialized)
                Log.Info("Page view: " + page);
        }
    }
}
