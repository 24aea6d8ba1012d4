/*
 * Signs the user in from a username and password, waits for the profile to load after the token
 * arrives, then closes and runs the one-shot OnSuccessHandler. Callers may set the handler, and
 * may pass an optional "message" extra saying why sign-in was asked.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using BribeVia.Droid.Services;

namespace BribeVia.Droid
{
    [Activity(Label = "Login", Theme = "@style/Base.Theme.BribeVia", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : AppActivity
    {
        // Runs once after the next successful sign-in, e.g. to open the screen that needed it.
        public static Action OnSuccessHandler;

        private TextView _message;
        private EditText _username;
        private EditText _password;
        private Button _loginButton;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.login_activity);

            _message = FindViewById<TextView>(Resource.Id.loginMessage);
            _username = FindViewById<EditText>(Resource.Id.loginUsername);
            _password = FindViewById<EditText>(Resource.Id.loginPassword);
            _loginButton = FindViewById<Button>(Resource.Id.loginSubmit);

            if (Intent.GetStringExtra("message") != null)
                _message.Text = Intent.GetStringExtra("message");

            _loginButton.Click += (sender, e) => SignIn();

            GaService.GetGaInstance().TrackAppPage("login");
        }

        async void SignIn()
        {
            // Stays disabled until the attempt ends, so a second tap cannot start another sign-in.
            _loginButton.Enabled = false;
            _message.Text = "Signing in...";

            // The profile loads after the token arrives; the next screen needs it, so wait for it.
            var profileLoaded = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Continuations run asynchronously, so the event raiser does not run the rest of
            // SignIn inline. Subscribing before the token call means a profile change raised
            // during that call is not missed.
            PropertyChangedEventHandler onProfileChanged = (sender, e) => profileLoaded.TrySetResult(true);
            Constants.OsApi.UserProfileChanged += onProfileChanged;
            var token = await Constants.OsApi.GetAuthToken(_username.Text, _password.Text);
            if (token != null)
                await Task.WhenAny(profileLoaded.Task, Task.Delay(15000));
            Constants.OsApi.UserProfileChanged -= onProfileChanged;

            _loginButton.Enabled = true;
            // A missing token and a profile that did not arrive in time both show this message.
            if (token == null || Constants.OsApi.Profile == null)
            {
                _message.Text = "Login failed: wrong username or password.";
                return;
            }

            Log.Info("Signed in as " + Constants.OsApi.Profile.Username);
            Finish();
            // Cleared after running, so it fires once and is not kept for a later sign-in.
            OnSuccessHandler?.Invoke();
            OnSuccessHandler = null;
        }
    }
}
